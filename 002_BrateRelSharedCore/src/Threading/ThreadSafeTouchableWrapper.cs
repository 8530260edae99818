/*
 * Serializes TouchAsync calls to the wrapped instance by holding a spin lock until each call
 * completes. The lock has no thread ownership, so releasing it after the await on another thread
 * still works.
 */
using System.Threading.Tasks;

namespace BrateRel.Shared.Core.Threading;

public class ThreadSafeTouchableWrapper : BaseModel, ITouchable
{
    private readonly ITouchable m_Touchable;
    private readonly SpinWaitPadLock m_PadLock = new();

    public ThreadSafeTouchableWrapper(ITouchable touchable)
    {
        Guard.IsNotNull(touchable);

        m_Touchable = touchable;
    }

    public async Task TouchAsync(string? message = null)
    {
        using (m_PadLock.GetLock())
        {
            await m_Touchable.TouchAsync(message);
        }
    }
}
