using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Console player: starts the game from the scene "Main" and runs the commands read on stdin, one a
/// line, each echoed: wait SECONDS, tree [PATH], click PATH, event PATH TYPE [DX DY], key KEYCODE.
/// With --editor the level editor is on.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The level editor's switch, off unless the host is started with --editor.
        LevelEditor.EnableEditor = Array.IndexOf(args, "--editor") >= 0;
        Scenes.Register();
        EngineHost.Start("Main");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            Run(line);
        }
    }

    private static void Run(string line)
    {
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        switch (command)
        {
            case "wait":
                EngineHost.Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "tree":
                Console.Write(EngineHost.Tree(rest));
                break;
            case "click":
                Report(EngineHost.Click(rest), rest);
                break;
            case "key":
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
                EngineHost.RunFrames(1);
                break;
            case "event":
                string[] words = rest.Split(' ');
                int n = words.Length;
                float dx = 0, dy = 0;
                if (n >= 4 && float.TryParse(words[n - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy)
                    && float.TryParse(words[n - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out dx))
                {
                    n -= 2;
                }
                EventTriggerType type = (EventTriggerType)Enum.Parse(typeof(EventTriggerType), words[n - 1]);
                string path = string.Join(" ", words, 0, n - 1);
                Report(EngineHost.SendEvent(path, type, dx, dy), path);
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    private static void Report(bool done, string path)
    {
        if (!done)
        {
            Console.WriteLine("(nothing to act on at " + path + ")");
        }
    }
}
