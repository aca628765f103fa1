using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.ServiceModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Fiddler;
using log4net;
using HAR.Exporter.Utils;
using HAR.Exporter.IPC;
using HAR.Exporter.IPC.Args;

namespace HAR.Exporter
{
    /// <summary>
    /// Implements the a Fiddler extension to support live traffic export to a HAR file
    /// </summary>
    public class HARExporterExtension : IFiddlerExtension
    {
        public const string DEFAULT_EXPORT_FORMAT = "HTTPArchive v1.2";
        private static readonly ILog _log;

        private static HARExporterExtension _instance = null;

        private ExtensionContext _context = null;
        private object _clearDataSyncRoot = null;
        private ServiceHost _serviceHost = null;

        /// <summary>
        /// Initialize things...
        /// </summary>
        static HARExporterExtension()
        {
            _log = LogManager.GetLogger(typeof (HARExporterExtension));
        }

        /// <summary>
        /// Initializes new instance of the exporter.
        /// </summary>
        public HARExporterExtension()
        {
            LogUtils.ConfigureLogging();

            _context = new ExtensionContext();
            _clearDataSyncRoot = new object();
            
            //subscribe to Fiddler events
            HookupEvents();

            //subscribe to the service events
            HookupServiceEvents();

            _instance = this;
        }

        /// <summary>
        /// Raised when the extension is being unloaded.
        /// </summary>
        public void OnBeforeUnload()
        {
            _log.Debug("Entering OnBeforeUnload");

            if (_serviceHost != null)
            {
                _serviceHost.Close();
                _serviceHost = null;
            }

            if (_context != null)
            {
                _log.Debug("Disposing extension context");
                _context.Dispose();
                _context = null;
            }

            _log.Debug("Leaving OnBeforeUnload");
        }

        /// <summary>
        /// Raised when the extension is loaded.
        /// </summary>
        public void OnLoad()
        {
            _log.Debug("Entering OnLoad");

            _log.Debug("Starting remoting server");

            //subscribe to clear all sessions event.
            BindToClearAllSessionsMenu();

            try
            {
                var host = new ServiceHost(typeof(WebLogService));
                host.Open();
                _serviceHost = host;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            _log.Debug("Leaving OnLoad");
        }

        /// <summary>
        /// Gets the single instance of the extension.
        /// </summary>
        public static HARExporterExtension Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Hooks up to various Fiddler events...
        /// </summary>
        private void HookupEvents()
        {
            _log.Debug("Entering HookupEvents");

            FiddlerApplication.AfterSessionComplete += new SessionStateHandler(FiddlerApplication_AfterSessionComplete);
            FiddlerApplication.BeforeRequest += new SessionStateHandler(FiddlerApplication_BeforeRequest);
            FiddlerApplication.BeforeResponse += new SessionStateHandler(FiddlerApplication_BeforeResponse);
            FiddlerApplication.BeforeReturningError += new SessionStateHandler(FiddlerApplication_BeforeReturningError);


            FiddlerApplication.FiddlerAttach += new SimpleEventHandler(FiddlerApplication_FiddlerAttach);
            FiddlerApplication.FiddlerBoot += new SimpleEventHandler(FiddlerApplication_FiddlerBoot);
            FiddlerApplication.FiddlerDetach += new SimpleEventHandler(FiddlerApplication_FiddlerDetach);
            FiddlerApplication.FiddlerShutdown += new SimpleEventHandler(FiddlerApplication_FiddlerShutdown);

            FiddlerApplication.OnNotification += new EventHandler<NotificationEventArgs>(FiddlerApplication_OnNotification);
            FiddlerApplication.ResponseHeadersAvailable += new SessionStateHandler(FiddlerApplication_ResponseHeadersAvailable);

            _log.Debug("Leaving HookupEvents");
        }

        /// <summary>
        /// Hooks up event handlers to service events.
        /// </summary>
        private void HookupServiceEvents()
        {

            _log.Debug("Entering HookupServiceEvents");

            WebLogService.OnClearLog += WebLogService_OnClearLog;
            WebLogService.OnCloseFiddler += WebLogService_OnCloseFiddler;
            WebLogService.OnExportHar += WebLogService_OnExportHar;
            WebLogService.OnGetProcessByString += WebLogService_OnGetProcessByString;

            _log.Debug("Leaving HookupServiceEvents");

        }

        /// <summary>
        /// Does nothing...
        /// </summary>
        /// <param name="oSession">The o session.</param>
        private void FiddlerApplication_ResponseHeadersAvailable(Session oSession)
        {
        }

        /// <summary>
        /// Handles notification events.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Notification event arguments.</param>
        private void FiddlerApplication_OnNotification(object sender, NotificationEventArgs e)
        {
            _log.Debug("Entering FiddlerApplication_OnNotification");

            //nothing to do now...

            _log.Debug("Leaving FiddlerApplication_OnNotification");
        }

        /// <summary>
        /// Triggered when Fiddler begins its shutdown sequence.
        /// </summary>
        private void FiddlerApplication_FiddlerShutdown()
        {
            _log.Debug("Entering FiddlerApplication_FiddlerShutdown");

            //nothing to do now...

            _log.Debug("Leaving FiddlerApplication_FiddlerShutdown");
        }

        /// <summary>
        /// Raised when Fiddler detaches from the system proxy.
        /// </summary>
        private void FiddlerApplication_FiddlerDetach()
        {
            _log.Debug("Entering FiddlerApplication_FiddlerDetach");

            //nothing to do now...

            _log.Debug("Leaving FiddlerApplication_FiddlerDetach");
        }

        /// <summary>
        /// Does nothing...
        /// </summary>
        private void FiddlerApplication_FiddlerBoot()
        {
            _log.Debug("Entering FiddlerApplication_FiddlerBoot");

            //nothing to do now...

            _log.Debug("Leaving FiddlerApplication_FiddlerBoot");
        }

        /// <summary>
        /// Raised when Fiddler attaches; clears all context sessions.
        /// </summary>
        private void FiddlerApplication_FiddlerAttach()
        {
            _log.Debug("Entering FiddlerApplication_FiddlerAttach");

            _log.Debug("Clearing all context sessions in preparation for a new trace.");
            //context is not thread safe
            lock (_clearDataSyncRoot)
            {
                _context.ClearAllSessions();
            }

            _log.Debug("Leaving FiddlerApplication_FiddlerAttach");
        }

        /// <summary>
        /// Raised before Fiddler returns an error response for a session.
        /// </summary>
        /// <param name="oSession">The session object</param>
        private void FiddlerApplication_BeforeReturningError(Session oSession)
        {
            _log.Debug("Entering FiddlerApplication_BeforeReturningError");

            _log.Debug(string.Format("Full session URL: {0}", oSession.fullUrl));

            _log.Debug("Leaving FiddlerApplication_BeforeReturningError");
        }

        /// <summary>
        /// Raised when Fiddler successfully receives a HTTP response for a request.
        /// </summary>
        /// <param name="oSession">The session object</param>
        private void FiddlerApplication_BeforeResponse(Session oSession)
        {
            //nothing to do now...
        }

        /// <summary>
        /// Raised just before a session is sent to the server.
        /// </summary>
        /// <param name="oSession">The session object.</param>
        private void FiddlerApplication_BeforeRequest(Session oSession)
        {
            //give exclusive access for the sessions collection
            lock (_clearDataSyncRoot)
            {
                _context.RegisterSession(oSession);
            }
        }

        /// <summary>
        /// Raised when the request and response cycle for a session has completed.
        /// </summary>
        /// <param name="oSession">The session object.</param>
        private void FiddlerApplication_AfterSessionComplete(Session oSession)
        {
        }

        /// <summary>
        /// Gets the PID from of a request which contains a specific string.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event args.</param>
        private void WebLogService_OnGetProcessByString(object sender, GetProcessByStringEventArgs e)
        {
            _log.Debug("Entering WebLogService_OnGetProcessByString");

            try
            {
                var sessions = _context.GetAllSessions();

                _log.Debug(string.Format("Got {0} sessions in total", sessions.Count));

                var sResults = from s in sessions where s.PathAndQuery.Contains(e.SearchText) select s;

                _log.Debug(string.Format("Got {0} sessions for marker {1}", sResults.Count(), e.SearchText));

                //should be max 1 result. using FirstOrDefault just in case...
                var session = sResults.FirstOrDefault();

                if(session != null)
                {
                    e.Pid = session.LocalProcessID;
                }

                //release the sessions collection
                sessions.Clear();
                sessions = null;
            }
            catch (Exception ex)
            {
                e.Error = ex;
                _log.Error(ex);
            }

            _log.Debug("Leaving WebLogService_OnGetProcessByString");
        }

        /// <summary>
        /// Exports given traces to HAR file.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event args</param>
        private void WebLogService_OnExportHar(object sender, ExportHarEventArgs e)
        {
            _log.Debug("Entering WebLogService_OnExportHar");

            try
            {
                var allSessions = _context.GetAllSessions();

                List<Session> searchResults = null;

                _log.Debug(string.Format("Got {0} sessions in total", allSessions.Count));

                if(e.Pid != null)
                {
                    //search results are by PID
                    searchResults = allSessions.Where(s => s.LocalProcessID == e.Pid.GetValueOrDefault(0)).ToList();

                    _log.Debug(string.Format("Got {0} sessions for pid {1}", searchResults.Count(), e.Pid));
                }
                else if(!string.IsNullOrEmpty(e.Marker))
                {
                    //search results are by marker, get the PID and then the results.
                    var sessions = allSessions.Where(s => s.PathAndQuery.Contains(e.Marker));

                    _log.Debug(string.Format("Got {0} sessions for marker {1}", sessions.Count(), e.Marker));

                    Session markerSession = sessions.FirstOrDefault();

                    if (markerSession != null)
                    {
                        int pid = markerSession.LocalProcessID;

                        //first get all sessions by process id
                        searchResults = allSessions.Where(s => s.LocalProcessID == pid).ToList();

                        _log.Debug(string.Format("Got {0} sessions for pid {1}, filtered by marker {2}", searchResults.Count, pid, e.Marker));

                        //now get rid of all sessions before the first session with the given marker
                        int firstMarkerIndex = searchResults.IndexOf(markerSession);

                        _log.Debug(string.Format("First entry index with marker is {0}", firstMarkerIndex));
                        _log.Debug(string.Format("Removing all entries before index {0}", firstMarkerIndex));

                        int removed = searchResults.RemoveAll(i => searchResults.IndexOf(i) < firstMarkerIndex);

                        _log.Debug(string.Format("Removed {0} entries.", removed));
                    }
                }

                if(searchResults != null && e.RemoveMarker && !string.IsNullOrEmpty(e.Marker))
                {
                    //do not export the first marker
                    int current = searchResults.Count;

                    searchResults = searchResults.Where(i => !i.PathAndQuery.Contains(e.Marker)).ToList();

                    _log.Debug(string.Format("Got {0} sessions after removing marker, from a total of {1}.", searchResults.Count, current));
                }

                if(searchResults != null)
                {
                    _log.Debug("Exporting sessions");

                    if (!DoExport(e.ExportPath, e.ZipFile, searchResults.ToArray()))
                    {
                        throw new InvalidOperationException(string.Format("WebLog: Export to {0} failed.", e.ExportPath));
                    }

                    _log.Debug("Finished exporting sessions");
                }
                else
                {
                    _log.Debug("Nothing to export...");
                }

                //release the sessions collection
                allSessions.Clear();
                allSessions = null;

            }
            catch (Exception ex)
            {
                e.Error = ex;
                _log.Error(ex);
            }

            _log.Debug("Leaving WebLogService_OnExportHar");
        }

        /// <summary>
        /// Closes Fiddler.
        /// </summary>
        /// <param name="sender">Service instance</param>
        /// <param name="e">Event args</param>
        private void WebLogService_OnCloseFiddler(object sender, CloseFiddlerEventArgs e)
        {
            _log.Debug("Entering WebLogService_OnCloseFiddler");

            FiddlerApplication.UI.actExit();

            _log.Debug("Leaving WebLogService_OnCloseFiddler");
        }

        /// <summary>
        /// Clears all sessions.
        /// </summary>
        /// <param name="sender">Service instance</param>
        /// <param name="e">Event args</param>
        private void WebLogService_OnClearLog(object sender, ClearLogEventArgs e)
        {
            _log.Debug("Entering WebLogService_OnClearLog");

            try
            {
                lock (_clearDataSyncRoot)
                {
                    FiddlerApplication.UI.actRemoveAllSessions();
                    _context.ClearAllSessions();
                }
            }
            catch (Exception ex)
            {
                e.Error = ex;
                _log.Error(ex);
            }

            _log.Debug("Leaving WebLogService_OnClearLog");
        }

        /// <summary>
        /// Binds to click event of Clear All Sessions menu item.
        /// </summary>
        private void BindToClearAllSessionsMenu()
        {
            _log.Debug("Entering BindToClearAllSessionsMenu");

            try
            {
                Type fiddlerUIType = typeof (frmViewer);
                FieldInfo miRemoveAllSessions = fiddlerUIType.GetField("miSessionRemoveAll",
                                                                       BindingFlags.NonPublic | BindingFlags.Instance);
                if (miRemoveAllSessions != null)
                {
                    var menuItem = (MenuItem) miRemoveAllSessions.GetValue(FiddlerApplication.UI);

                    if (menuItem != null)
                    {
                        menuItem.Click += mnuItem_Click;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            _log.Debug("Leaving BindToClearAllSessionsMenu");
        }

        /// <summary>
        /// Handles the clear all sessions menu item event.
        /// </summary>
        /// <param name="sender">Origin of the event.</param>
        /// <param name="e">Event argumenets.</param>
        private void mnuItem_Click(object sender, EventArgs e)
        {
            _log.Debug("Entering mnuItem_Click");

            _log.Debug("Clearing all context sessions in preparation for a new trace.");
            //context is not thread safe
            lock (_clearDataSyncRoot)
            {
                _context.ClearAllSessions();
            }

            _log.Debug("Leaving mnuItem_Click");
        }

        /// <summary>
        /// Exports a traffic tree to a file with a given path.
        /// </summary>
        /// <param name="exportPath">Path to export file.</param>
        /// <param name="zipFile">If true export results will be zipped </param>
        /// <param name="sessions">Sessions to export.</param>
        /// <returns>True on success.</returns>
        /// <exception cref="ArgumentException">On invlaid export format.</exception>
        private bool DoExport(string exportPath, bool zipFile, Session[] sessions)
        {
            //The exporter for the HTTPArchive v1.2 format is looked up on each call.
            TranscoderTuple t = FiddlerApplication.oTranscoders.GetExporter(DEFAULT_EXPORT_FORMAT);
            if (t == null)
            {
                throw new ArgumentException(string.Format("WebLog: Transcoder {0} not found.", DEFAULT_EXPORT_FORMAT));
            }

            bool bResults;

            using (var exporter = (ISessionExporter)Activator.CreateInstance(t.typeFormatter))
            {
                var configBag = new System.Collections.Generic.Dictionary<string, object>();
                configBag.Add("Filename", exportPath);
                bResults = exporter.ExportSessions(DEFAULT_EXPORT_FORMAT, sessions, configBag, null);
            }

            if (zipFile)
            {
                try
                {
                    CompressFile(exportPath);
                }
                finally
                {
                    File.Delete(exportPath);
                }
            }

            return bResults;
        }

        /// <summary>
        /// Compresses a file to gzip.
        /// </summary>
        /// <param name="filePath">Path to file which will be compressed.</param>
        private void CompressFile(string filePath)
        {
            FileInfo fileToCompress = new FileInfo(filePath);

            using (FileStream originalFileStream = fileToCompress.OpenRead())
            {
                using (FileStream compressedFileStream = File.Create(fileToCompress.FullName + ".zip"))
                {
                    using (GZipStream compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress))
                    {
                        byte[] buffer = new byte[4096];
                        int read;
                        while ((read = originalFileStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            compressionStream.Write(buffer, 0, read);
                        }
                        compressionStream.Flush();
                    }
                }
            }
        }
    }
}
