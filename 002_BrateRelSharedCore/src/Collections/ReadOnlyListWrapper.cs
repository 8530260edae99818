using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BrateRel.Shared.Core.Collections
{
    using BrateRel.Shared.Core.Attributes;

    /// <summary>
    /// Implementation of a read-only wrapper for an <see cref="IList{TItem}"/> implementation.
    /// </summary>
    /// <typeparam name="TItem">Type of item which the wrapper encapsulates.</typeparam>
    public class ReadOnlyListWrapper<TItem> : IList<TItem>, IReadOnlyList<TItem>
    {
        /// <summary>
        /// Error message format for exceptions thrown requesting an unsupported API method.
        /// </summary>
        private const string READ_ONLY_ERROR_MESSAGE_FORMAT = "This list is read-only.  The method '{0}' is not allowed.";

        /// <summary>
        /// Captured reference to the list being wrapped for read-only access.
        /// </summary>
        private readonly IList<TItem> m_WrappedList;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyListWrapper{TItem}"/> class; Providing read-only acess to the provided input list.
        /// </summary>
        /// <param name="items">Input list.</param>
        public ReadOnlyListWrapper([NotNull] IList<TItem> items)
        {
            Guard.IsNotNull(items, nameof(items));
            // Only the reference is kept, not a copy, so later changes made through the original
            // list show through Count, the indexer and enumeration.
            m_WrappedList = items;
        }

        /// <inheritdoc />
        public bool IsReadOnly
        {
            // Always true, letting callers that check IsReadOnly skip the mutating members, which
            // all throw NotSupportedException.
            get => true;
        }

        /// <inheritdoc />
        public int Count
        {
            get => m_WrappedList.Count;
        }

        /// <inheritdoc />
        public bool Contains(TItem item) => m_WrappedList.Contains(item);

        /// <inheritdoc />
        public int IndexOf(TItem item) => m_WrappedList.IndexOf(item);

        /// <inheritdoc />
        public void Add(TItem item) => RaiseNotSupportedException(nameof(Add));

        /// <inheritdoc />
        public void Insert(int index, TItem item) => RaiseNotSupportedException(nameof(Insert));

        /// <inheritdoc />
        public void Clear() => RaiseNotSupportedException(nameof(Clear));

        /// <inheritdoc />
        public void RemoveAt(int index) => RaiseNotSupportedException(nameof(RemoveAt));

        /// <inheritdoc />
        public bool Remove(TItem item)
        {
            RaiseNotSupportedException(nameof(Remove));
            // Never reached, since the call above always throws; it only satisfies the bool return
            // type of the interface.
            return false;
        }

        /// <inheritdoc />
        public TItem this[int index]
        {
            get => m_WrappedList[index];
            // The setter has no member name for nameof, so the message names it as "[]{this_set}";
            // the value is discarded and the wrapped list is left unchanged.
            set => RaiseNotSupportedException("[]{this_set}");
        }

        /// <inheritdoc />
        public void CopyTo(TItem[] array, int startIndex) => m_WrappedList.CopyTo(array, startIndex);

        /// <inheritdoc />
        public IEnumerator<TItem> GetEnumerator() => m_WrappedList.GetEnumerator();

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator() => m_WrappedList.GetEnumerator();

        /// <summary>
        /// The method raises a <see cref="NotSupportedException"/>, providing the <paramref name="methodName"/> in an error message.
        /// </summary>
        /// <param name="methodName">API method name not supported.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void RaiseNotSupportedException(string methodName) => 
            throw new NotSupportedException(string.Format(READ_ONLY_ERROR_MESSAGE_FORMAT, methodName));
    }
}
