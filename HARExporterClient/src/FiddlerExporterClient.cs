/*
 * Wraps the web-log service behind methods that report results as FiddlerOperationStatus values
 * rather than service statuses. Each service-backed method starts its result at Success and opens
 * a new proxy from ServiceUtil.ServiceInstance, which the using block disposes afterwards. A
 * non-Success reply is logged and turned into a client status by a switch. Transport failures are
 * classified by exception type: CommunicationException, then TimeoutException, then any other
 * exception. FiddlerStart does not call the service at all; it launches the configured executable.
 * All methods log through one static log4net logger, which is configured when an instance is
 * constructed.
 */
using HAR.Exporter.Client.Utils;
using HAR.Exporter.Client.WSWebLogService;
using log4net;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;

namespace HAR.Exporter.Client
{
    /// <summary>
    /// Holds no per-instance state: every call opens and disposes its own proxy, so one instance
    /// can be reused for any number of calls.
    /// </summary>
    public class FiddlerExporterClient : IDisposable
    {
        /// <summary>
        /// Static, so every instance logs through the same logger; it only writes anywhere once
        /// ConfigureLogging has run.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(FiddlerExporterClient));


        /// <summary>
        /// Reloads the log4net configuration file on every construction, not once per process.
        /// </summary>
        public FiddlerExporterClient()
        {
            LogUtils.ConfigureLogging();
        }

        /// <summary>
        /// Returns true only when the service answers with Success. Any other status, and any
        /// exception thrown by the call, gives false, and only the exception is logged.
        /// </summary>
        public bool FiddlerIsRunning()
        {
            bool isRunning = false;

            using (WebLogServiceClient proxy = ServiceUtil.ServiceInstance)
            {
                ServiceOperationResult result;

                try
                {
                    result = proxy.IsRunning();

                    if (result.Status == ServiceOperationStatus.Success)
                    {
                        isRunning = true;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    isRunning = false;
                }
            }

            return isRunning;
        }

        /// <summary>
        /// Looks up a process id through the service by a search string. On failure processID stays
        /// 0, so callers must check Status before using it.
        /// </summary>
        public FiddlerOperationResult FiddlerGetProcessByString(string value, out int processID)
        {
            FiddlerOperationResult result = new FiddlerOperationResult();

            // Starts as Success; every other service status maps to a failure in the switch.
            result.Status = FiddlerOperationStatus.Success;
            // An out parameter must be assigned on every path, including the catch blocks, so it
            // is zeroed before the call.
            processID = 0;

            using (WebLogServiceClient proxy = ServiceUtil.ServiceInstance)
            {
                try
                {
                    ServiceOperationResult res = proxy.GetProcessByString(value);
                    // Copied on success as well, so a caller can show the service's message
                    // whatever the outcome.
                    result.StatusMessage = res.StatusMessage;

                    if (res.Status == ServiceOperationStatus.Success)
                    {
                        // Data arrives as an untyped object; for example, a reply with Data "1234"
                        // gives 1234, and a null Data gives 0. A value that cannot be converted
                        // throws inside the try and ends up as
                        // UnexpectedFiddlerCommunicationError.
                        processID = Convert.ToInt32(res.Data);
                    }
                    else
                    {
                        _log.Error(res.StatusMessage);
                        switch (res.Status)
                        {
                            case ServiceOperationStatus.SearchPidError:
                                {
                                    result.Status = FiddlerOperationStatus.UnexpectedSearchPidError;
                                }
                                break;
                            case ServiceOperationStatus.SearchTextEmpty:
                                {
                                    result.Status = FiddlerOperationStatus.SearchTextIsEmpty;
                                }
                                break;
                            // UnknownError, Invalid and other unmapped statuses are failures too.
                            default:
                                {
                                    result.Status = FiddlerOperationStatus.UnexpectedSearchPidError;
                                    break;
                                }
                        }
                    }
                }
                catch (CommunicationException ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.FiddlerCommunicationError;
                }
                catch (TimeoutException ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.FiddlerCommunicationTimeout;
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.UnexpectedFiddlerCommunicationError;
                }
            }

            return result;
        }

        /// <summary>
        /// Passes every argument to the service unchanged; it checks none of them itself. Each
        /// specific service export error maps to the client status of the same name, and any other
        /// non-Success status becomes ExportHarError.
        /// </summary>
        public FiddlerOperationResult FiddlerExportHar(int processID, string marker, string path, bool removeMarker, bool zipFile)
        {
            FiddlerOperationResult result = new FiddlerOperationResult();

            result.Status = FiddlerOperationStatus.Success;

            using (WebLogServiceClient proxy = ServiceUtil.ServiceInstance)
            {
                try
                {
                    ServiceOperationResult res = proxy.ExportHar(processID, marker, path, removeMarker, zipFile);
                    // Set before the status check, so a successful export also carries the
                    // service's message.
                    result.StatusMessage = res.StatusMessage;

                    if (res.Status != ServiceOperationStatus.Success)
                    {
                        _log.Error(res.StatusMessage);
                        switch (res.Status)
                        {
                            case ServiceOperationStatus.ExportHarError:
                                {
                                    result.Status = FiddlerOperationStatus.ExportHarError;
                                }
                                break;
                            case ServiceOperationStatus.ExportHarMarkerInvalid:
                                {
                                    result.Status = FiddlerOperationStatus.ExportHarMarkerInvalid;
                                }
                                break;
                            case ServiceOperationStatus.ExportHarPathInvalid:
                                {
                                    result.Status = FiddlerOperationStatus.ExportHarPathInvalid;
                                }
                                break;
                            case ServiceOperationStatus.ExportHarProcessIDInvalidAndMarkerInvalid:
                                {
                                    result.Status = FiddlerOperationStatus.ExportHarProcessIDInvalidAndMarkerInvalid;
                                }
                                break;
                            case ServiceOperationStatus.ExportHarProcessIDInvalid:
                                {
                                    result.Status = FiddlerOperationStatus.ExportHarProcessIDInvalid;
                                }
                                break;
                            // Unmapped statuses are failures too.
                            default:
                                {
                                    result.Status = FiddlerOperationStatus.ExportHarError;
                                    break;
                                }
                        }
                    }
                }
                catch (CommunicationException ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.FiddlerCommunicationError;
                }
                catch (TimeoutException ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.FiddlerCommunicationTimeout;
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.UnexpectedFiddlerCommunicationError;
                }
            }

            return result;
        }

        /// <summary>
        /// Launches the executable named in the FiddlerExePath appSetting. It does not wait for the
        /// program to start listening, so an immediate FiddlerIsRunning may still return false.
        /// StatusMessage is never set on this path.
        /// </summary>
        public FiddlerOperationResult FiddlerStart()
        {
            FiddlerOperationResult result = new FiddlerOperationResult();

            result.Status = FiddlerOperationStatus.Success;

            // Returns null when the key is absent from the configuration, which the next check
            // treats the same as an empty value.
            string exePath = ConfigurationManager.AppSettings[Constants.FIDDLER_EXE_PATH];

            if (string.IsNullOrEmpty(exePath))
            {
                result.Status = FiddlerOperationStatus.FiddlerExePathNotSpecified;
                return result;
            }

            // Relative paths are resolved against the current working directory.
            if (!File.Exists(exePath))
            {
                result.Status = FiddlerOperationStatus.FiddlerExePathDoesNotExist;
                return result;
            }

            try
            {
                Process process = new Process();

                process.StartInfo = new ProcessStartInfo();
                // Starts the program through the operating system shell rather than creating the
                // process directly.
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.FileName = exePath;
                process.Start();

                // Releases only this Process object; the launched program keeps running.
                process.Dispose();
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                result.Status = FiddlerOperationStatus.FiddlerLaunchError;
            }

            return result;
        }

        /// <summary>
        /// Asks the service to close the proxy; any status other than Success is a CloseFiddlerError.
        /// </summary>
        public FiddlerOperationResult FiddlerStop()
        {
            FiddlerOperationResult result = new FiddlerOperationResult();

            result.Status = FiddlerOperationStatus.Success;

            // Opening the proxy happens in ServiceInstance, before the try block, so only the
            // CloseFiddler call and the status handling below are covered by the catches.
            using (WebLogServiceClient proxy = ServiceUtil.ServiceInstance)
            {
                try
                {
                    // Success here means only that the service accepted the close request.
                    ServiceOperationResult res = proxy.CloseFiddler();
                    result.StatusMessage = res.StatusMessage;

                    if (res.Status != ServiceOperationStatus.Success)
                    {
                        _log.Error(res.StatusMessage);
                        switch (res.Status)
                        {
                            case ServiceOperationStatus.CloseFiddlerError:
                                {
                                    result.Status = FiddlerOperationStatus.CloseFiddlerError;
                                }
                                break;

                            // Every non-Success status ends as CloseFiddlerError, including the
                            // CloseFiddlerError case itself.
                            default:
                                {
                                    result.Status = FiddlerOperationStatus.CloseFiddlerError;
                                    break;
                                }
                        }
                    }
                }
                catch (CommunicationException ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.FiddlerCommunicationError;
                }
                catch (TimeoutException ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.FiddlerCommunicationTimeout;
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.UnexpectedFiddlerCommunicationError;
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the service to clear the capture log; any status other than Success is a ClearLogError.
        /// </summary>
        public FiddlerOperationResult FiddlerClear()
        {
            FiddlerOperationResult result = new FiddlerOperationResult();

            result.Status = FiddlerOperationStatus.Success;

            using (WebLogServiceClient proxy = ServiceUtil.ServiceInstance)
            {
                try
                {
                    // Makes one service call; the reply's message is copied whatever its status.
                    ServiceOperationResult res = proxy.ClearLog();
                    result.StatusMessage = res.StatusMessage;

                    if (res.Status != ServiceOperationStatus.Success)
                    {
                        _log.Error(res.StatusMessage);
                        switch (res.Status)
                        {
                            case ServiceOperationStatus.ClearLogError:
                                {
                                    result.Status = FiddlerOperationStatus.ClearLogError;
                                }
                                break;
                            // Unmapped statuses such as UnknownError or Invalid become
                            // ClearLogError.
                            default:
                                {
                                    result.Status = FiddlerOperationStatus.ClearLogError;
                                    break;
                                }
                        }
                    }
                }
                catch (CommunicationException ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.FiddlerCommunicationError;
                }
                catch (TimeoutException ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.FiddlerCommunicationTimeout;
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    result.Status = FiddlerOperationStatus.UnexpectedFiddlerCommunicationError;
                }
            }

            return result;
        }

        /// <summary>
        /// Empty because no proxy or other resource outlives a single method call.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
