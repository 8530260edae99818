/*
 * Waits on a SemaphoreSlim in slices of at most 15 seconds until the total timeout is used up. For
 * example, 40 seconds becomes waits of 15, 15 and then 10. Both methods return true as soon as any
 * slice acquires the semaphore. A zero or negative timeout, including Timeout.InfiniteTimeSpan,
 * returns false without waiting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrateRel.Shared.Core.Threading;

public static class SemaphoreExtensions
{
    private static readonly TimeSpan s_WaitIncrement = TimeSpan.FromSeconds(15D);

    public static bool MultiWait(this SemaphoreSlim semaphore, TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        while (timeout > s_WaitIncrement)
        {
            if (semaphore.Wait(s_WaitIncrement, cancellationToken))
            {
                return true;
            }

            timeout -= s_WaitIncrement;
        }

        return timeout > TimeSpan.Zero && semaphore.Wait(timeout, cancellationToken);
    }

    public static async Task<bool> MultiWaitAsync(this SemaphoreSlim semaphore, TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        while (timeout > s_WaitIncrement)
        {
            if (await semaphore.WaitAsync(s_WaitIncrement, cancellationToken))
            {
                return true;
            }

            timeout -= s_WaitIncrement;
        }

        return timeout > TimeSpan.Zero && await semaphore.WaitAsync(timeout, cancellationToken);
    }
}
