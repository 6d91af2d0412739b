/*
 * Hosts a map web page in a WebBrowser and drives it by calling named JavaScript functions. Some
 * calls then block by pumping Windows messages until the page reports back through
 * window.external, or until fifteen seconds pass. Each completed document gets a
 * DocHostUIHandlerImpl wrapping this control, so page script can call ScriptDone, AddressFound and
 * AddressNotFound. Those callbacks set m_isDone, m_isFound and m_adjustAddress, which the waiting
 * methods poll, so FindLocation, Remove, MoveUp and MoveDown clear the flags before invoking
 * script. FindLocation also waits first for the initial page load.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.Map.GoogleMap
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class ctrlGoogleMap : System.Windows.Forms.UserControl
    {
        private const int TimeOutSeconds = 15;
        private String m_adjustAddress;
        /// <summary>
        /// Set by a DocumentCompleted that has a document, or forced true after a load timeout, so
        /// later load waits return at once.
        /// </summary>
        private Boolean m_documentComplete = false;
        private Boolean m_isDone;
        private Boolean m_isFound;
        /// <summary>
        /// True after showRoutes and false after clearRoute, so Print resizes the map only when a
        /// route is on screen.
        /// </summary>
        private Boolean m_routeShown = false;
        private readonly object m_isDoneLock = new object();
        private AddressFoundDlg m_addressFound;
        private AddressNotFoundDlg m_addressNotFound;


        public ctrlGoogleMap()
        {
            InitializeComponent();
            InitControls();
            InitEvents();
            // This only starts navigation; script calls have an effect only once a document
            // exists.
            LoadDefaultMap();
        }

        private void InitControls()
        {
            m_webBrowser.ObjectForScripting = this;
        }

        private void InitEvents()
        {
            m_webBrowser.DocumentCompleted += m_webBrowser_DocumentComplete;
        }

        private void LoadDefaultMap()
        {
            String url = Config.Map.GoogleMapURL;
            m_webBrowser.Navigate(url);
        }

        public void Release()
        {
            if (m_webBrowser != null)
                m_webBrowser.Dispose();
        }

        public Boolean FindLocation(Location location)
        {
            // A load timeout only shows a message here; the search is still attempted, and
            // ExecuteJavascript does nothing if there is no document.
            Boolean retVal = WaitingForDocumentReady(DateTime.UtcNow);
            if (!retVal)
                ShowMessage(LanguageService.GetString("Form.Map.GoogleMap.Message.ServerNotAvailable"));  
            String address = location.Address;
            String label = location.Label;

            // Flags are reset before the script runs because InvokeScript can trigger the page's
            // callback at once; resetting afterwards could erase that answer.
            m_isDone = false;
            m_isFound = false;
            ExecuteJavascript("search", new Object[] { address, label });
            retVal = WaitingBrowserScript(DateTime.UtcNow);
            if (!retVal)
            {
                ShowMessage(LanguageService.GetString("Form.Map.GoogleMap.Message.ServerNotAvailable"));
                return false;
            }

            // On success the caller's Location is changed in place to the address text the page
            // reported.
            if (m_isFound)
                location.Address = m_adjustAddress;

            return m_isFound;
        }

        public void ShowRoutes()
        {
            ExecuteJavascript("showRoutes", null);
            m_routeShown = true;
        }

        public void ClearRoute()
        {
            ExecuteJavascript("clearRoute", null);
            m_routeShown = false;
        }

        public void CenterMap(Location location)
        {
            ExecuteJavascript("centerMap", new Object[] { location.Address, location.Label });
        }

        public void Remove(Location location)
        {
            m_isDone = false;
            m_isFound = false;
            ExecuteJavascript("remove", new Object[] { location.Address });
            Boolean retVal = WaitingBrowserScript(DateTime.UtcNow);
            if (!retVal)
            {
                ShowMessage(LanguageService.GetString("Form.Map.GoogleMap.Message.ServerNotAvailable"));
            }
        }

        public Boolean MoveUp(int index)
        {
            m_isDone = false;
            m_isFound = false;
            ExecuteJavascript("moveUp", new Object[] { index });
            Boolean retVal = WaitingBrowserScript(DateTime.UtcNow);
            if (!retVal)
            {
                ShowMessage(LanguageService.GetString("Form.Map.GoogleMap.Message.ServerNotAvailable"));
                return false;
            }

            return true;
        }

        public Boolean MoveDown(int index)
        {
            m_isDone = false;
            m_isFound = false;
            ExecuteJavascript("MoveDown", new Object[] { index });
            Boolean retVal = WaitingBrowserScript(DateTime.UtcNow);
            if (!retVal)
            {
                ShowMessage(LanguageService.GetString("Form.Map.GoogleMap.Message.ServerNotAvailable"));
                return false;
            }

            return true;
        }

        private void ExecuteJavascript(String script, Object[] objects)
        {
            if (m_webBrowser.Document != null)
                m_webBrowser.Document.InvokeScript(script, objects);
        }

        /// <summary>
        /// Polls m_isDone and calls DoEvents on each pass, so browser events and script callbacks
        /// still run on this thread, with 100 ms sleeps between checks. Example: with no callback,
        /// the first check after 15 seconds from the start time sets m_isDone and returns false.
        /// </summary>
        private Boolean WaitingBrowserScript(DateTime dateTime)
        {
            while (!m_isDone)
            {
                Application.DoEvents();
                TimeSpan span = DateTime.UtcNow - dateTime;
                if (span.TotalSeconds > TimeOutSeconds)
                {
                    m_isDone = true;
                    return false;
                }

                Thread.Sleep(100);
            }

            return true;
        }

        /// <summary>
        /// Same polling as WaitingBrowserScript, but on m_documentComplete with 200 ms sleeps,
        /// measured from the time the caller passes in.
        /// </summary>
        private Boolean WaitingForDocumentReady(DateTime dateTime)
        {
            while (!m_documentComplete)
            {
                Application.DoEvents();
                TimeSpan span = DateTime.UtcNow - dateTime;
                if (span.TotalSeconds > TimeOutSeconds)
                {
                    m_documentComplete = true;
                    return false;
                }

                Thread.Sleep(200);
            }
            return true;
        }

        public void Print()
        {
            // The page is resized for printing before the modal print dialog and resized back
            // afterwards, both only while a route is shown.
            if (m_webBrowser.Document != null && m_routeShown)
                ExecuteJavascript("resizeForPrinting", null);

            m_webBrowser.ShowPrintDialog();

            if (m_webBrowser.Document != null && m_routeShown)
                ExecuteJavascript("resizeMap", null);
        }

        private void m_webBrowser_DocumentComplete(Object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (m_webBrowser.Document != null)
            {
                // Casting the DOM document to ICustomDoc allows a custom UI handler to be
                // installed; this runs on every DocumentCompleted, so each loaded document gets a
                // new handler.
                MsHtmHstInterop.ICustomDoc dd = (MsHtmHstInterop.ICustomDoc)m_webBrowser.Document.DomDocument;
                dd.SetUIHandler(new DocHostUIHandlerImpl(this));
                m_documentComplete = true;
            }
        }

        #region External Calls

        /// <summary>
        /// Called by page script to end the current wait in WaitingBrowserScript.
        /// </summary>
        public void ScriptDone()
        {
            lock (m_isDoneLock)
            {
                m_isDone = true;
            }
        }

        public void AddressNotFound(String address)
        {
            // When a callback arrives off the UI thread, the work is queued with BeginInvoke; the
            // delegate is created once and then reused.
            if (InvokeRequired)
            {
                if (m_addressNotFound == null)
                    m_addressNotFound = new AddressNotFoundDlg(OnAddressNotFound);

                BeginInvoke(m_addressNotFound, address);
            }
            else
            {
                OnAddressNotFound(address);
            }
        }

        private void OnAddressNotFound(String address)
        {
            // Ends the wait with no match, then shows the localized message with the address
            // filled into its format string.
            m_isFound = false;
            m_isDone = true;
            String msg = String.Format(LanguageService.GetString("Form.Map.Message.AddressNotFound"), address);
            ShowMessage(msg);
        }

        private delegate void AddressNotFoundDlg(String address);

        static private void ShowMessage(String message)
        { 
            String title =  LanguageService.GetString("Form.Map.GoogleMap.frmDialog.Title");
            using (FrmDialog dialog = new FrmDialog { Text = title, TopMost = true, Message = message })
            {
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same thread handling as AddressNotFound, using its own cached delegate.
        /// </summary>
        public void AddressFound(String address)
        {
            if (InvokeRequired)
            {
                if (m_addressFound == null)
                    m_addressFound = new AddressFoundDlg(OnAddressFound);

                BeginInvoke(m_addressFound, address);
            }
            else
            {
                OnAddressFound(address);
            }
        }

        private void OnAddressFound(String address)
        {
            // The address is stored before m_isDone is set, so a FindLocation that sees the wait
            // finished also finds the address.
            m_adjustAddress = address;
            m_isFound = true;
            m_isDone = true;
        }
        private delegate void AddressFoundDlg(String address);
        #endregion

    }
}
