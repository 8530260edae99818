using System.Threading;
using BrateRel.Shared.Core;

namespace BrateRel.Common.Threading
{
    /// <summary>
    /// Responsible for providing a thread safe access to "IsStarted" flag.  This is a common use case and based on atomic flag properties of bools.
    /// </summary>
    public class IsStartedFlag : BaseModel
    {
        /// <summary>
        /// A long backs the flag for Interlocked access. 1 means started and 0 means stopped.
        /// </summary>
        private long m_Flag;
        private const long IS_STARTED_VALUE = 1;
        private const long IS_NOT_STARTED_VALUE = 0;

        /// <summary>
        /// Initializes object to default state, which is "IsStarted = false".
        /// </summary>
        public IsStartedFlag()
        {
            m_Flag = IS_NOT_STARTED_VALUE;
        }

        /// <summary>
        /// Indicates whether the object is in a started state or not.
        /// </summary>
        public bool IsStarted => Interlocked.Read(ref m_Flag) == IS_STARTED_VALUE;

        /// <summary>
        /// Indicates whether the object is not in a started state.
        /// </summary>
        public bool IsNotStarted => Interlocked.Read(ref m_Flag) == IS_NOT_STARTED_VALUE;

        /// <summary>
        /// Indicates that the object is in a "started" state.
        /// </summary>
        public void Start() => Interlocked.Exchange(ref m_Flag, IS_STARTED_VALUE);
            
        /// <summary>
        /// Indicates that the object is in a "stopped" state.
        /// </summary>
        public void Stop() => Interlocked.Exchange(ref m_Flag, IS_NOT_STARTED_VALUE);

        /// <summary>
        /// Alternative startup method that performs a thread safe attempt to change the state to started, if the check and start is performed in a synchronized interlocked method call to ensure single atomic thread safe
        /// behavior.
        /// </summary>
        /// <returns>If <see langword="true"/>, this object was changed to the started state.  If <see langword="false"/>, then the object was already in a started state.</returns>
        public bool StartIfNotAlreadyStarted()
        {
            // The compare and swap happens in one atomic step, so when several threads race,
            // exactly one of them sees 0 and gets true.
            var oldValue = Interlocked.CompareExchange(ref m_Flag, IS_STARTED_VALUE, IS_NOT_STARTED_VALUE);

            //If the old value was "IS_NOT_STARTED_VALUE", then the start was successful:
            return oldValue == IS_NOT_STARTED_VALUE;
        }
    }
}
