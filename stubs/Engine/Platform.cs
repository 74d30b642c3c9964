// Stand-in for the Unity engine's platform: Time, Screen, SleepTimeout, Application, Input (state
// set by the host), PlayerPrefs kept in a file under the persistent data folder, JsonUtility (handed
// on to Newtonsoft.Json), the inspector attributes, and plain Android bridge classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
    }

    public static class Screen
    {
        public static int sleepTimeout;
        public static int width => Host.screenWidth;
        public static int height => Host.screenHeight;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum SystemLanguage { English = 10, Russian = 30 }

    public enum KeyCode { Escape = 27 }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static SystemLanguage systemLanguage => Host.language;
        public static string persistentDataPath => Host.dataPath;

        /// <summary>
        /// This only records the address in Host.openedUrl, whereas Unity hands it to the operating
        /// system to open.
        /// </summary>
        public static void OpenURL(string url) => Host.openedUrl = url;

        // OnApplicationQuit goes to every behaviour.
        public static void Quit()
        {
            Host.quit = true;
            foreach (var g in GameObject.all.ToList())
                g.SendMessage("OnApplicationQuit");
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition => Host.mousePosition;
        /// <summary>
        /// An axis missing from Host.axes reads 0 here, whereas Unity throws an ArgumentException
        /// for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => Host.axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetMouseButton(int button) => Host.mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => Host.mouseDown[button];
        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs => prefs ??= System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File))
            : new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) ? v as string ?? defaultValue : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is long or int ? Convert.ToInt32(v) : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);

        /// <summary>
        /// Every set writes the whole file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(prefs));
        }

        internal static void Forget() => prefs = null;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        // Public fields and [SerializeField] fields, as the engine serializes them.
        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                JsonObjectContract c = base.CreateObjectContract(t);
                c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(t);
                return c;
            }
        }
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }

    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped here, whereas Unity's attribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public class CreateAssetMenu : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    /// <summary>
    /// Constructors and calls do nothing and every getter returns default, whereas Unity reaches
    /// the Java side through JNI.
    /// </summary>
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) => default;
        public void Call(string methodName, params object[] args) { }
        public T GetStatic<T>(string fieldName) => default;
        public T CallStatic<T>(string methodName, params object[] args) => default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    // A load takes effect at the end of the frame (Host.Frame).
    public static class SceneManager
    {
        internal static Scene active;
        internal static string pending;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static void LoadScene(int sceneBuildIndex) => pending = Host.scenes[sceneBuildIndex];
    }
}
