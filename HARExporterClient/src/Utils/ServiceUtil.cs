/*
 * Each read of ServiceInstance builds and opens a new proxy, and the caller owns and must dispose
 * it.
 */
using log4net;
using HAR.Exporter.Client.WSWebLogService;

namespace HAR.Exporter.Client.Utils
{
    class ServiceUtil
    {
        public static WebLogServiceClient ServiceInstance
        {
            get
            {
                WebLogServiceClient proxy = new WebLogServiceClient();
                proxy.Open();

                return proxy;
            }
        }
    }
}
