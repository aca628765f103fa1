/*
 * Carries an optional exception so service event handlers can report failure; the parameterless
 * constructor leaves Error null, meaning none was recorded.
 */
using System;

namespace HAR.Exporter.IPC.Args
{
    internal class BaseServiceEventArgs : EventArgs
    {
        public BaseServiceEventArgs(Exception ex)
        {
            _error = ex;
        }

        public BaseServiceEventArgs()
        {
            _error = null;
        }

        public Exception Error
        {
            get { return _error; }
            set { _error = value; }
        }

        #region Private state
        private Exception _error;
        #endregion
    }
}
