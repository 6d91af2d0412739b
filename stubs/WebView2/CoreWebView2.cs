// Stand-in for Microsoft.Web.WebView2.Core of the WebView2 package, which needs the Edge runtime:
// only the members that CtrlGoogleMap calls. See WebView2.cs and the README.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null)
        {
            if (userDataFolder != null)
                Directory.CreateDirectory(userDataFolder);
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2
    {
        /// <summary>
        /// Each object is chrome.webview.hostObjects.&lt;name&gt; for the pages loaded after it is added.
        /// </summary>
        internal readonly Dictionary<string, object> HostObjects = new Dictionary<string, object>();

        public void AddHostObjectToScript(string name, object rawObject)
        {
            HostObjects[name] = rawObject;
        }
    }
}
