/*
 * Loads log4net settings from a config file whose relative path resolves against the process's
 * current directory.
 */
using System.IO;
using log4net.Config;

namespace HAR.Exporter.Utils
{
    internal class LogUtils
    {
        //
        // Configure logging.
        //
        internal static void ConfigureLogging()
        {
            FileInfo configFile = new FileInfo(@".\Scripts\HARExporterLog.config");
            XmlConfigurator.Configure(configFile);
        }
    }
}
