/*
 * Non-reentrant lock built on one long field, where 1 means held and 0 means free, changed only by
 * compare-and-swap. GetLock tries an immediate swap first. If that fails, it spins, sleeping one
 * millisecond whenever the next spin would yield, and every 100th spin checks whether the maximum
 * wait has passed. Disposing the returned object swaps the field back to 0. Ownership is not
 * tracked, so a thread that calls GetLock while already holding the lock waits until the timeout.
 */
using System;
using System.Threading;
using BrateRel.Shared.Core.Exceptions;

namespace BrateRel.Shared.Core.Threading;

public class SpinWaitPadLock : BaseModel
{
    private const long HAS_LOCK_VALUE = 1;
    private const long RELEASE_LOCK_VALUE = 0;

    private readonly TimeSpan m_MaximumWaitTime;
    private long m_PadLockValue;

    public SpinWaitPadLock()
        : this(TimeSpan.FromMinutes(5))
    {
    }

    public SpinWaitPadLock(TimeSpan maximumWaitTime)
    {
        // The wait time must be positive; the parameterless constructor uses five minutes.
        Guard.IsGreaterThan(maximumWaitTime.TotalMilliseconds, 0D);

        m_MaximumWaitTime = maximumWaitTime;
        m_PadLockValue = RELEASE_LOCK_VALUE;
    }

    public IBrateRelDisposable GetLock()
    {
        if (Interlocked.CompareExchange(ref m_PadLockValue, HAS_LOCK_VALUE, RELEASE_LOCK_VALUE) == RELEASE_LOCK_VALUE)
        {
            return new TempLock(this);
        }

        DateTime startTime = DateTime.UtcNow;
        SpinWait spinWait = new();

        do
        {
            spinWait.SpinOnce();

            if (spinWait.NextSpinWillYield)
            {
                Thread.Sleep(1);
            }

            // Checking the clock only on every 100th spin keeps DateTime.UtcNow out of most
            // iterations. As a result, the timeout can be overshot by up to 100 spins.
            if (spinWait.Count % 100 == 0 &&
                DateTime.UtcNow.Subtract(startTime) > m_MaximumWaitTime)
            {
                throw new DeadLockException($"Unable to get a lock in the configured amount of time: {m_MaximumWaitTime}.");
            }
        } while (Interlocked.CompareExchange(ref m_PadLockValue, HAS_LOCK_VALUE, RELEASE_LOCK_VALUE) != RELEASE_LOCK_VALUE);

        return new TempLock(this);
    }

    /// <summary>
    /// Releasing when the field is not 1, for example after a second release, throws
    /// InvalidOperationException.
    /// </summary>
    private void ReleaseLock()
    {
        if (Interlocked.CompareExchange(ref m_PadLockValue, RELEASE_LOCK_VALUE, HAS_LOCK_VALUE) != HAS_LOCK_VALUE)
        {
            throw new InvalidOperationException("An attempt to release the lock was made before the lock was assigned.");
        }
    }

    private class TempLock : BaseDisposingModel
    {
        private readonly SpinWaitPadLock m_PadLock;

        public TempLock(SpinWaitPadLock wrappedInstance)
        {
            m_PadLock = wrappedInstance;
        }

        protected override void DisposeManagedResources()
        {
            m_PadLock.ReleaseLock();
        }
    }
}
