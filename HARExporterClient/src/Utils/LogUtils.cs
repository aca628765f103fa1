/*
 * Loads the log4net settings from WebLogExtensionClientLog.config, a path relative to the current
 * working directory.
 */
using log4net;
using log4net.Config;
using System.IO;

namespace HAR.Exporter.Client.Utils
{
    class LogUtils
    {
        internal static void ConfigureLogging()
        {
            FileInfo fi = new FileInfo(@".\WebLogExtensionClientLog.config");
            XmlConfigurator.Configure(fi);
        }
    }
}
