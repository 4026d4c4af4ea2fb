// Plain stand-in for the Unity engine: time, logging, screen, camera, assets, saving, renderers,
// sound, animation, GUI and the inspector attributes. Nothing is drawn or heard: each keeps what
// is set on it for the host to read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Gives the same value as deltaTime; Unity's unscaled value ignores Time.timeScale, which
        /// this stub does not have.
        /// </summary>
        public static float unscaledDeltaTime { get { return deltaTime; } }
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogException(Exception exception) { Write(exception, LogType.Exception); }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            if (Application.logToConsole) Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // The stack trace passed to listeners is always empty, where Unity passes one.
            Application.logMessageReceived?.Invoke(text, "", type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static LogCallback logMessageReceived;
        // The host's switch: whether the log is also written to the console.
        public static bool logToConsole = true;

        /// <summary>
        /// Only raises the flag that makes Engine.Step, Run and RunUntil stop running frames;
        /// nothing closes.
        /// </summary>
        public static void Quit() { Engine.quit = true; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.Objects)
                    if (go.activeInHierarchy && go.CompareTag("MainCamera"))
                    {
                        var camera = go.GetComponent<Camera>();
                        if (camera != null && camera.enabled) return camera;
                    }
                return null;
            }
        }

        /// <summary>
        /// Both conversions treat the camera as orthographic and unrotated, where Unity also
        /// applies a perspective projection and the camera's rotation; with the default 1920x1080
        /// screen and size 5, the right screen edge lands 8.89 units right of the camera.
        /// </summary>
        float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(p.x + (position.x / Screen.width * 2 - 1) * HalfWidth,
                p.y + (position.y / Screen.height * 2 - 1) * orthographicSize, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(((position.x - p.x) / HalfWidth + 1) / 2 * Screen.width,
                ((position.y - p.y) / orthographicSize + 1) / 2 * Screen.height, position.z - p.z);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        // No art ships: every path gives a blank placeholder named after its last part.
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (!_assets.TryGetValue(key, out var asset))
            {
                // Unlike Unity, which gives null for a path with no asset, a missing asset is
                // never reported here; the same type and path give back the same cached object.
                asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = path.Split('/').Last();
                _assets[key] = asset;
            }
            return (T)asset;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        static string _filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-playerprefs.txt");

        // The host's call: the file the values are kept in.
        public static string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; _values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, string>();
                if (File.Exists(_filePath))
                    foreach (var line in File.ReadAllLines(_filePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) _values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(CultureInfo.InvariantCulture);
            // The whole file is rewritten on each set; Unity keeps the values in memory until
            // PlayerPrefs.Save or quit.
            File.WriteAllLines(_filePath, Values.Select(x => x.Key + "\t" + x.Value));
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        // The size the scene gives the sprite; no art ships to measure.
        public Bounds bounds { get; set; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, as no clip length is tracked; Unity clears it when the
        /// clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public SpriteMaskInteraction maskInteraction;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class ParticleSystem : Component
    {
        public int emitted;

        public void Emit(int count) { emitted += count; }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class Animation : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        double _playingUntil;

        public bool isPlaying { get { return Engine.Now < _playingUntil; } }

        // The host's call, as the inspector would list the clip.
        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            clips.Add(clip);
        }

        public bool Play(string animation)
        {
            var clip = clips.FirstOrDefault(c => c.name == animation);
            if (clip == null)
            {
                Debug.LogWarning(string.Format("The animation state {0} could not be played because it couldn't be found!", animation));
                return false;
            }
            _playingUntil = Engine.Now + clip.length;
            return true;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string _name;

        internal AnimatorStateInfo(string name) { _name = name; }

        // With no controller asset, a state's tag is its name.
        public bool IsTag(string tag) { return _name == tag; }
    }

    // Keeps its parameters; its state changes only through Play, the host playing the state
    // that the missing animation would reach.
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public string state = "";
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public List<string> triggers = new List<string>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
        /// <summary>
        /// Triggers only pile up in this list; nothing consumes them, where Unity resets a trigger
        /// once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        public void Play(string stateName) { state = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }
    }

    public enum TextAnchor { UpperRight, MiddleLeft, MiddleRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    // Keeps what was drawn this frame for the host to read.
    public static class GUI
    {
        public struct Drawn
        {
            public Rect Rect;
            public string Text;
            public Texture Texture;
            public Color Color;
        }

        internal static readonly List<Drawn> drawn = new List<Drawn>();

        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static IReadOnlyList<Drawn> DrawnThisFrame { get { return drawn; } }

        public static void DrawTexture(Rect position, Texture image)
        {
            drawn.Add(new Drawn { Rect = position, Texture = image, Color = color });
        }

        public static void Label(Rect position, string text)
        {
            drawn.Add(new Drawn { Rect = position, Text = text, Color = color });
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            drawn.Add(new Drawn { Rect = position, Text = text, Color = style.normal.textColor });
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour { }
}
