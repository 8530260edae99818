/*
 * Tests the core collection types and extension methods: index-keyed maps, read-only list and set
 * wrappers, and helpers on sequences, lists, dictionaries, arrays and numbers. Lazy yields its
 * values through an iterator, so the helpers receive a sequence that is not a collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Collections;
using Xunit;

namespace LanvoTro.Tests.Core;

public class CollectionTests
{
    [Fact]
    public void FastLookup_maps_hold_items_by_key_and_lock_when_read_only()
    {
        // Key 6 lies past the size of 4 given here and is still accepted.
        var map = new FastLookupItemMap<string>(4) { [6] = "f" };
        map.Add(3, "c");
        var lists = new FastLookupItemListMap<int>();
        lists.AddItem(2, 5);

        // Valid keys come back in ascending order.
        Assert.Equal(new[] { 3, 6 }, map.GetValidKeys());
        Assert.False(map.ContainsKey(0));
        // Adding an existing key throws instead of replacing it.
        Assert.Throws<InvalidOperationException>(() => map.Add(3, "x"));
        Assert.True(map.Remove(3) && !map.Remove(3) && !map.TryGetValue(3, out _));
        // A fresh map built with 4 has a Count of 5, so Count does not count added items.
        Assert.Equal(5, new FastLookupItemMap<int>(4).Count);
        // FastAddItem only appends to a key that already has a list, and returns false otherwise.
        Assert.True(lists.FastAddItem(2, 6) && !lists.FastAddItem(9, 1));
        Assert.Equal(new[] { 5, 6 }, lists[2]);
        map.MakeReadOnly();
        lists.MakeReadOnly();
        Assert.Throws<InvalidOperationException>(() => map.Add(1, "a"));
        // Making the map read-only also makes its inner lists read-only.
        Assert.True(lists[2].IsReadOnly);
    }

    [Fact]
    public void List_wrappers_read_through_and_refuse_writes()
    {
        var source = new List<string> { "a", "b", "c", "d" };
        // The start is inclusive and the end exclusive, so this holds "b" and "c".
        var sub = source.SubList(1, 3);
        var copy = new string[3];
        // Copying at offset 1 leaves the first array slot null.
        sub.CopyTo(copy, 1);

        Assert.Equal(new[] { null, "b", "c" }, copy);
        // Indexes are relative to the sublist, so "c" is at 1, not 2.
        Assert.Equal(1, sub.IndexOf("c"));
        Assert.Equal(new[] { "C", "D" }, new SubListTransformWrapper<string, string>(source, 2, 4, s => s.ToUpperInvariant()));
        Assert.Equal(new[] { 1, 1, 1, 1 }, new TransformListWrapper<string, int>(source, s => s.Length));
        Assert.Equal(new[] { "x", "x" }, new SingleValueReadOnlyList<string>("x", 2));
        Assert.Equal(new[] { 4 }, new RealReadOnlyCollection<int>((IReadOnlyCollection<int>)new[] { 4 }));
        Assert.Throws<NotSupportedException>(() => new ReadOnlyListWrapper<string>(source).Add("e"));
        // An end of 5 goes past the four source items.
        Assert.Throws<ArgumentOutOfRangeException>(() => source.SubList(2, 5));
        Assert.Throws<ArgumentOutOfRangeException>(() => new SingleValueReadOnlyList<string>("x", 2)[2]);
    }

    private static IEnumerable<int> Lazy(params int[] values) { foreach (var value in values) yield return value; }

    [Fact]
    public void Sets_answer_set_questions_and_stay_read_only()
    {
        // Typed as ISet so that the interface Add is the one that throws.
        ISet<int> readOnly = new ReadOnlySet<int>(new HashSet<int> { 1, 2 });
        var empty = new EmptySet<int>();
        var bits = new BitArrayAsSetWrapper(new BitArray(new[] { true, false, true }));

        Assert.True(readOnly.IsSubsetOf(new[] { 1, 2, 3 }));
        Assert.Throws<NotSupportedException>(() => readOnly.Add(3));
        // The empty set equals an empty sequence but not null.
        Assert.True(empty.SetEquals(Lazy()) && !empty.SetEquals(Lazy(1)) && !empty.SetEquals(null));
        // The bit set holds the indexes whose bits are true; indexes outside the array are not
        // members.
        Assert.Equal(new[] { 0, 2 }, new[] { -1, 0, 1, 2, 7 }.Where(bits.Contains));
        Assert.True(bits.SetEquals(new[] { 0, 2 }));
    }

    [Fact]
    public void Collection_list_and_linq_extensions()
    {
        var set = new HashSet<int> { 1 };
        var items = new List<string> { "a", null, "bb", "c" };
        var tree = new Dictionary<int, ICollection<int>> { [1] = new[] { 2, 3 }, [2] = new[] { 4 } };

        // Returns true only when the union added something, and the second time 5 is already
        // present.
        Assert.True(set.UnionWithResult(new[] { 1, 5 }) && !set.UnionWithResult(new[] { 5 }));
        // A plain iterator gives -1 rather than a count.
        Assert.Equal(-1, Lazy().GetSafeCount());
        // Leaves have no entry, so the child function gets the default null and the traversal
        // stops there.
        Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { 1 }.TraverseTreeBreadthFirst(n => tree.TryGetValueOrDefault(n)));
        // Depth-first order lists children before their parent: 4, then 2, then 3, then the root
        // 1.
        Assert.Equal(new[] { 4, 2, 3, 1 }, 1.TraverseTreeDepthFirst(n => tree.TryGetValueOrDefault(n)));
        Assert.Equal(new[] { "a", "bb" }, items.WhereWithIndex((s, i) => i % 2 == 0));
        // The null is dropped first, then "bb" and "c" are excluded by the comparer.
        Assert.Equal(new[] { "a" }, items.WhereIsNotNull().Exclude((x, y) => x == y, "bb", "c", "d"));
        Assert.Throws<ArgumentOutOfRangeException>(() => items.FirstValue(s => s == "z", "none"));
        // Removes and returns "bb", leaving "a", null, "c".
        Assert.Equal("bb", items.RemoveFirst(s => s?.Length == 2));
        items.Swap(0, 2);
        // After the swap the list is "c", null, "a", and Pop(2) returns the first two items.
        Assert.Equal(new[] { "c", null }, items.Pop(2));
    }

    [Fact]
    public void Dictionary_extensions_build_read_and_refuse_duplicates()
    {
        var words = new[] { "ant", "bee", "ape" };
        var map = new Dictionary<string, int> { ["a"] = 1 };

        // For duplicate keys the last item wins, here "ape".
        Assert.Equal("ape", words.ToDictionaryWithDupes(w => w[0])['a']);
        Assert.Equal(new[] { "ant", "ape" }, words.ToLookupMap(w => w[0])['a']);
        // 'c' has no entry, so asking for its values throws.
        Assert.Throws<KeyNotFoundException>(() => words.ToFanMap(w => w[0], w => w.Length).GetValues('c', 3, "x"));
        Assert.Contains("The key:a already exists", Assert.Throws<ArgumentException>(() => map.AddSafe("a", 2)).Message);
        Assert.Throws<KeyNotFoundException>(() => map.GetValue("z", "missing"));
        map.RemoveWhere(p => p.Value == 1);
        Assert.Empty(map);
    }

    [Fact]
    public void Array_math_and_number_extensions()
    {
        var bytes = new byte[] { 0, 7, 9 };
        // The leading zero moves out and a zero fills the end.
        bytes.ShiftValuesLeft();

        Assert.Equal(new byte[] { 7, 9, 0 }, bytes);
        // A null array is not reported as all zeros.
        Assert.True(new byte[2].IsAllZeros() && !((byte[])null).IsAllZeros() && bytes.IsNonZero());
        // IsBetween accepts its bounds in either order and includes both ends.
        Assert.True(5.IsBetween(10, 1) && 10.IsBetween(1, 10) && !10.IsBetweenWithExclusiveEnd(1, 10) && !0.IsBetween(1, 10));
        Assert.True(CoreMath.DoesYIntercept(0, 0, 10, 20, 10, out var x) && x == 5);
        // One past int.MaxValue does not fit in an int.
        Assert.Throws<ArgumentOutOfRangeException>(() => (int.MaxValue + 1L).GetSafeInteger("v"));
        // Passing true sorts the values before they are joined.
        Assert.Equal("1, 3, 20", new long[] { 20, 3, 1 }.ToCsv(true));
        // The tuple is min, max and average: 1, 3 and 2.
        Assert.Equal(Tuple.Create(1.0, 3.0, 2.0), new List<double> { 2, 1, 3 }.GetMinMaxAverage());
        Assert.True(1000f.AboutEqual(1000.005f) && new IntegerRange(1, 3).ContainsInclusive(3));
        // A range whose start exceeds its end is refused.
        Assert.Throws<ArgumentOutOfRangeException>(() => new IntegerRange(3, 1));
    }
}
