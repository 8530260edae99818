using System;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Threading
{
    /// <summary>
    /// Service class for performing basic threaded worker operations. It takes the needed boiler plate code out of more complex worker classes.
    /// </summary>
    public abstract class BaseWorkerImplementation
    {
        #region Methods 

        /// <summary>
        /// Performs the asynchronous work to complete.
        /// </summary>
        /// <returns>A task that represents the asynchronous worker operation.</returns>
        protected abstract Task WorkerThreadMethodAsync();

        /// <summary>
        /// Indicates to the system whether the worker thread should be a background thread or not.  Background threads do not
        /// prevent a central application terminate operation from taking place, foreground threads do.  Defaults to false.
        /// </summary>
        protected virtual bool IsBackgroundWorker => false;

        /// <summary>
        /// Starts a new worker thread that runs the implemented <see cref="WorkerThreadMethodAsync"/> method as a synchronous operation.
        /// </summary>
        /// <returns>The started thread.</returns>
        public Thread StartWorkerThread()
        {
            // The thread runs the non-generic entry point. The background flag must be set before
            // Start, because the property cannot be changed afterwards.
            var thread = new Thread(WorkerThreadMethod)
            {
                IsBackground = IsBackgroundWorker
            };

            // The thread is already running when it is returned, so callers must not call Start on
            // it again.
            thread.Start();

            return thread;
        }

        /// <summary>
        /// Starts a new worker thread using the passed function.
        /// </summary>
        /// <param name="workerAsyncFunction">An anonymous function that is the operation to do on the worker thread.</param>
        /// <returns>The started thread.</returns>
        public static Thread StartWorkerThread([NotNull] Func<Task> workerAsyncFunction)
        {
            // The static overloads wrap the delegate in a private worker, so callers do not need
            // to derive a class.
            var worker = new SimpleWorker(workerAsyncFunction);

            return worker.StartWorkerThread();
        }

        /// <summary>
        /// Starts a new worker thread with the given value passed for any needed consumption by <paramref name="workerAsyncFunction"/>>.
        /// </summary>
        /// <typeparam name="TValue">Type to pass to the async operation.</typeparam>
        /// <param name="workerAsyncFunction">An anonymous function to be called as the worker function.</param>
        /// <param name="value">A value to pass to and that can be consumed by <paramref name="workerAsyncFunction"/>.</param>
        /// <returns>The started worker thread.</returns>
        public static Thread StartWorkerThread<TValue>([NotNull] Func<TValue, Task> workerAsyncFunction, TValue value)
        {
            var worker = new SimpleWorker<TValue>(workerAsyncFunction, value);

            return worker.StartWorkerThread();
        }

        /// <summary>
        /// Starts a new background worker thread that runs the provided <paramref name="workerAsyncFunction"/> method repeatedly until the application is terminated, potentially running asynchronously to other workflow related to the 
        /// main CPU bound thread of execution.
        /// </summary>
        /// <param name="workerAsyncFunction">An anonymous function that is the operation to do on the worker thread repeatedly.</param>
        /// <returns>The started thread.</returns>
        public static Thread StartBackgroundWorkerThread([NotNull] Func<Task> workerAsyncFunction)
        {
            // This is the same as StartWorkerThread except that the thread is a background thread,
            // so it does not keep the process alive at shutdown.
            var worker = new SimpleWorker(workerAsyncFunction, isBackgroundWorker: true);

            return worker.StartWorkerThread();
        }

        /// <summary>
        /// Starts a new background worker thread with the given value passed for any needed consumption by <paramref name="workerAsyncFunction"/>>.
        /// </summary>
        /// <typeparam name="TValue">Type to pass to the async operation.</typeparam>
        /// <param name="workerAsyncFunction">An anonymous function that is the operation to do on the worker thread repeatedly.</param>
        /// <param name="value">A value to pass to and that can be consumed by <paramref name="workerAsyncFunction"/>.</param>
        /// <returns>The started worker thread.</returns>
        public static Thread StartBackgroundWorkerThread<TValue>([NotNull] Func<TValue, Task> workerAsyncFunction, TValue value)
        {
            var worker = new SimpleWorker<TValue>(workerAsyncFunction, value, true);

            return worker.StartWorkerThread();
        }

        /// <summary>
        /// Because this method is async void, the dedicated thread only runs until the first await
        /// that does not complete synchronously. The rest continues on whatever context resumes it,
        /// and any exception that escapes is raised there, not back to the starter.
        /// </summary>
        private async void WorkerThreadMethod()
        {
            try
            {
                await WorkerThreadMethodAsync();
            }
            catch (Exception ex)
            {
                //Capture any AggregateException and throw the first exception in the list so tht the stack trace
                //information is cleaner and does not include the AggregateException stack trace.  As of now we don't
                //ever expect AggregateExceptions with multiple inner exceptions to be thrown here:
                if (ex is AggregateException aggregateEx && aggregateEx.InnerExceptions.Count == 1)
                {
                    // The single inner exception is rethrown with its original stack trace, so the
                    // following throw runs only for other exceptions.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo
                        .Capture(aggregateEx.InnerExceptions[0]).Throw();
                }

                // A plain throw keeps the original stack trace for everything not unwrapped above.
                throw;
            }
        }
            
        #endregion

        #region Private Classes

        /// <summary>
        /// Responsible for running passed anonymous functions as worker thread functions that do not accept any values. 
        /// This is basically a wrapper around <see cref="BaseWorkerImplementation"/>.
        /// </summary>
        private class SimpleWorker : BaseWorkerImplementation
        {
            private readonly Func<Task> m_WorkerAsyncFunction;

            /// <summary>
            /// Initializes the worker instance.
            /// </summary>
            /// <param name="workerAsyncFunction">A function that returns a <see cref="Task"/> to await.</param>
            /// <param name="isBackgroundWorker">If set to true, then the worker run as a background worker thread that is not added to OS foreground thread list - it has a lower priority and won't be the last thread
            /// to keep the application alive. If set to false, then the worker will run in the foreground and keep the application alive until it stops.</param>
            public SimpleWorker([NotNull] Func<Task> workerAsyncFunction, bool isBackgroundWorker = false)
            {
                m_WorkerAsyncFunction = workerAsyncFunction;
                // The value is stored through the get-only override, so each instance keeps the
                // background setting it was created with.
                IsBackgroundWorker = isBackgroundWorker;
            }

            /// <summary>
            /// Indicates to the system whether the worker thread should be a background thread or not.  Background threads do not
            /// prevent a central application terminate operation from taking place, foreground threads do. Derived from the <see cref="BaseWorkerImplementation"/> class.
            /// </summary>
            protected override bool IsBackgroundWorker { get; }

            /// <summary>
            /// Performs the asynchronous work to complete.  In this method, the worker should call the provided <see cref="m_WorkerAsyncFunction"/> and return the task.
            /// </summary>
            /// <returns>A task that represents the asynchronous worker operation.</returns>
            protected override Task WorkerThreadMethodAsync() => m_WorkerAsyncFunction();
        }

        /// <summary>
        /// Responsible for running passed anonymous functions as worker thread functions that do accept a typed value generic parameter.
        /// This is basically a wrapper around <see cref="BaseWorkerImplementation"/>.
        /// </summary>
        private class SimpleWorker<TValue> : BaseWorkerImplementation
        {
            private readonly Func<TValue, Task> m_WorkerAsyncFunction;
            private readonly TValue m_Value;

            /// <summary>
            /// Initializes the worker instance.
            /// </summary>
            /// <param name="workerAsyncFunction">A function that returns a <see cref="Task"/> to await and that passes a typed value that is needed by the handling code.</param>
            /// <param name="value">The typed value that needs passed to the target handling code that invokes it.</param>
            /// <param name="isBackgroundWorker">If set to true, then the worker run as a background worker thread that is not added to OS foreground thread list - it has a lower priority and won't be the last thread
            /// to keep the application alive. If set to false, then the worker will run in the foreground and keep the application alive until it stops.</param>
            public SimpleWorker([NotNull] Func<TValue, Task> workerAsyncFunction, TValue value, bool isBackgroundWorker = false)
            {
                m_WorkerAsyncFunction = workerAsyncFunction;
                m_Value = value;
                // The value is captured once at construction and passed unchanged on the single
                // call to the function.
                IsBackgroundWorker = isBackgroundWorker;
            }

            /// <summary>
            /// Indicates to the system whether the worker thread should be a background thread or not.  Background threads do not
            /// prevent a central application terminate operation from taking place, foreground threads do. Derived from the <see cref="BaseWorkerImplementation"/> class.
            /// </summary>
            protected override bool IsBackgroundWorker { get; }

            /// <summary>
            /// Performs the asynchronous work to complete.  In this method, the worker should call the provided <see cref="m_WorkerAsyncFunction"/> and return the task.
            /// </summary>
            /// <returns>A task that represents the asynchronous worker operation.</returns>
            protected override Task WorkerThreadMethodAsync() => m_WorkerAsyncFunction(m_Value);
        }
            
        #endregion
    }
}
