/*
 * Holds the options for one HAR export request: an optional process ID, a marker string, the
 * target path and two flags, plus the inherited Error.
 */
using System;

namespace HAR.Exporter.IPC.Args
{

    internal class ExportHarEventArgs:BaseServiceEventArgs
    {
        /// <summary>
        /// Starts with no PID or marker and an empty path; ZipFile is not set here and so keeps its
        /// default of false.
        /// </summary>
        public ExportHarEventArgs()
            : base(null)
        {
            _pid = null;
            _marker = null;
            _exportPath = string.Empty;
            _removeMarker = false;
        }

        /// <summary>
        /// Nullable so a request can leave the process unspecified.
        /// </summary>
        public Nullable<int> Pid
        {
            get { return _pid; }
            set { _pid = value; }
        }

        public string Marker
        {
            get { return _marker; }
            set { _marker = value; }
        }

        /// <summary>
        /// Empty string, not null, until assigned.
        /// </summary>
        public string ExportPath
        {
            get { return _exportPath; }
            set { _exportPath = value; }
        }

        /// <summary>
        /// When set with a marker, the sessions whose path holds the marker are left out of the export.
        /// </summary>
        public bool RemoveMarker
        {
            get { return _removeMarker; }
            set { _removeMarker = value; }
        }

        public bool ZipFile
        {
            get { return _zipFile; }
            set { _zipFile = value; }
        }

        #region Private state
        private Nullable<int> _pid;
        private string _marker;
        private string _exportPath;
        private bool _removeMarker;
        private bool _zipFile;
        #endregion
    }

}
