/*
 * Hosts a Google map page in a WebView2 control and drives it by running script calls that mirror
 * the public methods, registering itself as the page's host object "ctrlmap" so the page can call
 * back. Each blocking call clears _ready, starts its script without awaiting it, then pumps the
 * message loop in WaitForPageReply until a callback such as ScriptDone, AddressFound or
 * AddressNotFound sets _ready, or ten seconds pass. Lookup callbacks store their result in
 * _success and _foundAddress, which FindLocation reads after the wait. Calls that change stops
 * first clear any drawn routes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using Config = PELDEBEX.Client.Config;
using System.Runtime.InteropServices;
using IO = System.IO;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Map.GoogleMap
{
	/// <summary>
	/// Made visible to COM because WebView2 exposes host objects to script through COM, and this
	/// instance is passed to AddHostObjectToScript.
	/// </summary>
	[ComVisible(true)]
	public class CtrlGoogleMap : UserControl
	{
		/// <summary>
		/// _ready is cleared before each script call and set again by a page callback or by the
		/// wait timeout. _success and _foundAddress carry the result of the latest lookup.
		/// </summary>
		private bool _ready, _success, _hasRoutes, m_bIsLoaded;
		/// <summary>
		/// Longest time WaitForPageReply waits for a callback; at 100 ms per poll this is about 100
		/// polls.
		/// </summary>
		private readonly static TimeSpan Timeout = TimeSpan.FromSeconds(10);

		/// <summary>
		/// Cached delegates for marshalling page callbacks to the UI thread; each is created on
		/// first use and reused.
		/// </summary>
		private System.Action<string> m_AddressFound, m_AddressNotFound;

		private IContainer components;

        private string _foundAddress;
        private WebView2 webView2;

        public CtrlGoogleMap()
		{
			InitializeComponent();
			AttachHandlers();
		}

		public bool IsMapLoaded
		{
			get => m_bIsLoaded;
			private set => m_bIsLoaded = value;
		}

		private void AttachHandlers()
		{
			Load += CtrlGoogleMap_LoadAsync;
		}

		/// <summary>
		/// Runs on the control's Load event: WebView2 must be initialised with an environment
		/// before the host object can be added or a page loaded.
		/// </summary>
		private async void CtrlGoogleMap_LoadAsync(object sender, EventArgs e)
		{		

			// The browser profile and cache go under the application's temp path rather than the
			// default folder.
			string folder = IO.Path.Combine(Global.Global.TempPath, "WebView2Cache");

            var environment = await CoreWebView2Environment.CreateAsync(userDataFolder: folder);
            await webView2.EnsureCoreWebView2Async(environment);

			// Registered before Source is set, so the object already exists when the page's
			// scripts start running.
			webView2.CoreWebView2.AddHostObjectToScript("ctrlmap", this);
            SetMapUrl();

		}

		/// <summary>
		/// Google Map Implementation
		/// </summary>
		private void SetMapUrl()
		{
            webView2.Source = new Uri(Config.Map.GoogleMapURL);
        }

		public void Release()
		{
			// Frees the browser while leaving the control itself in place.
			this.webView2?.Dispose();
		}

		public void ShowTraffic()
		{
			_ready = false;
			webView2.ExecuteScriptAsync("Map.showTraffic()");
            WaitForPageReply();
		}


		public bool FindLocation(Location location)
		{
			ClearRoutes();
			_success = false;
			_ready = false;

			// A null address is sent as an empty string.
			string address = (location.Address == null ? string.Empty : location.Address.Trim());
			this.webView2.ExecuteScriptAsync("Map.findLocation('" + EscapeScriptString(address) + "', '', '" + EscapeScriptString(location.Label) + "')");
			// A timeout here shows a message and reports failure; the caller's address is left
			// unchanged.
			if (WaitForPageReply() == false)
			{
				CtrlGoogleMap.ShowMessage(Language.LanguageService.GetString("Locations request has failed"));
				return false;
			}

			// _foundAddress holds the address the page reported, which replaces the caller's text.
			if (_success)
			{
				location.Address = _foundAddress;
			}

			return _success;
		}

		public void RemoveLocation(int index)
		{
			ClearRoutes();
			_ready = false;
			_success = false;
			this.webView2.ExecuteScriptAsync(string.Format("Map.removeLocation({0})", index));
			if (WaitForPageReply() == false)
				CtrlGoogleMap.ShowMessage(Language.LanguageService.GetString("Locations request has failed"));
		}

		public void ShowRoutes()
		{
            _ready = false;
            this.webView2.ExecuteScriptAsync(string.Format("Map.showRoutes(1, {0})", Config.Map.DistanceUnit));
			// Routes count as shown only if the page replied in time.
			_hasRoutes = WaitForPageReply();
		}

		public void ClearRoutes()
		{
			_ready = false;
			this.webView2.ExecuteScriptAsync("Map.clearRoutes()");
			WaitForPageReply();

			// Cleared whatever the reply, even after a timeout.
			_hasRoutes = false;
		}

		/// <summary>
		/// Not awaited or waited on, so it returns before the map has moved.
		/// </summary>
		public void CenterLocation(Location location)
		{
			this.webView2.ExecuteScriptAsync("Map.centerLocation('" + EscapeScriptString(location.Address) + "', '', '" + EscapeScriptString(location.Label) + "')");
		}

		public void Print()
		{
			this.webView2.ExecuteScriptAsync("Map.print()");
		}

        public bool MoveUp(int index)
        {
            ClearRoutes();
            _ready = false;
            this.webView2.ExecuteScriptAsync(string.Format("Map.moveUp({0})", index));
            return WaitForPageReply();
        }

        public bool MoveDown(int index)
        {
            ClearRoutes();
            _ready = false;
            this.webView2.ExecuteScriptAsync(string.Format("Map.moveDown({0})", index));
            return WaitForPageReply();
        }

        #region helpers

        /// <summary>
        /// Pumps Windows messages while polling, so callbacks queued through BeginInvoke run on
        /// this thread during the wait. On timeout _ready is set to true, so no later wait sees a
        /// stale false, and the method returns false.
        /// </summary>
        private bool WaitForPageReply()
		{
			Stopwatch timer = Stopwatch.StartNew();
			while (_ready == false)
			{
				Application.DoEvents();
                if (timer.Elapsed > Timeout)
                {
                    timer.Stop();
                    _ready = true;
                    return false;
                }  
                System.Threading.Thread.Sleep(100);
			}
			timer.Stop();
			return true;
		}

		/// <summary>
		/// Escapes text for a single-quoted script literal. Backslashes go first, so those added
		/// for quotes are not doubled: O'Hara becomes O\'Hara. Null or empty yields an empty
		/// string.
		/// </summary>
		private static string EscapeScriptString(string value)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		#endregion

		#region COM Methods

		#region OUTBOUND

		/// <summary>
		/// Called by the page; IsMapLoaded reads this flag.
		/// </summary>
		public void MapLoaded()
		{
			IsMapLoaded = true;
		}

		/// <summary>
		/// Called by the page to release the current WaitForPageReply.
		/// </summary>
		public void ScriptDone()
		{
			_ready = true;
		}

		/// <summary>
		/// Called by the page, possibly off the UI thread; the work is then queued with BeginInvoke
		/// so the shared flags are set on the UI thread.
		/// </summary>
		public void AddressNotFound(string address)
		{
			if (InvokeRequired)
			{
                if (m_AddressNotFound == null)
                    m_AddressNotFound = DoAddressNotFound;
                this.BeginInvoke(m_AddressNotFound, new object[] { address });
                return;
            }
			DoAddressNotFound(address);
		}
		
		private void DoAddressNotFound(string address)
		{
			_success = false;
			_ready = true;
            // Shows a modal dialog on the UI thread, which blocks the caller's wait until it is
            // closed.
            ShowMessage(string.Format(Language.LanguageService.GetString("Address '{0}' could not be found"), address));
        }

		public void AddressFound(string address)
		{
            if (InvokeRequired)
			{
                if (m_AddressFound == null)
                    m_AddressFound = DoAddressFound;
                this.BeginInvoke(m_AddressFound, new object[] { address });
				return;
			}

			DoAddressFound(address);
		}

		private void DoAddressFound(string address)
		{
			// The found address is stored before _ready is set, so FindLocation never sees _ready
			// without the result.
			_foundAddress = address;
			_success = true;
			_ready = true;
		}

		private static void ShowMessage(string message)
		{
			string text = Language.LanguageService.GetString("Information");
			using (FrmDialog dialog = new FrmDialog())
            {
				dialog.Text = text;
				dialog.TopMost = true;
				dialog.Message = message;
				dialog.ShowDialog();
			}
		}
        #endregion
        #endregion

        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            webView2 = new WebView2();
            ((System.ComponentModel.ISupportInitialize)webView2).BeginInit();
            SuspendLayout();
            // 
            // webView2
            // 
            webView2.Dock = DockStyle.Fill;
            webView2.Location = new System.Drawing.Point(0, 0);
            webView2.Name = "webView2";
            webView2.Size = new System.Drawing.Size(150, 150);
            webView2.TabIndex = 1;
            // 
            // CtrlGoogleMap
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(webView2);
            Name = "CtrlGoogleMap";
            ((System.ComponentModel.ISupportInitialize)webView2).EndInit();
            ResumeLayout(false);

		}
		#endregion
	}
}
