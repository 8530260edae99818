/*
 * Thrown when a response turns out to be the login page instead of content.
 */
using JetBrains.Annotations;
using System;

namespace BrateRel.Shared.Web.SelnoRix
{
    [PublicAPI]
    [Serializable]
    public class SelnoRixLogoutException : Exception
    {
        public SelnoRixLogoutException(string message) : base(message)
        {
        }
    }
}
