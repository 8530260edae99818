/*
 * Hands out sequential context ids shared across the whole process, under a lock so concurrent
 * callers get distinct values.
 */
using System;

namespace BrateRel.Common.Security {
    
    public static class ContextPrincipalIdGenerator {
        
        // METHODS	
        
        /// <summary>
        /// Gets the context ID.
        /// </summary>
        /// <returns>The Assigned Id</returns>
        public static int GetContextId() {
            
            int contextId;
            
            lock (s_PadLock) {
                
                s_ContextId++;
                contextId = s_ContextId;
                
                // The counter wraps only after returning int.MaxValue itself, so the next call
                // returns 1 and ids then repeat.
                if (s_ContextId == int.MaxValue) {
                    
                    s_ContextId = 0;
                }
            }
            
            return contextId;
        }
        
        // FIELDS	
        private static int	s_ContextId;
        
        // SYNC	
        private static readonly object s_PadLock = new Object();
    }
}
