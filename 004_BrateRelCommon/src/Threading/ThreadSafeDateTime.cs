using System;
using System.Threading;
using BrateRel.Shared.Core;

namespace BrateRel.Common.Threading
{
    /// <summary>
    /// Responsible for providing thread safe date time value storage and access specifically to <see cref="DateTimeKind.Utc"/> calendar and time points.
    /// </summary>
    public sealed class ThreadSafeDateTime : BaseModel
    {
        /// <summary>
        /// The value is stored as ticks in a long so that reads and writes stay atomic through
        /// Interlocked, including on 32-bit processes where a plain 64-bit access can tear.
        /// </summary>
        private long m_Ticks;

        /// <summary>
        /// Initializes the object to a default UTC date and time value of <see cref="DateTime.MinValue"/>.
        /// </summary>
        public ThreadSafeDateTime()
        {
            m_Ticks = DateTime.MinValue.Ticks;
        }

        /// <summary>
        /// Initializes the object to the passed date time value.
        /// </summary>
        /// <param name="value">Must be a <see cref="DateTimeKind.Utc"/> date time.</param>
        public ThreadSafeDateTime(DateTime value)
        {
            // Only UTC values are accepted, because the Kind is not stored and reads always
            // rebuild the value as UTC.
            Guard.AreEqual(value.Kind, DateTimeKind.Utc, nameof(value), $"At present this implementation only supports {nameof(DateTimeKind)}.{nameof(DateTimeKind.Utc)}");
            m_Ticks = value.Ticks;
        }

        /// <summary>
        /// Gets a thread safe version of the value stored.
        /// </summary>
        public DateTime Value => GetValue();

        /// <summary>
        /// Gets a thread safe version of the value stored.
        /// </summary>
        /// <returns>Returns the current value of this instance.</returns>
        public DateTime GetValue()
        {
            var ticks = Interlocked.Read(ref m_Ticks);
            // The Kind is restored here as UTC, which matches the rule the setters enforce.
            return new DateTime(ticks, DateTimeKind.Utc);
        }

        /// <summary>
        /// Sets the value of this instance to a new value.
        /// </summary>
        /// <param name="value">Must be a <see cref="DateTimeKind.Utc"/> date time.</param>
        public void SetValue(DateTime value)
        {
            Guard.AreEqual(value.Kind, DateTimeKind.Utc, nameof(value), $"At present this implementation only supports {nameof(DateTimeKind)}.{nameof(DateTimeKind.Utc)}");
            Interlocked.Exchange(ref m_Ticks, value.Ticks);
        }
    }
}
