using System;
using System.Collections;
using System.Collections.Generic;
using BrateRel.Shared.Core.Attributes;


namespace BrateRel.Shared.Core.Collections
{
	/// <summary> 
	/// A read only set that wraps an underlying set without copying it.
	/// 
	/// Note that the wrapped set is mutable and since the ReadOnlySet has a reference, that set CAN be mutated.
	/// If the wrapped set needs to be complete read only, make sure there are no other references to it or
	/// create a copy of the set to
	/// wrap with this class.
	/// </summary>
	/// <typeparam name="TItem">Type of item in the set</typeparam>
	public class ReadOnlySet< TItem > : ISet< TItem >
	{
		// CONSTANTS /////////////////////////////////////////////////////////////////////////////////////////////////
		private const string ERROR_MESSAGE = "The ReadOnlySet is read-only and mutable operations are not allowed.";

		// FIELDS ////////////////////////////////////////////////////////////////////////////////////////////////////
		private readonly ISet< TItem > m_UnderlyingSet;

		// CONSTRUCTORS //////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Constructs a read-only version of the provided underlying set.
		/// 
		/// WARNING: Although this object is a read only set, the underlying set can still be mutated.
		/// Make sure that there are no references to the underlying set.
		/// </summary>
		/// <param name="set">Underlying concrete set</param>
		public ReadOnlySet( [NotNull] ISet< TItem > set )
		{
			// A null set is rejected here, so every forwarding member below can use
			// m_UnderlyingSet without its own null check.
			Guard.IsNotNull( set );
			// The reference is kept and nothing is copied. Count, Contains, the subset and
			// superset tests and enumeration all show later changes made to the wrapped set, and
			// they use its comparer. Enumeration uses the wrapped set's own enumerator, so a
			// change during a loop behaves as it would on that set; a HashSet, for example, throws
			// InvalidOperationException. Every mutating member throws NotSupportedException before
			// it looks at its argument, so null, empty or duplicate input gets the same exception.
			// The explicit ISet Add also throws rather than returning false. IsReadOnly reports
			// true even when the wrapped set reports false.
			m_UnderlyingSet  = set;
		}

		// FUNCTIONS /////////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// <see cref="ICollection{T}.Add"/>
		/// </summary>
		/// <param name="item">Cannot be modified as this is read only</param>
		public void Add( TItem item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ISet{TItem}.Add"/>
		/// </summary>
		/// <param name="item">Cannot be modified as this is read only</param>
		bool ISet< TItem >.Add( TItem item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ISet{TItem}.UnionWith"/>
		/// </summary>
		/// <param name="other">Cannot be modified as this is read only</param>
		public void UnionWith( IEnumerable< TItem > other ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ISet{TItem}.IntersectWith"/>
		/// </summary>
		/// <param name="other">Cannot be modified as this is read only</param>
		public void IntersectWith( IEnumerable< TItem > other )  => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ISet{TItem}.ExceptWith"/>
		/// </summary>
		/// <param name="other">Cannot be modified as this is read only</param>
		public void ExceptWith( IEnumerable< TItem > other ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ISet{TItem}.SymmetricExceptWith"/>
		/// </summary>
		/// <param name="other">Cannot be modified as this is read only</param>
		public void SymmetricExceptWith( IEnumerable< TItem > other ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ISet{TItem}.IsSubsetOf"/>
		/// </summary>
		/// <param name="other">Other <see cref="IEnumerable{T}"/> to be compared</param>
		/// <returns><c>true</c> if this object is a subset of <paramref name="other"/>, <c>false</c> otherwise</returns>
		public bool IsSubsetOf( IEnumerable< TItem > other ) => m_UnderlyingSet.IsSubsetOf( other );

		/// <summary>
		/// <see cref="ISet{TItem}.IsSupersetOf"/>
		/// </summary>
		/// <param name="other">Other <see cref="IEnumerable{T}"/> to be compared</param>
		/// <returns>
		/// <c>true</c> if this object is a superset of <paramref name="other"/>, <c>false</c> otherwise
		/// </returns>
		public bool IsSupersetOf( IEnumerable< TItem > other ) => m_UnderlyingSet.IsSupersetOf( other );

		/// <summary>
		/// <see cref="ISet{TItem}.IsProperSupersetOf"/>
		/// </summary>
		/// <param name="other">Other <see cref="IEnumerable{T}"/> to be compared</param>
		/// <returns>
		/// <c>true</c> if this object is a proper superset of <paramref name="other"/>, <c>false</c> otherwise
		/// </returns>
		public bool IsProperSupersetOf( IEnumerable< TItem > other ) => m_UnderlyingSet.IsProperSupersetOf( other );

		/// <summary>
		/// <see cref="ISet{TItem}.IsProperSubsetOf"/>
		/// </summary>
		/// <param name="other">Other <see cref="IEnumerable{T}"/> to be compared</param>
		/// <returns>
		/// <c>true</c> if this object is a proper subset of <paramref name="other"/>, <c>false</c> otherwise
		/// </returns>
		public bool IsProperSubsetOf( IEnumerable< TItem > other ) => m_UnderlyingSet.IsProperSubsetOf( other );

		/// <summary>
		/// <see cref="ISet{TItem}.Overlaps"/>
		/// </summary>
		/// <param name="other">Other <see cref="IEnumerable{T}"/> to be compared</param>
		/// <returns>
		/// <c>true</c> if this object overlaps <paramref name="other"/>, <c>false</c> otherwise
		/// </returns>
		public bool Overlaps( IEnumerable< TItem > other ) => m_UnderlyingSet.Overlaps( other );

		/// <summary>
		/// <see cref="ISet{TItem}.SetEquals"/>
		/// </summary>
		/// <param name="other">Other <see cref="IEnumerable{T}"/> to be compared</param>
		/// <returns><c>true</c> if this object set equals <paramref name="other"/>, <c>false</c> otherwise</returns>
		public bool SetEquals( IEnumerable< TItem > other ) => m_UnderlyingSet.SetEquals( other );

		/// <summary>
		/// <see cref="ICollection{T}.Clear"/>
		/// </summary>
		/// <notes>This is a read-only collection</notes>
		public void Clear() => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ICollection{T}.Contains"/>
		/// </summary>
		/// <param name="item">Item to check for.</param>
		/// <returns><c>true</c> if the item is in the set, <c>false</c> otherwise</returns>
		public bool Contains( TItem item ) => m_UnderlyingSet.Contains( item );

		/// <summary>
		/// <see cref="ICollection{T}.CopyTo"/>
		/// </summary>
		/// <param name="array">The array to copy into</param>
		/// <param name="arrayIndex">The index at which to start the copy</param>
		public void CopyTo( TItem[] array, int arrayIndex ) => m_UnderlyingSet.CopyTo( array, arrayIndex );

		/// <summary>
		/// <see cref="ICollection{T}.Remove"/>
		/// </summary>
		/// <notes>This is a read-only collection</notes>
		public bool Remove( TItem item ) => throw new NotSupportedException( ERROR_MESSAGE );

		/// <summary>
		/// <see cref="ICollection{T}.Count"/>
		/// </summary>
		public int Count => m_UnderlyingSet.Count;

		/// <summary>
		/// <see cref="ICollection{T}.IsReadOnly"/>
		/// </summary>
		public bool IsReadOnly => true;

		/// <summary>
		/// <see cref="IEnumerable{T}"/>
		/// </summary>
		public IEnumerator< TItem > GetEnumerator() => m_UnderlyingSet.GetEnumerator();

		/// <summary>
		/// <see cref="IEnumerable{T}"/>
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() => m_UnderlyingSet.GetEnumerator();
	}
}
