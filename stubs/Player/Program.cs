// Engine stand-in: the start. Loads the game's assembly and its first scene, then runs frames and
// takes one command a line on standard input: wait [S], tap PATH, drag PATH DX DY, key NAME,
// type PATH TEXT, send PATH METHOD [ARG], background [S], dump [PATH], scene, quit. A PATH with
// spaces is written in double quotes ("mo001_slime(Clone) 4").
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
        Animator.Register(ClipEvents.Events);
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
        string rest = line;
        string command = Word(ref rest), path;
        switch (command)
        {
            case "wait":
            case "background":
                float s = 1f;
                if (rest.Length > 0 && !float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) return Fail(command + ": not a number: " + rest);
                if (command == "wait") EngineLoop.Wait(s);
                else EngineLoop.Background(s);
                return true;
            case "tap":
                path = Tail(rest);
                return EngineLoop.Tap(path) || Fail("tap: no active object at " + path);
            case "drag":
                if (!float.TryParse(Last(ref rest), NumberStyles.Float, CultureInfo.InvariantCulture, out float dy)
                    | !float.TryParse(Last(ref rest), NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)) return Fail("drag PATH DX DY");
                path = Tail(rest);
                return EngineLoop.Drag(path, new Vector2(dx, dy)) || Fail("drag: no active object at " + path);
            case "key":
                return EngineLoop.Key(rest) || Fail("key: no key named " + rest);
            case "type":
                path = Word(ref rest);
                return EngineLoop.Type(path, rest) || Fail("type: no input field at " + path);
            case "send":
                path = Word(ref rest);
                string method = Word(ref rest);
                if (method.Length == 0) return Fail("send PATH METHOD [ARG]");
                return EngineLoop.Send(path, method, rest.Length > 0 ? rest : null) || Fail("send: nothing at " + path + " has " + method);
            case "dump":
                path = Tail(rest);
                if (path.Length > 0 && EngineLoop.Find(path) == null) return Fail("dump: no active object at " + path);
                Console.Out.Write(EngineLoop.Dump(path.Length > 0 ? path : null));
                Console.Out.Flush();
                return true;
            case "scene":
                Console.Out.WriteLine(EngineLoop.SceneName);
                Console.Out.Flush();
                return true;
            case "quit":
                return false;
            default:
                return Fail("unknown command: " + command);
        }
    }

    // the first word of the rest, which keeps what follows it; a word in double quotes may hold spaces
    static string Word(ref string rest)
    {
        rest = rest.TrimStart();
        int start = rest.StartsWith('"') ? 1 : 0;
        int end = rest.IndexOf(start == 1 ? '"' : ' ', start);
        if (end < 0) end = rest.Length;
        string word = rest.Substring(start, end - start);
        rest = end < rest.Length ? rest.Substring(end + 1).Trim() : "";
        return word;
    }

    // a path that ends the line: it may hold spaces as it stands
    static string Tail(string rest) => rest.StartsWith('"') ? Word(ref rest) : rest;

    // the last word of the rest, which keeps what stands before it
    static string Last(ref string rest)
    {
        int i = rest.LastIndexOf(' ');
        string word = rest.Substring(i + 1);
        rest = i < 0 ? "" : rest.Substring(0, i).Trim();
        return word;
    }

    static bool Fail(string message)
    {
        Console.Error.WriteLine(message);
        return true;
    }
}
