// Stand-in for the rest of the engine that the game touches: attributes, Time, Debug,
// PlayerPrefs, Resources, Cursor, Application, and components whose rendering, audio and
// animation are kept as plain data (Renderer, Material, Sprite, Camera, Canvas, Animator,
// ParticleSystem, AudioSource, AudioClip).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// The value is fixed at 0.02 and cannot be set, unlike Unity, where Time.fixedDeltaTime is
        /// writable.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => LogError(exception);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;
        static T Get<T>(string key, T fallback) => values.TryGetValue(key, out object v) && v is T t ? t : fallback;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        /// <summary>The host's part: the file the values are kept in (null: none); what it holds is read now.</summary>
        public static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (var saved in JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(path)))
            {
                foreach (var kv in saved.Value)
                {
                    values[kv.Key] = saved.Key == "Int32" ? (object)kv.Value.GetInt32() : saved.Key == "Single" ? kv.Value.GetSingle() : kv.Value.GetString();
                }
            }
        }

        /// <summary>Writes the values to the host's file, grouped by their type.</summary>
        public static void Save()
        {
            // Values reach the file only through this call, and only after UseFile has named a
            // file. Unity also writes its prefs when the application quits.
            if (file == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, JsonSerializer.Serialize(values.GroupBy(kv => kv.Value.GetType().Name)
                .ToDictionary(g => g.Key, g => g.ToDictionary(kv => kv.Key, kv => kv.Value))));
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        /// <summary>The host's part: what Resources.Load finds under a path.</summary>
        public static void Register(string path, Object asset) => registered[path] = asset;
        public static T Load<T>(string path) where T : Object => registered.TryGetValue(path, out Object o) ? o as T : null;
        public static T[] LoadAll<T>(string path) where T : Object =>
            registered.Where(kv => kv.Key.StartsWith(path + "/")).Select(kv => kv.Value).OfType<T>().ToArray();
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static void Quit() => Engine.Quit();
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colours = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source) { name = source.name; colours = new Dictionary<string, Color>(source.colours); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string property, Color value) => colours[property] = value;
        public Color GetColor(string property) => colours.TryGetValue(property, out Color c) ? c : default;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] sharedMaterials = new Material[0];
        [NonSerialized] bool instanced;

        /// <summary>This renderer's own copies of its materials, made on first use, as in Unity.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced) sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
                instanced = true;
                return sharedMaterials;
            }
            set { sharedMaterials = value; instanced = false; }
        }

        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { sharedMaterials = new[] { value }.Concat(sharedMaterials.Skip(1)).ToArray(); instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class Sprite : Object { }
    public class Camera : Behaviour { }
    public class Canvas : Behaviour { }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => name == state;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public string lastTrigger;
        public void SetTrigger(string name) => lastTrigger = name;
        public void SetFloat(string name, float value) => floats[name] = value;
        /// <summary>
        /// The layer index is ignored and the state is always "Idle". SetTrigger only records a
        /// name and never changes a state, whereas Unity reports the layer's real current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = "Idle" };
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public bool isPlaying;
        /// <summary>
        /// Nothing here ever sets isPlaying back to false. In Unity it turns false once a clip that
        /// does not loop ends, and the same holds for ParticleSystem.Play when the system finishes.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class AsyncOperation
    {
        public bool isDone { get; protected set; }
    }
}
