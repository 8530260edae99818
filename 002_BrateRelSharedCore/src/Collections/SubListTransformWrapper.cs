using System;
using System.Collections;
using System.Collections.Generic;
using BrateRel.Shared.Core.Attributes;


namespace BrateRel.Shared.Core.Collections
{
	/// <summary>
	/// Converts the specified flipped list to a read only flipped list where each item is the return value
	/// of the provided transform function applied to the source item.
	/// </summary>
	/// <typeparam name="TItem">Item to convert from flipped list</typeparam>
	/// <typeparam name="TValue">Transformed items to provide via a read only list</typeparam>
	public sealed class SubListTransformWrapper< TItem, TValue > : IList< TValue >
	{
		// CONSTANTS /////////////////////////////////////////////////////////////////////////////////////////////////
		private const string ERROR_MESSAGE = "The collection is read only.";

		// FIELDS ////////////////////////////////////////////////////////////////////////////////////////////////////
		private readonly IList< TItem > m_SourceList;
		/// <summary>
		/// The view covers source indexes from m_StartIndex inclusive to m_EndIndex exclusive. With
		/// start 3 and end 7, Count is 4, view index 0 reads source item 3 and view index 3 reads
		/// source item 6.
		/// </summary>
		private readonly int m_StartIndex;
		private readonly int m_EndIndex;

		/// <summary>
		/// Function to call on each item to transform it from the source to the requested value.
		/// </summary>
		private readonly Func< TItem, TValue > m_TransformFunction;


		// FUNCTIONS /////////////////////////////////////////////////////////////////////////////////////////////////
		public static SubListTransformWrapper< TI, TV > Create< TI, TV >(
			[NotNull] IList< TI > sourceList,
			int startIndex,
			int endIndex,
			[NotNull] Func< TI, TV > transformFunction
		)
		{
			return new SubListTransformWrapper< TI, TV >( sourceList, startIndex, endIndex, transformFunction );
		}

		/// <summary>
		/// Constructs a transformed view of the specified large list for the provided range
		/// </summary>
		/// <param name="sourceList">
		/// List of flipped items. This list will not be wrapped. It must not be null.
		/// </param>
		/// <param name="startIndex">Inclusive start index into the specified list</param>
		/// <param name="endIndex">Exclusive end index into the specified list</param>
		/// <param name="transformFunction">
		/// The function to call on each item to transform the source item to the value item.
		/// This function can't be null.
		/// </param>
		public SubListTransformWrapper(
			[NotNull] IList< TItem > sourceList,
			int startIndex,
			int endIndex,
			[NotNull] Func< TItem, TValue > transformFunction
		)
		{
			Guard.IsNotNull( sourceList );
			m_SourceList = sourceList;
			Guard.IsGreaterThanOrEqualTo(
				startIndex,
				0,
				"startIndex"
			);
			m_StartIndex = startIndex;
			// An end equal to the start is allowed and gives an empty view.
			Guard.IsGreaterThanOrEqualTo(
				endIndex,
				startIndex,
				"startIndex"
			);
			m_EndIndex = endIndex;
			// The source count is checked only here. The source list is referenced, not copied, so
			// if it shrinks later, reads fail at the source indexer.
			Guard.IsGreaterThanOrEqualTo(
				sourceList.Count,
				endIndex,
				"endIndex < Count"
			);
			Guard.IsNotNull( transformFunction );
			m_TransformFunction = transformFunction;
		}

		// N.B. Don't bother with caching the transform because it is as slow with the cache as it is without.

		/// <summary>
		/// <see cref="IList{T}.IndexOf"/>
		/// </summary>
		public int IndexOf( TValue item )
		{
			for( int index = m_StartIndex; index < m_EndIndex; index++ )
			{
				// The transform runs again on each comparison. The static object.Equals accepts
				// null on either side and calls the transformed value's Equals override.
				if( Equals( m_TransformFunction( m_SourceList[ index ] ), item ) )
				{
					// The result is relative to the view, not an index into the source.
					return index - m_StartIndex;
				}
			}

			return -1;
		}

		/// <summary>
		/// <see cref="IList{T}.Insert"/>
		/// <remarks>This is a read only collection so will never succeed</remarks>
		/// </summary>
		public void Insert( int index, TValue item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="IList{T}.RemoveAt"/>
		/// <remarks>This is a read only collection so will never succeed</remarks>
		/// </summary>
		public void RemoveAt( int index ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="IList{T}.Item"/>
		/// </summary>
		public TValue this[ int index ]
		{
			get { return m_TransformFunction( m_SourceList[ index + m_StartIndex ] ); }
			set => throw new NotSupportedException( ERROR_MESSAGE );
		}

		/// <summary>
		/// <see cref="ICollection{T}.Add"/>
		/// <remarks>This is a read only collection so will never succeed</remarks>
		/// </summary>
		public void Add( TValue item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ICollection{T}.Clear"/>
		/// <remarks>This is a read only collection so will never succeed</remarks>
		/// </summary>
		public void Clear() => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ICollection{T}.Contains"/>
		/// </summary>
		/// <returns>True if the item is contained in the collection.</returns>
		public bool Contains( TValue item )
			=> IndexOf( item ) >= 0;

		/// <summary>
		/// <see cref="ICollection{T}.CopyTo"/>
		/// </summary>
		public void CopyTo( TValue[] array, int arrayIndex )
		{
			// Copying stops at the end of the view or the end of the array, whichever comes first,
			// so a short array gets a partial copy and no exception. With Count 5, array length 4
			// and arrayIndex 2, two items are written.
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
		/// <returns>
		/// True This is a read only collection so will always return <c>True</c>
		/// The user cannot mutate this object in any way.
		/// </returns>
		public bool IsReadOnly => true;

		/// <summary>
		/// <see cref="ICollection{T}.Remove"/>
		/// <remarks>This is a read only collection so will never succeed</remarks>
		/// </summary>
		public bool Remove( TValue item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="IEnumerable{T}.GetEnumerator"/>
		/// </summary>
		public IEnumerator< TValue > GetEnumerator()
		{
			// Items are read through the source indexer, not the source's enumerator, so a change
			// to the source during the loop is read as it happens and does not throw. Each item is
			// transformed only when it is reached.
			for( int index = m_StartIndex; index < m_EndIndex; index++ )
			{
				yield return m_TransformFunction( m_SourceList[ index ] );
			}
		}

		/// <summary>
		/// <see cref="IEnumerable{T}.GetEnumerator"/>
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
