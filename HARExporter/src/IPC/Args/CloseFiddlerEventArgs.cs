/*
 * Signals a close request, carrying only the inherited Error slot.
 */
namespace HAR.Exporter.IPC.Args
{
    internal class CloseFiddlerEventArgs : BaseServiceEventArgs
    {
        public CloseFiddlerEventArgs()
            : base()
        {
        }
    }
}
