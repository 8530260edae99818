using System.Security.Principal;
using System.Threading;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Security {
    /// <summary>
    /// Helpers that bind a principal to the current thread and read its context name without
    /// throwing on null principals or identities.
    /// </summary>
    public static class PrincipalExtensions {
        
        // METHODS	
        
        /// <summary>
        /// Ensures the current principal.
        /// </summary>
        /// <returns>The SynchronizationContext, either the one that was passed in or a new one.</returns>
        public static SynchronizationContext EnsureCurrentPrincipal([NotNull] this IPrincipal expectedPrincipal,
                                                                     [CanBeNull] SynchronizationContext
                                                                         expectedContext) {
            
            // Reuses the given context only when the thread already carries this exact principal
            // instance and that context; any mismatch installs both afresh.
            if ((Thread.CurrentPrincipal != null) &&
                (Thread.CurrentPrincipal == expectedPrincipal) &&
                (expectedContext != null) && (SynchronizationContext.Current == expectedContext)) {
                
                // Everything is fine.
                return expectedContext;
            }
            
            // A fresh context is created even when only the principal differed, so callers must
            // keep the returned context, not the one they passed in.
            expectedContext = new SynchronizationContext();
            Thread.CurrentPrincipal = expectedPrincipal;
            SynchronizationContext.SetSynchronizationContext(expectedContext);
            
            return expectedContext;
        }
        
        
        /// <summary>
        /// Tries to get the context name from the principal, and if it does not exist uses "Unknown".
        /// </summary>
        /// <param name="principal">The principal.</param>
        /// <returns>The context name.</returns>
        public static string GetContextName([CanBeNull] this IPrincipal principal) {
            
            // Null, empty and whitespace-only names all fall back to "Unknown", so the result is
            // never null or blank.
            string fallback = "Unknown";
            var assignedContextName = principal?.Identity?.Name;
            
            if (!string.IsNullOrWhiteSpace(assignedContextName)) {
                
                fallback = assignedContextName;
            }
            
            return fallback;
        }
        
        /// <summary>
        /// Tries to get the context name.
        /// </summary>
        /// <param name="principal">The principal.</param>
        /// <param name="contextName">Name of the context.</param>
        /// <returns>Whether or not we found a valid, non-null and not white-space, context name.</returns>
        /// <remarks>This will not throw an exception, nor set our passed in value to guarantee to be non-null.  All other exceptions will cause a failure, and output value will be null.</remarks>
        public static bool TryGetContextName([CanBeNull] this IPrincipal principal, out string contextName
        )
        {
            // Set before any return so the out value is null whenever false is returned.
            contextName = null;
            string assignedContextName = principal?.Identity?.Name;
            
            if (string.IsNullOrWhiteSpace(assignedContextName)) {
                
                return false;
            }
            
            contextName = assignedContextName;
            
            return true;
        }
    }
}
