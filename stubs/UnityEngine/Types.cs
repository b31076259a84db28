// Stand-in for the Unity engine's value types, input, resources, settings and UI: not an engine,
// only the members the game's scripts call. There is no renderer, sound device or art here.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;
        public static Vector2 zero = new Vector2(0, 0);

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v) {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public struct Quaternion {
        public static Quaternion identity = new Quaternion();
    }

    public struct Color {
        public float r, g, b, a;
        public static Color black = new Color(0, 0, 0, 1);
        public static Color red = new Color(1, 0, 0, 1);

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Color32 {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public struct Rect {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf {
        public static float Floor(float f) {
            return (float)Math.Floor(f);
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>A blank placeholder: the game's art is missing.</summary>
    public class Texture2D : Object {
    }

    public class Sprite : Object {
        public Rect textureRect;

        /// <summary>
        /// The texture and pivot are ignored here; only the rect is kept.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            return new Sprite { textureRect = rect };
        }
    }

    public class AudioClip : Object {
    }

    public class AudioSource : Behaviour {
        /// <summary>Plays nothing: there is no sound device.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
        }
    }

    public static class Resources {
        /// <summary>
        /// Any path gives a new blank Texture2D named after it here, never null and whatever the
        /// asset's type, where Unity gives null for a missing asset.
        /// </summary>
        public static Object Load(string path) {
            return new Texture2D { name = path };
        }
    }

    public enum KeyCode {
        Escape
    }

    public static class Input {
        public static Vector3 mousePosition;
        internal static bool mouseDown;

        /// <summary>True for the one frame of a click queued with Engine.click.</summary>
        public static bool GetMouseButtonDown(int button) {
            return button == 0 && mouseDown;
        }

        /// <summary>
        /// Always false here, so Escape handling never runs, where Unity reports the frame a key is
        /// released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) {
            return false;
        }
    }

    /// <summary>Screen and world units are the same here.</summary>
    public class Camera : Behaviour {
        public static Camera main = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            return position;
        }
    }

    public struct RaycastHit2D {
        public Vector2 point;

        /// <summary>
        /// Every hit counts as true here; in Unity a hit is true only when it struck a collider.
        /// </summary>
        public static implicit operator bool(RaycastHit2D hit) {
            return true;
        }
    }

    public static class Physics2D {
        /// <summary>Every ray hits the board plane where it starts.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
            return new RaycastHit2D { point = origin };
        }
    }

    public enum RuntimePlatform {
        LinuxPlayer,
        Android
    }

    public static class Application {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Taken from the PERSISTENT_DATA_PATH environment variable, or else a .gobang folder in
        /// the user's home, and created if absent, unlike Unity's fixed per-application folder.
        /// </summary>
        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gobang");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() {
            Engine.quit = true;
        }
    }

    /// <summary>Kept one "key=value" a line in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs {
        static string file {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        static Dictionary<string, string> read() {
            Dictionary<string, string> prefs = new Dictionary<string, string>();
            if (File.Exists(file)) {
                foreach (string line in File.ReadAllLines(file)) {
                    int split = line.IndexOf('=');
                    prefs[line.Substring(0, split)] = line.Substring(split + 1);
                }
            }
            return prefs;
        }

        public static string GetString(string key) {
            string value;
            return read().TryGetValue(key, out value) ? value : string.Empty;
        }

        public static void SetString(string key, string value) {
            Dictionary<string, string> prefs = read();
            prefs[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in prefs) {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(file, lines);
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = string.Empty;
        public Color color = Color.black;
    }

    public class Image : Behaviour {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
        public Sprite overrideSprite;
    }
}
