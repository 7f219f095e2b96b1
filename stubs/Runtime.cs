// Stand-in for the Unity engine (UnityEngine): Time, Input, KeyCode, Cursor, Debug, Application, Resources, TextAsset, LayerMask and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // One simulated clock, advanced only by Engine.Frame.
    public static class Time
    {
        static double s_time, s_real;
        static float s_dt = 1f / 30f;
        static int s_frame;
        public static float time => (float)s_time;
        public static double timeAsDouble => s_time;
        public static float deltaTime => s_dt;
        public static float realtimeSinceStartup => (float)s_real;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_frame;
        /// <summary>
        /// realtimeSinceStartup adds up the simulated frame times, not wall-clock time.
        /// fixedDeltaTime is only stored and never advances any clock here.
        /// </summary>
        internal static void Advance(float dt) { s_frame++; s_real += dt; s_dt = dt * timeScale; s_time += s_dt; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    // Held state comes from the host (stand-in-only setters); Down/Up compare with the end of the previous frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_prevKeys = new HashSet<KeyCode>();
        static readonly HashSet<string> s_buttons = new HashSet<string>(), s_prevButtons = new HashSet<string>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        public static void SetKey(KeyCode key, bool held) { if (held) s_keys.Add(key); else s_keys.Remove(key); }
        public static void SetButton(string button, bool held) { if (held) s_buttons.Add(button); else s_buttons.Remove(button); }
        public static void SetAxis(string axis, float value) => s_axes[axis] = value;
        public static void SetMouseButton(int button, bool held) => SetKey(KeyCode.Mouse0 + button, held);
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        internal static void EndFrame() { s_prevKeys.Clear(); s_prevKeys.UnionWith(s_keys); s_prevButtons.Clear(); s_prevButtons.UnionWith(s_buttons); }
        internal static void ResetAll() { s_keys.Clear(); s_prevKeys.Clear(); s_buttons.Clear(); s_prevButtons.Clear(); s_axes.Clear(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode key) => s_keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_keys.Contains(key) && !s_prevKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_keys.Contains(key) && s_prevKeys.Contains(key);
        public static bool GetButton(string name) => s_buttons.Contains(name);
        public static bool GetButtonDown(string name) => s_buttons.Contains(name) && !s_prevButtons.Contains(name);
        public static bool GetButtonUp(string name) => !s_buttons.Contains(name) && s_prevButtons.Contains(name);
        /// <summary>
        /// An axis or button that was never set gives 0 or false here. Unity throws for a name
        /// missing from its input settings.
        /// </summary>
        public static float GetAxis(string name) => s_axes.TryGetValue(name, out var v) ? v : 0f;
        /// <summary>
        /// Axes are returned exactly as set, so GetAxisRaw matches GetAxis. Unity smooths keyboard
        /// axes in GetAxis.
        /// </summary>
        public static float GetAxisRaw(string name) => GetAxis(name);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition { get; private set; }
        public static bool anyKey => s_keys.Count > 0 || s_buttons.Count > 0;
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    // To standard error, so standard output stays the host's.
    public static class Debug
    {
        /// <summary>
        /// Messages go only to standard error, without the stack trace that Unity's console
        /// records.
        /// </summary>
        static void Write(string prefix, object message) => Console.Error.WriteLine(prefix + (message ?? "Null"));
        public static void Log(object message) => Write("[Log] ", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogException(Exception e) => Write("[Exception] ", e);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        /// <summary>
        /// The DrawRay and DrawLine methods draw nothing.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class Application
    {
        static string s_persistent;
        // Settable in the stand-in; defaults to $BRARORIA_SAVE_DIR, else ./saves.
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("BRARORIA_SAVE_DIR");
                return s_persistent ?? (string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "saves") : env);
            }
            set => s_persistent = value;
        }
        public static string dataPath => AppContext.BaseDirectory;
        /// <summary>
        /// isPlaying is always true here.
        /// </summary>
        public static bool isPlaying => true;
        public static void Quit() => Engine.Quit();
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_bytes = bytes; this.name = name; }
        public byte[] bytes => (byte[])m_bytes.Clone();
        public string text => new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    // Reads Resources/<path>.bytes, .txt or <path> beside the program.
    public static class Resources
    {
        /// <summary>
        /// Only text or byte files ever load, always as TextAsset. So Load&lt;T&gt; for any other
        /// asset type gives null, even when the file exists.
        /// </summary>
        public static Object Load(string path)
        {
            foreach (var ext in new[] { ".bytes", ".txt", "" })
            {
                string f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f), Path.GetFileName(path));
            }
            return null;
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public struct LayerMask
    {
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public int value { get; set; }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int i) => new LayerMask { value = i };
        // Stand-in only: names a layer, as Unity's project settings do.
        public static void Define(int layer, string name) => s_names[layer] = name ?? "";
        public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(s_names, name);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_names[layer] : "";
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// These attributes only mark code, and their arguments are dropped.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public readonly Type m_Type0; public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public abstract class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
}
