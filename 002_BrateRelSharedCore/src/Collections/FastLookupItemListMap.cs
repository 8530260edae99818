using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using BrateRel.Shared.Core.Attributes;


namespace BrateRel.Shared.Core.Collections
{
	/// <summary>
	/// This is a collection that is backed by a List.  It can be thought of as a sparsely populated List where the
	/// item itself provides an integer to be treated as the index to store the item.  This item wrapping class can
	/// provide O(1) access like a dictionary while maintaining the memory packing of a List.
	/// </summary>
	/// <typeparam name="TItem"></typeparam>
	public class FastLookupItemListMap< TItem > : BaseModel,
	                                              IDictionary< int, IList< TItem > >,
	                                              IReadOnlyDictionary< int, IList< TItem > >,
	                                              ILookup< int, TItem >
	{
		#region Constructor

		public FastLookupItemListMap()
			: this( 16, 4 ) { }


		public FastLookupItemListMap( int maxKeyValue,
		                              int bufferSize,
		                              IComparer< TItem > defaultComparer = null )
		{
			Guard.IsGreaterThanOrEqualTo( maxKeyValue,
			                              0,
			                              nameof(maxKeyValue) );
			Guard.IsGreaterThan( int.MaxValue,
			                     maxKeyValue,
			                     nameof(maxKeyValue) );

			// Capacity is one more than the largest expected key, so keys 0 through maxKeyValue
			// fit without regrowth; the int.MaxValue check above keeps this addition from
			// overflowing.
			m_NestedList = new List< IList< TItem > >( maxKeyValue + 1 );
			Guard.IsGreaterThanOrEqualTo( bufferSize,
			                              0,
			                              nameof(bufferSize) );

			m_BufferSize = bufferSize;
			m_IsReadOnly = false;
			m_ItemComparer = defaultComparer ?? Comparer< TItem >.Default;
		}


		#endregion // Constructor


		#region Public Methods

		public void MakeReadOnly()
		{
			// Locks only the read-only switch and the wrapping pass; the other members take no
			// lock, so this does not make concurrent use of the map safe.
			lock ( this ) {
				m_IsReadOnly = true;

				//	Go through all the collections and make them read-only.  This prevents any other
				//	collection wrappers that may have had access to the list to add anything to it.

				for ( int count = m_NestedList.Count, i = 0; i < count; i++ ) {
					IList< TItem > itemList = m_NestedList[i];
					if ( itemList == null ||
					     itemList.IsReadOnly )
						continue;
					// Replaces each writable inner list with a read-only wrapper, so code holding
					// the map cannot add through the lists it hands out after this point.
					itemList = new ReadOnlyListWrapper< TItem >( itemList );
					m_NestedList[i] = itemList;
				}
			}
		}


		public bool IsReadOnly => m_IsReadOnly;


		public void Clear()
		{
			CheckIsReadOnly( nameof(Clear) );
			m_NestedList.Clear();
		}


		#endregion // Public Methods


		#region IDictionary< int, IList< TItem > > Implementation

		/// <summary>
		/// Count is the number of slots, empty ones included, not the number of keys that hold a
		/// list.
		/// </summary>
		public int Count => m_NestedList.Count;


		/// <inheritdoc cref="ContainsKey"/>.
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public bool ContainsKey( int key )
		{
			// A key is "contained" whenever it falls inside the slot range, even if its slot is
			// null; TryGetValue and GetValidKeys are the checks that skip empty slots.
			return (key >= 0) &&
			       (key < m_NestedList.Count);
		}


		bool ILookup< int, TItem >.Contains( int key )
		{
			return ContainsKey( key );
		}


		public bool Contains( KeyValuePair< int, IList< TItem > > kvPair )
		{
			int key = kvPair.Key;
			if ( !ContainsKey( key ) )
				return false;

			IList< TItem > thisList = m_NestedList[key];
			IList< TItem > otherList = kvPair.Value;

			//	First compare the object references.  If the references are the same, then they
			//	are the same object.

			if ( thisList == otherList )
				return true;

			if ( (thisList == null) ||
			     (otherList == null) )
				return false;

			//	OK, the objects are different.  Compare the contents of the inner lists to make
			//	sure they contain the exact same things.

			int thisCount = thisList.Count;
			if ( thisCount != otherList.Count )
				return false;

			for ( int i = 0; i < thisCount; i++ ) {
				// Items are compared in order with the configured comparer, so the same items in a
				// different order count as different lists.
				if ( m_ItemComparer.Compare( thisList[i],
				                             otherList[i] ) != 0 )
					return false;
			}

			//	They are the same for all intents.

			return true;
		}


		public void Add( KeyValuePair< int, IList< TItem > > kvPair )
		{
			Add( kvPair.Key,
			     kvPair.Value );
		}


		public void Add( int key,
		                 IList< TItem > values )
		{
			CheckIsReadOnly( nameof(Add) );
			EnsureSize( key );
			// Only an empty slot may be filled here; use the indexer setter to replace an existing
			// list.
			Guard.IsTrue( m_NestedList[key] == null,
			              "An object with the supplied key:{0} already has been added to this collection.",
			              key );

			m_NestedList[key] = values;
		}


		public void AddItem( int key,
		                     TItem item )
		{
			CheckIsReadOnly( nameof(AddItem) );

			EnsureSize( key );
			IList< TItem > items = m_NestedList[key];
			if ( items == null ) {
				// The inner list is created on first use, with capacity taken from the bufferSize
				// given to the constructor.
				items = new List< TItem >( m_BufferSize );
				m_NestedList[key] = items;
			}

			items.Add( item );
		}


		public bool FastAddItem( int key,
		                         TItem item )
		{
			// Returns false rather than throwing when read-only or out of range, and never grows
			// the slot list, so the key must already have a slot.
			if ( m_IsReadOnly ||
			     !ContainsKey( key ) )
				return false;

			//	WARNING: faster version doesn't check to see if the collection is null before adding.

			m_NestedList[key]
				.Add( item );

			return true;
		}


		public bool FastAddRange( int key,
		                          IEnumerable< TItem > items )
		{
			// Same rules as FastAddItem, and a null sequence also returns false; the slot must
			// already hold a list.
			if ( m_IsReadOnly ||
			     (items == null) ||
			     !ContainsKey( key ) )
				return false;

			//	WARNING: faster version doesn't check to see if the collection is null before adding.

			IList< TItem > existing = m_NestedList[key];
			items.ForEach( existing.Add );

			return true;
		}


		public bool Remove( int key )
		{
			CheckIsReadOnly( nameof(Remove) );

			bool returnValue = false;
			if ( ContainsKey( key ) ) {
				returnValue = m_NestedList[key] != null;
				// Clears the slot and leaves the slot list its current length, so Count does not
				// shrink after a removal.
				m_NestedList[key] = null;
			}

			return returnValue;
		}


		public bool Remove( KeyValuePair< int, IList< TItem > > kvPair )
		{
			// Removes only when the stored list matches the given one, by reference or element by
			// element.
			return (Contains( kvPair )
				&& Remove( kvPair.Key ));
		}


		public bool TryGetValue( int key,
		                         out IList< TItem > values )
		{
			bool returnValue = false;
			values = null;

			if ( ContainsKey( key ) ) {
				values = m_NestedList[key];
				// A key in range but with an empty slot reports false and hands back null.
				returnValue = (values != null);
			}

			return returnValue;
		}


		/// <summary>
		/// Used to iterate all valid keys.  This is a helper method for our enumerators.
		/// </summary>
		public IEnumerable< int > GetValidKeys()
		{
			int itemCount = m_NestedList.Count;
			for ( int i = 0; i < itemCount; i++ ) {
				if ( m_NestedList[i] != null )
					yield return i;
			}
		}


		IEnumerable< int > IReadOnlyDictionary< int, IList< TItem > >.Keys => GetValidKeys();


		ICollection< int > IDictionary< int, IList< TItem > >.Keys
		{
			get
			{
				//	While not as efficient as just iterating the keys, we bend to the mighty interface...
				List< int > returnValue = new List< int >( m_NestedList.Count );
				returnValue.AddRange( GetValidKeys() );
				return returnValue;
			}
		}


		[CanBeNull]
		public IList< TItem > this[int key]
		{
			get
			{
				// The getter may return null for an in-range key whose slot is empty; an
				// out-of-range key fails the guard instead.
				Guard.IsTrue( ContainsKey( key ),
				              "The supplied key:{0} is not valid for this collection.",
				              key );

				return m_NestedList[key];
			}
			set
			{
				CheckIsReadOnly( "[]{this_set}" );
				// The setter grows the slot list as needed and overwrites any list already there;
				// assigning null empties the slot.
				EnsureSize( key );

				m_NestedList[key] = value;
			}
		}


		IEnumerable< TItem > ILookup< int, TItem >.this[int key]
		{
			get
			{
				Guard.IsTrue( ContainsKey( key ),
				              "The supplied key:{0} is not valid for this collection.",
				              key );

				IEnumerable< TItem > resultingList = m_NestedList[key];
				// The lookup view turns an empty slot into an empty sequence, so callers never get
				// null back.
				return resultingList ?? Enumerable.Empty< TItem >();
			}
		}


		IEnumerable< IList< TItem > > IReadOnlyDictionary< int, IList< TItem > >.Values
		{
			get
			{
				int itemCount = m_NestedList.Count;
				for ( int i = 0; i < itemCount; i++ ) {
					IList< TItem > item = m_NestedList[i];
					if ( item != null )
						yield return item;
				}
			}
		}


		ICollection< IList< TItem > > IDictionary< int, IList< TItem > >.Values
		{
			get
			{
				//	While not as efficient as just iterating the keys, we bend to the mighty interface...

				int nestedListCount = m_NestedList.Count;
				List< IList< TItem > > returnValue = new List< IList< TItem > >( nestedListCount );

				for ( int i = 0; i < nestedListCount; i++ ) {
					IList< TItem > item = m_NestedList[i];
					if ( item != null )
						returnValue.Add( item );
				}

				return returnValue;
			}
		}


		/// <inheritdoc cref="CopyTo(KeyValuePair{int,IList{TItem}}[],int)"/>.
		public void CopyTo( KeyValuePair< int, IList< TItem > >[] array,
		                    int offset )
		{
			throw new NotImplementedException( "CopyTo an KeyValuePair array is not implemented." );
		}


		/// <inheritdoc cref="GetEnumerator"/>
		public IEnumerator< KeyValuePair< int, IList< TItem > > > GetEnumerator()
		{
			int nestedListCount = m_NestedList.Count;

			for ( int i = 0; i < nestedListCount; i++ ) {
				IList< TItem > item = m_NestedList[i];
				if ( item == null )
					continue;

				yield return new KeyValuePair< int, IList< TItem > >( i, item );
			}
		}


		#region ILookup< int, TItem > Implementation

		IEnumerator< IGrouping< int, TItem > > IEnumerable< IGrouping< int, TItem > >.GetEnumerator()
		{
			int nestedListCount = m_NestedList.Count;

			for ( int i = 0; i < nestedListCount; i++ ) {
				IList< TItem > item = m_NestedList[i];
				if ( item == null )
					continue;

				yield return new GroupingStructure( i,
				                                    item );
			}
		}

		#endregion // ILookup< int, TItem > Implementation


		IEnumerator IEnumerable.GetEnumerator()
			=> GetEnumerator();


		#endregion // IDictionary< int, IList< TItem > > Implementation


		#region Private Methods

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private void EnsureSize( int key )
		{
			Guard.IsGreaterThanOrEqualTo( key,
			                              0,
			                              nameof(key) );

			// Pads with null slots up to the key, so adding key 10 to an empty map leaves slots 0
			// through 9 empty and makes Count 11.
			while ( m_NestedList.Count <= key )
				m_NestedList.Add( null );
		}


		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private void CheckIsReadOnly( [JetBrains.Annotations.NotNull] string operation )
		{
			Guard.IsFalse( m_IsReadOnly,
			               "This collection is read-only.  The operation '{0}' cannot be performed.",
			               operation );
		}

		#endregion // Private Methods


		#region Inner Classes
		//	NOTE: This implementation does not take flexibility into account
		//		  rather than performance and efficiency.

#pragma warning disable 618
		[SuppressMessage( "ReSharper", "StructCanBeMadeReadOnly" )]
		private readonly struct GroupingStructure: IGrouping< int, TItem >
#pragma warning restore 618
		{
			private readonly IEnumerable< TItem > m_Items;

			public GroupingStructure( int key,
			                          IList< TItem > items )
			{
				Key = key;
				// Null items become an empty sequence, so enumerating a grouping never fails on a
				// null list.
				m_Items = items ?? Enumerable.Empty< TItem >();
			}


			public int Key { get; }


			public IEnumerator< TItem > GetEnumerator()
				=> m_Items.GetEnumerator();


			IEnumerator IEnumerable.GetEnumerator()
				=> m_Items.GetEnumerator();
		}
		#endregion // Inner Classes


		#region Attributes

		private readonly List< IList< TItem > > m_NestedList;
		private readonly int m_BufferSize;
		private readonly IComparer< TItem > m_ItemComparer;
		private bool m_IsReadOnly;

		#endregion // Attributes
	}
}
