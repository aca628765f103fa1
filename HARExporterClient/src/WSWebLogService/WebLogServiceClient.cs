using System;
using System.ServiceModel;

namespace HAR.Exporter.Client.WSWebLogService
{
    public partial class WebLogServiceClient : IDisposable
    {
        /// <summary>
        /// Closes the client, or aborts it where closing fails, as it does once a failed call has
        /// faulted the channel, so that disposing never throws out of the caller's using block.
        /// </summary>
        void IDisposable.Dispose()
        {
            try
            {
                Close();
            }
            catch (CommunicationException)
            {
                Abort();
            }
            catch (TimeoutException)
            {
                Abort();
            }
        }
    }
}
