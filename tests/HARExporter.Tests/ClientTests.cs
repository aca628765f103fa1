using System;
using System.IO;
using HAR.Exporter.Client;
using Xunit;

namespace HAR.Exporter.Tests
{
    /// <summary>
    /// What only the client decides: starting the host from its setting, and a host that isn't running.
    /// </summary>
    public class ClientTests
    {
        /// <summary>
        /// Calls FiddlerStart in a domain of its own, since a process reads its settings once.
        /// </summary>
        private static FiddlerOperationStatus StartWithSettings(string appSettings)
        {
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings>" + appSettings + "</appSettings></configuration>");
            AppDomain domain = AppDomain.CreateDomain(config, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.DoCallBack(Start);
                return (FiddlerOperationStatus)domain.GetData("status");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void Start()
        {
            AppDomain.CurrentDomain.SetData("status", new FiddlerExporterClient().FiddlerStart().Status);
        }

        [Fact]
        public void FiddlerStart_ChecksThePathSetting()
        {
            Assert.Equal(FiddlerOperationStatus.FiddlerExePathNotSpecified, StartWithSettings(string.Empty));
            Assert.Equal(FiddlerOperationStatus.FiddlerExePathDoesNotExist, StartWithSettings("<add key=\"FiddlerExePath\" value=\"missing/Fiddler.exe\" />"));
        }

        [Fact]
        public void StartAndStop_TheHostProcess()
        {
            var client = new FiddlerExporterClient();
            Assert.Equal(FiddlerOperationStatus.Success, client.FiddlerStart().Status);
            Assert.True(Host.WaitUntil(client.FiddlerIsRunning));

            Assert.Equal(FiddlerOperationStatus.Success, client.FiddlerStop().Status);
            Assert.True(Host.WaitUntil(() => !Host.ProcessRunning()));

            // No host: no throw, and a service call reports the broken communication.
            Assert.False(client.FiddlerIsRunning());
            Assert.Equal(FiddlerOperationStatus.FiddlerCommunicationError, client.FiddlerClear().Status);
        }
    }
}
