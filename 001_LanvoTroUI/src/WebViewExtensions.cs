namespace LanvoTro.UI;

using System.Text;
using BrateRel.Shared.Core.Attributes;

/// <summary>
/// Stops script that would break once flattened to one line, and logs and swallows evaluation
/// errors so callers only get a bool.
/// </summary>
public static class WebViewExtensions
{
    static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(WebViewExtensions));
    /// <summary>
    /// Checks for null, runs EvaluateJavascriptAsync within try/catch statement and logs all errors.
    /// </summary>
    public static async Task<bool> SafelyInjectJavascriptAsync([NotNull] this WebView webView, [NotNull] string javaScript, [System.Runtime.CompilerServices.CallerMemberName] string caller = null, [System.Runtime.CompilerServices.CallerFilePath] string callerSourceFile = null, [System.Runtime.CompilerServices.CallerLineNumber] int callerLine = -1)
    {
        s_Log.DebugFormat("SafelyInjectJavascriptAsync(this WebView webView={0}, string javaScript={1}) method entry", webView, javaScript);
        // Null script is logged and refused with false rather than thrown.
        if (javaScript == null)
        {
            s_Log.Error($"javaScript is null. Caller: {caller} at {callerSourceFile} line {callerLine}");
            return false;
        }

        // Don't allow //.  Use /* at the beginning and */ at the end of the javaScript comment, and make sure the javaScript contains no take line breaks.
        if (javaScript.Replace("http://", "").Replace("https://", "").Replace("lanvotro://crash", "").Contains("//"))
        {
            s_Log.Error($"The input javaScript cannot contain // comments. javaScript: '{javaScript}'. Caller: {caller} at {callerSourceFile} line {callerLine}");
            return false;
        }

        // Replace any embedded \r\n for a " "
        var sb = new StringBuilder(javaScript);
        // Line breaks become spaces so the script runs as a single line, which is why any
        // remaining // would comment out everything after it.
        sb.Replace('\r', ' ');
        sb.Replace('\n', ' ');
        javaScript = sb.ToString();

        try
        {
            // True afterwards means only that evaluation did not throw.
            await webView.EvaluateJavaScriptAsync(javaScript);
        }
        catch (Exception ex)
        {
            s_Log.Error($"Exception with evaluating javaScript: '{javaScript}'. Caller: {caller} at {callerSourceFile} line {callerLine}", ex);
            return false;
        }

        s_Log.Debug($"SafelyInjectJavascriptAsync method exit");
        return true;
    }
}
