using System;
using System.Collections.Generic;
using System.Linq;
using BrateRel.Shared.Core;

namespace BrateRel.Common.Model.DirectoryServices
{
    /// <summary>
    /// A directory user; equal to another with the same group memberships in the same order
    /// (DomainUserDataEqualityComparer sorts them first).
    /// </summary>
    public class DomainUserData : BaseModel
    {
        public List<string> GroupMemberships { get; set; }

        public override bool Equals(object obj) =>
            obj is DomainUserData other &&
            (GroupMemberships ?? new List<string>()).SequenceEqual(other.GroupMemberships ?? new List<string>(), StringComparer.Ordinal);

        public override int GetHashCode() =>
            (GroupMemberships ?? new List<string>()).Aggregate(0, (hash, group) => hash ^ StringComparer.Ordinal.GetHashCode(group ?? string.Empty));
    }
}
