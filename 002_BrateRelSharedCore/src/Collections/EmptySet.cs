using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BrateRel.Shared.Core.Collections
{
	/// <summary>
	/// Creates a minimal-memory impact set whose instance is always just a unique type,
	/// which is always an empty, and read-only collection,
	/// used to reduce the amount of memory allocated for situations where a lookup
	/// must succeed, but would find nothing.  This implementation contains an internal
	/// backing <see cref="HashSet{T}"/> of <typeparamref name="TItem"/> values which only uses memory if any
	/// of the subset or superset comparison methods are utilized.
	/// </summary>
	/// <typeparam name="TItem">
	/// The type associated with the sets in this empty set object.
	/// </typeparam>
	public sealed class EmptySet<TItem> : ISet<TItem>
	{
		#region Variables: Private Constants
		private const string READ_ONLY_ERROR_MESSAGE = "The EmptySet is always empty and read only.";
		#endregion

		#region Variables: Private
        /// <summary>
        /// Stays null until a subset or superset comparison needs it, so unused instances allocate
        /// nothing beyond the object itself.
        /// </summary>
        private HashSet<TItem> m_BackingSet;
		#endregion

        #region Methods: Private
        /// <summary>
        /// Synchronized locks this instance, so concurrent first calls create only one backing set.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private HashSet<TItem> GetBackingSet()
        {
            if (m_BackingSet == null)
            {
                m_BackingSet = new HashSet<TItem>();
            }

            return m_BackingSet;
        }
        #endregion

        #region Methods: IEnumerable
        /// <summary>
        /// This implementation is meaningless as there is always an empty and read-only collection.
        /// </summary>
        /// <returns>
        /// An enumerator that yields no items.
        /// </returns>
        public IEnumerator<TItem> GetEnumerator()
        {
            yield break;
        }//end GetEnumerator()

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }//end IEnumerable.GetEnumerator()
        #endregion

        #region Methods: ISet<T>
        /// <summary>
        /// Add is only implemented explicitly, so callers must cast to ICollection or ISet to reach
        /// it, and it always throws.
        /// </summary>
        void ICollection<TItem>.Add(TItem item)
        {
            throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end ICollection<TItem>.Add()

        public void UnionWith(IEnumerable<TItem> other)
        {
            throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end UnionWith()

        public void IntersectWith(IEnumerable<TItem> other)
        {
            throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end IntersectWith()

        public void ExceptWith(IEnumerable<TItem> other)
        {
            throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end ExceptWith()

        public void SymmetricExceptWith(IEnumerable<TItem> other)
        {
            throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end SymmetricExceptWith()

        public bool IsSubsetOf(IEnumerable<TItem> other)
        {
            // Delegates to an empty HashSet, which holds the empty-set rules. For example, the
            // empty set is a subset of anything, and a superset only of an empty sequence.
            return GetBackingSet().IsSubsetOf(other);
        }//end IsSubsetOf()

        public bool IsSupersetOf(IEnumerable<TItem> other)
        {
            return GetBackingSet().IsSupersetOf(other);
        }//end IsSupersetOf()

        public bool IsProperSupersetOf(IEnumerable<TItem> other)
        {
            return GetBackingSet().IsProperSupersetOf(other);
        }//end IsProperSupersetOf()

        public bool IsProperSubsetOf(IEnumerable<TItem> other)
        {
            return GetBackingSet().IsProperSubsetOf(other);
        }//end IsProperSubsetOf()

        public bool Overlaps(IEnumerable<TItem> other)
        {
            // Nothing can overlap an empty set, so other is never enumerated, even when it is
            // null.
            return false;
        }//end Overlaps()

        public bool SetEquals(IEnumerable<TItem> other)
        {
            // A null other is reported as unequal instead of throwing.
            if (other == null)
            {
                return false;
            }

            int countFromICollection = other.GetSafeCount();
            if (countFromICollection == 0)
            {
                // The immediate performance gain here constitutes the performance gain proposed by this
                // method for this implementation of the interface.  If a non-zero count is available
                // for the IEnumerable, then no enumeration will be required to fail this set comparison test.
                return true;
            }

            // A positive count proves other has items, so no enumeration is needed.
            if (countFromICollection > 0)
            {
                return false;
            }

            // A negative count gives no answer, so enumerate. The first successful MoveNext
            // decides, so at most one element is read.
            using (IEnumerator<TItem> otherEnumerator = other.GetEnumerator())
            {
                if (otherEnumerator.MoveNext())
                {
                    return false;
                }
            }

            return true;
        }//end SetEquals()

        /// <summary>
        /// Not supported; the set is always empty and read-only.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool ISet<TItem>.Add(TItem item)
        {
            throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end ISet<TItem>.Add()
        #endregion

        #region Methods: ICollection<T>
        /// <summary>
        /// Clear does not throw like the mutating set methods. Clearing an empty set already holds.
        /// </summary>
        public void Clear()
        {
            /* Does nothing, it's already cleared. */
        }//end Clear()

        public bool Contains(TItem item)
        {
            // Always false; has nothing, nobody is anybody, all is dust in the wind...
            return false;
        }//end Contains()

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            /* Does nothing, it has nothing to share. */
        }//end CopyTo()

        /// <summary>
        /// Returns false instead of throwing, since no item can be present.
        /// </summary>
        public bool Remove(TItem item)
        {
            return false;
        }//end Remove()
        #endregion
        
        #region Properties: ICollection<T>
        public int Count => 0;

        public bool IsReadOnly => true;
        #endregion
	}//end Class
}//end Namespace
