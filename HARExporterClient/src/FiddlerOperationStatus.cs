/*
 * Lists the outcomes FiddlerExporterClient reports. The numbers differ from ServiceOperationStatus
 * (ExportHarError is 7 here but 4 there), so converting by integer cast would give the wrong
 * member. The shown code converts with explicit switches instead.
 */
using HAR.Exporter.Client.Utils;
using HAR.Exporter.Client.WSWebLogService;
using log4net;
using System.ServiceModel;

namespace HAR.Exporter.Client
{
    public enum FiddlerOperationStatus
    {
        Success = 0,
        FiddlerNotRunning = 1,
        FiddlerCommunicationError = 2,
        FiddlerCommunicationTimeout = 3,
        UnexpectedFiddlerCommunicationError = 4,
        UnexpectedSearchPidError = 5,
        SearchTextIsEmpty = 6,
        ExportHarError = 7,
        ExportHarProcessIDInvalidAndMarkerInvalid = 8,
        ExportHarProcessIDInvalid = 9,
        ExportHarMarkerInvalid = 10,
        ExportHarPathInvalid = 11,
        FiddlerExePathDoesNotExist = 13,
        FiddlerExePathNotSpecified = 14,
        FiddlerLaunchError = 15,
        CloseFiddlerError = 16,
        ClearLogError = 17
    }
}
