using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine player's part. It builds scene 0 and runs the frame loop, and
/// runs the commands typed on standard input, one a line, until quit or the end of input.
/// `diagnostic HOST PORT` builds a scene holding Test instead.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length == 3 && args[0] == "diagnostic")
        {
            Player.scenes[0] = () => Scenes.Diagnostic(args[1], int.Parse(args[2]));
        }
        else
        {
            Scenes.Register();
        }
        SceneManager.LoadSceneAsync(0);

        var lines = new ConcurrentQueue<string>();
        bool ended = false;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            ended = true;
        }) { IsBackground = true }.Start();

        IEnumerator command = null;
        while (!Player.quit)
        {
            Player.Frame();
            string line;
            if (command == null && lines.TryDequeue(out line)) command = Commands.Run(line);
            try
            {
                if (command != null && !command.MoveNext()) command = null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                command = null;
            }
            if (command == null && ended && lines.IsEmpty) break;
            Thread.Sleep(15);
        }
        Player.Reset();
        Environment.Exit(0);
    }
}
