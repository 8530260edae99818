using System;
using System.Collections;
using System.Collections.Generic;


namespace BrateRel.Shared.Core.Collections
{
	/// <summary> Read only collection that is actually read only. The underlying collection cannot be modified. </summary>
	/// <typeparam name="T">Type of item in the collection</typeparam>
	public class RealReadOnlyCollection< T > : ICollection< T >, IReadOnlyCollection< T >
	{
		// FIELDS ////////////////////////////////////////////////////////////////////////////////////////////////////
		private const string READ_ONLY_ERROR_MESSAGE = "This collection is read only.";

		/// <summary>
		/// Exactly one of these two fields is set, depending on which constructor ran. Every member
		/// tests m_Values first and falls back to m_OtherValues.
		/// </summary>
		private readonly ICollection< T > m_Values;
		private readonly IReadOnlyCollection< T > m_OtherValues;

		// CONSTRUCTORS //////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Create read only wrapper around an existing collection
		/// </summary>
		/// <param name="values">Existing collection</param>
		public RealReadOnlyCollection( ICollection< T > values )
		{
			Guard.IsNotNull( values );
			m_Values = values;
		}

		/// <summary>
		/// Create read only wrapper around an existing collection
		/// </summary>
		/// <param name="values">Existing collection</param>
		public RealReadOnlyCollection( IReadOnlyCollection< T > values )
		{
			// A List<T> implements both interfaces, so passing one makes the constructor call
			// ambiguous and the caller has to cast it to pick a branch.
			Guard.IsNotNull( values );
			m_OtherValues = values;
		}

		// FUNCTIONS /////////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// <see cref="ICollection{T}.Remove"/> - This operation is not supported by this collection as it is read only.
		/// </summary>
		/// <exception cref="System.NotSupportedException">Always thrown as this collection is read only.</exception>
		public bool Remove( T item ) => throw new NotSupportedException( READ_ONLY_ERROR_MESSAGE );

		/// <see cref="ICollection{T}.Add"/>
		/// <exception cref="System.NotSupportedException">
		/// <see cref="ICollection{T}.Add"/> - This operation is not supported by this collection as it is read only.
		/// </exception>
		public void Add( T item ) => throw new NotSupportedException( READ_ONLY_ERROR_MESSAGE );

		/// <see cref="ICollection{T}.Clear"/>
		/// <exception cref="System.NotSupportedException">
		/// <see cref="ICollection{T}.Clear"/> - This operation is not supported by this collection as it is read only.
		/// </exception>
		public void Clear() => throw new NotSupportedException( READ_ONLY_ERROR_MESSAGE );

		/// <summary>
		/// <see cref="IEnumerable{T}.GetEnumerator"/> - This operation does not mutate the underlying collection.
		/// </summary>
		public IEnumerator< T > GetEnumerator() =>
			m_Values != null ? m_Values.GetEnumerator() : m_OtherValues.GetEnumerator();

		/// <summary>
		/// <see cref="IEnumerable{T}.GetEnumerator"/> - This operation does not mutate the underlying collection.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// <see cref="ICollection{T}.Contains"/>
		/// </summary>
		public bool Contains( T item )
		{
			if( m_Values != null )
			{
				return m_Values.Contains( item );
			}

			// IReadOnlyCollection has no Contains, so this scans every item with the default
			// comparer. It costs O(n) and ignores any comparer the wrapped collection uses.
			var comparer = EqualityComparer< T >.Default;
			foreach( var value in m_OtherValues )
			{
				if( comparer.Equals( value, item ) )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// <see cref="ICollection{T}.CopyTo"/>
		/// </summary>
		public void CopyTo( T[] array, int arrayIndex )
		{
			if( m_Values != null )
			{
				m_Values.CopyTo( array, arrayIndex );
				return;
			}

			// Space is checked before any write, so a short array fails with nothing copied. For
			// example, length 10 with arrayIndex 7 leaves 3 slots for 4 items and is rejected.
			Guard.IsGreaterThanOrEqualTo( array.Length - arrayIndex, m_OtherValues.Count, "arrayIndex" );
			int index = arrayIndex;
			foreach( var value in m_OtherValues )
			{
				array[ index ] = value;
				index++;
			}
		}

		/// <summary>
		/// <see cref="ICollection{T}.Count"/>
		/// </summary>
		public int Count => m_Values?.Count ?? m_OtherValues?.Count ?? 0;

		/// <summary>
		/// <see cref="ICollection{T}.IsReadOnly"/> - This collection is always read only.
		/// </summary>
		public bool IsReadOnly => true;
	}
}
