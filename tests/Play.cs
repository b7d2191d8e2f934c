// Drives the engine stand-in the way the host example does: boot with a fresh data folder, frames,
// handler calls.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>before, if given, writes saved state into the fresh data folder before the boot.</summary>
    public static void Boot(Action<string> before = null)
    {
        string folder = Path.Combine(Path.GetTempPath(), "lasagna-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("LASAGNA_DATA_PATH", folder);
        if (before != null)
        {
            Directory.CreateDirectory(folder);
            before(folder);
        }
        // The same random draws each run, so a test's outcome does not change between runs.
        UnityEngine.Random.InitState(1);
        EngineLoop.Boot();
        EngineLoop.RunFrames(1);
    }

    public static void Wait(float seconds)
    {
        EngineLoop.RunSeconds(seconds);
    }

    public static void WaitUntil(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += EngineLoop.FrameStep)
        {
            EngineLoop.RunFrames(1);
        }
    }

    public static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;
    }

    public static void Call(string type, string method, params string[] args)
    {
        EngineLoop.CallHandler(type, method, args);
        EngineLoop.RunFrames(1);
    }

    public static void Drag(string type, float dx, float dy)
    {
        EventSystem.SimulateDrag(EngineLoop.FindActive<Component>(type), new Vector2(dx, dy), 10);
    }

    public static T Find<T>() where T : Component
    {
        return EngineLoop.FindActive<T>(typeof(T).Name);
    }

    /// <summary>Opens the scene as the host's scene command does.</summary>
    public static void Open(string scene)
    {
        EngineLoop.LoadSceneNow(Views.SceneIndex(scene));
        EngineLoop.RunFrames(1);
    }

    public static string Scene
    {
        get { return Application.loadedLevelName; }
    }

    /// <summary>The game's shared instance of a model, service or signal.</summary>
    public static T Get<T>()
    {
        return strange.extensions.context.impl.Context.firstContext.injectionBinder.GetInstance<T>();
    }

    /// <summary>The path of the popup on top, if any.</summary>
    public static string TopPopup
    {
        get { return TabTale.ModalityManager.OpenModals.Count == 0 ? null : TabTale.ModalityManager.OpenModals[TabTale.ModalityManager.OpenModals.Count - 1].Handle.Path; }
    }
}
