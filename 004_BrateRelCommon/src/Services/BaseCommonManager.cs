using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;
using BrateRel.Shared.Core.Threading;

namespace BrateRel.Common.Services
{
    /// <summary>
    /// Provides standard common behavior for other common managers that wrap up operations repeatedly and in standard manners.
    /// </summary>
    public abstract class BaseCommonManager
    {
        #region Fields

        private readonly object m_Padlock = new object();
        /// <summary>
        /// The Random is created lazily and only used under m_Padlock, because Random is not
        /// thread-safe.
        /// </summary>
        private Random m_EntropyGenerator;

        #endregion

        #region Methods

        /// <summary>
        /// Responsible for performing work repeatedly until success or failure.
        /// </summary>
        /// <param name="doWork">The work to do.</param>
        /// <param name="retryOnErrorType">Flags providing the error type to also retry on.</param>
        /// <param name="maxWaitTime">Optional duration to run operations.  Defaults to 45 seconds if not specified.</param>
        protected void DoWorkWithRetryAroundConcurrency([NotNull] Action doWork, ConcurrencyException.ConcurrencyErrorType retryOnErrorType = ~ConcurrencyException.ConcurrencyErrorType.None, TimeSpan? maxWaitTime = null)
        {
            // The default budget is 45 seconds. The budget is only checked after a sleep, so one
            // last attempt can finish after the limit.
            var allowedWaitTime = maxWaitTime ?? TimeSpan.FromSeconds(45);
            // The budget must be more than 10 ms. Smaller values are rejected before any work
            // runs.
            Guard.IsGreaterThan(allowedWaitTime.TotalMilliseconds, 10, nameof(maxWaitTime));
            var start = DateTime.UtcNow;

            var retryCount = 0;
            Exception unhandled;
            while (true)
            {
                try
                {
                    doWork();
                    Log.Debug("DoWorkWithRetryAroundConcurrency method exit.");
                    return;
                }
                catch (ConcurrencyException cex)
                {
                    // The default, ~None, sets every flag, so every error type is retried unless
                    // the caller narrows the set. Error types without a matching flag are rethrown
                    // immediately.
                    if (!retryOnErrorType.HasFlag(cex.ErrorType))
                    {
                        throw;
                    }

                    var delta = DateTime.UtcNow.Subtract(start);
                    Log.Info($"DoWorkWithRetryAroundConcurrency: ConcurrencyException. RetryCount:{retryCount} ElapsedTime:{delta}", cex);
                    unhandled = cex;
                    retryCount++;
                }

                // The random 125–850 ms pause spreads out parallel retries so they collide less.
                Thread.Sleep(GetRandomTimeToSleepWait());

                //Evaluate if maximum time has elapsed, if so, exit the retry:
                if (DateTime.UtcNow.Subtract(start) >= allowedWaitTime) break;
            }

            // The last ConcurrencyException is rethrown with its original stack trace once the
            // time budget is used up.
            ExceptionDispatchInfo.Capture(unhandled).Throw();
        }

        /// <summary>
        /// Responsible for performing work that involves a time consuming slim lock around a managed object (usually something with an unmanaged resource) and specically since it is a runtime
        /// interrupt and slim lock that this method can use <see cref="ExceptionDispatchInfo"/> to ignorantly move after throwing <see cref="ConcurrencyException"/> instances internal stack trace 
        /// to the throw location (usefull for diagnostics).
        /// </summary>
        /// <param name="generateTaskFunction">The deferred managed code that should perform the operation(s) of interest; if a <see cref="ConcurrencyException"/> occurs within then the call will catch and retry repeatedly.
        /// Else if another exception other, such as an <see cref="OperationCanceledException"/> occurs this method will stop and generally rethrow it to the caller.</param>
        /// <param name="cancellationToken">Since the semantics of the retry exception handling catches <see cref="OperationCanceledException"/> and rethrows them
        /// we need a way for these methods to support our cancellation behavior.</param>
        /// <param name="retryOnErrorType">Flags providing the error type to also retry on.</param>
        /// <param name="maxWaitTime">Optional duration to run operations.  Defaults to 45 seconds if not specified.</param>
        protected Task DoWorkWithRetryAroundConcurrencyAsync([NotNull] Func<Task> generateTaskFunction, CancellationToken cancellationToken, ConcurrencyException.ConcurrencyErrorType retryOnErrorType = ~ConcurrencyException.ConcurrencyErrorType.None, TimeSpan? maxWaitTime = null)
        {
            // Wrapping the work as Task<bool> lets the void-returning variant share the generic
            // retry loop.
            async Task<bool> WrappedAsyncFunction()
            {
                await generateTaskFunction();
                return true;
            }

            return DoWorkWithRetryAroundConcurrencyAsync<bool>(WrappedAsyncFunction, cancellationToken, retryOnErrorType, maxWaitTime);
        }

        /// <summary>
        /// Responsible for performing work that involves a time consuming slim lock around a managed object (usually something with an unmanaged resource) and specically since it is a runtime
        /// interrupt and slim lock that this method can use <see cref="ExceptionDispatchInfo"/> to ignorantly move after throwing <see cref="ConcurrencyException"/> instances internal stack trace 
        /// to the throw location (usefull for diagnostics).
        /// </summary>
        /// <typeparam name="TResult">The type of object returned after successfully completing the work.</typeparam>
        /// <param name="generateTaskFunction">The deferred managed code that should perform the operation(s) of interest; if a <see cref="ConcurrencyException"/> occurs within then the call will catch and retry repeatedly.
        /// Else if another exception other, such as an <see cref="OperationCanceledException"/> occurs this method will stop and generally rethrow it to the caller.</param>
        /// <param name="cancellationToken">Since the semantics of the retry exception handling catches <see cref="OperationCanceledException"/> and rethrows them
        /// we need a way for these methods to support our cancellation behavior.</param>
        /// <param name="retryOnErrorType">Flags providing the error type to also retry on.</param>
        /// <param name="maxWaitTime">Optional duration to run operations.  Defaults to 45 seconds if not specified.</param>
        protected async Task<TResult> DoWorkWithRetryAroundConcurrencyAsync<TResult>([NotNull] Func<Task<TResult>> generateTaskFunction, CancellationToken cancellationToken, ConcurrencyException.ConcurrencyErrorType retryOnErrorType = ~ConcurrencyException.ConcurrencyErrorType.None, TimeSpan? maxWaitTime = null)
        {
            var allowedWaitTime = maxWaitTime ?? TimeSpan.FromSeconds(45);
            Guard.IsGreaterThan(allowedWaitTime.TotalMilliseconds, 10, nameof(maxWaitTime));

            var start = DateTime.UtcNow;
            var retryCount = 0;
            Exception unhandledException;
            while (true)
            {
                try
                {
                    var result = await generateTaskFunction();
                    Log.Debug("DoWorkWithRetryAroundConcurrencyAsync method exit.");
                    return result;
                }
                catch (ConcurrencyException cex)
                {
                    if (!retryOnErrorType.HasFlag(cex.ErrorType))
                    {
                        throw;
                    }

                    var delta = DateTime.UtcNow.Subtract(start);
                    Log.Info($"DoWorkWithRetryAroundConcurrencyAsync: ConcurrencyException. RetryCount:{retryCount} ElapsedTime:{delta}", cex);
                    unhandledException = cex;
                    retryCount++;
                }

                // A cancellation during the pause ends the loop without another attempt. The
                // cancellation exception is then rethrown instead of the ConcurrencyException.
                var cancelled = false;
                try
                {
                    // Checking the token before the delay means an already cancelled token fails
                    // without any wait.
                    cancellationToken.ThrowIfCancellationRequested();
                    await DelayWhileMonitoringCancellationTokenAsync(GetRandomTimeToSleepWait(), cancellationToken);
                }
                catch (Exception ex)
                {
                    // Only cancellation is turned into a normal exit. Any other failure during the
                    // delay escapes immediately.
                    if (ex.IsOperationCanceledException())
                    {
                        cancelled = true;
                        unhandledException = ex;
                    }
                    else
                    {
                        throw;
                    }
                }

                //Evaluate if maximum time has elapsed, or we got a cancellation:
                if (DateTime.UtcNow.Subtract(start) >= allowedWaitTime ||
                    cancelled)
                {
                    // Both the timeout path and the cancellation path log a warning and then
                    // rethrow the last recorded exception.
                    Log.Warn($"DoWorkWithRetryAroundConcurrencyAsync: Failed to finish work before elapsed time or cancellation token. RetryCount:{retryCount} ElapsedTime:{DateTime.UtcNow.Subtract(start)}\r\n", unhandledException);
                    ExceptionDispatchInfo.Capture(unhandledException).Throw();
                    return default; //This code will not be reached if exception info capture is working correctly.
                }
            }
        }

        /// <summary>
        /// Gets a random amount of time to sleep used to enable low collision (or at least somewhat random across parallel operations) locking behavior.
        /// </summary>
        /// <returns>Amount of time in milliseconds to sleep.</returns>
        protected int GetRandomTimeToSleepWait(int minValue = 125, int maxValue = 851)
        {
            int randomNumber;
            lock (m_Padlock)
            {
                if (m_EntropyGenerator == null) m_EntropyGenerator = new Random();
                // Random.Next excludes the upper bound, so the defaults give 125 to 850 ms.
                randomNumber = m_EntropyGenerator.Next(minValue, maxValue);
            }

            return randomNumber;
        }

        /// <summary>
        /// Checks for cancellation token status in a responsive polling loop.
        /// </summary>
        /// <param name="delayMilliseconds">Specify the amount of time to delay checking for cancellation.</param>
        /// <param name="cancellationToken">The applicable token for checking for cancellation.</param>
        /// <returns>A task to await.</returns>
        protected static async Task DelayWhileMonitoringCancellationTokenAsync(int delayMilliseconds, CancellationToken cancellationToken)
        {
            // A non-positive delay is rejected.
            Guard.IsGreaterThan(delayMilliseconds, 0, nameof(delayMilliseconds));
            //Normally you would just await a single Task.Delay with the cancellation token.
            //This has an issue, if the delay is something like 10000ms, the application 
            //shutdown/reload is going to hang because the delay task holds open a timer for the full duration.
            //No good so instead we do something more like the following:  

            //If the delay is really small, just do the same thing and accept the delays in shutdown:
            //Split the delay into chunks and check for cancellation:
            if (delayMilliseconds < 250)
            {
                // Delays under 250 ms are awaited in one call. The cost is that cancellation waits
                // at most that long.
                await Task.Delay(delayMilliseconds, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                return;
            }

            //Measure and break apart so as long as the token is alive. If the Delay ends early 
            //some corner OS case with clock or hardware tick drifts then go ahead and leave:
            var lastCheck = DateTime.UtcNow;
            // The remaining time is recomputed from the clock on each pass. For example, 300 ms is
            // waited as about six 50 ms slices, and the last slice is shortened to whatever
            // remains.
            var difference = delayMilliseconds;
            do
            {
                // Each wait is capped at 50 ms, so a cancellation is noticed within roughly one
                // slice.
                await Task.Delay(difference >= 50 ? 50 : difference, cancellationToken); //These units are in milliseconds.
                // Using elapsed wall time, not a count of slices, stops timer overshoot from
                // lengthening the total delay.
                difference = (int) (delayMilliseconds - DateTime.UtcNow.Subtract(lastCheck).TotalMilliseconds);
                cancellationToken.ThrowIfCancellationRequested();
            } while (difference > 0);

            //If we made it here, then we are done with the delay period ans nothing requested a cancellation:
        }

        /// <summary>
        /// Safely disposes of the object if it is not set to null.
        /// </summary>
        /// <param name="toDispose">The item to dispose.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="formatArg1">Optional first format argument.</param>
        /// <param name="formatArg2">Optional second format argument.</param>
        /// <param name="formatArg3">Optional three format argument.</param>
        /// <param name="formatArg4">Optional four format argument.</param>
        [StringFormatMethod(nameof(itemName))]
        protected void SafeDispose(
            [CanBeNull] IDisposable toDispose, [CanBeNull] string itemName, object formatArg1 = null, object formatArg2 = null, object formatArg3 = null, object formatArg4 = null)
        {
            DisposableHelper.SafeDispose(Log, toDispose, itemName, formatArg1, formatArg2, formatArg3, formatArg4);
        }

        /// <summary>
        /// Prevents garbage collection by removing all attached event listeners using the provided <paramref name="removeAction"/> method with the given <paramref name="handler"/> instance.
        /// </summary>
        /// <param name="handler">Event handler to remove all attachments for.</param>
        /// <param name="handlerName">Name of the event handler.</param>
        /// <param name="removeAction">Action to remove paths to the garbage collection root by detaching a given handle per all invocation list methods.</param>
        protected void RemoveEventHandlerListeners([CanBeNull] EventHandler<EventArgs> handler, [CanBeNull] string handlerName,
            [NotNull] Action<EventHandler<EventArgs>> removeAction)
        {
            DisposableHelper.RemoveEventHandlerListeners(Log, handler, handlerName, removeAction);
        }
            
        /// <summary>
        /// Prevents garbage collection by removing all attached event listeners using the provided <paramref name="removeAction"/> method with the given <paramref name="handler"/> instance.
        /// </summary>
        /// <param name="handler">Event handler to remove all attachments for.</param>
        /// <param name="handlerName">Name of the event handler.</param>
        /// <param name="removeAction">Action to remove paths to the garbage collection root by detaching a given handle per all invocation list methods.</param>
        protected void RemoveEventHandlerListeners<TEventArgs>([CanBeNull] EventHandler<TEventArgs> handler, [CanBeNull] string handlerName,
            [NotNull] Action<EventHandler<TEventArgs>> removeAction)
        {
            DisposableHelper.RemoveEventHandlerListeners(Log, handler, handlerName, removeAction);
        }

        /// <summary>
        /// Responsible for safely awaiting an async operation when all you care about is whether the operation completed or did not.
        /// </summary>
        /// <param name="taskToAwait">Task to await. This can be null in which case nothing is done.</param>
        /// <param name="taskName">Name of the task (for logging purposes only).</param>
        /// <returns>Returns a task that represents the await operation that does not throw an exception on error.</returns>
        protected async Task SafeAwaitPendingTask([CanBeNull] Task taskToAwait, string taskName)
        {
            // A null task counts as already complete, so nothing is awaited or logged.
            if (taskToAwait == null) return;
            try
            {
                // Any failure of the awaited task is logged and swallowed, so callers cannot use
                // this method to detect an error.
                await taskToAwait;
            }
            catch (Exception e)
            {
                //Recover and do not throw. This is used for applications that are almost going to be terminating but may still
                //do some cleanup, failures must be handled carefully.
                Log.Error("Failed to await a pending task. Name=" + (taskName ?? "Unknown") + "\r\n", e);
            }
        }
            
        #endregion

        #region Properties

        /// <summary>
        /// Indicates the runtime log instance for use more standard and friendlier logging methods.
        /// </summary>
        [NotNull]
        protected abstract ILog Log { get; }

        #endregion
    }
}
