using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using KNmNondaBD;

namespace KNmNondaBD.Tests
{
    /// <summary>
    /// Runs stubs/KNmNondaServer on a free loopback port for the tests. Mono's net.tcp listener can
    /// miss a connection that arrives as it starts waiting for the next one, about 100 ms after it
    /// opened or took the previous one, so connections to one server are spaced by Pause.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public const string User = "admin", Password = "secreto";
        public readonly string Port;
        /// <summary>The lines the stand-in printed ("Listening", then one per call); complete after Stop.</summary>
        public readonly List<string> Output = new List<string>();
        readonly int delaySeconds;
        Process process;
        static readonly TimeSpan Pause = TimeSpan.FromMilliseconds(300);

        public StandInServer() : this(0) { }

        /// <summary>A stand-in that answers every call but the login after delaySeconds.</summary>
        internal StandInServer(int delaySeconds)
        {
            this.delaySeconds = delaySeconds;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        public void Start()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KNmNondaServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " " + User + " " + Password + " " + delaySeconds)
            { UseShellExecute = false, RedirectStandardOutput = true });
            var listening = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                lock (Output) Output.Add(e.Data);
                if (e.Data.StartsWith("Listening")) listening.Set();
            };
            process.BeginOutputReadLine();
            if (!listening.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("the stand-in server did not start");
            Thread.Sleep(Pause);
        }

        public void Stop()
        {
            process.Kill();
            process.WaitForExit();
        }

        /// <summary>A KNmNonda connected as the COM caller connects it, logged in when asked.</summary>
        public KNmNonda Connect(bool login = true)
        {
            Thread.Sleep(Pause);
            var knmNonda = new KNmNonda();
            knmNonda.Set_Appserver("localhost", Port);
            object dataOut;
            string error;
            if (login) Xunit.Assert.Equal(0, knmNonda.ProgramLogin(new object[] { User, Password }, out dataOut, out error));
            return knmNonda;
        }

        public void Dispose()
        {
            if (!process.HasExited) Stop();
        }
    }
}
