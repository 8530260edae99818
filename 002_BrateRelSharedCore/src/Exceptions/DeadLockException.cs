using System;

namespace BrateRel.Shared.Core.Exceptions
{
    /// <summary>
    /// A lock could not be taken within its allowed time.
    /// </summary>
    [Serializable]
    public class DeadLockException : Exception
    {
        public DeadLockException(string message) : base(message) { }
    }
}
