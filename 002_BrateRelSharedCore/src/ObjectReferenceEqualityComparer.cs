using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BrateRel.Shared.Core
{
    /// <summary>
    /// Compares objects to determine if they are the actual same object reference via the == (reference doesn't necessarily need to be object value equal).
    /// </summary>
    /// <typeparam name="T">The type of object to be compared.</typeparam>
    /// <seealso cref="IEqualityComparer{T}" />
    public class ObjectReferenceEqualityComparer<T> : IEqualityComparer<T>
    {
        public bool Equals( T x, T y )
        {
            // The object casts force a reference comparison even when T overloads ==. For value
            // types each argument is boxed separately, so Equals returns false even for the same
            // value.
            return (object)x == (object)y;
        }

        public int GetHashCode( T obj )
        {
            // RuntimeHelpers.GetHashCode ignores any GetHashCode override, so the hash matches the
            // reference comparison in Equals.
            return RuntimeHelpers.GetHashCode( obj );
        }

        /// <summary>
        /// Gets a new instance of the the <see cref="ObjectReferenceEqualityComparer{T}" />.
        /// </summary>
        /// <value>
        /// The singleton instance of the <see cref="ObjectReferenceEqualityComparer{T}" />.
        /// </value>
        public static ObjectReferenceEqualityComparer<T> Instance { get; } = new ObjectReferenceEqualityComparer<T>();
    }

    /// <summary>
    /// Provides access (singleton) to an instance of an <see cref="ObjectReferenceEqualityComparer{T}" />.
    /// </summary>
    /// <remarks>
    /// Use the generic type <see cref="ObjectReferenceEqualityComparer{T}.Instance" /> when a specific type of object can be granted, else fallback to <see cref="ObjectReferenceEqualityComparer.Instance" />.
    /// </remarks>
    public static class ObjectReferenceEqualityComparer
    {
        public static IEqualityComparer<object> Instance { get; } = new ObjectReferenceEqualityComparer<object>();
    }
}
