/*
 * Tests the core caching types: per-key caches that reload after a fixed life or when a model
 * reports itself expired, their async forms, a single-item cache, a constant cache and a two-way
 * map. The time-based tests sleep 100 ms past a 500 ms life so that entries are surely stale. Load
 * counters show when a loader ran again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Caching;
using Xunit;

namespace LanvoTro.Tests.Core;

public class CachingTests
{
    /// <summary>
    /// IsExpired is settable so a test can mark a cached model as stale by hand.
    /// </summary>
    public sealed class Box : BaseModel, IExpiringModel { public int V { get; set; } public bool IsExpired { get; set; } }

    private static readonly TimeSpan Life = TimeSpan.FromMilliseconds(500);

    [Fact]
    public void SimpleModelCache_reloads_after_its_life_and_maintenance_drops_stale_keys()
    {
        int loads = 0;
        // Each load numbers its model, so V tells which load produced it.
        var cache = new SimpleModelCache<int, Box>(k => new Box { V = ++loads }, Life);
        Assert.Same(cache.Get(1), cache[1]);
        cache.Get(2);
        Thread.Sleep(Life + TimeSpan.FromMilliseconds(100));

        // Key 1 was loaded first and key 2 second; after the life passes, a third load runs for
        // key 1.
        Assert.Equal(3, cache.Get(1).V);
        cache.PerformMaintenance();
        // Key 2 was not read after it went stale, so maintenance removes it and only the refreshed
        // key 1 remains.
        Assert.Equal(1, cache.Count);
        // A life of 99 ms is refused, and a model type deriving from Disposable is refused at
        // construction.
        Assert.Throws<ArgumentOutOfRangeException>(() => new SimpleModelCache<int, Box>(k => null, TimeSpan.FromMilliseconds(99)));
        Assert.Throws<InvalidOperationException>(() => new SimpleModelCache<int, Owned>(k => null));
    }

    private sealed class Owned : Disposable { protected override void DisposeManagedResources() { } }

    [Fact]
    public void SimpleExpiringModelCache_reloads_expired_models_and_evicts_them()
    {
        int loads = 0;
        // Negative keys load models that are already expired.
        var cache = new SimpleExpiringModelCache<int, Box>(k => new Box { V = ++loads, IsExpired = k < 0 });
        cache.Get(1).IsExpired = true;

        // The model marked expired is replaced by a second load.
        Assert.Equal(2, cache.Get(1).V);
        // A freshly loaded model that is already expired is not returned.
        Assert.Null(cache.Get(-1));
        cache.Get(1).IsExpired = true;
        cache.PerformMaintenance();
        Assert.False(cache.ContainsKey(1));
    }

    [Fact]
    public async Task Async_caches_load_once_reload_expired_and_evict_stale()
    {
        int loads = 0, clones = 0, failures = 0;
        var simple = new AsyncSimpleModelCache<int, Box>(k => Task.FromResult(new Box { V = ++loads }), Life);
        var expiring = new AsyncSimpleExpiringModelCache<string, Box>(k => Task.FromResult(k == "none" ? null : new Box { V = ++loads }));
        // The key function is counted; the test expects two calls across the three gets made on
        // this cache.
        expiring.EnableFlyWeightKeyUsage(k => { clones++; return k; });
        // The loader throws TimeoutException only on the first load of key 0.
        var maintained = new AsyncSelfMaintainingCache<int, Box>(k => k == 0 && failures++ == 0 ? Task.FromException<Box>(new TimeoutException()) : Task.FromResult(new Box { V = k }), Life, null);

        Assert.Same(await simple.GetAsync(1), await simple.GetAsync(1));
        (await expiring.GetAsync("a")).IsExpired = true;
        // The counter was 1 after the simple cache and 2 after the first load of "a", so the
        // reload gives 3.
        Assert.Equal(3, (await expiring.GetAsync("a")).V);
        Assert.Null(await expiring.GetAsync("none"));
        Assert.Equal(2, clones);
        await maintained.GetAsync(1);
        Thread.Sleep(Life + TimeSpan.FromMilliseconds(100));
        await maintained.GetAsync(2);
        simple.PerformMaintenance();
        Assert.Equal(0, simple.Count);
        // There is no explicit maintenance call, yet the stale key 1 is gone after the get of key
        // 2, leaving one entry.
        Assert.Equal(1, maintained.Count);
        // A failed load is not kept: the next get loads the key again.
        await Assert.ThrowsAsync<TimeoutException>(() => maintained.GetAsync(0));
        Assert.Equal(0, (await maintained.GetAsync(0)).V);
    }

    [Fact]
    public async Task AsyncSimpleItemCache_keeps_its_item_and_hides_load_errors()
    {
        var cache = new AsyncSimpleItemCache<Box>(() => Task.FromResult(new Box()), "Load", TimeSpan.FromSeconds(1));
        var failing = new AsyncSimpleItemCache<Box>(() => throw new InvalidOperationException(), "Load", TimeSpan.FromSeconds(1));

        Assert.Same(await cache.GetItemAsync(), await cache.GetItemAsync());
        // A failing loader yields null instead of an exception.
        Assert.Null(await failing.GetItemAsync());
        cache.Dispose();
        // Once disposed, the cache refuses further gets.
        await Assert.ThrowsAsync<ObjectDisposedException>(() => cache.GetItemAsync());
    }

    [Fact]
    public async Task AsyncSimpleModelConstantCache_keeps_values_but_retries_nulls_and_failures()
    {
        int calls = 0;
        // The second loader call throws; the first, third and later calls succeed, and key 0
        // yields null.
        var cache = new AsyncSimpleModelConstantCache<int, Box>(k =>
            ++calls == 2 ? throw new InvalidOperationException() : Task.FromResult(k == 0 ? null : new Box { V = k }));

        Assert.Same(await cache.GetAsync(1), await cache.GetAsync(1));
        await Assert.ThrowsAsync<InvalidOperationException>(() => cache.GetAsync(2));
        // The failure was not cached, so this get calls the loader again and receives the value.
        Assert.Equal(2, (await cache.GetAsync(2)).V);
        Assert.Null(await cache.GetAsync(0));
        // Keys 1 and 2 are held; the null for key 0 is not stored.
        Assert.Equal(2, cache.Count);
    }

    [Fact]
    public void BidirectionalKeyValueMap_maps_both_ways()
    {
        var map = new BidirectionalKeyValueMap<int, string>(k => "v" + k, v => int.Parse(v.Substring(1)));

        Assert.Equal("v2", map.GetValueFromKey(2));
        Assert.Equal(3, map.GetKeyFromValue("v3"));
        // The forward dictionary holds only the forward lookup; the reverse lookup of "v3" filled
        // the reverse side alone.
        Assert.Equal(new[] { 2 }, map.GetForwardReadOnlyDictionary().Keys);
        Assert.Equal(3, map.GetReverseReadOnlyDictionary()["v3"]);
    }
}
