// Stand-in for the Fiddler host program, which can't be had here: its window, listing the
// captured sessions' URLs. See README.md.
using System;
using System.Windows.Forms;

namespace Fiddler
{
    public class frmViewer : Form
    {
        private MenuItem miSessionRemoveAll;
        private readonly ListBox _sessionList;

        public frmViewer()
        {
            Text = "Fiddler (stand-in)";
            miSessionRemoveAll = new MenuItem("&Remove All Sessions", (sender, e) => actRemoveAllSessions());
            Menu = new MainMenu(new[] { new MenuItem("&Edit", new[] { miSessionRemoveAll }) });
            _sessionList = new ListBox { Dock = DockStyle.Fill };
            Controls.Add(_sessionList);
        }

        /// <summary>
        /// Number of sessions the window lists.
        /// </summary>
        internal int SessionCount
        {
            get { return _sessionList.Items.Count; }
        }

        /// <summary>
        /// Clears the captured sessions; waits for the window's thread when called from another.
        /// </summary>
        public void actRemoveAllSessions()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(actRemoveAllSessions));
                return;
            }
            _sessionList.Items.Clear();
        }

        /// <summary>
        /// Closes the window, which ends the program; does not wait, so a caller's reply still goes out.
        /// </summary>
        public void actExit()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(Close));
                return;
            }
            Close();
        }

        internal void AddSession(Session session)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<Session>(AddSession), session);
                return;
            }
            _sessionList.Items.Add(session.fullUrl);
        }
    }
}
