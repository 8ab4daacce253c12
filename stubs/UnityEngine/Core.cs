// Stand-in for the game engine's assets and components: textures, sprites, materials, particles, ScriptableObject, Input, GUI, Screen, RenderSettings.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect textureRect;
    }

    public class Material : Object { }

    public class ParticleSystem : Component
    {
        float duration = 5f;
        MinMaxGradient startColor = new MinMaxGradient(Color.white);
        public MainModule main => new MainModule(this);
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineLoop.Send(so, "Awake");
            EngineLoop.Send(so, "OnEnable");
            return so;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        /// <summary>
        /// Key state here changes only through SetKey, while Unity reads it from the input devices.
        /// A key passed as pressed while it is already held does not count as a new press.
        /// </summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed) { held.Remove(key); down.Remove(key); }
        }
        internal static void EndFrame() => down.Clear();
        internal static void Reset() { held.Clear(); down.Clear(); }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class GUI
    {
        static readonly HashSet<string> pressed = new HashSet<string>();
        public static readonly List<string> Drawn = new List<string>();
        public static void SetButton(string text, bool isPressed) { if (isPressed) pressed.Add(text); else pressed.Remove(text); }
        internal static void Reset() { pressed.Clear(); Drawn.Clear(); }
        /// <summary>
        /// Button returns true on every call for as long as SetButton left the text pressed. Unity
        /// returns true only once, for the click event.
        /// </summary>
        public static bool Button(Rect position, string text) { Drawn.Add(text); return pressed.Contains(text); }
        public static void Box(Rect position, string text) => Drawn.Add(text);
    }

    public static class RenderSettings
    {
        public static Rendering.AmbientMode ambientMode;
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size here is a fixed 1920 by 1080 unless a caller assigns the fields, while Unity
        /// reports the actual window size.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
