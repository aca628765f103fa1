/*
 * Checks the extension inside the running host through the shared client. Each test fetches URLs
 * that carry its own marker, then calls the service and checks the status and data it returns.
 * Exported HAR files are read back as JSON and compared by request URL. The class fixture gives
 * every test the same host, so requests captured in one test stay there for the next unless a test
 * clears them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using HAR.Exporter.Client;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HAR.Exporter.Tests
{
    /// <summary>
    /// What the extension does in the running host: requests through its proxy, calls through its service.
    /// </summary>
    public class HostTests : IClassFixture<HostFixture>
    {
        private readonly FiddlerExporterClient _client;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own marker and export
        /// file, while the shared capture keeps earlier tests' requests; the marker is what keeps
        /// lookups and exports apart.
        /// </summary>
        private readonly string _marker = "m" + Guid.NewGuid().ToString("N");
        private readonly string _exportPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".har");

        public HostTests(HostFixture host)
        {
            _client = host.Client;
        }

        /// <summary>
        /// Disposing the reader closes the stream, and the URLs come back in file order, which the
        /// exact-array assertions below depend on.
        /// </summary>
        private static string[] ReadUrls(Stream har)
        {
            using (var reader = new StreamReader(har))
            {
                JObject log = (JObject)JObject.Parse(reader.ReadToEnd())["log"];
                Assert.Equal("1.2", (string)log["version"]);
                return log["entries"].Select(e => (string)e["request"]["url"]).ToArray();
            }
        }

        [Fact]
        public void IsRunning_WhenHostLoadedTheExtension()
        {
            Assert.True(_client.FiddlerIsRunning());
        }

        [Fact]
        public void GetProcessByString_FindsTheProcessThatSentTheMarker()
        {
            // The fetch is made from this test process, so the host must tie the marker's request
            // to this process id.
            Host.Fetch(Host.SERVER + "find?" + _marker);

            int processID;
            Assert.Equal(FiddlerOperationStatus.Success, _client.FiddlerGetProcessByString(_marker, out processID).Status);
            Assert.Equal(Process.GetCurrentProcess().Id, processID);

            // A marker that no captured request holds still succeeds, with -1 as the id.
            Assert.Equal(FiddlerOperationStatus.Success, _client.FiddlerGetProcessByString(_marker + "absent", out processID).Status);
            Assert.Equal(-1, processID);
        }

        [Fact]
        public void ExportHar_ByProcessID_WritesThatProcessRequests()
        {
            Host.Fetch(Host.SERVER + "pid?" + _marker);

            Assert.Equal(FiddlerOperationStatus.Success, _client.FiddlerExportHar(Process.GetCurrentProcess().Id, null, _exportPath, false, false).Status);

            Assert.Contains(Host.SERVER + "pid?" + _marker, ReadUrls(File.OpenRead(_exportPath)));
        }

        [Fact]
        public void ExportHar_ByMarker_StartsAtTheMarkersFirstRequest()
        {
            // The export starts at the first request holding the marker: the earlier request is
            // left out, and the later one without the marker is kept, in capture order.
            Host.Fetch(Host.SERVER + "before");
            Host.Fetch(Host.SERVER + "marker?" + _marker);
            Host.Fetch(Host.SERVER + "after");

            Assert.Equal(FiddlerOperationStatus.Success, _client.FiddlerExportHar(0, _marker, _exportPath, false, false).Status);

            Assert.Equal(new[] { Host.SERVER + "marker?" + _marker, Host.SERVER + "after" }, ReadUrls(File.OpenRead(_exportPath)));
        }

        [Fact]
        public void ExportHar_RemoveMarkerAndZipFile_DropsTheMarkerAndLeavesOnlyTheGzip()
        {
            Host.Fetch(Host.SERVER + "marker?" + _marker);
            Host.Fetch(Host.SERVER + "after");

            // With both flags set, the marker's own request is dropped and only the path plus
            // ".zip" remains, holding a gzip stream, as the GZipStream read shows.
            Assert.Equal(FiddlerOperationStatus.Success, _client.FiddlerExportHar(0, _marker, _exportPath, true, true).Status);

            Assert.False(File.Exists(_exportPath));
            Assert.Equal(new[] { Host.SERVER + "after" }, ReadUrls(new GZipStream(File.OpenRead(_exportPath + ".zip"), CompressionMode.Decompress)));
        }

        [Fact]
        public void ClearLog_EmptiesTheCapture()
        {
            Host.Fetch(Host.SERVER + "clear?" + _marker);

            Assert.Equal(FiddlerOperationStatus.Success, _client.FiddlerClear().Status);

            // A lookup that gives -1 after clearing shows that the capture no longer holds the
            // request.
            int processID;
            _client.FiddlerGetProcessByString(_marker, out processID);
            Assert.Equal(-1, processID);
        }

        [Fact]
        public void ServiceStatuses_MapToClientStatuses()
        {
            int processID;
            Assert.Equal(FiddlerOperationStatus.SearchTextIsEmpty, _client.FiddlerGetProcessByString(string.Empty, out processID).Status);
            Assert.Equal(FiddlerOperationStatus.ExportHarProcessIDInvalidAndMarkerInvalid, _client.FiddlerExportHar(0, null, _exportPath, false, false).Status);
            Assert.Equal(FiddlerOperationStatus.ExportHarPathInvalid, _client.FiddlerExportHar(1, null, string.Empty, false, false).Status);

            // The host's exporter fails on a folder that doesn't exist; the reason comes back with the status.
            FiddlerOperationResult failed = _client.FiddlerExportHar(Process.GetCurrentProcess().Id, null, Path.Combine(_exportPath, "x.har"), false, false);
            Assert.Equal(FiddlerOperationStatus.ExportHarError, failed.Status);
            Assert.False(string.IsNullOrEmpty(failed.StatusMessage));
        }
    }
}
