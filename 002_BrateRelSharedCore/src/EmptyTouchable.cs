using System.Threading.Tasks;

namespace BrateRel.Shared.Core
{
    /// <summary>
    /// A placeholder class that allows any SDK method to call <see cref="ITouchable.TouchAsync"/> with a
    /// null parameter using a) performance in mind and b) never null to do any checks for
    /// </summary>
    public sealed class EmptyTouchable : ITouchable
    {
        /// <summary>
        /// Already completed, so awaiting it costs nothing and allocates no new task.
        /// </summary>
        public Task TouchAsync(string message = null)
        {
            return Task.CompletedTask;
        }

        public static ITouchable Create()
        {
            return new EmptyTouchable();
        }
    }
}
