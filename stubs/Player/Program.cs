// Engine stand-in: the start. Loads the game's assembly and its first scene, then runs frames and
// takes one command a line on standard input: wait [S], tap PATH, key NAME, type PATH TEXT,
// send PATH METHOD [ARG], dump [PATH], scene, quit.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

static class Player
{
    static int Main(string[] args)
    {
        EngineLoop.Register(Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "Game.dll")), SceneHolds.Paths);
        EngineLoop.LoadScene(args.Length > 0 ? args[0] : "SceneSplash");

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        while (!EngineLoop.QuitRequested)
        {
            if (lines.TryTake(out string line))
            {
                if (!Run(line.Trim())) break;
            }
            else if (lines.IsCompleted) break;
            EngineLoop.Frame();
        }
        EngineLoop.Quit();
        Console.Out.Flush();
        Environment.Exit(0);
        return 0;
    }

    // runs one command; false ends the Player
    static bool Run(string line)
    {
        if (line.Length == 0) return true;
        string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = w.Length > 1 ? w[1].Trim() : "";
        string[] a = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "wait":
                float s = 1f;
                if (rest.Length > 0 && !float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) return Fail("wait: not a number: " + rest);
                EngineLoop.Wait(s);
                return true;
            case "tap":
                return EngineLoop.Tap(rest) || Fail("tap: no active object at " + rest);
            case "key":
                return EngineLoop.Key(rest) || Fail("key: no key named " + rest);
            case "type":
                return a.Length > 0 && EngineLoop.Type(a[0], a.Length > 1 ? a[1] : "") || Fail("type: no input field at " + rest);
            case "send":
                string[] m = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (m.Length < 2) return Fail("send PATH METHOD [ARG]");
                return EngineLoop.Send(m[0], m[1], m.Length > 2 ? m[2] : null) || Fail("send: nothing at " + m[0] + " has " + m[1]);
            case "dump":
                if (rest.Length > 0 && EngineLoop.Find(rest) == null) return Fail("dump: no active object at " + rest);
                Console.Out.Write(EngineLoop.Dump(rest.Length > 0 ? rest : null));
                Console.Out.Flush();
                return true;
            case "scene":
                Console.Out.WriteLine(EngineLoop.SceneName);
                Console.Out.Flush();
                return true;
            case "quit":
                return false;
            default:
                return Fail("unknown command: " + w[0]);
        }
    }

    static bool Fail(string message)
    {
        Console.Error.WriteLine(message);
        return true;
    }
}
