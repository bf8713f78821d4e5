// Engine stand-in: Application, Time, Screen, SystemInfo, Debug and PlayerPrefs (kept in a file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        static string dataFolder;

        // one run folder: GAME_DATA_DIR, else a temporary folder
        static string DataFolder
        {
            get
            {
                if (dataFolder == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    dataFolder = string.IsNullOrEmpty(env) ? Directory.CreateTempSubdirectory("game-data-").FullName : Path.GetFullPath(env);
                }
                return dataFolder;
            }
        }

        internal static void NewDataFolder() => dataFolder = Directory.CreateTempSubdirectory("game-data-").FullName;

        static string Folder(string name)
        {
            string path = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath => Folder("persistent");
        public static string streamingAssetsPath => Folder("streaming");
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string identifier => "com.example.game";
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) => Console.Error.WriteLine("[OpenURL] " + url);

        public static void Quit() => EngineLoop.QuitRequested = true;

        public static AsyncOperation LoadLevelAdditiveAsync(string name) => EngineLoop.RequestScene(name, true);

        public static bool UnloadLevel(string name) => EngineLoop.UnloadScene(name);
    }

    public static class Time
    {
        static float scale = 1f;
        static double elapsed, realElapsed;
        public static float time => (float)elapsed;
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup => (float)realElapsed;
        internal static int frameCount { get; private set; }

        public static float timeScale
        {
            get => scale;
            set => scale = value < 0f ? 0f : value;
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = (float)EngineLoop.FrameTime;
            deltaTime = (float)(EngineLoop.FrameTime * scale);
            elapsed += EngineLoop.FrameTime * scale;
            realElapsed += EngineLoop.FrameTime;
        }

        // the device's clock goes on while the game is in the background
        internal static void Away(float seconds) => realElapsed += seconds;

        internal static void Reset()
        {
            scale = 1f; elapsed = realElapsed = 0; deltaTime = unscaledDeltaTime = 0f; frameCount = 0;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate) { width = w; height = h; }

        internal static void Reset() { width = 1280; height = 720; }
    }

    public static class SystemInfo
    {
        public static string deviceName => "stand-in device";

        // one identifier per data folder, as an installed device keeps its own
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public class UnityException : Exception { }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        internal static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    // real: kept as JSON in a file under persistentDataPath, written on each change
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string File_ => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(File_)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(File_))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        internal static void Reset() => values = null;

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        static void Save() => File.WriteAllText(File_, JsonSerializer.Serialize(Values));

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
