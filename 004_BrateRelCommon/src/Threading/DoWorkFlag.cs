using System.Threading;
using BrateRel.Shared.Core;

namespace BrateRel.Common.Threading
{
    /// <summary>
    /// Responsible for providing a thread safe mechanism for signaling whether to start and stop doing some operation.
    /// This class is a more "signal" oriented alternative to the <see cref="IsStartedFlag"/>.
    /// </summary>
    public class DoWorkFlag : BaseModel
    {
        /// <summary>
        /// A long is used because Interlocked.Read only accepts long. 1 means work is allowed and 0
        /// means it is not, and these are the only values ever written.
        /// </summary>
        private long m_Flag;
        private const long IS_ALLOWED_VALUE = 1;
        private const long IS_NOT_ALLOWED_VALUE = 0;

        /// <summary>
        /// Initializes a new object specifying the default initial work setting.
        /// </summary>
        /// <param name="allowWork">Specify true to initially allow work, otherwise use false (the default) to not.</param>
        public DoWorkFlag(bool allowWork = false)
        {
            // The constructor write is not interlocked. It is visible to other threads once the
            // instance has been safely published.
            m_Flag = allowWork ? IS_ALLOWED_VALUE : IS_NOT_ALLOWED_VALUE;
        }

        /// <summary>
        /// Indicates whether work is currently allowed or not.
        /// </summary>
        public bool IsWorkAllowed => Interlocked.Read(ref m_Flag) == IS_ALLOWED_VALUE;

        /// <summary>
        /// Indicates whether work is currently not allowed or not.
        /// </summary>
        public bool IsWorkNotAllowed => Interlocked.Read(ref m_Flag) == IS_NOT_ALLOWED_VALUE;

        /// <summary>
        /// Allow the work to be done.
        /// </summary>
        public void StartWork() => Interlocked.Exchange(ref m_Flag, IS_ALLOWED_VALUE);

        /// <summary>
        /// Do not allow the work to be done.
        /// </summary>
        public void StopWork() => Interlocked.Exchange(ref m_Flag, IS_NOT_ALLOWED_VALUE);
    }
}
