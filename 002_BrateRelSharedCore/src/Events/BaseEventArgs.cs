using System;

namespace BrateRel.Shared.Core.Events
{
    /// <summary>
    /// The base of the libraries' event arguments.
    /// </summary>
    public abstract class BaseEventArgs : EventArgs
    {
    }
}
