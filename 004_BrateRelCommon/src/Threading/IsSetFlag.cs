using System.Threading;
using BrateRel.Shared.Core;

namespace BrateRel.Common.Threading
{
    /// <summary>
    /// Responsible for providing a thread safe access to "IsSet" flag.  This is a common use case and based on atomic flag properties of bools.
    /// </summary>
    public class IsSetFlag : BaseModel
    {
        /// <summary>
        /// A long is used so that Interlocked.Read and Interlocked.Exchange can be used. The field
        /// only ever holds 1 (set) or 0 (not set).
        /// </summary>
        private long m_Flag;
        private const long IS_SET_VALUE = 1;
        private const long IS_NOT_SET_VALUE = 0;

        /// <summary>
        /// Initializes object to default state, which is "IsSet = false".
        /// </summary>
        public IsSetFlag() : this(isSet: false)
        {
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="isSet">Specify true to default to an IsSet state of true, otherwise specify false to initialize as not set.</param>
        public IsSetFlag(bool isSet)
        {
            // Only 1 or 0 is ever stored, so IsSet and IsNotSet are always opposites.
            m_Flag = isSet ? IS_SET_VALUE : IS_NOT_SET_VALUE;
        }

        /// <summary>
        /// Indicates whether the object is in a set state or not.
        /// </summary>
        public bool IsSet => Interlocked.Read(ref m_Flag) == IS_SET_VALUE;

        /// <summary>
        /// Indicates whether the object is not in a set state.
        /// </summary>
        public bool IsNotSet => Interlocked.Read(ref m_Flag) == IS_NOT_SET_VALUE;

        /// <summary>
        /// Sets this instance to an "IsSet" state.
        /// </summary>
        public void Set() => Interlocked.Exchange(ref m_Flag, IS_SET_VALUE);

        /// <summary>
        /// Resets this instance to an default state where <see cref="IsNotSet"/> is true.
        /// </summary>
        public void Reset() => Interlocked.Exchange(ref m_Flag, IS_NOT_SET_VALUE);

        /// <summary>
        /// Sets this instance to the passed "IsSet" flag.
        /// </summary>
        public void SetOrReset(bool isSet)
        {
            // Each branch is a single atomic exchange. A concurrent caller may still overwrite the
            // result right after it.
            if (isSet) Set();
            else Reset();
        }
    }
}
