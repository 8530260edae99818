using System;
using System.Collections;
using System.Collections.Generic;


namespace BrateRel.Shared.Core.Collections
{
	/// <summary>
	/// Wraps a flipped list of source items and converts it to a readonly list of
	/// transformed items.
	/// </summary>
	/// <typeparam name="TItem">Type of element in the underlying flipped list</typeparam>
	/// <typeparam name="TValue">Transformed type that the user will request</typeparam>
	public class TransformListWrapper< TItem, TValue > : IList< TValue >
	{
		// CONSTANTS /////////////////////////////////////////////////////////////////////////////////////////////////
		private const string READ_ONLY_ERROR_MESSAGE =
			"The TransformListWrapper<TItem, TValue> is read-only. This method is not supported.";

		// FIELDS ////////////////////////////////////////////////////////////////////////////////////////////////////
		private readonly IList< TItem > m_ItemList;
		private readonly Func< TItem, TValue > m_TransformationFunction;

		// FUNCTIONS /////////////////////////////////////////////////////////////////////////////////////////////////

		public static TransformListWrapper< TI, TV > Create< TI, TV >(
			IList< TI > items,
			Func< TI, TV > transformationFunction
		)
		{
			return new TransformListWrapper< TI, TV >( items, transformationFunction );
		}

		/// <summary> Constructs a transform wrapper around the specified source list </summary>
		/// <param name="items">The list to wrap. If this is null, an empty list is assumed.</param>
		/// <param name="transformationFunction">
		/// Transformation function from <typeparamref name="TItem"/> to <typeparamref name="TValue"/>
		/// </param>
		public TransformListWrapper(
			IList< TItem > items,
			Func< TItem, TValue > transformationFunction
		)
		{
			// A null list becomes an empty view. The transform is not checked on this path, and
			// the stub transform is never called because there are no items.
			if( items == null )
			{
				m_ItemList = new List< TItem >( 0 );
				m_TransformationFunction = ( TItem i ) => { return default( TValue ); };
				return;
			}

			m_ItemList = items;
			// With a real list the transform is required.
			Guard.IsNotNull( transformationFunction );
			m_TransformationFunction = transformationFunction;
		}

		/// <see cref="IList{T}.IndexOf"/>
		public int IndexOf( TValue value )
		{
			// Each item is transformed on every scan until a match is found. Nothing is cached, so
			// an expensive transform costs as much on each call.
			var comparer = EqualityComparer< TValue >.Default;
			for( int index = 0; index < m_ItemList.Count; index++ )
			{
				var transformedValue = m_TransformationFunction( m_ItemList[ index ] );
				if( comparer.Equals( transformedValue, value ) )
				{
					return index;
				}
			}
			return -1;
		}

		/// <see cref="IList{T}.Insert"/>
		/// <exception cref="NotSupportedException">This operation is not supported as this is a read only collection</exception>
		public void Insert( int index, TValue value ) => throw new NotSupportedException( READ_ONLY_ERROR_MESSAGE );

		/// <see cref="IList{T}.RemoveAt"/>
		/// <exception cref="NotSupportedException">This operation is not supported as this is a read only collection</exception>
		public void RemoveAt( int index ) => throw new NotSupportedException( READ_ONLY_ERROR_MESSAGE );

		/// <see cref="IList{T}.Item"/>
		/// <exception cref="NotSupportedException">Setting is not supported as this is a read only collection</exception>
		public TValue this[ int index ]
		{
			// The index goes straight to the source indexer, so range checking is left to the
			// source list.
			get { return m_TransformationFunction( m_ItemList[ index ] ); }
			set => throw new NotSupportedException( READ_ONLY_ERROR_MESSAGE );
		}

		/// <see cref="ICollection{T}.Add"/>
		/// <exception cref="NotSupportedException">This operation is not supported as this is a read only collection</exception>
		public void Add( TValue value ) => throw new NotSupportedException( READ_ONLY_ERROR_MESSAGE );

		/// <see cref="ICollection{T}.Clear"/>
		/// <exception cref="NotSupportedException">This operation is not supported as this is a read only collection</exception>
		public void Clear() => throw new NotSupportedException( READ_ONLY_ERROR_MESSAGE );

		/// <see cref="ICollection{T}.Contains"/>
		public bool Contains( TValue value )
		{
			var comparer = EqualityComparer< TValue >.Default;
			// This goes through GetEnumerator and so uses the source's own enumerator, including
			// any check it makes for changes during the loop.
			foreach( var currentValue in this )
			{
				if( comparer.Equals( currentValue, value ) )
				{
					return true;
				}
			}

			return false;
		}

		/// <see cref="ICollection{T}.CopyTo"/>
		public void CopyTo( TValue[] array, int arrayIndex )
		{
			// There is no space check up front. A short array throws IndexOutOfRangeException
			// after the earlier slots have already been written.
			int index = arrayIndex;
			foreach( var value in this )
			{
				array[ index ] = value;
				index++;
			}
		}

		/// <see cref="ICollection{T}.Count"/>
		public int Count => m_ItemList.Count;

		/// <see cref="ICollection{T}.IsReadOnly"/> - Always returns true because this is a read only collection
		public bool IsReadOnly => true;

		/// <see cref="ICollection{T}.Remove"/>
		/// <exception cref="NotSupportedException">This operation is not supported as this is a read only collection</exception>
		public bool Remove( TValue value ) => throw new NotSupportedException( READ_ONLY_ERROR_MESSAGE );

		/// <see cref="IEnumerable{T}.GetEnumerator"/>
		public IEnumerator< TValue > GetEnumerator()
		{
			foreach( var value in m_ItemList )
			{
				yield return m_TransformationFunction( value );
			}
		}

		/// <see cref="IEnumerable{T}.GetEnumerator"/>
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
