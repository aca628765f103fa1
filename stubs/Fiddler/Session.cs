// Stand-in for the Fiddler host program, which can't be had here: the types that the extension
// uses, in their plainest working form. See README.md.
using System;
using System.Collections.Generic;

namespace Fiddler
{
    public delegate void SessionStateHandler(Session oSession);

    public delegate void SimpleEventHandler();

    /// <summary>
    /// Implemented by the extensions that the host loads from its Scripts folder.
    /// </summary>
    public interface IFiddlerExtension
    {
        void OnLoad();

        void OnBeforeUnload();
    }

    /// <summary>
    /// Writes sessions in one export format; the options carry "Filename".
    /// </summary>
    public interface ISessionExporter : IDisposable
    {
        bool ExportSessions(string sExportFormat, Session[] oSessions, Dictionary<string, object> dictOptions, EventHandler evtProgressNotifications);
    }

    public class NotificationEventArgs : EventArgs
    {
    }

    /// <summary>
    /// One request through the proxy and its response.
    /// </summary>
    public class Session
    {
        public Session(int localProcessID, string method, Uri url, string httpVersion)
        {
            LocalProcessID = localProcessID;
            RequestMethod = method;
            fullUrl = url.AbsoluteUri;
            PathAndQuery = url.PathAndQuery;
            HttpVersion = httpVersion;
            StartedDateTime = DateTime.Now;
        }

        /// <summary>
        /// Id of the local process that sent the request; 0 when it can't be found.
        /// </summary>
        public int LocalProcessID { get; private set; }

        public string fullUrl { get; private set; }

        public string PathAndQuery { get; private set; }

        public string RequestMethod { get; private set; }

        public string HttpVersion { get; private set; }

        public DateTime StartedDateTime { get; private set; }

        public int ResponseCode { get; internal set; }

        public string ResponseStatusText { get; internal set; }
    }
}
