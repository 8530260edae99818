using System;
using Newtonsoft.Json;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Threading
{
    /// <summary>
    /// Responsible for providing thread safe access to an encapsulated reference that represents an application's object to wrap in a slim lock thread TValue.
    /// </summary>
    /// <typeparam name="TValue">A reference type that must be present and will be wrapped inside of a thread thread TValue.</typeparam>
    public sealed class ThreadSafeValue<TValue> : BaseModel where TValue : class
    {
        private TValue m_Value;

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public ThreadSafeValue()
        {
            // The stored value starts as null, so IsValueNull is true until a value is set.
            m_Value = default;
        }

        /// <summary>
        /// Gets the stored <see cref="TValue"/> instance value.  Note that while accessing this method and storage to return to
        /// the caller we maintain thread safety, however once the thread returns the object may be modified by other threads and thus callers should be aware that this is
        /// potentially not an atomic access.
        /// </summary>
        /// <returns>Returns the stored reference (with all of its properties/fields), otherwise, if this instance has not been set to anything yet then the default value for <see cref="TValue"/> will be returned
        /// (i.e. <see langword="null" />).</returns>
        [CanBeNull]
        public TValue GetValue()
        {
            TValue toRet;
            lock (this)
            {
                toRet = m_Value;
            }

            return toRet;
        }

        /// <summary>
        /// Updates the value stored to the passed <paramref name="value"/>.
        /// </summary>
        /// <param name="value">The object that this instance will hold.</param>
        public void SetValue(TValue value)
        {
            lock (this)
            {
                m_Value = value;
            }
        }
            
        /// <summary>
        /// If the current object encapsulated is null, then the value is updated to the passed <paramref name="value"/> parameter thread safely.
        /// </summary>
        /// <param name="value">The object that this instance will update to if it is currently null.</param>
        public void UpdateValueIfNull(TValue value)
        {
            // A null argument returns early and takes no lock, since it could not change a null
            // store anyway.
            if (value == null) return;
            lock (this)
            {
                // The null check is made inside the lock, so when two callers race, only the first
                // one's value is stored.
                if (m_Value == null)
                {
                    m_Value = value;
                }
            }
        }

        /// <summary>
        /// Indicates if the current value of the store is null or not (thread safe).
        /// </summary>
        public bool IsValueNull => GetValue() == null;

        /// <summary>
        /// Formats output with a prefix and json serialization and makes an attempt to serialize to json for that additional formatting, otherwise if it fails then
        /// the exception message will be returned to the caller.
        /// </summary>
        /// <returns>Json formatted string represented by <seealso cref="TValue"/> or error message if it cannot be output as json.</returns>
        public override string ToString()
        {
            var value = GetValue();

            object val = value;
            // Values that are not a BaseModel, including a null value, are passed through
            // IsNullLogValue before serialization.
            if (!(value is BaseModel)) val = value.IsNullLogValue();

            try
            {
                return $"{GetType()}:{JsonConvert.SerializeObject(val, Formatting.None)}";
            }
            catch (Exception ex)
            {
                return $"{GetType()}:Unable to convert {nameof(ThreadSafeValue<TValue>)}" + "{TValue} to JSON" + $": {ex.Message}";
            }
        }
    }
}
