using System;
using System.Collections.Generic;

namespace BrateRel.Common.Model.DirectoryServices
{
    /// <summary>
    /// Class DomainUserDataEqualityComparer.
    /// </summary>
    public sealed class DomainUserDataEqualityComparer : EqualityComparer<DomainUserData>
    {

        /// <summary>
        /// When overridden in a derived class, determines whether two objects of type <paramref name="T" /> are equal.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>true if the specified objects are equal; otherwise, false.</returns>
        public override bool Equals(DomainUserData x, DomainUserData y)
        {
            // Same reference, including both null, counts as equal before any sorting.
            if(ReferenceEquals(x, y))
            {
                return true;
            }

            if(ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            /* Always sort prior to comparing. */
            x.GroupMemberships?.Sort(StringComparer.Ordinal);
            y.GroupMemberships?.Sort(StringComparer.Ordinal);

            return x.Equals(y);
        }

        /// <summary>
        /// When overridden in a derived class, returns a hash code for the specified object.
        /// </summary>
        /// <param name="user">The <see cref="T:System.Object" /> for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        public override int GetHashCode(DomainUserData user)
        {
            // Null hashes to 0; other values use the object's own hash, which must agree with the
            // sorted-list equality above.
            return ReferenceEquals(user, null) ? 0 : user.GetHashCode();
        }
        }
}
