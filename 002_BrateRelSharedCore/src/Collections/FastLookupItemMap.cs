/*
 * An integer-keyed map kept in one List<TItem>, where each key is simply the index of its slot.
 * The constructor pre-fills slots 0 through maxKeyValue with default(TItem). For reference types a
 * null slot means the key is absent; for value types every slot inside the list counts as present.
 * Because of that split, Count, ContainsKey, GetValidKeys and CopyTo all branch on
 * m_IsItemReferenceType. Keyed writes grow the list through EnsureSize, the ICollection Add
 * appends at the end, and equality tests go through AreItemsEqual with the comparer chosen at
 * construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;


namespace BrateRel.Shared.Core.Collections
{
	/// <summary>
	/// This is a collection that is backed by a List.  It can be thought of as a sparsely populated List where the
	/// item itself provides an integer to be treated as the index to store the item.  This item wrapping class can
	/// provide O(1) access like a dictionary while maintaining the memory packing of a List.
	/// </summary>
	/// <typeparam name="TItem"></typeparam>
	public class FastLookupItemMap< TItem > : BaseModel,
	                                          IDictionary< int, TItem >,
	                                          IReadOnlyDictionary< int, TItem >,
	                                          ICollection< TItem >
	{
		#region Constructor

		public FastLookupItemMap()
			: this( 16 ) { }


		public FastLookupItemMap( int maxKeyValue,
		                          IComparer< TItem > defaultComparer = null )
		{
			Guard.IsGreaterThanOrEqualTo( maxKeyValue,
			                              0,
			                              nameof(maxKeyValue) );
			// The upper guard keeps maxKeyValue + 1 from overflowing when it is used as the list
			// capacity.
			Guard.IsGreaterThan( int.MaxValue,
			                     maxKeyValue,
			                     nameof(maxKeyValue) );

			m_BackingList = new List< TItem >( maxKeyValue + 1 );
			m_IsReadOnly = false;
			// When TItem implements neither comparable interface, the fallback comparer returns 0
			// for equal items and 1 otherwise. It can only answer equality and is never meant for
			// ordering.
			m_ItemComparer = defaultComparer
			                 ?? (typeof(IComparable< TItem >).IsAssignableFrom( typeof(TItem) ) || typeof(IComparable).IsAssignableFrom( typeof(TItem) )
				                 ? Comparer< TItem >.Default
				                 : Comparer< TItem >.Create( ( a, b ) => EqualityComparer< TItem >.Default.Equals( a, b ) ? 0 : 1 ));
			m_DefaultValue = default;
			m_IsItemReferenceType = !typeof(TItem).IsValueType;
			// Pre-filling means that a value-type map built with maxKeyValue 16 reports Count 17
			// and ContainsKey true for keys 0 to 16 before anything is added.
			EnsureSize( maxKeyValue );
		}


		#endregion // Constructor


		#region Public Methods

		public void MakeReadOnly()
		{
			// Only the flag changes here. Nothing is locked and nothing is wrapped, and the flag
			// cannot be reset.
			m_IsReadOnly = true;
		}


		public bool IsReadOnly => m_IsReadOnly;


		public void Clear()
		{
			CheckIsReadOnly( nameof(Clear) );
			// This also drops the pre-filled slots, so a value-type map then has no keys until a
			// keyed write regrows the list.
			m_BackingList.Clear();
		}


		#endregion // Public Methods


		#region IDictionary< int, TItem > Implementation

		public int Count
		{
			get
			{
				// For reference types the count needs a full scan of every slot and skips the null
				// ones, so it is linear in the list length.
				if ( m_IsItemReferenceType ) {
					int actualCount = GetValidKeys().Count();
					return (actualCount > 0 ? actualCount : 0);
				}

				return m_BackingList.Count;
			}
		}


		/// <inheritdoc cref="ContainsKey"/>.
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public bool ContainsKey( int key )
		{
			// For value types this is only a range check, so a slot that still holds default still
			// counts as a key.
			return (key >= 0) && (key < m_BackingList.Count)
				&& (!m_IsItemReferenceType || (m_BackingList[key] != null));
		}


		public bool Contains( KeyValuePair< int, TItem > kvPair )
		{
			int key = kvPair.Key;
			if ( ContainsKey( key ) ) {
				TItem thisValue = m_BackingList[key];
				TItem otherValue = kvPair.Value;

				if ( AreItemsEqual( thisValue,
				                    otherValue ) )
					return true;
			}


			return false;
		}


		public void Add( KeyValuePair< int, TItem > kvPair )
		{
			Add( kvPair.Key,
			     kvPair.Value );
		}


		public void Add( int key,
		                 TItem value )
		{
			CheckIsReadOnly( nameof(Add) );
			EnsureSize( key );

			TItem existentValue = m_BackingList[key];
			// The duplicate check applies only to reference types. For value types Add overwrites,
			// so Add(3, 5) followed by Add(3, 7) leaves 7 in slot 3.
			if ( m_IsItemReferenceType ) {
				Guard.IsTrue( existentValue == null,
				              "An object with the supplied key:{0} already has been added to this collection.",
				              key );
			}

			m_BackingList[key] = value;
		}


		public bool Remove( int key )
		{
			CheckIsReadOnly( nameof(Remove) );

			bool returnValue = false;
			if ( ContainsKey( key ) ) {
				// ContainsKey has seen an item; for value types removal always reports true and
				// writes default back into the slot, which stays counted.
				returnValue = true;

				// For reference types, writing default (null) is what makes the key absent again.
				m_BackingList[key] = m_DefaultValue;
			}

			return returnValue;
		}


		public bool Remove( KeyValuePair< int, TItem > kvPair )
		{
			return (Contains( kvPair )
				&& Remove( kvPair.Key ));
		}


		public bool TryGetValue( int key,
		                         out TItem value )
		{
			bool returnValue = false;
			// When the lookup misses, value is default(TItem) and the method returns false, so the
			// returned bool is the only reliable way to tell a miss from a stored default.
			value = m_DefaultValue;

			if ( ContainsKey( key ) ) {
				value = m_BackingList[key];
				returnValue = true;
			}

			return returnValue;
		}


		/// <summary>
		/// Used to iterate all valid keys.  This is a helper method for our enumerators.
		/// </summary>
		public IEnumerable< int > GetValidKeys()
		{
			int itemCount = m_BackingList.Count;
			if ( m_IsItemReferenceType ) {
				for ( int i = 0; i < itemCount; i++ ) {
					if ( m_BackingList[i] != null )
						yield return i;
				}
			} else {
				for ( int i = 0; i < itemCount; i++ )
					yield return i;
			}
		}


		IEnumerable< int > IReadOnlyDictionary< int, TItem >.Keys => GetValidKeys();


		ICollection< int > IDictionary< int, TItem >.Keys
		{
			get
			{
				//	While not as efficient as just iterating the keys, we bend to the mighty interface...
				int count = Count;
				// A zero-length array fits the ICollection<int> return type without allocating a
				// list.
				if ( count == 0 )
					return Array.Empty< int >();

				List< int > returnValue = new List< int >( count );
				returnValue.AddRange( GetValidKeys() );
				return returnValue;
			}
		}


		public TItem this[int key]
		{
			get
			{
				Guard.IsTrue( ContainsKey( key ),
				              "The supplied key:{0} is not valid for this collection.",
				              key );

				return m_BackingList[key];
			}
			set
			{
				// Unlike Add there is no duplicate check. For reference types, assigning null
				// through the setter removes the key.
				CheckIsReadOnly( "[]{this_set}" );
				EnsureSize( key );

				m_BackingList[key] = value;
			}
		}


		IEnumerable< TItem > IReadOnlyDictionary< int, TItem >.Values
		{
			get
			{
				IEnumerable< int > keys = GetValidKeys();
				foreach ( int key in keys ) {
					TItem item = m_BackingList[key];
					yield return item;
				}
			}
		}


		ICollection< TItem > IDictionary< int, TItem >.Values
		{
			get
			{
				//	While not as efficient as just iterating the keys, we bend to the mighty interface...

				List< TItem > returnValue = new List< TItem >( m_BackingList.Count );
				foreach ( int key in GetValidKeys() ) {
					TItem item = m_BackingList[key];
					returnValue.Add( item );
				}

				return returnValue;
			}
		}


		/// <inheritdoc cref="ICollection{T}.CopyTo(T[],int)"/>.
		public void CopyTo( KeyValuePair< int, TItem >[] array,
		                    int arrayIndex )
		{
			Guard.IsNotNull( array,
			                 nameof(array) );
			int arrayLength = array.Length;

			// Only entries that fit are written. The loop keeps counting past the end of the
			// array, and the room check runs after the loop, so any entries that fit are already
			// in place when the check is reached.
			int index = arrayIndex;
			int count = 0;
			IEnumerable< int > keys = GetValidKeys();
			foreach ( int key in keys ) {
				if ( index < arrayLength )
					array[index] = new KeyValuePair< int, TItem >( key,
					                                               m_BackingList[key] );
				index += 1;
				count += 1;
			}

			Guard.IsGreaterThanOrEqualTo( arrayLength,
			                              arrayIndex + count,
			                              nameof(arrayIndex) );
		}


		/// <inheritdoc cref="ICollection{T}.CopyTo(T[], int)"/>.
		public void CopyTo( TItem[] array,
		                    int arrayIndex )
		{
			// The reference-type branch copies only the non-null slots, in key order.
			if ( m_IsItemReferenceType ) {
				Guard.IsNotNull( array,
				                 nameof(array) );
				int arrayLength = array.Length;

				int index = arrayIndex;
				int count = 0;
				IEnumerable< int > keys = GetValidKeys();
				foreach ( int key in keys ) {
					if ( index < arrayLength )
						array[index] = m_BackingList[key];
					index += 1;
					count += 1;
				}

				Guard.IsGreaterThanOrEqualTo( arrayLength,
				                              arrayIndex + count,
				                              nameof(arrayIndex) );
			} else {
				// The value-type branch copies every slot, defaults included, which matches how
				// value-type keys are counted.
				m_BackingList.CopyTo( array,
				                      arrayIndex );
			}
		}

		#endregion // IDictionary< int, TItem > Implementation


		#region ICollection< TItem > Implementation

		/// <inheritdoc cref="IndexOf(TItem)"/>.
		public int IndexOf( TItem item )
		{
			// The scan covers empty slots too. Because AreItemsEqual treats two nulls as the same
			// reference, searching for null in a reference-type map returns the first empty slot.
			for ( int i = 0, count = m_BackingList.Count; i < count; i++ ) {
				if ( AreItemsEqual( m_BackingList[i],
				                    item ) )
					return i;
			}

			return -1;
		}


		/// <inheritdoc cref="Add(TItem)"/>.
		public void Add( TItem item )
		{
			CheckIsReadOnly( nameof(Add) );
			// The item lands at the key equal to the backing list length rather than Count. With
			// the default constructor that is key 17, since slots 0 to 16 are pre-filled.
			m_BackingList.Add( item );
		}


		/// <inheritdoc cref="Remove(TItem)"/>.
		public bool Remove( TItem item )
		{
			CheckIsReadOnly( nameof(Remove) );
			int index = IndexOf( item );
			if ( index == -1 )
				return false;

			// The first matching slot is removed by key. A null item found at an empty slot fails
			// ContainsKey inside Remove(int), so the result is false.
			return Remove( index );
		}


		/// <inheritdoc cref="Contains(TItem)"/>.
		public bool Contains( TItem item )
		{
			return IndexOf( item ) >= 0;
		}


		/// <inheritdoc cref="GetEnumerator"/>
		public IEnumerator< KeyValuePair< int, TItem > > GetEnumerator()
		{
			IEnumerable< int > keys = GetValidKeys();
			foreach ( int key in keys ) {
				TItem item = m_BackingList[key];
				yield return new KeyValuePair< int, TItem >( key, item );
			}
		}


		IEnumerator< TItem > IEnumerable< TItem >.GetEnumerator()
		{
			IEnumerable< int > keys = GetValidKeys();
			foreach ( int key in keys ) {
				TItem item = m_BackingList[key];
				yield return item;
			}
		}


		IEnumerator IEnumerable.GetEnumerator()
			=> GetEnumerator();


		#endregion // ICollection< TItem > Implementation


		#region Private Methods

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private void EnsureSize( int key )
		{
			Guard.IsGreaterThanOrEqualTo( key,
			                              0,
			                              nameof(key) );

			// Slots are padded one by one with default. For example, key 5 on a two-slot list
			// appends slots 2, 3, 4 and 5.
			while ( m_BackingList.Count <= key )
				m_BackingList.Add( m_DefaultValue );
		}


		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private void CheckIsReadOnly( [JetBrains.Annotations.NotNull] string operation )
		{
			Guard.IsFalse( m_IsReadOnly,
			               "This collection is read-only.  The operation '{0}' cannot be performed.",
			               operation );
		}


		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private bool AreItemsEqual( TItem left,
		                            TItem right )
		{
			// For reference types, identity and null are decided here, so the comparer never
			// receives null. For value types both items go straight to the comparer.
			if ( m_IsItemReferenceType ) {
				if ( ReferenceEquals( left,
				                      right ) )
					return true;

				if ( (left == null) ||
				     (right == null) )
					return false;
			}

			if ( m_ItemComparer.Compare( left,
			                             right ) == 0 )
				return true;

			return false;
		}

		#endregion // Private Methods


		#region Attributes

		private readonly List< TItem > m_BackingList;
		private readonly IComparer< TItem > m_ItemComparer;
		private bool m_IsReadOnly;

		/// <summary>
		/// This field is default(TItem). It is used both to pad new slots and to clear removed
		/// ones.
		/// </summary>
		private readonly TItem m_DefaultValue;
		/// <summary>
		/// This is computed once in the constructor, so the type test is not repeated on every
		/// lookup.
		/// </summary>
		private readonly bool m_IsItemReferenceType;

		#endregion // Attributes
	}
}
