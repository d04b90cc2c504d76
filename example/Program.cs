// Host part: the console program. Reads one command a line from standard input, runs the frame loop
// in real time (60 frames a second) and prints what the commands show. Arguments: -batchmode (the
// dedicated server, read by Application.isBatchMode) and -autostart (the Bootstrap's _autoStart).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var commands = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line);
        }) { IsBackground = true };
        reader.Start();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            commands.Add("quit");
        };

        Host.Start(Array.IndexOf(args, "-autostart") >= 0);
        var clock = Stopwatch.StartNew();
        long frames = 0;
        void Paced(int count)
        {
            for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
            {
                long due = (long)(frames++ * 1000.0 / 60.0);
                long wait = due - clock.ElapsedMilliseconds;
                if (wait > 0)
                    Thread.Sleep((int)wait);
                EngineLoop.Step();
            }
        }

        while (!EngineLoop.QuitRequested)
        {
            if (commands.TryTake(out string command))
            {
                string output;
                try
                {
                    output = Host.Execute(command, Paced);
                }
                catch (Exception ex) when (ex is FormatException || ex is System.Collections.Generic.KeyNotFoundException || ex is IndexOutOfRangeException)
                {
                    output = $"Can't do '{command}': {ex.Message}";
                }
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            else
            {
                Paced(1);
            }
        }
    }
}
