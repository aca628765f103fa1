/*
 * Signals a clear-log request; it adds nothing beyond the inherited Error.
 */
namespace HAR.Exporter.IPC.Args
{

    internal class ClearLogEventArgs : BaseServiceEventArgs
    {
        public ClearLogEventArgs()
            : base()
        {
        }
    }

}
