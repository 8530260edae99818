/*
 * Collection helpers: null-tolerant emptiness and count checks, conversion to lists and sets, lazy
 * breadth-first and depth-first tree walks driven by a child selector, lazy dequeuing, and
 * sequential awaiting of async work. The list and set conversions reuse the source when it already
 * has the wanted type. Some methods treat a null collection as empty and return before guarding
 * their delegate argument, so a null delegate goes unnoticed when there is nothing to process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
    public static class CoreCollectionExtensions
    {
        [NotNull]
        public static ICollection<TItem> EmptyIfNull<TItem>([CanBeNull] this ICollection<TItem> source)
        {
            // Returns a shared empty array, which is fixed size as an ICollection, so callers must
            // not Add to the result.
            return source ?? Array.Empty<TItem>();
        }

        [NotNull]
        public static IEnumerable<TItem> EmptyIfNull<TItem>([CanBeNull] this IEnumerable<TItem> source)
        {
            return source ?? Array.Empty<TItem>();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [ContractAnnotation("items:null => true")]
        public static bool IsNullOrEmpty<T>(
            [NoEnumeration] [CanBeNull] this ICollection<T> items
        )
        {
            return items == null || items.Count == 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [ContractAnnotation("items:null => false")]
        public static bool IsNotNullOrEmpty<T>([NoEnumeration] [CanBeNull] this ICollection<T> items)
        {
            return !items.IsNullOrEmpty();
        }

        public static void ForEach<TItem>([NotNull] this IEnumerable<TItem> items, [NotNull] Action<TItem> action)
        {
            foreach (TItem item in items)
            {
                action(item);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [ContractAnnotation("items:null => true")]
        public static bool IsReadOnlyNullOrEmpty<T>(
            [NoEnumeration] [CanBeNull] this IReadOnlyCollection<T> items
        )
        {
            return items == null || items.Count == 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [ContractAnnotation("queue:null => true")]
        public static bool IsNullOrEmpty<T>([NoEnumeration] [CanBeNull] this Queue<T> queue)
        {
            return queue == null || queue.Count == 0;
        }

        public static int Size<T>([NoEnumeration] [CanBeNull] this ICollection<T> items)
        {
            return items?.Count ?? 0;
        }

        [ContractAnnotation("enumerable:null => null; enumerable:notnull => notnull")]
        public static IList<TValue> ToIList<TValue>(this IEnumerable<TValue> enumerable, int? expectedCount = null)
        {
            if (enumerable == null)
            {
                return null;
            }

            // A source that is already an IList is returned as is, not copied, so changes made
            // through the result also change the source. ToNewIList always copies.
            if (enumerable is IList<TValue> listValues)
            {
                return listValues;
            }

            var list = enumerable is ICollection<TValue> coll
                ? new List<TValue>(coll.Count)
                : new List<TValue>(expectedCount ?? 4);

            list.AddRange(enumerable);

            return list;
        }

        [ContractAnnotation("enumerable:null => null; enumerable:notnull => notnull")]
        public static List<TValue> ToNewIList<TValue>(this IEnumerable<TValue> enumerable, int? expectedCount = null)
        {
            if (enumerable == null)
            {
                return null;
            }

            var list = enumerable is ICollection<TValue> coll
                ? new List<TValue>(coll.Count)
                : new List<TValue>(expectedCount ?? 4);

            list.AddRange(enumerable);

            return list;
        }

        [ItemNotNull]
        public static async Task<List<TValue>> ConvertToNewListAsync<TItem, TValue>(
            [CanBeNull] this ICollection<TItem> items,
            [NotNull] Func<TItem, Task<TValue>> conversionFunction
        )
        {
            if (items.IsNullOrEmpty())
            {
                return new List<TValue>(0);
            }

            var results = new List<TValue>(items.Count);

            Guard.IsNotNull(conversionFunction, nameof(conversionFunction));

            foreach (var item in items)
            {
                // Items are converted one at a time in enumeration order, each awaited before the
                // next starts, so results line up with items by position.
                var result = await conversionFunction(item);
                results.Add(result);
            }

            return results;
        }

        [ContractAnnotation("enumerable:null => null; enumerable:notnull => notnull")]
        public static ISet<TValue> ToISet<TValue>(
            this IEnumerable<TValue> enumerable,
            IEqualityComparer<TValue> equalityComparer = null
        )
        {
            if (enumerable == null)
            {
                return null;
            }

            if (enumerable is ISet<TValue> set)
            {
                // An existing set is returned unchanged with its own comparison rules, and
                // equalityComparer is not applied in that case.
                return set;
            }

            var newSet = equalityComparer == null
                ? new HashSet<TValue>()
                : new HashSet<TValue>(equalityComparer);

            newSet.UnionWith(enumerable);

            return newSet;
        }

        [NotNull]
        public static IList<TValue> ToList<TValue>([NotNull] this IEnumerable<TValue> enumerable, int count)
        {
            Guard.IsNotNull(enumerable, nameof(enumerable));

            // count only sets the initial capacity, and every item is added whatever its value, so
            // count 2 with five items gives five.
            var list = new List<TValue>(count);
            list.AddRange(enumerable);

            return list;
        }

        [NotNull]
        public static IEnumerable<TItem> TraverseTreeBreadthFirst<TItem>(
            [CanBeNull] this ICollection<TItem> rootNodes,
            Func<TItem, ICollection<TItem>> childrenSelector
        )
        {
            // Nodes are never marked as visited, so the roots must form a forest without cycles; a
            // cycle keeps the queue from emptying.
            var processingQueue = new Queue<TItem>();
            if (rootNodes.IsNullOrEmpty() == false)
            {
                rootNodes.ForEach(processingQueue.Enqueue);
            }

            while (processingQueue.Count > 0)
            {
                TItem node = processingQueue.Dequeue();

                // A node's children are queued before the node is yielded, so childrenSelector
                // runs for it even if the caller stops there. For example, root A with children B
                // and C, and D under B, yields A, B, C, D.
                ICollection<TItem> childNodes = childrenSelector(node);
                if (childNodes.IsNullOrEmpty() == false)
                {
                    childNodes.ForEach(processingQueue.Enqueue);
                }

                yield return node;
            }
        }

        [NotNull]
        public static IEnumerable<TItem> TraverseTreeDepthFirst<TItem>(
            [CanBeNull] this ICollection<TItem> rootNodes,
            [NotNull] Func<TItem, ICollection<TItem>> childrenSelector
        )
        {
            if (rootNodes.IsNullOrEmpty())
            {
                return Enumerable.Empty<TItem>();
            }

            // Each root's post-order walk is concatenated in root order, and the walks are built
            // lazily through nested SelectMany.
            return rootNodes.SelectMany(rn => rn.TraverseTreeDepthFirst(childrenSelector));
        }

        [NotNull]
        public static IEnumerable<TItem> TraverseTreeDepthFirst<TItem>(
            this TItem rootNode,
            [NotNull] Func<TItem, ICollection<TItem>> childrenSelector
        )
        {
            IEnumerable<TItem> childNodes = childrenSelector(rootNode);
            // Children's subtrees come before the node itself, so A with children B and C, and D
            // under B, yields D, B, C, A. childrenSelector runs for rootNode at once and for
            // deeper nodes only during enumeration. A null child collection yields just the node.
            return childNodes?.SelectMany(c => c.TraverseTreeDepthFirst(childrenSelector))
                                 .Concat(Enumerable.Repeat(rootNode, 1)) ??
                   Enumerable.Repeat(rootNode, 1);
        }

        [NotNull]
        public static IEnumerable<TItem> DequeueElements<TItem>([CanBeNull] this Queue<TItem> queue, int count)
        {
            // Because this is an iterator, nothing is removed until enumeration, and only as many
            // items as are consumed; taking 2 from DequeueElements(q, 5) removes 2.
            if (queue.IsNullOrEmpty() || count <= 0)
            {
                yield break;
            }

            int dequeuedCount = 0;
            while (queue.Count > 0 && dequeuedCount < count)
            {
                dequeuedCount++;
                yield return queue.Dequeue();
            }
        }

        [ContractAnnotation("items:null => false; predicate:null => halt")]
        public static bool ContainsElement<TItem>(
            this ICollection<TItem> items,
            [NotNull] Predicate<TItem> predicate
        )
        {
            if (items.IsNullOrEmpty())
            {
                return false;
            }

            Guard.IsNotNull(predicate, nameof(predicate));

            foreach (var item in items)
            {
                if (predicate(item))
                {
                    return true;
                }
            }

            return false;
        }

        [NotNull]
        public static async Task AddRangeAsync<T>(
            [NotNull] this ICollection<T> collection,
            [NotNull] IEnumerable<Task<T>> toAdd
        )
        {
            // Tasks are awaited one by one in enumeration order and each result is added as it
            // arrives, so a task that throws stops the loop with the earlier results already
            // added.
            foreach (var addTask in toAdd)
            {
                T item = await addTask;

                collection.Add(item);
            }
        }

        public static int GetSafeCount(
            [CanBeNull] [NoEnumeration] this IEnumerable items
        )
        {
            if (items == null)
            {
                return 0;
            }

            if (items is ICollection coll)
            {
                return coll.Count;
            }

            // -1 means the count cannot be known without enumerating, which this method does not
            // do.
            return -1;
        }

        public static int GetSafeCount<T>(
            [CanBeNull] [NoEnumeration] this IEnumerable<T> items
        )
        {
            if (items == null)
            {
                return 0;
            }

            // The generic interface is checked first and the non-generic one second, so a type
            // that implements either one gets its count.
            if (items is ICollection<T> genericCollection)
            {
                return genericCollection.Count;
            }

            if (items is ICollection coll)
            {
                return coll.Count;
            }

            return -1;
        }

        public static void Add<TValue>([NotNull] this ICollection<TValue> values, params TValue[] toAdd)
        {
            Guard.IsNotNull(values, nameof(values));

            if (toAdd.IsNullOrEmpty() == false)
            {
                toAdd.ForEach(values.Add);
            }
        }

        public static bool UnionWithResult<TValue>([NotNull] this ISet<TValue> set, [CanBeNull] IEnumerable<TValue> items)
        {
            Guard.IsNotNull(set, nameof(set));

            bool anyAdded = false;
            foreach (var item in items.EmptyIfNull())
            {
                // set.Add comes first so it runs for every item; if anyAdded came first, || would
                // skip Add once any item had been added.
                anyAdded = set.Add(item) || anyAdded;
            }

            return anyAdded;
        }

        public static bool CollectionSequenceEqual<TItem>(
            [CanBeNull] this ICollection<TItem> firstCollection,
            [CanBeNull] ICollection<TItem> secondCollection,
            IEqualityComparer<TItem> comparer = null
        )
        {
            // The same reference, including both null, is equal. Differing counts return false
            // before SequenceEqual walks the items, and SequenceEqual uses the default comparer
            // when comparer is null.
            if (firstCollection == secondCollection)
            {
                return true;
            }

            if (firstCollection == null || secondCollection == null)
            {
                return false;
            }

            if (firstCollection.Count != secondCollection.Count)
            {
                return false;
            }

            return firstCollection.SequenceEqual(secondCollection, comparer);
        }
    }
}
