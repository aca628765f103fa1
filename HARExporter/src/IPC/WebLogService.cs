/*
 * Exposes the host's operations as a WCF service. Each call first checks its arguments and returns
 * an input status at once if they fail. Otherwise it fills an event-args object and raises the
 * matching static event, so handlers elsewhere in the process do the work. A handler reports
 * failure by setting the args' Error, which becomes that operation's error status plus the
 * exception message; no Error means Success. IsRunning is the one operation that raises no event.
 */
using System;
using System.ServiceModel;
using Fiddler;
using HAR.Exporter.IPC.Args;

namespace HAR.Exporter.IPC
{
    /// <summary>
    /// One shared instance serves all calls, and the events are static, so handlers are wired once
    /// for the whole process.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class WebLogService : IWebLogService
    {
        public ServiceOperationResult GetProcessByString(string text)
        {
            ServiceOperationResult result = new ServiceOperationResult();

            // Check input arguments
            if (string.IsNullOrEmpty(text))
            {
                // Null or empty search text never reaches the handlers, and Data is cleared so the
                // caller gets no Pid with this status.
                result.Data = null;
                result.Status = ServiceOperationStatus.SearchTextEmpty;
                return result;
            }

            // Search Pid by text
            GetProcessByStringEventArgs args = new GetProcessByStringEventArgs(text);
            // Handlers run synchronously on the calling thread and report the result back through
            // args.Pid or args.Error.
            OnGetProcessByString(this, args);
            // Error is checked first, so a handler that sets both Error and Pid yields
            // SearchPidError, and the Pid is not returned.
            if (args.Error != null)
            {
                result.Status = ServiceOperationStatus.SearchPidError;
                result.StatusMessage = args.Error.Message;
            }
            else
            {
                result.Status = ServiceOperationStatus.Success;
                result.Data = args.Pid;
            }
            return result;
        }

        /// <summary>
        /// Either a positive processID or a non-empty marker is required, and the processID wins
        /// when both are given. For example, processID 0 with marker "abc" exports by marker, while
        /// processID -1 with an empty marker is rejected.
        /// </summary>
        public ServiceOperationResult ExportHar(int processID, string marker, string exportPath, bool removeMarker, bool zipFile)
        {
            ServiceOperationResult result = new ServiceOperationResult();
            // Check input arguments
            if (processID <= 0 && string.IsNullOrEmpty(marker))
            {
                result.Status = ServiceOperationStatus.ExportHarProcessIDInvalidAndMarkerInvalid;
                return result;
            }

            // Only emptiness is checked here; whether the path is usable is left to the export
            // handlers.
            if (string.IsNullOrEmpty(exportPath))
            {
                result.Status = ServiceOperationStatus.ExportHarPathInvalid;
                return result;
            }

            ExportHarEventArgs eventArgs = new ExportHarEventArgs();
            eventArgs.ExportPath = exportPath;
            eventArgs.RemoveMarker = removeMarker;
            eventArgs.ZipFile = zipFile;

            // If processID > 0 pass the ProcessID, otherwise pass the marker
            if (processID > 0)
            {
                // Marker is cleared so handlers see exactly one selector, even when the caller
                // sent both a processID and a marker.
                eventArgs.Pid = processID;
                eventArgs.Marker = null;
            }
            else if (!string.IsNullOrEmpty(marker))
            {
                eventArgs.Pid = null;
                eventArgs.Marker = marker;
            }
           
            // Export runs synchronously; the call returns only after the handlers have finished.
            OnExportHar(this, eventArgs);

            if (eventArgs.Error != null)
            {
                result.Status = ServiceOperationStatus.ExportHarError;
                result.StatusMessage = eventArgs.Error.Message;
            }
            else
            {
                result.Status = ServiceOperationStatus.Success;
            }

            return result;
        }

        /// <summary>
        /// Takes no input, so there is no validation status; the only failure reported is the
        /// handler's Error.
        /// </summary>
        public ServiceOperationResult ClearLog()
        {
            ServiceOperationResult result = new ServiceOperationResult();

            ClearLogEventArgs eventArgs = new ClearLogEventArgs();
            OnClearLog(this, eventArgs);

            if (eventArgs.Error != null)
            {
                result.Status = ServiceOperationStatus.ClearLogError;
                result.StatusMessage = eventArgs.Error.Message;
            }
            else
            {
                result.Status = ServiceOperationStatus.Success;
            }

            return result;
        }

        public ServiceOperationResult CloseFiddler()
        {
            ServiceOperationResult result = new ServiceOperationResult();

            CloseFiddlerEventArgs eventArgs = new CloseFiddlerEventArgs();
            OnCloseFiddler(this, eventArgs);

            if (eventArgs.Error != null)
            {
                result.Status = ServiceOperationStatus.CloseFiddlerError;
                result.StatusMessage = eventArgs.Error.Message;
            }
            else
            {
                result.Status = ServiceOperationStatus.Success;
            }

            return result;
        }

        /// <summary>
        /// Used as a liveness check: any reply at all means the host is up and listening.
        /// </summary>
        public ServiceOperationResult IsRunning()
        {
            ServiceOperationResult result = new ServiceOperationResult();
            // No event is raised, so this succeeds whether or not any handler is attached.
            result.Status = ServiceOperationStatus.Success;

            return result;
        }

        #region Events
        // Service listener event

        internal static event EventHandler<ClearLogEventArgs> OnClearLog = delegate { };
        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check. With no
        /// real handler attached, Error stays unset and the operation reports Success.
        /// </summary>
        internal static event EventHandler<CloseFiddlerEventArgs> OnCloseFiddler = delegate { };
        internal static event EventHandler<ExportHarEventArgs> OnExportHar = delegate { };
        internal static event EventHandler<GetProcessByStringEventArgs> OnGetProcessByString = delegate { };
        
        #endregion
    }

}
