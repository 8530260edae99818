// Stands in for MAUI's Android WebViewHandler and the device's browser (a renderer): the plain
// handlers the host gives a shown MainPage and its WebView, so MainPage.OnHandlerChanged runs as on
// the device. The platform view is stubs/Android's Android.Webkit.WebView. Each navigation (the
// Source the app sets, or a link the person follows) goes through the WebView's Navigating; when
// not cancelled, the view takes the address, adds it to the history and raises Navigated. Each
// script the app evaluates is printed (shortened) and run by Jint in one context per loaded page.
// It renders and fetches nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Jint;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Handlers;

namespace AndroidHost
{
    public sealed class HostWebViewHandler : ViewHandler<IWebView, Android.Webkit.WebView>, IWebViewDelegate
    {
        private static readonly PropertyMapper<IWebView, HostWebViewHandler> s_Mapper = new PropertyMapper<IWebView, HostWebViewHandler>
        {
            [nameof(IWebView.Source)] = (handler, view) => view.Source?.Load(handler),
        };

        private static readonly CommandMapper<IWebView, HostWebViewHandler> s_Commands = new CommandMapper<IWebView, HostWebViewHandler>
        {
            [nameof(IWebView.GoBack)] = (handler, view, args) => handler.GoBack(),
            [nameof(IWebView.EvaluateJavaScriptAsync)] = (handler, view, args) =>
            {
                var request = (EvaluateJavaScriptAsyncRequest)args;
                request.SetResult(handler.Evaluate(request.Script));
            },
        };

        private readonly List<string> m_History = new List<string>();
        /// <summary>Guards the page's script context: scripts come from the app's threads and the person's actions.</summary>
        private readonly object m_PageMutex = new object();
        private Engine m_Page = new Engine();

        public HostWebViewHandler()
            : base(s_Mapper, s_Commands)
        {
        }

        protected override Android.Webkit.WebView CreatePlatformView() => new Android.Webkit.WebView(Platform.CurrentActivity);

        public void LoadUrl(string url) => Navigate(url, WebNavigationEvent.NewPage);

        public void LoadHtml(string html, string baseUrl) => Navigate(baseUrl, WebNavigationEvent.NewPage);

        /// <summary>A link followed, or the app's Source: cancelled by Navigating, or loaded and added to the history.</summary>
        public void Navigate(string url, WebNavigationEvent navigationEvent)
        {
            // Cancelled, or the page went away while its handlers navigated (as after a logoff).
            if (VirtualView.Navigating(navigationEvent, url) || ((IElementHandler)this).PlatformView == null)
            {
                return;
            }

            if (navigationEvent != WebNavigationEvent.Back)
            {
                m_History.Add(url);
            }

            PlatformView.Url = url;
            lock (m_PageMutex)
            {
                m_Page = new Engine();
            }

            VirtualView.CanGoBack = m_History.Count > 1;
            HostPlatform.Print($"web view loads {url}");
            VirtualView.Navigated(navigationEvent, url, WebNavigationResult.Success);
        }

        private void GoBack()
        {
            if (m_History.Count < 2)
            {
                return;
            }

            m_History.RemoveAt(m_History.Count - 1);
            Navigate(m_History.Last(), WebNavigationEvent.Back);
        }

        /// <summary>Runs SCRIPT in the page's context and answers as Android's evaluateJavascript: the value's JSON, or null.</summary>
        public string Evaluate(string script)
        {
            var shown = string.Join(" ", script.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            lock (m_PageMutex)
            {
                string result;
                try
                {
                    var value = m_Page.Evaluate(script);
                    var json = value.IsUndefined() ? value : m_Page.Invoke(m_Page.Evaluate("JSON.stringify"), value);
                    result = json.IsUndefined() ? "null" : json.AsString();
                }
                catch (Exception e)
                {
                    result = "null";
                    shown += $" ({e.Message})";
                }

                HostPlatform.Print($"script: {(shown.Length > 140 ? shown.Substring(0, 140) + "..." : shown)} => {result}");
                return result;
            }
        }
    }

    /// <summary>The page's plain handler: no platform view of its own; setting it raises the page's OnHandlerChanged.</summary>
    public sealed class HostPageHandler : ViewHandler<IView, object>
    {
        public HostPageHandler()
            : base(new PropertyMapper<IView, HostPageHandler>())
        {
        }

        protected override object CreatePlatformView() => new object();
    }
}
