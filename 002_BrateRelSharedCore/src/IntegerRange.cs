/*
 * Holds a closed integer interval whose two bounds are always set together through Set, with value
 * equality and a hash built from both bounds.
 */
using System;

using Newtonsoft.Json;

namespace BrateRel.Shared.Core
{
    public class IntegerRange : BaseModel, IEquatable<IntegerRange>
    {
        #region Constructors

        public IntegerRange()
        {
        }

        /// <summary>
        /// Json.NET deserialization uses this constructor, so incoming bounds pass the same Set
        /// check as code callers.
        /// </summary>
        [JsonConstructorAttribute]
        public IntegerRange(int minimum, int maximum)
        {
            Set(minimum, maximum);
        }

        #endregion Constructors

        #region Properties

        public int Minimum { get; private set; }

        public int Maximum { get; private set; }

        #endregion Properties

        #region Methods

        public void Set(int minimum, int maximum)
        {
            // The check comes before either assignment, so the bounds are compared as a pair.
            Guard.IsGreaterThanOrEqualTo(maximum, minimum, "maximum");
            Minimum = minimum;
            Maximum = maximum;
        }

        public bool ContainsInclusive(int value)
        {
            // Both ends are included: for 3 to 5, values 3 and 5 return true and 6 returns false.
            return (Minimum <= value) && (value <= Maximum);
        }

        #endregion Methods

        #region Object overrides

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply wrap for large minimums; for 1 to 2 the hash is 397
                // ^ 2 = 399.
                return (Minimum.GetHashCode() * 397) ^ Maximum.GetHashCode();
            }
        }

        public override bool Equals(object obj)
        {
            // An argument that is not an IntegerRange becomes null here and so compares unequal.
            return Equals(obj as IntegerRange);
        }

        #endregion Object overrides

        #region IEquatable<IntegerRange> implementation

        public bool Equals(IntegerRange other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            return Minimum == other.Minimum && Maximum == other.Maximum;
        }

        #endregion IEquatable<IntegerRange> implementation
    }
}
