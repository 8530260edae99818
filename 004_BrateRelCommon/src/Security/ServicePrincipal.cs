using System;
using System.Security.Principal;
using System.Threading;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Security {
    
    /// <summary>
    /// ServicePrincipal is a thread-based <see cref="IPrincipal" /> used for service contexts.
    /// </summary>
    public sealed class ServicePrincipal : BaseModel, IContextPrincipal {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ServicePrincipal" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="forceNewContext">if set to <c>true</c> [force new context].</param>
        /// <param name="operationId">The operation id to identify the request across direct and distributed calls for log analysis and activity tracking.</param>
        public ServicePrincipal(string name, bool forceNewContext = true, string operationId = null) {
            
            // Captured first so a new context's creation time is taken before identity validation
            // and id assignment.
            var contextCreationTime = DateTime.UtcNow;
            UserTimeZone = null;
            
            // The identity rejects null or blank names, so a principal always carries a usable
            // name and GetContextName never falls back to "Unknown" for it.
            Identity = new MyIdentity(name, true);
            
            // With forceNewContext false, an existing context principal on the thread passes on
            // its id and creation time, so nested work shares one context.
            if (!forceNewContext  && Thread.CurrentPrincipal is IContextPrincipal contextPrincipal) {

                ContextId = contextPrincipal.ContextId;
                ContextCreationTime = contextPrincipal.ContextCreationTime;

                
                // The user time zone is inherited only from another ServicePrincipal; other
                // context principals leave it null.
                if (contextPrincipal is ServicePrincipal) {

                    UserTimeZone = contextPrincipal.UserTimeZone;
                }
            } else {
                
                ContextId           = ContextPrincipalIdGenerator.GetContextId();
                ContextCreationTime = contextCreationTime;
            }
            
            // Without a supplied operation id, the context id in invariant text is used, so
            // context 42 gets operation id "42".
            if (string.IsNullOrWhiteSpace(operationId)) {
                
                OperationId = ContextId.ToInvariantString();
            } else {
                
                OperationId = operationId;
            }
        }


        #region IContextPrincipal Members
        /// <summary>
        /// Gets or sets the time zone.
        /// </summary>
        /// <value>The time zone.</value>
        [CanBeNull]
        public TimeZoneInfo UserTimeZone { get; set; }

        #endregion

        #region IPrincipal Members
        /// <summary>
        /// Determines whether the current principal belongs to the specified role.
        /// </summary>
        /// <param name="role">The name of the role for which to check membership.</param>
        /// <returns>true if the current principal is a member of the specified role; otherwise, false.</returns>
        /// <remarks>This always returns false for a service principal.</remarks>
        public bool IsInRole(string role) => false;

        /// <summary>
        /// Gets the identity of the current principal.
        /// </summary>
        /// <returns>The <see cref="IIdentity" /> object associated with the current principal.</returns>
        public IIdentity Identity { get; }
        #endregion

        #region IContextPrincipal Members
        /// <summary>
        /// Gets the context id associated with the principal.
        /// </summary>
        /// <value>The context id.</value>
        public int ContextId { get; }

        /// <summary>
        /// Gets the name of the context.
        /// </summary>
        /// <value>The name of the context.</value>
        public string ContextName => this.GetContextName();

        /// <summary>
        /// Gets the date/time that the context was created.
        /// </summary>
        /// <value>The context creation time.</value>
        public DateTime ContextCreationTime { get; }

        /// <summary>
        /// Gets the operation id that identifies the operation regardless of where executed in a call graph.  Tthe operation id is transferred in 
        /// a standard format across all available transports of call graph.
        /// </summary>
        /// <value>The operation ID for cross call graph tracing..</value>
        public string OperationId { get; set; }
        #endregion
        
        /// <summary>
        /// Always authenticated as constructed here, with a fixed "Basic" authentication type.
        /// </summary>
        private class MyIdentity : IIdentity {

            public MyIdentity([NotNull] string name,
                              bool             isAuthenticated) {

                name.IsNotNullOrWhiteSpace(nameof(name));

                Name              = name;
                IsAuthenticated = isAuthenticated;
            }

            // CONSTANTS	
            public string AuthenticationType => "Basic";

            // PROPERTIES	
            public string Name { get; }
            public bool IsAuthenticated { get; }
        }
    }
    
    /// <summary>
    /// <para>
    /// Helper class that provides a similar structure to using, where the code block is included within a using structure with a TemporaryServicePrincipal.
    /// </para>
    /// <para>
    /// This will create the naew instance and take the current instance saving off the current instance for reversion.  Then upon Dispose, the previous instance will be replaced.
    /// </para>
    /// </summary>
    public sealed class TemporaryServicePrincipal : BaseDisposingModel {
        /// <summary>
        /// Saved state is restored on dispose; the temporary principal is always created with a new
        /// context id.
        /// </summary>
        private IPrincipal m_PreviousPrincipal;
        private SynchronizationContext m_PreviousContext;

        // CONSTRUCTORS	
        public TemporaryServicePrincipal([NotNull] string principalName) {

            principalName.IsNotNullOrWhiteSpace(nameof(principalName));

            // Both values are captured before being replaced so Dispose can put back exactly what
            // was there.
            m_PreviousPrincipal = Thread.CurrentPrincipal;
            m_PreviousContext = SynchronizationContext.Current;
            
            var temporaryPrincipal = new ServicePrincipal(principalName);
            
            Principal = temporaryPrincipal;
            Thread.CurrentPrincipal = temporaryPrincipal;
            // A new context is installed alongside the principal so code checking
            // EnsureCurrentPrincipal sees both set together.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            
        }


        /// <summary>
        /// Gets the temporary <see cref="ServicePrincipal" />.
        /// </summary>
        /// <value>The principal.</value>
        public ServicePrincipal Principal { get; private set; }

        /// <summary>
        /// Releases managed resources, restoring the previous principal and synchronization context.
        /// </summary>
        protected override void DisposeManagedResources() {
            
            lock (this) {

              Thread.CurrentPrincipal       =     m_PreviousPrincipal;

              // A null previous context is replaced by a new empty one rather than restored as
              // null.
              SynchronizationContext.SetSynchronizationContext(m_PreviousContext ?? 
                                                                               new SynchronizationContext());

              // Fields are cleared so Principal reads null after disposal.
              m_PreviousPrincipal = null;
              m_PreviousContext = null;
              Principal = null;
            }
        }
    }
}
