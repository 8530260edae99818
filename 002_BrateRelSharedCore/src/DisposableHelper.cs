using System;
using System.Runtime.CompilerServices;
using System.Threading;
using BrateRel.Shared.Core.Attributes;
using log4net;

namespace BrateRel.Shared.Core
{
    /// <summary>
    /// Any methods relating to the various means of performing potentially safe disposal of objects
    /// </summary>
    public static class DisposableHelper
    {
        /// <summary>
        /// Disposes of <paramref name="toDispose"/> catching ALL exceptions.
        /// Generally, this is used when a member data item is disposed and you are certain no threads are using that member data item.
        /// For example, a disposal of objects that were created in the constructor.
        /// </summary>
        /// <param name="logger">Logger to write any exceptions to</param>
        /// <param name="toDispose">Object that will be disposed</param>
        /// <param name="itemName">Name of the item being disposed (for logging purposes)</param>
        /// <param name="formatArg1">format argument 1</param>
        /// <param name="formatArg2">format argument 2</param>
        /// <param name="formatArg3">format argument 3</param>
        /// <param name="formatArg4">format argument 4</param>
        /// <param name="caller">Implicitly collects calling member</param>
        /// <param name="callerSourceFile">Implicitly collects calling file</param>
        /// <param name="callerLine">Implicitly collects calling line</param>
        [StringFormatMethod("itemName")]
        public static void SafeDispose([NotNull] this ILog logger,
                                       [CanBeNull] IDisposable toDispose,
                                       [CanBeNull] string itemName = null,
                                       object formatArg1 = null,
                                       object formatArg2 = null,
                                       object formatArg3 = null,
                                       object formatArg4 = null,
                                       [CallerMemberName] string caller = null,
                                       [CallerFilePath] string callerSourceFile = null,
                                       [CallerLineNumber] int callerLine = -1)
        {
            // A null item is treated as already disposed, so callers can pass fields that were
            // never created without checking first.
            if (toDispose == null)
            {
                return;
            }

            // Every exception from Dispose is caught and only logged, so one failing item cannot
            // stop the caller's own disposal from continuing.
            try
            {
                toDispose.Dispose();
            }
            catch (Exception e)
            {
                // The message is only built on failure, so the formatting cost is never paid on
                // the normal path.
                if (string.IsNullOrWhiteSpace(itemName))
                {
                    itemName = "Failed to dispose of: Unknown";
                }
                else if (formatArg1 != null ||
                         formatArg2 != null ||
                         formatArg3 != null ||
                         formatArg4 != null)
                {
                    // The item name is used as a format string only when at least one argument is
                    // non-null; with all four null it is logged as plain text instead.
                    itemName = string.Format(itemName, formatArg1, formatArg2, formatArg3, formatArg4);
                }
                else
                {
                    //Provided item name is a raw string
                    itemName = $"Failed to dispose of:{itemName}";
                }

                // The caller values come from the compiler attributes, so the log points at the
                // call site rather than at this helper.
                string logMessage = $"{itemName} - Caller: {caller} at {callerSourceFile} line {callerLine}\r\n";

                // Logged at Info rather than Error, since a failed disposal here is treated as
                // non-fatal.
                logger.Info(logMessage, e);
            }
        }

        /// <summary>
        /// Able to remove all invocation listeners on an event handler (a general helper to a fairly specific use case)
        /// </summary>
        public static void RemoveEventHandlerListeners<TEventArgs>([NotNull] ILog logger,
                                                                   [CanBeNull] EventHandler<TEventArgs> handler,
                                                                   [CanBeNull] string handlerName,
                                                                   [NotNull] Action<EventHandler<TEventArgs>> removeAction,
                                                                   [CallerMemberName] string caller = null,
                                                                   [CallerFilePath] string callerSourceFile = null,
                                                                   [CallerLineNumber] int callerLine = -1)
        {
            try
            {
                // A null handler yields a null list, which the empty check below skips.
                var invocationList = handler?.GetInvocationList();

                if (!invocationList.IsNullOrEmpty())
                {
                    // The invocation list is a snapshot taken before any removal, so removing each
                    // listener does not change what is being iterated.
                    foreach (EventHandler<TEventArgs> eventHandler in invocationList)
                    {
                        // The caller supplies the removal, typically "x => Event -= x", because
                        // only the owner can detach from its event.
                        removeAction(eventHandler);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops the loop, so listeners after the failing one stay attached.
                if (string.IsNullOrWhiteSpace(handlerName))
                {
                    handlerName = "Unknown";
                }

                logger.Error($"Failed to remove all listeners on an event handler:{handlerName} - Caller: {caller} at {callerSourceFile} line {callerLine}\r\n",
                             e);
            }
        }

        /// <summary>
        /// Same as the generic overload, for the non-generic EventHandler.
        /// </summary>
        public static void RemoveEventHandlerListeners([NotNull] ILog logger,
                                                       [CanBeNull] EventHandler handler,
                                                       [CanBeNull] string handlerName,
                                                       [NotNull] Action<EventHandler> removeAction,
                                                       [CallerMemberName] string caller = null,
                                                       [CallerFilePath] string callerSourceFile = null,
                                                       [CallerLineNumber] int callerLine = -1)
        {
            try
            {
                var invocationList = handler?.GetInvocationList();

                if (!invocationList.IsNullOrEmpty())
                {
                    foreach (EventHandler eventHandler in invocationList)
                    {
                        removeAction(eventHandler);
                    }
                }
            }
            catch (Exception e)
            {
                if (string.IsNullOrWhiteSpace(handlerName))
                {
                    handlerName = "Unknown";
                }

                logger.Error($"Failed to remove all listeners on an event handler:{handlerName} - Caller: {caller} at {callerSourceFile} line {callerLine}\r\n",
                             e);
            }
        }

        /// <summary>
        /// I can't stress enough, that thread.Abort should be removed from the code if ever possible as soon as possible...
        /// </summary>
        public static void TryJoinThreadSafe([NotNull] ILog logger,
                                             [CanBeNull] Thread threadToJoin,
                                             string threadName,
                                             int maxDelayMilliseconds = 350)
        {
            // A null or finished thread needs no join, and returns before any logging.
            if (threadToJoin == null || !threadToJoin.IsAlive)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(threadName))
            {
                threadName = "Unknown";
            }

            // Timeouts below 10 ms are raised to 10, so a zero or negative value still gives the
            // thread a brief chance to finish.
            if (maxDelayMilliseconds < 10)
            {
                maxDelayMilliseconds = 10;
            }

            try
            {
                if (!threadToJoin.Join(maxDelayMilliseconds))
                {
                    logger.InfoFormat("Failed to join thread:'{0}' within {1} ms.  Aborting thread.", threadName, maxDelayMilliseconds);
                    // Abort runs only after the timed join fails; on platforms where Thread.Abort
                    // throws, the catch below logs that instead.
                    threadToJoin.Abort();
                }
            }
            catch (Exception e)
            {
                // Any exception from Join or Abort is logged and not rethrown.
                logger.Error($"Failed to join thread:'{threadName}' - unhandled exception.\r\n",
                             e);
            }
        }
    }
}
