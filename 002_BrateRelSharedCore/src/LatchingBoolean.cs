namespace BrateRel.Shared.Core
{
    /// <summary>
    /// Provides a light-weight wrapper for a boolean field that will latch after it is set.
    /// </summary>
    public struct LatchingBoolean
    {
        /// <summary>
        /// Once m_Value equals this, no later set can change it.
        /// </summary>
        private readonly bool m_LatchValue;
        private bool m_Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="LatchingBoolean"/> struct.
        /// </summary>
        /// <param name="latchValue">The value to be latched after calling <see cref="Value"/> setter.</param>
        public LatchingBoolean( bool latchValue )
        {
            m_LatchValue = latchValue;
            // A new instance starts on the opposite value, so the first set to the latch value
            // locks it.
            m_Value = !latchValue;
        }

        /// <summary>
        /// Gets the actual value.
        /// </summary>
        /// <value>
        /// The actual value of the latching boolean.
        /// </value>
        public bool Value
        {
            get => m_Value;
            // Sets are taken until m_Value reaches the latch value; after that every set is
            // ignored. Example: with latch true, false, false, true, false reads as false, false,
            // true, true.
            set => m_Value = m_Value != m_LatchValue ? value : m_Value;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="LatchingBoolean"/> to <see cref="bool"/>.
        /// </summary>
        /// <param name="value">The <see cref="LatchingBoolean"/>.</param>
        /// <returns>The (non-latching) <see cref="Value"/>.</returns>
        public static implicit operator bool( LatchingBoolean value )
        {
            // A default-constructed struct has both fields false, so it starts already latched at
            // false.
            return value.m_Value;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="bool"/> to <see cref="LatchingBoolean"/>.
        /// </summary>
        /// <param name="initialValue">The initial field value.</param>
        /// <returns>
        /// The <see cref="LatchingBoolean"/> struct where the <see cref="Value"/> is value of the <paramref name="initialValue"/> parameter and the unset latching (<see cref="LatchingBoolean(bool)"/>) value is the inverse of <paramref name="initialValue"/>.
        /// </returns>
        public static implicit operator LatchingBoolean( bool initialValue )
        {
            // Converting from a bool starts at that value and latches on its opposite. Example:
            // converting true gives Value true, and once set to false it stays false.
            return new LatchingBoolean( !initialValue );
        }

        /// <summary>
        /// Implements the operator + for <see cref="LatchingBoolean"/> and <see cref="bool"/>.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The resulting <see cref="LatchingBoolean"/>.</returns>
        public static LatchingBoolean operator +( LatchingBoolean left, bool right )
        {
            // The struct is a copy, so only the returned value carries the change and callers must
            // assign it back, as in x = x + flag.
            left.Value = right;
            return left;
        }
    }
}
