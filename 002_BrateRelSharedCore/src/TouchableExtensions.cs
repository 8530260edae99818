using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
    /// <summary>
    /// These helpers skip a null touchable, so callers need no null check.
    /// </summary>
    public static class TouchableExtensions
    {
        /// <summary>Touches the object by passing a formatted string to <see cref="ITouchable.TouchAsync(string)" />.</summary>
        /// <param name="touchable">The object to be touched.</param>
        /// <param name="formatMessage">The format message.</param>
        /// <param name="args">The arguments.</param>
        /// <returns>The <see cref="Task" /> that represents the asynchronous execution.</returns>
        [StringFormatMethod( "formatMessage" )]
        public static Task TouchFormatAsync( [CanBeNull] this ITouchable touchable, [CanBeNull] string formatMessage, params object[] args )
        {
            if ( touchable == null )
            {
                return Task.CompletedTask;
            }

            // Null and whitespace-only messages are both passed on as null, so implementations
            // only see null or a real message.
            if ( string.IsNullOrWhiteSpace( formatMessage ) )
            {
                return touchable.TouchAsync( null );
            }

            // Formatting runs only when there is a message. A malformed format string throws here
            // before TouchAsync is called.
            var message = string.Format( formatMessage, args );
            return touchable.TouchAsync( message );
        }
        
        /// <summary>Touches the touchable asynchronously with an optional message if the object is not null.</summary>
        /// <param name="touchable">The object to be touched.</param>
        /// <param name="message">The message.</param>
        /// <returns>The <see cref="Task" /> that represents the asynchronous execution.</returns>
        public static Task TouchIfNotNullAsync( [CanBeNull] this ITouchable touchable, [CanBeNull] string message = null )
        {
            if ( touchable == null )
            {
                return Task.CompletedTask;
            }

            // Whitespace messages become null to match TouchFormatAsync.
            if ( string.IsNullOrWhiteSpace( message ) )
            {
                return touchable.TouchAsync( null );
            }

            return touchable.TouchAsync( message );
        }
    }
}
