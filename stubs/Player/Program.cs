// Stand-in for the Unity player (host program): runs the player loop at ~60 frames a second, one stdin command a line between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Lorleria.Player
{
    public static class Program
    {
        public static void Main()
        {
            var host = new PlayerHost();
            host.Start();
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();
            var clock = Stopwatch.StartNew();
            while (!host.Quit && !Engine.QuitRequested)
            {
                if (lines.TryTake(out var line))
                {
                    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                    var output = host.Execute(line);
                    if (output.Length > 0) Console.WriteLine(output);
                    continue;
                }
                Engine.Frame();
                var wait = 1000 / 60 - (int)clock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep(wait);
                clock.Restart();
            }
        }
    }
}
