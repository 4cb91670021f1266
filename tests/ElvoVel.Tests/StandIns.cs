using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElvoVel.Tests
{
    /// <summary>
    /// Starts the stand-ins the tests talk to, once per run, unless they already run: the cloud
    /// stand-in on 127.0.0.1:8765 (the ServiceURL of the config files) and the ZENTAZO unit
    /// stand-in behind ./COM6 in the tests' working directory.
    /// </summary>
    public static class StandIns
    {
        public const string CustomerId = "1";
        public const string ApiKey = "ZTZ-TEST-KEY-0001";
        public const string Port = "COM6";
        public static readonly string Root = findRoot();
        static readonly object _lock = new object();
        static bool _started;

        public static void Start()
        {
            lock (_lock)
            {
                if (_started) return;
                _started = true;
                if (!isListening(8765))
                {
                    keep(run("python3", Path.Combine(Root, "stubs", "cloud", "cloud.py")));
                    waitFor(() => isListening(8765));
                }
                // A unit of this run's own: a ./COM6 left by an earlier run may lead to another's.
                File.Delete(Port);
                keep(run("sh", Path.Combine(Root, "stubs", "device", "start.sh")));
                waitFor(() => File.Exists(Port));
            }
        }

        static Process run(string file, string arguments) =>
            Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });

        /// <summary>Stops the stand-in with TERM when the tests end, so start.sh stops its unit too.</summary>
        static void keep(Process process)
        {
            EventHandler stop = (s, e) => { try { run("kill", process.Id.ToString()).WaitForExit(); } catch (Exception) { } };
            AppDomain.CurrentDomain.ProcessExit += stop;
            AppDomain.CurrentDomain.DomainUnload += stop;
        }

        /// <summary>Bytes made by the rules the stand-ins share (stubs/zentazo_rules.py), e.g. "auth_key('A1', '1', 'K')".</summary>
        public static byte[] Rules(string expression)
        {
            var python = Process.Start(new ProcessStartInfo("python3", $"-B -c \"import sys, base64; sys.path.insert(0, 'stubs'); from zentazo_rules import *; print(({expression}).hex())\"")
            {
                UseShellExecute = false,
                WorkingDirectory = Root,
                RedirectStandardOutput = true
            });
            var hex = python.StandardOutput.ReadToEnd().Trim();
            python.WaitForExit();
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }

        static void waitFor(Func<bool> ready)
        {
            for (int i = 0; i < 100 && !ready(); i++) Thread.Sleep(100);
        }

        static bool isListening(int port)
        {
            try
            {
                using (var client = new TcpClient()) { client.Connect("127.0.0.1", port); return true; }
            }
            catch (SocketException) { return false; }
        }

        static string findRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "ElvoVel.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }
}
