// Test harness: the server replacement in-process on a free loopback port, a fresh data folder, the app started by the player stand-in.
using System;
using System.IO;
using Lorleria.Player;
using Lorleria.Server;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorleria.Tests
{
    // Tests derive from it: xunit makes one per test (constructor = set-up, Dispose = tear-down).
    public class AppFixture : IDisposable
    {
        static readonly RuntimePlatform DefaultPlatform = Engine.Platform;
        public readonly LorleriaServer Server;
        public readonly string ServerUrl, DataDir;
        public PlayerHost Host { get; private set; }

        public AppFixture() : this(true) { }

        // start = false: set things up (Engine.Platform, server state...), then call Start().
        public AppFixture(bool start)
        {
            Server = new LorleriaServer(FindData());
            ServerUrl = Server.Start(0);
            Environment.SetEnvironmentVariable("LORLERIA_SERVER", ServerUrl);
            DataDir = Path.Combine(Path.GetTempPath(), "lorleria-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("LORLERIA_DATA", DataDir);
            Engine.Reset();
            Engine.Platform = DefaultPlatform;
            if (start) Start();
        }

        public void Start()
        {
            Host = new PlayerHost();
            Host.Start();
        }

        public string Do(string command) => Host.Execute(command);
        public string Screen() => Host.Execute("screen");
        public bool WaitFor(Func<bool> cond, float seconds = 15f) => Engine.RunUntil(cond, seconds);

        static string FindData()
        {
            var here = Path.Combine(AppContext.BaseDirectory, "data");
            if (Directory.Exists(here)) return here;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var repo = Path.Combine(dir.FullName, "stubs", "Server", "data");
                if (Directory.Exists(repo)) return repo;
            }
            throw new DirectoryNotFoundException("stubs/Server/data");
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            Server.Stop();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
