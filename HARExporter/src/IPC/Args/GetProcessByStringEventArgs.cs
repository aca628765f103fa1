/*
 * Carries search text into the extension's session search and brings the matching session's local
 * process ID back out. The handler assigns Pid only when some session's path and query contains
 * SearchText, and it reports failures through the base class's error instead of throwing.
 */
using System;

namespace HAR.Exporter.IPC.Args
{
    internal class GetProcessByStringEventArgs : BaseServiceEventArgs
    {

        private string _searchText;
        private int _pid;

        public GetProcessByStringEventArgs(int pid, Exception ex)
            : base(ex)
        {
            _pid = pid;
            _searchText = string.Empty;
        }

        public GetProcessByStringEventArgs(int pid)
            : base(null)
        {
            _pid = pid;
            _searchText = string.Empty;
        }

        public GetProcessByStringEventArgs(string searchText)
            : base(null)
        {
            // -1 stays as the result when no registered session contains the search text.
            _pid = -1;
            _searchText = searchText;
        }

        public GetProcessByStringEventArgs()
            : base(null)
        {
            _pid = -1;
            _searchText = string.Empty;
        }

        public int Pid
        {
            get { return _pid; }
            set { _pid = value; }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { _searchText = value; }
        }
    }
}
