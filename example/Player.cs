// The host example: plays the engine's part. Boots the first scene of the views file, then reads
// commands from standard input (or the file given as argument), echoing each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs a script of text commands against the engine. Each command acts, then usually advances one
/// frame so its effects show before the next line.
/// </summary>
public static class Player
{
    public static void Main(string[] args)
    {
        // A path given as the first argument is read as the script; without one, commands come
        // from standard input.
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        // The first frame runs right after boot, so the first scene's objects have started before
        // any command runs.
        EngineLoop.Boot();
        EngineLoop.RunFrames(1);
        string line;
        // Quitting is checked before each read, so no further line is consumed once the engine
        // asks to stop.
        while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
        {
            // Runs of spaces collapse, so "tap  Ok" gives ["tap", "Ok"]. Blank lines and lines
            // whose first word starts with # are skipped without echo.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            // The echo comes first, so each command's own "= " or "! " lines follow it in the
            // output.
            Console.WriteLine("> " + line);
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                // Any failure is printed and the loop goes on. This includes a missing word (index
                // out of range), a bad number or a handler that throws.
                Console.WriteLine("! " + e.Message);
            }
        }
    }

    private static float Number(string word)
    {
        // The invariant culture makes "1.5" read as one and a half on any system locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static void Run(string[] words)
    {
        switch (words[0])
        {
            case "frames":
                EngineLoop.RunFrames(int.Parse(words[1]));
                break;
            case "wait":
                EngineLoop.RunSeconds(Number(words[1]));
                break;
            case "call":
                string[] handler = words[1].Split('.');
                // Arguments are the words after the handler, minus those starting with @. A
                // literal "" becomes an empty string.
                string[] args = words.Skip(2).Where(w => !w.StartsWith("@")).Select(w => w == "\"\"" ? "" : w).ToArray();
                string named = words.Skip(2).FirstOrDefault(w => w.StartsWith("@"));
                // "call Shop.Buy 3 @Main" calls CallHandler("Shop@Main", "Buy", ["3"]). With no @
                // word, named is null and only "Shop" is passed; only the first @ word is used.
                object result = EngineLoop.CallHandler(handler[0] + named, handler[1], args);
                if (result != null)
                {
                    Console.WriteLine("= " + result);
                }
                EngineLoop.RunFrames(1);
                break;
            case "scene":
                EngineLoop.LoadSceneNow(Views.SceneIndex(words[1]));
                EngineLoop.RunFrames(1);
                break;
            case "tap":
                EngineLoop.Tap(words[1]);
                EngineLoop.RunFrames(1);
                break;
            case "focus":
                EngineLoop.Focus(words[1] == "on");
                EngineLoop.RunFrames(1);
                break;
            case "press":
                // A fourth word "right" selects button 1; any other word, or none, selects button
                // 0.
                Input.Press(new Vector2(Number(words[1]), Number(words[2])), words.Length > 3 && words[3] == "right" ? 1 : 0);
                EngineLoop.RunFrames(1);
                break;
            case "release":
                Input.Release();
                EngineLoop.RunFrames(1);
                break;
            case "drag":
                // No frame is run here after the drag.
                EventSystem.SimulateDrag(EngineLoop.FindActive<Component>(words[1]), new Vector2(Number(words[2]), Number(words[3])), 10);
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                EngineLoop.RunFrames(1);
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("! unknown command " + words[0]);
                break;
        }
    }

    private static void Show()
    {
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        // Only parentless transforms with no hide flags are listed, so hidden helper objects stay
        // out of the output.
        foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.hideFlags == HideFlags.None).Select(t => t.gameObject))
        {
            Console.WriteLine("object: " + root.name);
        }
        foreach (TabTale.AppModalView popup in TabTale.ModalityManager.OpenModals)
        {
            Console.WriteLine("popup: " + popup.Handle.Path);
        }
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            Console.WriteLine("text " + text.name + ": " + text.text);
        }
    }
}
