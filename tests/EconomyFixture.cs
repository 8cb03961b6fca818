/*
 * Starts the economy server as a child dotnet process on a free loopback port and waits until its
 * output says it is listening. It then points FendeLio at the server through the ALMEREL_API_URL
 * environment variable and calls FendeLio.Init once, recording the vault and score that Init
 * leaves. xUnit builds one instance for the whole FendeLio collection and calls Dispose after it,
 * which kills the server. The static helpers drive the game loop: RunUntil steps FrameLoop frames
 * until a condition holds, Await turns a FendeLio call with success and failure callbacks into a
 * returned tuple, and SignIn logs in the demo user through Await.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

namespace AlmeRel.Unity.Tests
{
    /// <summary>
    /// FendeLio is static, so every test shares one process: one economy server stand-in on a free
    /// loopback port, and one FendeLio.Init().
    /// </summary>
    public sealed class EconomyFixture : IDisposable
    {
        private readonly Process server;
        /// <summary>
        /// The process's output thread fills this list, so every read and write takes a lock on it.
        /// </summary>
        private readonly List<string> serverLines = new List<string>();

        public EconomyFixture()
        {
            // Binding to port 0 lets the OS pick a free port, and the probe is stopped before the
            // server starts so that the server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "EconomyServer.dll") + " " + port);
            start.RedirectStandardOutput = true;
            server = Process.Start(start);
            server.OutputDataReceived += (sender, e) => { lock (serverLines) { serverLines.Add(e.Data); } };
            server.BeginOutputReadLine();
            RunUntil(() => ServerSaid("listening"));
            Environment.SetEnvironmentVariable("ALMEREL_API_URL", "http://127.0.0.1:" + port + "/");

            FendeLio.Init();
            VaultAfterInit = FendeLio.CurrentVault;
            ScoreAfterInit = FendeLio.GameScore.Premium + FendeLio.GameScore.Earned;
            FrameLoop.RunFrame(0.02f);
        }

        public ITapVault VaultAfterInit { get; private set; }

        public int ScoreAfterInit { get; private set; }

        public bool ServerSaid(string text)
        {
            lock (serverLines)
            {
                return serverLines.Exists(l => l != null && l.Contains(text));
            }
        }

        /// <summary>
        /// Runs frames, as Unity would, until the condition holds.
        /// </summary>
        public static void RunUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // This is checked before each frame, so a condition that never holds fails the
                // test after about 15 seconds instead of hanging.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(15), "timed out");
                FrameLoop.RunFrame(0.02f);
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// Starts a call that answers through one of its two callbacks, and runs frames until it has.
        /// </summary>
        public static (T Value, int Code, string Message) Await<T>(Action<Action<T>, Action<int, string>> call)
        {
            bool answered = false;
            (T Value, int Code, string Message) result = (default(T), 0, null);
            // The failure callback replaces the whole tuple, so Value goes back to default. If
            // call answers before returning, RunUntil sees answered already true and runs no
            // frame.
            call(value => { result.Value = value; answered = true; }, (code, message) => { result = (default(T), code, message); answered = true; });
            RunUntil(() => answered);
            return result;
        }

        public static ITapUser SignIn()
        {
            ITapUser user = Await<ITapUser>((ok, fail) => FendeLio.Login("demouser", "password", ok, fail)).Value;
            Assert.NotNull(user);
            return user;
        }

        public void Dispose()
        {
            server.Kill();
        }
    }

    /// <summary>
    /// Test classes marked with the "FendeLio" collection name share this one fixture, and xUnit
    /// does not run them in parallel.
    /// </summary>
    [CollectionDefinition("FendeLio")]
    public class FendeLioCollection : ICollectionFixture<EconomyFixture>
    {
    }
}
