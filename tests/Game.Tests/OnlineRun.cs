// Test helper: a fresh in-process run (GameRun) whose game-wide singletons start anew, optionally
// pointed at an in-process server stand-in and logged in there as a guest by a tap.
using System;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public sealed class OnlineRun : IDisposable
{
    public readonly GameRun Run;
    public readonly Server Server;

    public OnlineRun(bool online, Action<Server> setUp = null)
    {
        // A singleton built by an earlier run in this process keeps that run's state (the server
        // address NetworkManager read, the login state...), as a new app start would not.
        foreach (Type t in typeof(GameManager).Assembly.GetTypes())
        {
            Type b = t.BaseType;
            if (b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>) && !t.ContainsGenericParameters)
                b.GetMethod("Release", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
        }
        // So do the event subscriptions of objects an earlier run left behind (a second login-end handler).
        typeof(EventManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        if (online)
        {
            Server = Server.Start(0, -1);
            if (setUp != null) setUp(Server);
            Environment.SetEnvironmentVariable("GAME_LOGIN_SERVER_URL", Server.Url);
        }
        Run = new GameRun();
        Run.Frames(300);
        if (online)
        {
            EventSystem.Tap(GameObject.Find("LoginLoader/login_copy(Clone)/login/guest"));
            Run.Frames(300);
            Assert.Contains("Login end online", Run.Log);
        }
    }

    public string GuestId() { return File.ReadAllText(Path.Combine(Application.persistentDataPath, Device.Phone.GuestIdFile)).Trim(); }

    /// <summary>Opens a pop window by its prefab name as the game's code does, and returns it once shown.</summary>
    public T Open<T>(string name, int frames = 30) where T : UIPopWindow
    {
        T window = null;
        Singleton<UIManager>.Instance.OpenPopWindow(name, w => window = w as T);
        Run.Frames(frames);
        return window;
    }

    public void Dispose()
    {
        Run.Dispose();
        Environment.SetEnvironmentVariable("GAME_LOGIN_SERVER_URL", null);
        if (Server != null) Server.Dispose();
    }
}
