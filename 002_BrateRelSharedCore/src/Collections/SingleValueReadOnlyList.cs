using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace BrateRel.Shared.Core.Collections
{
	/// <summary>
	/// A read only list that is just a wrapper around a single element.
	/// It is read only and has a fixed size.
	/// </summary>
	/// <typeparam name="T">Type of the element</typeparam>
	public class SingleValueReadOnlyList< T > : IList< T >
	{
		// FIELDS ////////////////////////////////////////////////////////////////////////////////////////////////////
		private readonly T m_Element;
		private readonly int m_Count;

		private const string ERROR_MESSAGE = "The collection is read only.";

		// CONSTRUCTORS /////////////////////////////////////////////////////////////////////////////////////////////
		public static SingleValueReadOnlyList< TValue > Create< TValue >( TValue element, int count )
		{
			return new SingleValueReadOnlyList< TValue >( element, count );
		}

		/// <summary>
		/// Read only collection around a single element with a fixed size. This is equivalent to
		/// a list of the provided element with a size of count.
		/// </summary>
		/// <param name="element">Element to wrap</param>
		/// <param name="count">Number of copies to create in the list. Cannot be less than 0.</param>
		public SingleValueReadOnlyList( T element, int count )
		{
			// Count must be zero or more. Zero gives an empty list.
			Guard.IsGreaterThan( count, -1 );
			m_Count = count;
			// When the list is empty the element is not kept, so an empty list holds no reference
			// to the caller's value and m_Element stays default(T).
			if( count > 0 )
			{
				m_Element = element;
			}
		}

		// FUNCTIONS ////////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary><see cref="IList{T}.IndexOf"/> </summary>
		public int IndexOf( T item )
			=> m_Count > 0 && EqualityComparer< T >.Default.Equals( item, m_Element ) ? 0 : -1;

		/// <summary><see cref="IList{T}.Insert"/></summary>
		/// 
		/// <remarks>This method is not supported as this collection is read only.</remarks>
		public void Insert( int index, T item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary><see cref="IList{T}.RemoveAt"/></summary>
		/// <remarks>This method is not supported as this collection is read only.</remarks>
		public void RemoveAt( int index ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary><see cref="IList{T}.Item"/></summary>
		/// 
		/// <remarks>This property is read only and cannot be set.</remarks>
		public T this[ int index ]
		{
			get 
			{
				// Valid indexes run from 0 to Count - 1. With Count 0 the range is 0 to -1, so
				// every index is rejected.
				Guard.IsWithinInclusiveRange( index, 0, m_Count - 1 );
				return m_Element;
			}
			set => throw new NotSupportedException( ERROR_MESSAGE );
		}

		/// <summary><see cref="ICollection{T}.Add"/></summary>
		/// <remarks>This method is not supported as this collection is read only.</remarks>
		public void Add( T item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary><see cref="ICollection{T}.Clear"/></summary>
		/// <remarks>This method is not supported as this collection is read only.</remarks>
		public void Clear() => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary><see cref="ICollection{T}.Contains"/></summary>
		public bool Contains( T item ) => IndexOf( item ) >= 0;

		/// <summary><see cref="ICollection{T}.CopyTo"/></summary>
		public void CopyTo( T[] array, int arrayIndex )
		{
			// For example, length 5 with arrayIndex 2 leaves 3 slots, which is enough for Count 3.
			// Items are written to slots 2 to 4.
			Guard.IsGreaterThanOrEqualTo(
				array.Length - arrayIndex,
				Count,
				"destination array has insufficient space"
			);

			for( int i = 0; i < Count; i++ )
			{
				array[ arrayIndex + i ] = m_Element;
			}
		}

		/// <summary><see cref="ICollection{T}.Count"/></summary>
		/// <returns>Number of elements in the list</returns>
		public int Count => m_Count;

		/// <summary><see cref="ICollection{T}.IsReadOnly"/></summary>
		/// <returns>This collection is read only so will <c>always</c> return <c>true</c></returns>
		public bool IsReadOnly => true;

		/// <summary><see cref="ICollection{T}.Remove"/></summary>
		/// <remarks>This method is not supported as this collection is read only.</remarks>
		public bool Remove( T item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary><see cref="IEnumerable{T}.GetEnumerator"/></summary>
		public IEnumerator< T > GetEnumerator() => Enumerable.Repeat( m_Element, m_Count ).GetEnumerator();

		/// <summary><see cref="IEnumerable.GetEnumerator"/></summary>
		IEnumerator IEnumerable.GetEnumerator() => Enumerable.Repeat( m_Element, m_Count ).GetEnumerator();
	}
}
