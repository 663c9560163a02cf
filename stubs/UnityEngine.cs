/*
 * Stand-in for the game engine (UnityEngine, UnityEngine.UI): objects and components, a frame loop
 * that the host's part steps through Engine, key presses, and IMGUI controls that print the window
 * as lines of text in place of drawing it. No rendering and no real input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace UnityEngine {
    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum KeyCode { None = 0, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }
    public enum RenderMode { ScreenSpaceOverlay }

    public class Object {
        public HideFlags hideFlags;
        public static void DontDestroyOnLoad(Object target) { }   // there are no scene loads here
        /// <summary>
        /// Only a GameObject is removed, and at once; Unity also destroys components, and it does
        /// so after the current frame's updates rather than immediately.
        /// </summary>
        public static void Destroy(Object obj) { (obj as GameObject)?.Kill(); }
    }

    public class GameObject : Object {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal readonly List<GameObject> children = new List<GameObject>();
        internal readonly string name;

        public GameObject(string name) { this.name = name; Attach(new Transform()); live.Add(this); }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component, new() {
            T c = new T();
            // A canvas or UI image needs a RectTransform, which takes the plain Transform's place.
            if ((c is Canvas || c is Image) && !(transform is RectTransform)) { components[0] = new RectTransform { gameObject = this }; }
            Attach(c);
            Engine.Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        void Attach(Component c) { c.gameObject = this; components.Add(c); }

        internal void Kill() { live.Remove(this); foreach (var c in children) c.Kill(); }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component {
        /// <summary>
        /// Ignores worldPositionStays and never takes the child off a former parent's list; Unity
        /// moves the child from its old parent to the new one.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays) { parent.gameObject.children.Add(gameObject); }
        public Transform GetChild(int index) => gameObject.children[index].transform;
    }

    public class RectTransform : Transform {
        public Vector2 anchorMin, anchorMax, pivot, anchoredPosition, sizeDelta;
    }

    public class MonoBehaviour : Component { }

    public class Canvas : Component {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    // The host's part drives the engine here: it presses keys, names controls to click and steps frames.
    public static class Engine {
        public static void Press(KeyCode key) { Input.pending = key; }
        public static void Click(string text) { GUI.click = text; }

        // One frame: Update, LateUpdate, then OnGUI for the input event and again for the repaint,
        // which prints the window; last, every canvas image's place on the screen.
        public static void Step() {
            Input.down = Input.pending; Input.pending = KeyCode.None;
            // Only Update, LateUpdate and OnGUI are sent each frame; Unity also calls Start before
            // a script's first Update, and OnEnable when it becomes active.
            Send("Update");
            Send("LateUpdate");
            GUI.repaint = false; Send("OnGUI");
            GUI.repaint = true; GUI.click = null; Send("OnGUI");
            foreach (var go in GameObject.live) {
                var r = go.GetComponent<Image>()?.GetComponent<RectTransform>();
                if (r != null) Console.WriteLine($"  canvas image {go.name} at ({r.anchoredPosition.x}, {r.anchoredPosition.y}), size {r.sizeDelta.x} x {r.sizeDelta.y}");
            }
            Input.down = KeyCode.None;
        }

        static void Send(string message) {
            foreach (var go in GameObject.live.ToArray())
                if (GameObject.live.Contains(go)) foreach (var c in go.components.ToArray()) Send(c, message);
        }

        internal static void Send(Component c, string message) {
            c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
        }
    }

    public static class Input {
        internal static KeyCode pending, down;
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == down;
    }

    public static class Application {
        public static string version => "1.0 (stand-in)";
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 1080 here, while Unity reports the real window height.
        /// </summary>
        public static int height => 1080;
    }

    public static class Mathf {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0f, 0f);
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float yMax => y + height;
    }

    public class AnimationCurve {
        float timeStart, valueStart, timeEnd, valueEnd;
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };
        public float Evaluate(float time) =>
            valueStart + (valueEnd - valueStart) * Mathf.Clamp((time - timeStart) / (timeEnd - timeStart), 0f, 1f);
    }

    public class GUIStyle {
        public bool richText, wordWrap;
        public int fontSize;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { richText = other.richText; wordWrap = other.wordWrap; fontSize = other.fontSize; }
    }

    public class GUISkin {
        public GUIStyle label = new GUIStyle();
    }

    public class GUILayoutOption {
        internal float width;
    }

    public static class GUI {
        public delegate void WindowFunction(int id);
        public static GUISkin skin { get; } = new GUISkin();
        public static bool enabled = true;
        internal static bool repaint;
        internal static string click;
        internal static List<string> lines;
        public static void DragWindow(Rect position) { }   // nothing drags here
    }

    public static class GUILayout {
        public static GUILayoutOption Width(float width) => new GUILayoutOption { width = width };

        // Lays out the window's controls, one 20-pixel row each under a 22-pixel title bar.
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) {
            GUI.lines = new List<string>();
            func(id);
            foreach (var o in options) screenRect.width = o.width;
            // Every control counts as one fixed 20-pixel row, while Unity measures each control's
            // size: seven lines give 22 + 20 × 7 = 162.
            screenRect.height = 22 + 20 * GUI.lines.Count;
            if (GUI.repaint) {
                Console.WriteLine($"+ {text}   at ({screenRect.x}, {screenRect.y}), size {screenRect.width} x {screenRect.height}");
                foreach (string line in GUI.lines) Console.WriteLine("| " + line);
            }
            return screenRect;
        }

        public static void Label(string text, GUIStyle style) { Control(style.richText ? Regex.Replace(text, "<[^>]*>", "") : text, null); }
        public static bool Toggle(bool value, string text) => Control((value ? "[x] " : "[ ] ") + text.Trim(), text) != value;
        public static bool Button(string text) => Control("[" + text + "]", text);
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }

        // Adds a control's line; true when the host's click names it in the input event while enabled.
        static bool Control(string line, string clickText) {
            GUI.lines.Add(GUI.enabled ? line : line + "   (greyed)");
            if (GUI.repaint || !GUI.enabled || clickText == null
                || !string.Equals(clickText.Trim(), GUI.click, StringComparison.OrdinalIgnoreCase)) return false;
            GUI.click = null;
            return true;
        }
    }
}

namespace UnityEngine.UI {
    public class GraphicRaycaster : Component { }

    public class Image : Component {
        public Color color;
    }
}
