using DeviceStandIn;
using Recreation.CommonLibrary;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Recreation.Tests
{
    /// <summary>
    /// Points the program's data folder at a fresh temporary folder before any test runs, and
    /// starts device stand-ins for the tests.
    /// </summary>
    internal static class TestEnvironment
    {
        public static string Root { get; private set; }

        /// <summary>
        /// The native stand-ins' configuration file (MEMOSPACE_STANDINS).
        /// </summary>
        public static string StandInConfig { get; private set; }

        [DllImport("libc", CharSet = CharSet.Ansi)]
        private static extern int setenv(string name, string value, int overwrite);

        [ModuleInitializer]
        internal static void Initialize()
        {
            Root = Path.Combine(Path.GetTempPath(), "memospace-tests-" + Guid.NewGuid().ToString("N"));
            CommonContext.CommonPathItem.ProgramDataPath = Path.Combine(Root, "ProgramData");
            CommonContext.CommonPathItem.LocalUserPath = Path.Combine(Root, "LocalUser");
            // Pipes are Unix sockets in TMPDIR (for .NET and the native stand-ins): this run's own
            // folder keeps them apart from other test runs on the machine.
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("TMPDIR", Root);
            setenv("TMPDIR", Root, 1);
            StandInConfig = Path.Combine(Root, "standins.conf");
            setenv("MEMOSPACE_STANDINS", StandInConfig, 1);
        }

        /// <summary>
        /// Starts the device stand-in on a free port over a new folder.
        /// </summary>
        public static DeviceServer StartDevice(out string folder)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            folder = Path.Combine(Root, "device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return new DeviceServer(folder, port).Start();
        }
    }
}
