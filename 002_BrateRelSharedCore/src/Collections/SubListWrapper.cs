using System;
using System.Collections;
using System.Collections.Generic;
using BrateRel.Shared.Core.Attributes;


namespace BrateRel.Shared.Core.Collections
{
	/// <summary>
	/// Converts the specified flipped large list wrapper to a flipped list wrapper of the provided range.
	/// </summary>
	/// <typeparam name="T">Type of item in the list</typeparam>
	public class SubListWrapper< T > : IList< T >
	{
		// CONSTANTS /////////////////////////////////////////////////////////////////////////////////////////////////
		private const string ERROR_MESSAGE = "The collection is read only.";

		// FIELDS ////////////////////////////////////////////////////////////////////////////////////////////////////
		private readonly IList< T > m_SourceList;
		/// <summary>
		/// Indexes are shifted by m_StartIndex. With start 2 and end 5, view index 0 reads source
		/// item 2 and Count is 3.
		/// </summary>
		private readonly int m_StartIndex;
		private readonly int m_EndIndex;

		// FUNCTIONS /////////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Constructs a view of the specified large list for the provided range
		/// </summary>
		/// <param name="sourceList">List to wrap. This list will not be wrapped. It must not be null. </param>
		/// <param name="startIndex">Inclusive start index into the specified list</param>
		/// <param name="endIndex">Exclusive end index into the specified list</param>
		public SubListWrapper( [NotNull] IList< T > sourceList, int startIndex, int endIndex )
		{
			Guard.IsNotNull( sourceList );
			m_SourceList = sourceList;
			Guard.IsGreaterThanOrEqualTo(
				startIndex,
				0,
				"startIndex"
			);
			Guard.IsGreaterThanOrEqualTo(
				endIndex,
				startIndex,
				"startIndex"
			);
			// The source count is checked only here. A later shrink of the referenced source shows
			// up as an error from the source indexer.
			Guard.IsGreaterThanOrEqualTo(
				sourceList.Count,
				endIndex,
				"endIndex < Count"
			);

			// The bounds are stored only after all three checks pass, and an end equal to the
			// start gives an empty view.
			m_StartIndex = startIndex;
			m_EndIndex = endIndex;
		}


		/// <summary>
		/// <see cref="IList{T}.IndexOf"/>
		/// </summary>
		public int IndexOf( T item )
		{
			for( int index = m_StartIndex; index < m_EndIndex; index++ )
			{
				// The static object.Equals handles null on either side. Value types are boxed on
				// each comparison.
				if( Equals( m_SourceList[ index ], item ) )
				{
					return index - m_StartIndex;
				}
			}
			return -1;
		}

		/// <summary>
		/// <see cref="IList{T}.Insert"/>
		/// <remarks>This is a read only collection so will never succeed</remarks>
		/// </summary>
		public void Insert( int index, T item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="IList{T}.RemoveAt"/>
		/// <remarks>This is a read only collection so will never succeed</remarks>
		/// </summary>
		public void RemoveAt( int index ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="IList{T}.Item"/>
		/// </summary>
		public T this[ int index ]
		{
			get { return m_SourceList[ index + m_StartIndex ]; }
			set => throw new NotSupportedException( ERROR_MESSAGE );
		}

		/// <summary>
		/// <see cref="ICollection{T}.Add"/>
		/// <remarks>This is a read only collection so will never succeed</remarks>
		/// </summary>
		public void Add( T item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ICollection{T}.Clear"/>
		/// <remarks>This is a read only collection so will never succeed</remarks>
		/// </summary>
		public void Clear() => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ICollection{T}.Contains"/>
		/// </summary>
		/// <returns>True if the item is contained in the collection.</returns>
		public bool Contains( T item )
			=> IndexOf( item ) >= 0;

		/// <summary>
		/// <see cref="ICollection{T}.CopyTo"/>
		/// </summary>
		public void CopyTo( T[] array, int arrayIndex )
		{
			// Copying stops at the end of the view or the end of the array, so a short destination
			// is filled partially and no exception is thrown.
			for( int index = 0; index < Count && index + arrayIndex < array.Length; index++ )
			{
				array[ arrayIndex + index ] = this[ index ];
			}
		}

		/// <summary>
		/// <see cref="ICollection{T}.Count"/>
		/// </summary>
		public int Count
		{
			get { return m_EndIndex - m_StartIndex; }
		}

		/// <summary>
		/// <see cref="ICollection{T}.IsReadOnly"/>
		/// </summary>
		/// <returns>True This is a read only collection so will always return <c>True</c></returns>
		public bool IsReadOnly => true;

		/// <summary>
		/// <see cref="ICollection{T}.Remove"/>
		/// <remarks>This is a read only collection so will never succeed</remarks>
		/// </summary>
		public bool Remove( T item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="IEnumerable{T}.GetEnumerator"/>
		/// </summary>
		public IEnumerator< T > GetEnumerator()
		{
			// The loop uses the source indexer, so the source enumerator's modification checks
			// never apply here.
			for( int index = m_StartIndex; index < m_EndIndex; index++ )
			{
				yield return m_SourceList[ index ];
			}
		}

		/// <summary>
		/// <see cref="IEnumerable{T}.GetEnumerator"/>
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
