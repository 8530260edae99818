/*
 * Tests threading helpers: a spin lock, reader-writer and semaphore locks, named semaphores,
 * bounded task runs, a counter, touchable wrappers and a latching flag. Each test makes its own
 * locks and objects. The one exception is the semaphore test, which uses the process-wide factory
 * instance and a fresh Guid as the name, so no other caller can share its semaphore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Counting;
using BrateRel.Shared.Core.Exceptions;
using BrateRel.Shared.Core.Threading;
using Xunit;

namespace LanvoTro.Tests.Core;

public class ThreadingTests
{
    /// <summary>
    /// Stores each message passed to TouchAsync, so a test can see which touches got through a
    /// wrapper.
    /// </summary>
    private sealed class Recorder : List<string>, ITouchable
    {
        public Task TouchAsync(string message = null) { Add(message); return Task.CompletedTask; }
    }

    [Fact]
    public void SpinWaitPadLock_throws_DeadLockException_while_held_and_frees_on_dispose()
    {
        // 30 ms is how long a second GetLock waits before it gives up with DeadLockException.
        var padLock = new SpinWaitPadLock(TimeSpan.FromMilliseconds(30));
        var held = padLock.GetLock();

        Assert.Throws<DeadLockException>(() => padLock.GetLock());
        held.Dispose();
        padLock.GetLock().Dispose();
    }

    [Fact]
    public async Task Locks_hold_until_disposed_and_time_out_while_held()
    {
        var rw = new ReaderWriterLockSlim();
        using (new ReadLock(rw))
        {
            Assert.True(rw.IsReadLockHeld);
            // A write lock cannot be taken while a read lock is held. The 50 ms token ends the
            // attempt, and the call returns null instead of a lock.
            Assert.Null(WriteLock.TryEnterWriteLock(rw, new CancellationTokenSource(50).Token));
        }
        using (new WriteLock(rw)) Assert.True(rw.IsWriteLockHeld);
        var semaphore = new SemaphoreSlim(1, 1);
        // The semaphore has one slot, so while held is kept, every later attempt in this test
        // fails, until held is disposed further down.
        var held = await WriteLock.EnterWriteLockAsync(semaphore, CancellationToken.None);

        // Confirms the using block above released the write lock.
        Assert.False(rw.IsWriteLockHeld);
        Assert.Null(await WriteLock.TryEnterWriteLockAsync(semaphore, 20, CancellationToken.None));
        Assert.False(WriteLock.TryEnterWriteLock(semaphore, new CancellationTokenSource(20).Token, out _));
        Assert.False(semaphore.MultiWait(TimeSpan.FromMilliseconds(20)));
        held.Dispose();
        Assert.True(semaphore.MultiWait(TimeSpan.FromMilliseconds(20)));
    }

    [Fact]
    public async Task SemaphoreSlimFactory_hands_out_one_semaphore_per_name()
    {
        var factory = SemaphoreSlimFactory.Instance;
        var name = Guid.NewGuid().ToString();
        var semaphore = factory.GetSemaphoreSlim(name);

        Assert.Same(semaphore, factory.GetSemaphoreSlim(name));
        using (await factory.GetSemaphoreSlimLockAsync(name)) Assert.Equal(0, semaphore.CurrentCount);
        Assert.Equal(1, semaphore.CurrentCount);
        Assert.Throws<ArgumentNullException>(() => factory.GetSemaphoreSlim(" "));
    }

    [Fact]
    public async Task Task_helpers_run_bounded_and_honour_cancellation()
    {
        int running = 0, peak = 0;
        var done = new Dictionary<int, Exception>();
        // Seven items run with a limit of three. peak is taken right after each increment, so it
        // records the most bodies running at once. The handler is called once for every item, and
        // item 4's exception reaches the handler instead of stopping the run.
        await Enumerable.Range(1, 7).ToList().RunManyAsync(async i =>
        {
            peak = Math.Max(peak, Interlocked.Increment(ref running));
            await Task.Delay(10);
            Interlocked.Decrement(ref running);
            if (i == 4) throw new InvalidOperationException();
        }, (i, e) => done.Add(i, e), 3);
        var source = new CancellationTokenSource();

        Assert.Equal(7, done.Count);
        Assert.IsType<InvalidOperationException>(done[4]);
        Assert.InRange(peak, 1, 3);
        // A limit of 2 given with a single item counts as out of range, and the call throws.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => new[] { 1 }.RunManyAsync(i => Task.CompletedTask, (i, e) => { }, 2));
        // GetSingleResultAsync picks 5 over the default 0, and the source is cancelled once that
        // result is chosen.
        Assert.Equal(5, await new[] { Task.FromResult(0), Task.FromResult(5) }.GetSingleResultAsync(source));
        Assert.True(source.IsCancellationRequested);
        // A 30 ms token cuts short a 5000 ms delay, and the delay ends with a cancellation
        // exception.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => new CancellationTokenSource(30).Token.DelayWaitAsync(5000));
    }

    [Fact]
    public async Task Counter_touchables_and_latch()
    {
        var counter = new ThreadSafeCounter();
        Parallel.For(0, 1000, _ => counter.Increment());
        var inner = new Recorder();
        // With a five-second throttle, "two" arrives inside the window and never reaches inner.
        var throttled = new ThrottledTouchableWrapper(inner, TimeSpan.FromSeconds(5));
        await throttled.TouchAsync("one");
        await throttled.TouchAsync("two");
        await new ThreadSafeTouchableWrapper(inner).TouchFormatAsync("n={0}", 3);
        await ((ITouchable)null).TouchIfNotNullAsync("ignored");
        var latch = new LatchingBoolean(true);
        // Once the flag reads true, setting it to false still reads true, so the sequence false,
        // true, false is seen as false, true, true.
        var seen = new[] { false, true, false }.Select(v => { latch.Value = v; return (bool)latch; }).ToList();

        Assert.Equal(1000, counter.GetCountAndReset());
        Assert.Equal(0, counter.Count);
        Assert.Equal(new[] { "one", "n=3" }, inner);
        Assert.Equal(new[] { false, true, true }, seen);
    }
}
