/*
 * Holds the appSettings key that FiddlerStart reads for the executable path.
 */
namespace HAR.Exporter.Client
{
    internal static class Constants
    {
        public const string FIDDLER_EXE_PATH = "FiddlerExePath";
    }
}
