// Stands in for Microsoft.AppCenter.Analytics.Analytics (App Center SDK, not served): TrackEvent
// writes the event name and its properties to the log.
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(Analytics));

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            s_Log.InfoFormat("Analytics.TrackEvent: {0} {{{1}}}", name, string.Join(", ", (properties ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value)));
        }
    }
}
