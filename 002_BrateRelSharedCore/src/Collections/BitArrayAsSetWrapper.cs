using System;
using System.Collections;
using System.Collections.Generic;

namespace BrateRel.Shared.Core.Collections
{
	/// <summary>
	/// A read-only <see cref="ISet{T}"/> view of the indices that are set in a <see cref="BitArray"/>.
	/// </summary>
	public class BitArrayAsSetWrapper : BaseModel, ISet<int>
	{
		#region Variables: Private Constants
		private const string READ_ONLY_ERROR_MESSAGE = "The BitArrayAsSetWrapper is read-only. This method is not supported.";
		#endregion

		#region Variables: Private
		private readonly BitArray m_BitArray;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="BitArrayAsSetWrapper"/> class,
		/// which uses the specified <see cref="BitArray"/> to store the a secondary representation of values in the provided array.
		/// </summary>
		/// <param name="array">
		/// The <see cref="BitArray"/> object must already be sized accurately for the specified range of values
		/// that may need to be accessed through the set wrapper.
		/// </param>
		public BitArrayAsSetWrapper(BitArray array)
		{
			// A null array becomes an empty one, so every query reports an empty set instead of
			// throwing. The caller's BitArray is held by reference, so bits the caller changes
			// later show up in later calls.
			m_BitArray = array ?? new BitArray(0);
		}//end Constructor
		#endregion

		#region Methods: ISet
		// Read-Only ISet methods are available in the private methods below using HashSet<int> implementation.
		// Any write operations WILL throw exceptions, as this is a wrapper, then BitArray is authoritative.
		public void Add(int item)
		{
		    throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end Add()

		public void UnionWith(IEnumerable<int> other)
		{
		    throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end UnionWith()

		public void IntersectWith(IEnumerable<int> other)
		{
		    throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end IntersectWith()

		public void ExceptWith(IEnumerable<int> other)
		{
		    throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end ExceptWith()

		public void SymmetricExceptWith(IEnumerable<int> other)
		{
		    throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end SymmetricExceptWith()

		public bool IsSubsetOf(IEnumerable<int> other)
		{
            // Each comparison builds a new HashSet from the set bits. That costs a full scan and
            // an allocation on every call, so hold the result if several comparisons are needed.
            return (ToHashSet().IsSubsetOf(other));
        }//end IsSubsetOf()

		public bool IsSupersetOf(IEnumerable<int> other)
		{
            return (ToHashSet().IsSupersetOf(other));
        }//end IsSupersetOf()

		public bool IsProperSupersetOf(IEnumerable<int> other)
		{
            return (ToHashSet().IsProperSupersetOf(other));
        }//end IsProperSupersetOf()

		public bool IsProperSubsetOf(IEnumerable<int> other)
		{
            return (ToHashSet().IsProperSubsetOf(other));
        }//end IsProperSubsetOf()

		public bool Overlaps(IEnumerable<int> other)
		{
            return (ToHashSet().Overlaps(other));
        }//end Overlaps()

		public bool SetEquals(IEnumerable<int> other)
		{
            return (ToHashSet().SetEquals(other));
        }//end SetEquals()
		/// <summary>
		/// The explicit ISet Add also throws, so neither Add overload can write through the
		/// wrapper.
		/// </summary>
		bool ISet<int>.Add(int item)
		{
		    throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end Add()
		#endregion

		#region Methods: ICollection
		public void Clear()
		{
            throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
		}//end Clear()

		public bool Contains(int item)
		{
		    // Indices outside 0..Length-1 report false instead of letting the BitArray indexer
		    // throw.
		    if (item < 0)
		    {
		        return false;
		    }

	        if (item >= m_BitArray.Length)
	        {
	            return (false);
	        }

	        return (m_BitArray[item]);
        }//end Contains()

		public void CopyTo(int[] array, int arrayIndex)
		{
		    // Writes set indices in ascending order starting at arrayIndex. For example, with bits
		    // 1 and 4 set and arrayIndex 2, array[2]=1 and array[3]=4.
		    int counter = arrayIndex;
		    foreach (int itemFromArray in this)
		    {
		        array[counter] = itemFromArray;
		        counter++;
            }
        }//end CopyTo()

		public bool Remove(int item)
		{
		    throw new NotSupportedException(READ_ONLY_ERROR_MESSAGE);
        }//end Remove()
		#endregion

		#region Properties: ICollection
		/// <summary>
		/// This get will iterate through the backing <see cref="BitArray"/> to determine set membership.
		/// If you need to use the <see cref="Count"/> repeatedly, save the result,
		/// because each access iterates the whole array.
		/// </summary>
		public int Count
		{
			get
			{
				int count = 0;
				int length = m_BitArray.Length;
				for (int idx = 0; idx < length; idx++)
				{
					if (m_BitArray[idx])
					{
						count++;
					}
				}
				return (count);
			}
		}//end Count

		public bool IsReadOnly => true;
		#endregion

		#region Methods: IEnumerable
		/// <summary>
		/// Lazily yields set indices in ascending order. The indexer is read on each step, so bits
		/// changed during enumeration affect the remaining results.
		/// </summary>
		public IEnumerator<int> GetEnumerator()
		{
		    int length = m_BitArray.Length;
            for (int idx = 0; idx < length; idx++ )
		    {
		        if (m_BitArray[idx])
		        {
		            yield return (idx);
		        }
		    }
		}//end GetEnumerator()

		IEnumerator IEnumerable.GetEnumerator()
		{
            return (GetEnumerator());
        }//end GetEnumerator()
		#endregion

		#region Methods: Private
		private HashSet<int> ToHashSet()
		{
		    return (new HashSet<int>(this));
        }//end ToHashSet()
		#endregion
	}//end Class
}//end Namespace
