// Stand-in for the Fiddler host program, which can't be had here: it loads the extensions from
// Scripts, runs the proxy and the window, and raises the events the extensions handle. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("HARExporter.Tests")]

namespace Fiddler
{
    public static class FiddlerApplication
    {
        public const int PROXY_PORT = 8888;

        public static event SessionStateHandler BeforeRequest;
        public static event SessionStateHandler BeforeResponse;
        public static event SessionStateHandler AfterSessionComplete;
        public static event SessionStateHandler BeforeReturningError;
        public static event SessionStateHandler ResponseHeadersAvailable;
        public static event SimpleEventHandler FiddlerAttach;
        public static event SimpleEventHandler FiddlerBoot;
        public static event SimpleEventHandler FiddlerDetach;
        public static event SimpleEventHandler FiddlerShutdown;
        public static event EventHandler<NotificationEventArgs> OnNotification;

        public static frmViewer UI { get; internal set; }

        public static readonly FiddlerTranscoders oTranscoders = new FiddlerTranscoders();

        [STAThread]
        private static void Main()
        {
            // Extensions read their files relative to the host's folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            UI = new frmViewer();
            List<IFiddlerExtension> extensions = LoadExtensions(Path.Combine(Environment.CurrentDirectory, "Scripts"));
            foreach (IFiddlerExtension extension in extensions)
            {
                extension.OnLoad();
            }

            var proxy = new Proxy(PROXY_PORT);
            FiddlerBoot?.Invoke();
            FiddlerAttach?.Invoke();

            Application.Run(UI);

            FiddlerDetach?.Invoke();
            FiddlerShutdown?.Invoke();
            foreach (IFiddlerExtension extension in extensions)
            {
                extension.OnBeforeUnload();
            }
            proxy.Stop();
        }

        /// <summary>
        /// Creates each public class in the folder's assemblies that implements IFiddlerExtension.
        /// </summary>
        private static List<IFiddlerExtension> LoadExtensions(string folder)
        {
            var extensions = new List<IFiddlerExtension>();
            if (!Directory.Exists(folder))
            {
                return extensions;
            }

            // Every DLL here is loaded with no check for a RequiredVersion attribute, unlike
            // Fiddler, which skips extension assemblies that lack one.
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                {
                    if (type.IsClass && !type.IsAbstract && typeof(IFiddlerExtension).IsAssignableFrom(type))
                    {
                        extensions.Add((IFiddlerExtension)Activator.CreateInstance(type));
                    }
                }
            }
            return extensions;
        }

        internal static void RaiseBeforeRequest(Session session)
        {
            BeforeRequest?.Invoke(session);
        }

        internal static void RaiseResponse(Session session)
        {
            // ResponseHeadersAvailable fires only after the whole response has been read, next to
            // BeforeResponse, unlike Fiddler, which raises it as soon as the headers arrive,
            // before the body.
            ResponseHeadersAvailable?.Invoke(session);
            BeforeResponse?.Invoke(session);
        }

        internal static void RaiseAfterSessionComplete(Session session)
        {
            AfterSessionComplete?.Invoke(session);
        }

        internal static void RaiseBeforeReturningError(Session session)
        {
            BeforeReturningError?.Invoke(session);
        }
    }
}
