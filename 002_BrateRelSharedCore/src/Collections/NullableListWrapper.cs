using System.Collections.Generic;

namespace BrateRel.Shared.Core.Collections
{
	/// <summary>
	/// A read-only view of a list of values as their nullable form.
	/// </summary>
	public class NullableListWrapper< TValue > : TransformListWrapper< TValue, TValue? >
		where TValue : struct
	{
		public NullableListWrapper( IList< TValue > items )
			: base( items, item => item ) { }
	}
}
