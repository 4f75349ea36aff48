// Stand-in for Unity's engine (UnityEngine): Debug, Time, Input, Screen, Application, Camera, attributes and assets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly bool verbose = Environment.GetEnvironmentVariable("GAME_LOG") == "1";
        /// <summary>
        /// Log and LogWarning print to standard error only when the GAME_LOG environment variable
        /// is "1", unlike Unity, which always records them; errors and exceptions always print.
        /// </summary>
        public static void Log(object message) { if (verbose) Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { if (verbose) Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void Break() { }
    }

    public static class Time
    {
        internal const float FrameStep = 1f / 60f;
        internal static double timeAsDouble;
        public static float time => (float)timeAsDouble;
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Each call steps time by a fixed 1/60 s times timeScale, not by real elapsed time as in
        /// Unity; at timeScale 0.5, deltaTime is about 0.00833.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            deltaTime = FrameStep * timeScale;
            timeAsDouble += deltaTime;
        }
    }

    public enum TouchPhase { Began, Moved, Ended }
    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch? touch;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static int touchCount => touch.HasValue ? 1 : 0;
        public static Touch GetTouch(int index)
        {
            if (!touch.HasValue || index != 0) throw new ArgumentException("Index out of bounds.");
            return touch.Value;
        }
        public static bool GetKey(KeyCode key) => keys.Contains(key);
    }

    public enum ScreenOrientation { Portrait = 1, AutoRotation = 5 }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 in this stub, unlike Unity, which reports the real screen or window
        /// size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
        public static int sleepTimeout { get; set; } = -2;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static void OpenURL(string url) { }
        public static void Quit() => Engine.QuitRequested = true;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public void Render() { }

        // The active camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var go in Engine.objects)
                {
                    if (go.destroyed || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam == null || !cam.enabled) continue;
                    if (go.tag == "MainCamera") return cam;
                    first ??= cam;
                }
                return first;
            }
        }

        float UnitsPerPixel => orthographicSize / (Screen.height / 2f);
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel, c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width / 2f, (position.y - c.y) / UnitsPerPixel + Screen.height / 2f, position.z - c.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public Type type; public RequireComponent(Type t) { type = t; } }
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    // ---- assets and devices: they hold their values and output nothing ----
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        [field: NonSerialized] public bool isPlaying { get; private set; }
        public AudioClip clip { get; set; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Plays no sound. isPlaying turns true when a clip is set and stays true until Stop,
        /// whereas in Unity it turns false when a non-looping clip ends; PlayDelayed ignores its
        /// delay.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void PlayDelayed(float delay) => Play();
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public class ParticleSystem : Component { public void Play() { } }
    public class Animator : Behaviour { }
    public class CanvasGroup : Component { public float alpha { get; set; } = 1f; }

    public enum TextureFormat { ARGB32 = 5, RGB24 = 3 }
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        public void ReadPixels(Rect source, int destX, int destY) { }
    }
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }
    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public static class Social { public static void ShowLeaderboardUI() { } }
    public static class Caching { public static bool CleanCache() => true; }

    public static class Resources
    {
        // The scripts load only music: a blank clip named after the path's last part.
        public static Object Load(string path) => new AudioClip { name = path.Substring(path.LastIndexOf('/') + 1) };
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.Live(type, true);
    }
}
