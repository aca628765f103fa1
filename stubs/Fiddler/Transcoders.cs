// Stand-in for the Fiddler host program, which can't be had here: its exporters, of which it has
// only one, HAR 1.2. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Fiddler
{
    public class TranscoderTuple
    {
        public TranscoderTuple(Type formatter)
        {
            typeFormatter = formatter;
        }

        public Type typeFormatter { get; private set; }
    }

    public class FiddlerTranscoders
    {
        public const string HAR_FORMAT = "HTTPArchive v1.2";

        /// <returns>The exporter of the format, or null when the host has none.</returns>
        public TranscoderTuple GetExporter(string format)
        {
            return format == HAR_FORMAT ? new TranscoderTuple(typeof(HarExporter)) : null;
        }
    }

    /// <summary>
    /// Writes the sessions to dictOptions["Filename"] as HAR 1.2, each field HAR requires in its
    /// plainest form.
    /// </summary>
    public class HarExporter : ISessionExporter
    {
        public bool ExportSessions(string sExportFormat, Session[] oSessions, Dictionary<string, object> dictOptions, EventHandler evtProgressNotifications)
        {
            var entries = oSessions.Select(s => new
            {
                startedDateTime = s.StartedDateTime.ToString("o"),
                time = 0,
                request = new
                {
                    method = s.RequestMethod,
                    url = s.fullUrl,
                    httpVersion = s.HttpVersion,
                    cookies = new object[0],
                    headers = new object[0],
                    queryString = new object[0],
                    headersSize = -1,
                    bodySize = -1
                },
                response = new
                {
                    status = s.ResponseCode,
                    statusText = s.ResponseStatusText ?? string.Empty,
                    httpVersion = s.HttpVersion,
                    cookies = new object[0],
                    headers = new object[0],
                    content = new { size = 0, mimeType = string.Empty },
                    redirectURL = string.Empty,
                    headersSize = -1,
                    bodySize = -1
                },
                cache = new { },
                timings = new { send = 0, wait = 0, receive = 0 }
            });
            var har = new { log = new { version = "1.2", creator = new { name = "Fiddler (stand-in)", version = "1.0" }, entries = entries } };

            File.WriteAllText((string)dictOptions["Filename"], JsonConvert.SerializeObject(har, Formatting.Indented));
            return true;
        }

        public void Dispose()
        {
        }
    }
}
