using System;
using Newtonsoft.Json;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Threading
{
    /// <summary>
    /// Provides thread safe storage and access to a reference type value that is always assumed to not be null.
    /// </summary>
    public sealed class ThreadSafeNotNullValue<TValue> : BaseModel where TValue : class
    {
        private TValue m_Value;

        /// <summary>
        /// Initializes the instance to the passed <paramref name="value"/> which must not be null.
        /// </summary>
        /// <param name="value">A value that must not be null.</param>
        public ThreadSafeNotNullValue([NotNull] TValue value)
        {
            // A null value is rejected here, so GetValue never has null to return.
            Guard.IsNotNull(value, nameof(value));
            m_Value = value;
        }

        /// <summary>
        /// Gets a thread safe access to the stored <see cref="TValue"/> instance value.  Note that while accessing this method and storage to return to
        /// the caller we maintain thread safety, however once the thread returns the object may be modified by other threads and thus callers should be aware that this is
        /// potentially not an atomic access.
        /// </summary>
        /// <returns>Returns the stored reference (with all of its properties/fields), otherwise, if this instance has not been set to anything yet then the default value for <see cref="TValue"/> will be returned
        /// (i.e. <see langword="null" />).</returns>
        [NotNull]
        public TValue GetValue()
        {
            TValue toRet;
            // The lock orders this read against SetValue. The returned object itself is not
            // protected once the lock is released.
            lock (this)
            {
                toRet = m_Value;
            }

            return toRet;
        }

        /// <summary>
        /// Replaces the current value stored with the passed <paramref name="value"/> (thread safe).
        /// </summary>
        /// <param name="value">The value to store, must not be null.</param>
        public void SetValue([NotNull] TValue value)
        {
            // The null check runs before the lock, so a rejected value leaves the stored value
            // unchanged.
            Guard.IsNotNull(value, nameof(value));
            lock (this)
            {
                m_Value = value;
            }
        }

        /// <summary>
        /// Formats output with a prefix and json serialization and makes an attempt to serialize to json for that additional formatting, otherwise if it fails then
        /// the exception message will be returned to the caller.
        /// </summary>
        /// <returns>Json formatted string represented by <seealso cref="TValue"/> or error message if it cannot be output as json.</returns>
        public override string ToString()
        {
            var value = GetValue();

            object val = value;
            // Values that are not a BaseModel are replaced with their IsNullLogValue result before
            // serialization.
            if (!(value is BaseModel)) val = value.IsNullLogValue();

            try
            {
                return $"{GetType()}:{JsonConvert.SerializeObject(val, Formatting.None)}";
            }
            catch (Exception ex)
            {
                // "{TValue}" is not interpolated, so it appears in the message literally as
                // written.
                return $"{GetType()}:Unable to convert {nameof(ThreadSafeNotNullValue<TValue>)}" + "{TValue} to JSON" + $": {ex.Message}";
            }
        }
    }
}
