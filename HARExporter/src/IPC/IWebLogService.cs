/*
 * WCF contract that the extension opens with a ServiceHost when it loads. Each operation returns a
 * ServiceOperationResult to its caller.
 */
using System.ServiceModel;
using log4net;
using HAR.Exporter.IPC.Args;

namespace HAR.Exporter.IPC
{
    /// <summary>
    /// SessionMode.NotAllowed makes the contract sessionless, so no state carries from one call to
    /// the next on a channel.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.NotAllowed)]
    public interface IWebLogService
    {
        [OperationContract]
        ServiceOperationResult GetProcessByString(string text);

        [OperationContract]
        ServiceOperationResult ExportHar(int processID, string marker, string exportPath, bool removeMarker, bool zipFile);

        [OperationContract]
        ServiceOperationResult ClearLog();

        [OperationContract]
        ServiceOperationResult CloseFiddler();

        [OperationContract]
        ServiceOperationResult IsRunning();
    }
}
