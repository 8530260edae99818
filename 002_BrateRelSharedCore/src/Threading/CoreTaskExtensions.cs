/*
 * Helpers for running groups of tasks. GetSingleResultAsync takes results as the tasks finish and
 * stops at the first one that is not default. RunManyAsync runs a collection through an async
 * delegate with at most maxCount calls in flight. Each finished item goes to a callback together
 * with its exception, and nothing is rethrown. Both RunManyAsync overloads use the same loop: fill
 * the processing queue from an input queue, await any task, report the finished ones, then put the
 * unfinished ones back in their original order. Callbacks are invoked one at a time from the
 * awaiting method, never concurrently.
 */
using BrateRel.Shared.Core.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BrateRel.Shared.Core.Threading;

public static class CoreTaskExtensions
{
    #region To Be Observed
    #region GetSingleResultAsync
    /// <summary>
    /// Awaits the tasks in the order they complete and returns the first result that differs from
    /// default(T), cancelling the given source first. An empty sequence, or one where every result
    /// is default, returns default and leaves the source uncancelled. Reading Result on a faulted
    /// task throws, so a failure that arrives before a useful result propagates out.
    /// </summary>
    public static async Task<T> GetSingleResultAsync<T>(this IEnumerable<Task<T>> tasks, CancellationTokenSource cancellationTokenSource)
    {
        // The reference-equality set makes the same task instance listed twice count once. It also
        // lets the finished task be removed exactly.
        HashSet<Task<T>> taskSet = new(tasks, ObjectReferenceEqualityComparer<object>.Instance);

        while (taskSet.Count != 0)
        {
            Task<T> task = await Task.WhenAny(taskSet);
            Guard.IsTrue(taskSet.Remove(task), "Finished task somehow not in task set");
            if (!Equals(task.Result, default(T)))
            {
                cancellationTokenSource.Cancel();
                return task.Result;
            }
        }

        return default!;
    }
    #endregion
    #endregion

    #region RunManyAsync
    /// <summary>
    /// Same as the overload below with no cancellation.
    /// </summary>
    public static Task RunManyAsync<TInput>(this ICollection<TInput> items, Func<TInput, Task> inputToFunctionMethod, Action<TInput, Exception?> postResultProcessMethod, int maxCount)
        => RunManyAsync(items, inputToFunctionMethod, postResultProcessMethod, maxCount, CancellationToken.None);

    /// <summary>
    /// Each item's exception, or null on success, goes to postResultProcessMethod instead of being
    /// thrown. Only cancellation of the token escapes, as OperationCanceledException, and tasks
    /// already started are then left unawaited.
    /// </summary>
    public static async Task RunManyAsync<TInput>(this ICollection<TInput> items, Func<TInput, Task> inputToFunctionMethod, Action<TInput, Exception?> postResultProcessMethod, int maxCount, CancellationToken cancellationToken)
    {
        if (items.IsNullOrEmpty())
        {
            return;
        }

        // This check runs before the small-collection branch, so maxCount must pass it even for
        // one or two items.
        Guard.IsGreaterThan(maxCount, 2);
        Guard.IsNotNull(inputToFunctionMethod);
        Guard.IsNotNull(postResultProcessMethod);

        cancellationToken.ThrowIfCancellationRequested();

        // One or two items are run one after another on the calling flow, without Task.Run.
        if (items.Count == 1 || items.Count == 2)
        {
            foreach (TInput inputValue in items)
            {
                Exception? innerException = null;

                try
                {
                    await inputToFunctionMethod.Invoke(inputValue);
                }
                catch (Exception exception)
                {
                    innerException = exception;
                }

                postResultProcessMethod.Invoke(inputValue, innerException);
            }

            return;
        }

        Queue<TInput> inputQueue = new(items);
        Queue<RunManySimpleData<TInput>> processingQueue = new(maxCount);
        Queue<RunManySimpleData<TInput>> tempQueue = new(maxCount);

        while (inputQueue.Count > 0 ||
               processingQueue.Count > 0)
        {
            // Tops up the running set. For example, with five items and maxCount 3, A, B and C
            // start here. D starts on a later pass, once one of them has finished.
            while (processingQueue.Count < maxCount && inputQueue.Count > 0)
            {
                TInput inputItem = inputQueue.Dequeue();
                Task inputTask = Task.Run(() => inputToFunctionMethod.Invoke(inputItem), cancellationToken);
                processingQueue.Enqueue(new RunManySimpleData<TInput>(inputItem, inputTask));

                cancellationToken.ThrowIfCancellationRequested();
            }

            // The result of WhenAny is discarded, because the scan below finds every task that has
            // finished by now, which may be more than one.
            _ = await Task.WhenAny(processingQueue.Select(x => x.InputTask));

            cancellationToken.ThrowIfCancellationRequested();

            while (processingQueue.Count > 0)
            {
                RunManySimpleData<TInput> runManyData = processingQueue.Dequeue();
                Task fromFunction = runManyData.InputTask;

                // A task in any final state is reported. Awaiting it below rethrows its exception
                // so that the exception can be captured.
                if (fromFunction.IsCompleted ||
                    fromFunction.IsFaulted ||
                    fromFunction.IsCanceled)
                {
                    Exception? innerException = null;

                    try
                    {
                        await fromFunction;
                    }
                    catch (Exception exception)
                    {
                        innerException = exception;
                    }

                    TInput inputValue = runManyData.InputValue;
                    postResultProcessMethod.Invoke(inputValue, innerException);
                }
                else
                {
                    // Unfinished entries wait in tempQueue so this loop can drain processingQueue
                    // completely. They are moved back afterwards in their original order.
                    tempQueue.Enqueue(runManyData);
                }

                cancellationToken.ThrowIfCancellationRequested();
            }

            while (tempQueue.Count > 0)
            {
                processingQueue.Enqueue(tempQueue.Dequeue());
            }
        }
    }
    /// <summary>
    /// Pairs an input with the task running it, so the callback gets the original item. The task is
    /// excluded from Json.NET serialization.
    /// </summary>
    private class RunManySimpleData<TInput> : BaseModel
    {
        public RunManySimpleData(TInput input, Task inputTask)
        {
            InputValue = input;
            InputTask = inputTask;
        }

        public TInput InputValue { get; }

        [JsonIgnore]
        public Task InputTask { get; }
    }

    /// <summary>
    /// Same as the overload below with no cancellation.
    /// </summary>
    public static Task RunManyAsync<TInput, TResult>(this ICollection<TInput> items, Func<TInput, Task<TResult>> inputToFunctionMethod, Action<TInput, TResult, Exception?> postResultProcessMethod, int maxCount)
        => RunManyAsync(items, inputToFunctionMethod, postResultProcessMethod, maxCount, CancellationToken.None);

    /// <summary>
    /// Result-returning form of the loop above. When the delegate fails, the callback receives
    /// default(TResult) along with the exception.
    /// </summary>
    public static async Task RunManyAsync<TInput, TResult>(this ICollection<TInput> items, Func<TInput, Task<TResult>> inputToFunctionMethod, Action<TInput, TResult, Exception?> postResultProcessMethod, int maxCount, CancellationToken cancellationToken)
    {
        if (items.IsNullOrEmpty())
        {
            return;
        }

        Guard.IsGreaterThan(maxCount, 2);
        Guard.IsNotNull(inputToFunctionMethod);
        Guard.IsNotNull(postResultProcessMethod);

        cancellationToken.ThrowIfCancellationRequested();

        if (items.Count == 1 || items.Count == 2)
        {
            foreach (TInput inputValue in items)
            {
                TResult result = default!;
                Exception? innerException = null;

                try
                {
                    result = await inputToFunctionMethod.Invoke(inputValue);
                }
                catch (Exception exception)
                {
                    innerException = exception;
                }

                postResultProcessMethod.Invoke(inputValue, result, innerException);
            }

            return;
        }

        Queue<TInput> inputQueue = new(items);
        Queue<RunManyData<TInput, TResult>> processingQueue = new(maxCount);
        Queue<RunManyData<TInput, TResult>> tempQueue = new(maxCount);

        while (inputQueue.Count > 0 ||
               processingQueue.Count > 0)
        {
            while (processingQueue.Count < maxCount && inputQueue.Count > 0)
            {
                TInput inputItem = inputQueue.Dequeue();
                Task<TResult> inputTask = Task.Run(() => inputToFunctionMethod.Invoke(inputItem), cancellationToken);
                processingQueue.Enqueue(new RunManyData<TInput, TResult>(inputItem, inputTask));

                cancellationToken.ThrowIfCancellationRequested();
            }

            _ = await Task.WhenAny(processingQueue.Select(x => x.InputTask));

            cancellationToken.ThrowIfCancellationRequested();

            while (processingQueue.Count > 0)
            {
                RunManyData<TInput, TResult> runManyData = processingQueue.Dequeue();
                Task<TResult> fromFunction = runManyData.InputTask;

                if (fromFunction.IsCompleted ||
                    fromFunction.IsFaulted ||
                    fromFunction.IsCanceled)
                {
                    TResult outputResults = default!;
                    Exception? innerException = null;

                    try
                    {
                        outputResults = await fromFunction;
                    }
                    catch (Exception exception)
                    {
                        innerException = exception;
                    }

                    TInput inputValue = runManyData.InputValue;
                    postResultProcessMethod.Invoke(inputValue, outputResults, innerException);
                }
                else
                {
                    tempQueue.Enqueue(runManyData);
                }

                cancellationToken.ThrowIfCancellationRequested();
            }

            while (tempQueue.Count > 0)
            {
                processingQueue.Enqueue(tempQueue.Dequeue());
            }
        }
    }
    /// <summary>
    /// Pairs an input with its result-producing task. The task is excluded from Json.NET
    /// serialization.
    /// </summary>
    private class RunManyData<TInput, TResult> : BaseModel
    {
        public RunManyData(TInput input, Task<TResult> inputTask)
        {
            InputValue = input;
            InputTask = inputTask;
        }

        public TInput InputValue { get; }

        [JsonIgnore]
        public Task<TResult> InputTask { get; }
    }
    #endregion
}
