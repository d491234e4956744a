// Test helper: a fresh run of the program in this process, with its own save folder, started as
// the host starts it, and the log it writes.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    public readonly List<string> Log = new List<string>();
    readonly string m_Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public GameRun()
    {
        Engine.Reset();
        Application.SetPersistentDataPath(m_Dir);
        Debug.Print = false;
        Application.logMessageReceived += OnLog;
        Scenes.Launch();
    }

    void OnLog(string message, string stack, LogType type) { Log.Add(type == LogType.Log ? message : type + ": " + message); }

    public void Frames(int n) { Engine.RunFrames(n); }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Engine.Reset();
        try { Directory.Delete(m_Dir, true); } catch (IOException) { }
    }
}
