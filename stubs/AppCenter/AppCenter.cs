// Stands in for Microsoft.AppCenter.AppCenter (App Center SDK, not served): Start writes the secret
// and the services it is given to the log.
using System;
using System.Linq;
using log4net;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(AppCenter));

        public static void Start(string appSecret, params Type[] services)
        {
            s_Log.InfoFormat("AppCenter.Start: appSecret={0}, services={1}", appSecret, string.Join(", ", services.Select(s => s.Name)));
        }
    }
}
