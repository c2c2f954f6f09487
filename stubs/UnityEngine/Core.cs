// Stands in for the engine's small services: Debug, the inspector attributes, PlayerPrefs (a file under persistentDataPath),
// JsonUtility, Application, SceneManager, Screen, Input and the Resources registry that the host fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(Type a) { types = new[] { a }; }
        public RequireComponent(Type a, Type b) { types = new[] { a, b }; }
        public RequireComponent(Type a, Type b, Type c) { types = new[] { a, b, c }; }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor, OSXEditor }

    /// <summary>Player preferences kept in a file under persistentDataPath: read on first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (Application.persistentDataPath != null && File.Exists(FilePath))
                    foreach (KeyValuePair<string, string[]> e in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
                        values[e.Key] = e.Value[0] == "i" ? int.Parse(e.Value[1], CultureInfo.InvariantCulture)
                            : e.Value[0] == "f" ? (object)float.Parse(e.Value[1], CultureInfo.InvariantCulture) : e.Value[1];
                return values;
            }
        }

        internal static void Drop() { values = null; }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            // With no data folder given, nothing is written and values live only until the next
            // reset, unlike Unity, which always persists them.
            if (values == null || Application.persistentDataPath == null) return;
            Dictionary<string, string[]> file = new Dictionary<string, string[]>();
            foreach (KeyValuePair<string, object> e in values)
                file[e.Key] = e.Value is int i ? new[] { "i", i.ToString(CultureInfo.InvariantCulture) }
                    : e.Value is float f ? new[] { "f", f.ToString("R", CultureInfo.InvariantCulture) } : new[] { "s", (string)e.Value };
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
        }
    }

    /// <summary>Fills public and [SerializeField] fields from JSON, as the engine's serializer does.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return Read(doc.RootElement, type);
        }

        static object Read(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.Null ? null : e.ToString();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt32());
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Read(x, item));
                if (!type.IsArray) return list;
                Array array = Array.CreateInstance(item, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            // A value that is not a JSON object gives null here. Unity instead throws
            // ArgumentException when the whole document is not an object, and it also rejects a
            // top-level array, which this reads.
            if (e.ValueKind != JsonValueKind.Object) return null;
            // Any class with a parameterless constructor is created this way, MonoBehaviour types
            // included, unlike Unity, which throws for MonoBehaviour and ScriptableObject types.
            object obj = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (e.TryGetProperty(f.Name, out JsonElement value)) f.SetValue(obj, Read(value, f.FieldType));
            }
            return obj;
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get; private set; }
        /// <summary>
        /// Always Android here, whatever the host runs on, unlike Unity, which reports the real
        /// platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Always true in this stub, unlike Unity, where it is false in the editor outside play
        /// mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>Addresses the game asked to open, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();

        internal static void Reset(string dataPath)
        {
            PlayerPrefs.Drop();
            persistentDataPath = dataPath == null ? null : Path.GetFullPath(dataPath);
            openedURLs.Clear();
            Screen.width = 1280;
            Screen.height = 720;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Input.acceleration = new Vector3(0, 0, -1);
            Input.axes.Clear();
            Resources.assets.Clear();
            SceneManagement.SceneManager.Reset();
        }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
    }

    public static partial class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    /// <summary>Device input that the host sets: the accelerometer and named axes.</summary>
    public static class Input
    {
        public static Vector3 acceleration = new Vector3(0, 0, -1);
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// An axis the host never set reads 0 here, unlike Unity, which throws ArgumentException
        /// for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
    }

    /// <summary>The engine's Resources folder as a registry of assets that the host fills.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static int unloadUnusedAssetsCalls;

        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) go.isAsset = true;
            assets[path] = asset;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            return assets.TryGetValue(path, out Object o) && o && type.IsInstanceOfType(o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// Nothing is unloaded. The call is only counted, and the returned operation is already
        /// done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            unloadUnusedAssetsCalls++;
            return new AsyncOperation();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = string.Empty;

        internal static void Reset() { active = string.Empty; }

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        /// <summary>No scene is stored here: loading one makes its name the active scene's and prints it.</summary>
        public static void LoadScene(string sceneName)
        {
            active = sceneName;
            Console.WriteLine("LoadScene: " + sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // The scene name changes at once and the operation is already done, unlike Unity,
            // which loads over later frames and destroys the previous scene's objects.
            LoadScene(sceneName);
            return new AsyncOperation();
        }
    }
}
