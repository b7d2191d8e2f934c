// Stand-in for the Unity engine's Time, Application, SceneManager, PlayerPrefs, Debug and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This is the sum of the frame steps passed to Advance, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        /// <summary>
        /// Equals time here, while Unity counts from the last scene load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }

    public static class Application
    {
        /// <summary>
        /// This and the next few properties return fixed values here, while Unity reports the
        /// actual editor state, build version, app identifier, platform and device language.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0.0"; } }
        public static string bundleIdentifier { get { return "com.lasagna.game"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        /// <summary>
        /// Starts at 30 here. Unity's default is -1, meaning the platform's own default rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }

        public static string persistentDataPath
        {
            get
            {
                // Unity sets this path per platform and app. This stub reads an environment
                // variable, falls back to a folder under the local application data folder, and
                // creates the directory on every read.
                string path = Environment.GetEnvironmentVariable("LASAGNA_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lasagna");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int loadedLevel
        {
            get { return EngineLoop.ActiveScene; }
        }

        public static string loadedLevelName
        {
            get { return Views.SceneName(EngineLoop.ActiveScene); }
        }

        public static void LoadLevel(string name)
        {
            EngineLoop.RequestScene(Views.SceneIndex(name));
        }

        public static void LoadLevel(int index)
        {
            EngineLoop.RequestScene(index);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return EngineLoop.RequestSceneAsync(Views.SceneIndex(name));
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return EngineLoop.RequestSceneAsync(index);
        }

        public static void OpenURL(string url)
        {
            // Only logs the address here, while Unity hands it to the system to open.
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.QuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void Reload()
        {
            values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JsonElement>();
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    Reload();
                }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            // Every Set, DeleteKey and DeleteAll rewrites the whole file at once, while Unity
            // keeps changes in memory until Save is called or the app quits.
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            Console.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }

        /// <summary>
        /// Empty here. Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            GameObject prefab = Views.Prefab(path);
            if (typeof(Component).IsAssignableFrom(type))
            {
                return prefab?.GetComponent(type);
            }
            if (prefab != null && type.IsAssignableFrom(typeof(GameObject)))
            {
                return prefab;
            }
            if (type == typeof(TextAsset))
            {
                string file = Views.ResourceFile(path);
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            // Unity returns null when nothing matches the path. Here any request that reaches this
            // line goes to Views.Blank instead.
            return Views.Blank(type == typeof(Object) ? typeof(GameObject) : type, Path.GetFileName(path));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing here. Unity unloads assets that are no longer referenced.
            return new AsyncOperation { isDone = true, progress = 1f };
        }
    }

    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            content = text;
        }

        public string text
        {
            get { return content ?? ""; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }

        public string name
        {
            get { return Views.SceneName(buildIndex); }
        }

        public bool isLoaded
        {
            get { return buildIndex == EngineLoop.ActiveScene; }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = EngineLoop.ActiveScene };
        }

        public static void LoadScene(string name)
        {
            EngineLoop.RequestScene(Views.SceneIndex(name));
        }

        public static void LoadScene(int index)
        {
            EngineLoop.RequestScene(index);
        }

        public static AsyncOperation LoadSceneAsync(string name)
        {
            return EngineLoop.RequestSceneAsync(Views.SceneIndex(name));
        }
    }
}
