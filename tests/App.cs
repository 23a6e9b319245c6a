using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the app in-process as the start does: the example's scene builders and typed commands on
/// the engine stand-in's frame loop, against the gateway stand-in on 127.0.0.1 with a data file
/// written here.
/// </summary>
public sealed class App : IDisposable
{
    public const string User = "admin", Password = "secret1";
    private readonly string folder = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
    private readonly StringWriter log = new StringWriter();
    public readonly GatewayServer Gateway;
    private readonly Pieces pieces;
    /// <summary>The port the app reaches the gateway on.</summary>
    public readonly int Port;

    /// <summary>
    /// Starts the app at the login screen, with a gateway for the given inverter, whose answers
    /// come in pieces when asked.
    /// </summary>
    public App(Dictionary<string, object> inverter = null, bool inPieces = false)
    {
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(folder, "prefs.json"));
        Player.Reset();
        TimeOutManager.GetInstance().StopTimeOut();
        SocketManager.canChangeTab = false;
        SocketManager.isApple = false;
        UnityEngine.Screen.orientation = ScreenOrientation.Portrait;
        if (inverter != null)
        {
            string file = Path.Combine(folder, "inverter.json");
            File.WriteAllText(file, JsonSerializer.Serialize(inverter));
            Gateway = new GatewayServer(0, file, TextWriter.Synchronized(log));
            Gateway.Start();
            Port = Gateway.Port;
            if (inPieces) Port = (pieces = new Pieces(Gateway.Port)).Port;
        }
        Scenes.Register();
        SceneManager.LoadSceneAsync(0);
        Frame();
        Frame();
    }

    /// <summary>A model's inverter: the account above, then the given keys.</summary>
    public static Dictionary<string, object> Inverter(int model, params (string, object)[] keys)
    {
        var inverter = new Dictionary<string, object> { { "model", model }, { "firmware", 7 }, { "user", User }, { "password", Password } };
        foreach (var key in keys) inverter[key.Item1] = key.Item2;
        return inverter;
    }

    public static void Frame()
    {
        Player.Frame();
        Thread.Sleep(5);
    }

    /// <summary>Runs typed commands, each to its end, one frame after another.</summary>
    public void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            IEnumerator command = Commands.Run(line);
            do Frame(); while (command.MoveNext());
        }
        Frame();
    }

    /// <summary>Runs frames until the condition holds; false if it did not within the time.</summary>
    public static bool Until(Func<bool> condition, double seconds = 5)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Frame();
        }
        return true;
    }

    public string Screen { get { return Commands.Screen(); } }

    /// <summary>The gateway's request lines: msg_id and str1.</summary>
    public string[] Requests { get { return log.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray(); } }

    public bool Shows(string text, double seconds = 5) { return Until(() => Screen.Contains(text), seconds); }

    /// <summary>
    /// Network setup, then log in with the remember toggle on, to the main screen and, when the
    /// inverter has one, its first status.
    /// </summary>
    public void LogIn(bool status = true)
    {
        Do("tap OpenCloseObjectAnimation", "type mAddress 127.0.0.1", "type mPort " + Port, "tap SaveSetting",
            "type mUserName " + User, "type mPassword " + Password, "tap mRememberPassword", "tap LogIn");
        Assert.True(Until(() => Player.loadedScene == 1), Screen);
        Assert.True(!status || Until(() => SocketManager.canChangeTab), Screen);
        Frame();
    }

    /// <summary>The demo account, to the main screen.</summary>
    public void DemoLogIn()
    {
        Do("type mUserName apple_user", "type mPassword apple_user", "tap LogIn");
        Assert.True(Until(() => Player.loadedScene == 1), Screen);
        Frame();
    }

    public void Dispose()
    {
        Player.Reset();
        TimeOutManager.GetInstance().StopTimeOut();
        if (Gateway != null) Gateway.Stop();
        if (pieces != null) pieces.Stop();
        Directory.Delete(folder, true);
    }
}

/// <summary>
/// Stands between the app and the gateway and hands each answer on three bytes at a time, a
/// millisecond apart, as a slow network does.
/// </summary>
public sealed class Pieces
{
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    public readonly int Port;

    public Pieces(int gatewayPort)
    {
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient app = listener.AcceptTcpClient(), gateway = new TcpClient("127.0.0.1", gatewayPort);
                    app.NoDelay = true;
                    Pass(app, gateway, 103);
                    Pass(gateway, app, 3);
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
    }

    static void Pass(TcpClient from, TcpClient to, int piece)
    {
        new Thread(() =>
        {
            var buffer = new byte[4096];
            try
            {
                for (int n; (n = from.GetStream().Read(buffer, 0, buffer.Length)) > 0; )
                {
                    for (int i = 0; i < n; i += piece)
                    {
                        to.GetStream().Write(buffer, i, Math.Min(piece, n - i));
                        Thread.Sleep(1);
                    }
                }
            }
            catch (Exception) { }
            from.Close();
            to.Close();
        }) { IsBackground = true }.Start();
    }

    public void Stop() { listener.Stop(); }
}
