using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrateRel.Shared.Core.Threading
{
    /// <summary>
    /// Provides extension methods that allow working with <see cref="CancellationToken"/> object instances.
    /// </summary>
    public static class CancellationTokenExtensions
    {
        /// <summary>
        /// Delays the current task until the cancellation token or the wait time is reached in less than 100 millisecond increments.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="delayInMilliseconds">The delay in milliseconds.</param>
        /// <returns>A task that completes when the delay occurs (or the token is canceled).</returns>
        /// <exception cref="OperationCanceledException">The operation was cancelled.</exception>
        public static async Task DelayWaitAsync( this CancellationToken cancellationToken, int delayInMilliseconds )
        {
            // Zero and negative delays are rejected.
            Guard.IsGreaterThan( delayInMilliseconds, 0, nameof( delayInMilliseconds ) );

            // A token that is already cancelled throws before any waiting.
            cancellationToken.ThrowIfCancellationRequested();

            // Short delays use one cancellable Task.Delay.
            if ( delayInMilliseconds <= 100 )
            {
                await Task.Delay( delayInMilliseconds, cancellationToken );
                return;
            }

            var start = DateTime.UtcNow;
            
            while ( true )
            {
                // The wait runs in 50 ms steps against the wall clock, so it can overrun by up to
                // one step plus timer lag. Task.Delay itself throws TaskCanceledException when the
                // token is cancelled.
                await Task.Delay( 50, cancellationToken );

                // This uses wall-clock time, so a change to the system clock can shorten or
                // lengthen the wait.
                if ( DateTime.UtcNow.Subtract( start ).TotalMilliseconds > delayInMilliseconds )
                {
                    return;
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
        }
    }
}
