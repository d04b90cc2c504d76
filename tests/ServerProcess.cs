using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// The dedicated server, started as the README says (the example with -batchmode) in a process of
/// its own, with its output kept for the test to read.
/// </summary>
internal sealed class ServerProcess : IDisposable
{
    private readonly Process _process;
    private readonly List<string> _lines = new List<string>();
    private bool _stopped;

    public ServerProcess(string secret)
    {
        var start = new ProcessStartInfo("dotnet", "Example.dll -batchmode")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.Environment["ARENA_TOKEN_SECRET"] = secret;
        start.Environment["FUSION_SESSIONS_DIR"] = GameHost.SessionsFolder;
        start.Environment["PLAYERPREFS_DIR"] = Path.Combine(Path.GetTempPath(), "game-tests-server-prefs");
        _process = Process.Start(start);
        _process.OutputDataReceived += (_, e) =>
        {
            lock (_lines)
                _lines.Add(e.Data ?? string.Empty);
        };
        _process.BeginOutputReadLine();
        GameHost.RunUntil(() => Saw("Server started session"));
    }

    public bool Saw(string text)
    {
        lock (_lines)
            return _lines.Any(line => line.Contains(text));
    }

    /// <summary>
    /// The server's `show`, the lines up to the camera's.
    /// </summary>
    public string Show()
    {
        int from;
        lock (_lines)
            from = _lines.Count;
        _process.StandardInput.WriteLine("show");
        GameHost.RunUntil(() =>
        {
            lock (_lines)
                return _lines.Skip(from).Any(line => line.StartsWith("camera at"));
        });
        lock (_lines)
            return string.Join("\n", _lines.Skip(from));
    }

    /// <summary>
    /// Stops the server; a second call does nothing.
    /// </summary>
    public void Dispose()
    {
        if (_stopped)
            return;
        _stopped = true;
        if (!_process.HasExited)
        {
            _process.StandardInput.WriteLine("quit");
            if (!_process.WaitForExit(10000))
                _process.Kill();
        }
        _process.Dispose();
    }
}
