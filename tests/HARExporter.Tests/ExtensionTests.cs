using System;
using System.Reflection;
using System.Windows.Forms;
using Fiddler;
using HAR.Exporter.IPC;
using Xunit;

namespace HAR.Exporter.Tests
{
    /// <summary>
    /// The service's own checks, and the extension joined to the host's window in this process, as
    /// the host joins it: the window first, then the extension and its OnLoad.
    /// </summary>
    public class ExtensionTests
    {
        private static readonly HARExporterExtension _extension = Load();
        private readonly WebLogService _service = new WebLogService();

        private static HARExporterExtension Load()
        {
            FiddlerApplication.UI = new frmViewer();
            var extension = new HARExporterExtension();
            extension.OnLoad();
            return extension;
        }

        /// <summary>
        /// Captures a request with the marker, as the host's proxy does, and checks that the extension finds it.
        /// </summary>
        private string Capture()
        {
            string marker = "m" + Guid.NewGuid().ToString("N");
            var session = new Session(42, "GET", new Uri("http://127.0.0.1/?" + marker), "HTTP/1.1");
            FiddlerApplication.UI.AddSession(session);
            FiddlerApplication.RaiseBeforeRequest(session);
            Assert.Equal(42, _service.GetProcessByString(marker).Data);
            return marker;
        }

        [Fact]
        public void ArgumentChecks()
        {
            Assert.Equal(ServiceOperationStatus.SearchTextEmpty, _service.GetProcessByString(string.Empty).Status);
            Assert.Equal(ServiceOperationStatus.ExportHarProcessIDInvalidAndMarkerInvalid, _service.ExportHar(0, null, "x.har", false, false).Status);
            Assert.Equal(ServiceOperationStatus.ExportHarPathInvalid, _service.ExportHar(1, null, string.Empty, false, false).Status);
        }

        [Fact]
        public void ClearLog_EmptiesTheHostListAndTheCapture()
        {
            string marker = Capture();

            Assert.Equal(ServiceOperationStatus.Success, _service.ClearLog().Status);

            Assert.Equal(0, FiddlerApplication.UI.SessionCount);
            Assert.Equal(-1, _service.GetProcessByString(marker).Data);
        }

        [Fact]
        public void RemoveAllSessionsMenu_EmptiesTheCapture()
        {
            string marker = Capture();

            var menuItem = (MenuItem)typeof(frmViewer).GetField("miSessionRemoveAll", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(FiddlerApplication.UI);
            menuItem.PerformClick();

            Assert.Equal(0, FiddlerApplication.UI.SessionCount);
            Assert.Equal(-1, _service.GetProcessByString(marker).Data);
        }
    }
}
