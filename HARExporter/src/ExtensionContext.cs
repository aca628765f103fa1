using System;
using Fiddler;
using System.Collections.Generic;

namespace HAR.Exporter
{
    /// <summary>
    /// Used to manage all context required for the extension to operate.
    /// An extension object derived from <see cref="IDisposable"/>. 
    /// </summary>
    internal class ExtensionContext:IDisposable
    {
        public ExtensionContext()
        {
            _sessionsCacheSyncRoot = new object();
            _sessions = new Dictionary<int, List<Fiddler.Session>>();
            _totalSessionsCount = 0;
        }

        public void RegisterSession(Session session)
        {
            lock (_sessionsCacheSyncRoot)
            {
                List<Fiddler.Session> sessionList = null;
                // The first session from a process creates its list, so no key ever maps to an
                // empty list before ClearAllSessions.
                if (_sessions.TryGetValue(session.LocalProcessID, out sessionList))
                {
                    sessionList.Add(session);
                }
                else
                {
                    sessionList = new List<Fiddler.Session>();
                    sessionList.Add(session);
                    _sessions.Add(session.LocalProcessID, sessionList);
                }

                // Kept only to presize the list in GetAllSessions; clearing does not reset it, so
                // it can exceed the real count.
                _totalSessionsCount++;
            }
        }

        public List<Fiddler.Session> GetAllSessions()
        {
            List<Fiddler.Session> result = null;

            lock (_sessionsCacheSyncRoot)
            {
                // Returns a new list, so callers can enumerate it after the lock is released while
                // capture continues.
                result = new List<Fiddler.Session>(_totalSessionsCount);

                foreach (KeyValuePair<int, List<Fiddler.Session>> kvp in _sessions)
                {
                    result.AddRange(kvp.Value);
                }
            }

            return result;
        }

        public List<Fiddler.Session> GetSessionsByProcessID(int processID)
        {
            List<Fiddler.Session> result = null;
            lock (_sessionsCacheSyncRoot)
            {
                // Returns the live cached list, or null for an unknown process ID; callers must
                // handle null and must not enumerate it while sessions are being added.
                _sessions.TryGetValue(processID, out result);
            }

            return result;
        }

        public void ClearAllSessions()
        {
            lock(_sessionsCacheSyncRoot)
            {
                ClearSessionsUnsafe();
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
            // Release all allocated resources
            ClearSessionsUnsafe();
            _sessions = null;
            _sessionsCacheSyncRoot = null;
        }
        #endregion

        /// <summary>
        /// Caller must hold the lock or otherwise have exclusive access.
        /// </summary>
        private void ClearSessionsUnsafe()
        {
            // Clear sessions in all lists
            foreach (KeyValuePair<int, List<Fiddler.Session>> kvp in _sessions)
            {
                kvp.Value.Clear();
            }

            // Clear all lists
            _sessions.Clear();
        }

        #region Private state
        // Lock object used to sync concurent access to sesions set
        private object _sessionsCacheSyncRoot;

        // Containr used to store captured HTTP sessions
        private Dictionary<int,List<Fiddler.Session>> _sessions;

        // Total number of processed and cached sessions
        private int _totalSessionsCount;
        #endregion

    }
}
