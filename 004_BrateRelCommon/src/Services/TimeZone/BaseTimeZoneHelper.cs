using System;

namespace BrateRel.Common.Services.TimeZone {
    
    /// <summary>
    /// Resolves the office time zone once per instance and converts UTC times into it.
    /// </summary>
    public abstract class BaseTimeZoneHelper : BaseCommonManager, ITimeZoneHelper {
        private System.TimeZoneInfo m_OfficeTimeZone;
        
        // METHODS	
        
        /// <summary>
        /// Converts the specified UTC time to office time.
        /// </summary>
        /// <param name="utcTime">The UTC time.</param>
        /// <returns></returns>
        public DateTime ConvertUtcTimeToOfficeTime(DateTime utcTime) {
            
            // Utc and unmarked (Unspecified) times are taken as UTC and converted; Local values come back unchanged.
            if (utcTime.Kind != DateTimeKind.Local) {
                
                return TimeZoneInfo.ConvertTimeFromUtc(utcTime, OfficeTimeZone);
            }
            
            return utcTime;
        }
        
        // PROPERTIES	
        
        /// <summary>
        /// Gets the office time zone.
        /// </summary>
        /// <value>The office time zone.</value>
        public TimeZoneInfo OfficeTimeZone {
            
            get {
                
                // Double-checked lazy load: the outer test skips the lock once the zone is cached,
                // and the inner test stops two threads from both loading it.
                if (m_OfficeTimeZone == null) {
                    
                    lock (this) {
                        
                        if (m_OfficeTimeZone == null) {
                            
                            try {
                                
                                // The id is a Windows zone id; if lookup fails the catch below
                                // falls back to UTC, so office times then equal UTC times.
                                m_OfficeTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time");
                            } catch (Exception ex) {
                                
                                Log.Fatal("Unable to load the office time zone.\r\n", ex);
                                
                                m_OfficeTimeZone = TimeZoneInfo.Utc;
                            }
                        }
                    }
                }
                
                return m_OfficeTimeZone;
            }
        }
        
        // CONSTRUCTORS	
        
        protected BaseTimeZoneHelper() {
        }
    }
}
