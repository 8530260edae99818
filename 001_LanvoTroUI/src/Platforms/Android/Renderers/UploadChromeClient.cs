/*
 * Handles two kinds of WebView request: page permission prompts and file uploads. Geolocation and
 * camera or microphone prompts are answered from the permissions the app already holds at runtime;
 * the page never triggers a new system prompt here. A file chooser request stores the page's
 * callback and launches a picker through MainActivity. The selected URIs come back through
 * OnActivityResult, which hands them to that stored callback and then clears it. As a result, each
 * chooser session delivers its result once.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Webkit;
using Android.Net;
using Uri = Android.Net.Uri;

using Guard = BrateRel.Shared.Core.Guard;

namespace LanvoTro.UI.Platforms.Android.Renderers
{
    /// <summary>
    /// Custom webview client
    /// </summary>
    public class UploadChromeClient : WebChromeClient
    {
        #region Constants
        /// <summary>
        /// Request code passed to MainActivity with the picker intent; OnActivityResult ignores any
        /// result that carries a different code.
        /// </summary>
        private const int FILECHOOSER_RESULTCODE = 1;
        #endregion

        private readonly Context m_Context;
        /// <summary>
        /// Pending WebView upload callback, set in OnShowFileChooser and cleared after the result
        /// is delivered; null means no chooser is waiting.
        /// </summary>
        private IValueCallback m_UploadFileCallback;

        public UploadChromeClient(Context context)
        {
            m_Context = context;
        }

        #region overriden virtual methods

        public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
            global::Android.Util.Log.Debug("ExtendedWebViewRenderer", "Checking GeoLocation Permissions");

            // The third argument asks the WebView to retain the decision for this origin. It is
            // granted only when fine location is already granted to the app.
            callback.Invoke(origin, m_Context.CheckSelfPermission(global::Android.Manifest.Permission.AccessFineLocation) == global::Android.Content.PM.Permission.Granted, true);
        }
        /// <summary>
        /// Grants only the subset of requested resources backed by an app permission: video capture
        /// needs Camera and audio capture needs RecordAudio. Any other resource type is never
        /// granted. For example, a request for video and audio where only Camera is held grants
        /// just video. A request where neither is held is denied outright.
        /// </summary>
        public override void OnPermissionRequest(PermissionRequest request)
        {
            global::Android.Util.Log.Debug("UploadChromeClient", "Request permission for " + string.Join(",", request.GetResources()));

            var grantedResources = new List<string>();
            foreach (var resource in request.GetResources())
            {
                if (resource == PermissionRequest.ResourceVideoCapture
                    && m_Context.CheckSelfPermission(global::Android.Manifest.Permission.Camera) == global::Android.Content.PM.Permission.Granted)
                {
                    grantedResources.Add(resource);
                }
                else if (resource == PermissionRequest.ResourceAudioCapture
                    && m_Context.CheckSelfPermission(global::Android.Manifest.Permission.RecordAudio) == global::Android.Content.PM.Permission.Granted)
                {
                    grantedResources.Add(resource);
                }
            }

            if (grantedResources.Count > 0)
            {
                request.Grant(grantedResources.ToArray());
            }
            else
            {
                request.Deny();
            }
        }

        /// <summary>
        /// Returning true tells the WebView the app will answer through filePathCallback. Returning
        /// false means no chooser was started.
        /// </summary>
        public override bool OnShowFileChooser(global::Android.Webkit.WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
        {
            var appActivity = m_Context as MainActivity;
            Guard.IsNotNull(appActivity, nameof(appActivity));

            // Stored before the intent check so OnActivityResult can find it once the picker
            // returns.
            m_UploadFileCallback = filePathCallback;

            // CreateIntent may return null.
            var fileIntent = fileChooserParams.CreateIntent();
            if (fileIntent == null)
            {
                return false;
            }

            // Set the file selector type and find files only.
            bool isSlotMap = webView.Url.Contains("MapMain", System.StringComparison.InvariantCultureIgnoreCase);
            // Pages whose URL contains "MapMain", matched without regard to case, are offered
            // images only; every other page may pick any file type.
            fileIntent.SetType(isSlotMap ? "image/*" : "*/*");
            fileIntent.PutExtra(Intent.ExtraLocalOnly, true);
            // Local, openable, multi-select files only; a multi-select result arrives as ClipData,
            // which OnActivityResult handles first.
            fileIntent.PutExtra(Intent.ExtraAllowMultiple, true);
            fileIntent.AddCategory(Intent.CategoryOpenable);
            appActivity.StartFileChoosingActivity(fileIntent, FILECHOOSER_RESULTCODE, OnActivityResult);

            return true;
        }

        /// <summary>
        /// Builds the URI list from whichever shape the picker returned: ClipData for one or more
        /// selections, otherwise the single Data URI. A cancelled picker gives null data and
        /// therefore an empty array.
        /// </summary>
        private void OnActivityResult(int requestCode, Result resultCode, Intent? data)
        {
            if (requestCode == FILECHOOSER_RESULTCODE)
            {
                // No pending callback means the result was already delivered or was never
                // requested, so there is nothing to answer.
                if (m_UploadFileCallback == null)
                {
                    return;
                }

                List<Uri> result = new();
                var clipData = data?.ClipData;
                if (clipData != null)
                {
                    int count = clipData.ItemCount;
                    for (int index = 0; index < count; index++)
                    {
                        var item = clipData.GetItemAt(index);
                        // ClipData items without a URI, such as plain text items, are skipped
                        // rather than passed to the page.
                        if (item != null && item.Uri != null)
                        {
                            result.Add(item.Uri);
                        }
                    }
                }
                else if (data?.Data != null)
                {
                    result.Add(data.Data);
                }
                m_UploadFileCallback.OnReceiveValue(result.ToArray());
                // Cleared so a later result with the same request code cannot reach a callback
                // that has already been answered.
                m_UploadFileCallback = null;
            }
        }
        #endregion
    }
}
