// Stand-in for Microsoft.Web.WebView2.WinForms.WebView2 of the WebView2 package, which needs the Edge
// runtime and a Windows loader. It is no browser and draws nothing: a page given as a file URI has its
// <script> elements run in order in the Jint engine, with window, console.log, document.getElementById,
// window.print and chrome.webview.hostObjects. A script that comes from off this machine is the Google
// Maps JavaScript API: google-maps.js, copied beside the application, runs in its place.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jint;
using Jint.Native;
using Jint.Native.Json;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control, ISupportInitialize
    {
        private const string PageObjects =
            "var window = this;" +
            "var console = { log: function () { __write(Array.prototype.join.call(arguments, ' ')); } };" +
            "window.print = function () { __write('Page printed'); };" +
            "var document = { elements: {}, getElementById: function (id) {" +
            "  if (__ids.indexOf(id) < 0) return null;" +
            "  return this.elements[id] || (this.elements[id] = { id: id, style: {} }); } };" +
            "var chrome = { webview: { hostObjects: {} } };";

        private static readonly string GoogleMapsScript =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "google-maps.js");

        private Engine _engine = new Engine();
        private Uri _source;

        public CoreWebView2 CoreWebView2 { get; private set; }

        /// <summary>
        /// Setting it loads the page once the message loop runs, as a browser navigates.
        /// </summary>
        public Uri Source
        {
            get => _source;
            set
            {
                _source = value;
                BeginInvoke(new Action(Navigate));
            }
        }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 == null)
                CoreWebView2 = new CoreWebView2();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Runs the script in the loaded page once the message loop runs, and completes with its
        /// result as JSON.
        /// </summary>
        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            var result = new TaskCompletionSource<string>();
            BeginInvoke(new Action(() => result.SetResult(Run(javaScript))));
            return result.Task;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void Navigate()
        {
            string html = File.ReadAllText(_source.LocalPath);
            _engine = new Engine();
            _engine.SetValue("__write", new Action<string>(Console.WriteLine));
            _engine.SetValue("__ids", Regex.Matches(html, @"\sid\s*=\s*[""']([^""']*)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
            _engine.Execute(PageObjects);
            var hostObjects = _engine.Evaluate("chrome.webview.hostObjects").AsObject();
            if (CoreWebView2 != null)
                foreach (var hostObject in CoreWebView2.HostObjects)
                    hostObjects.Set(hostObject.Key, JsValue.FromObject(_engine, hostObject.Value));

            foreach (Match script in Regex.Matches(html, @"<script([^>]*)>(.*?)</script>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                Match src = Regex.Match(script.Groups[1].Value, @"src\s*=\s*[""']([^""']*)");
                Uri uri = src.Success ? new Uri(_source, src.Groups[1].Value) : null;
                Run(uri == null ? script.Groups[2].Value : File.ReadAllText(uri.IsFile ? uri.LocalPath : GoogleMapsScript));
            }
        }

        /// <summary>
        /// A script error is written to the console and the result is null, as in a browser.
        /// </summary>
        private string Run(string script)
        {
            try
            {
                var value = _engine.Evaluate(script);
                return value.IsUndefined() ? "null" : new JsonSerializer(_engine).Serialize(value).ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Script error: " + ex.Message);
                return "null";
            }
        }
    }
}
