// Stand-in for the Unity engine: sprites, rendering, camera, sound, input, preferences and the
// other engine services the scripts call. Nothing is drawn or heard; what the scripts ask for is
// kept so the host can show it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect;
        public Bounds bounds;

        /// <summary>Stand-in only: a blank sprite of the given size, one unit a pixel, pivot centred.</summary>
        public static Sprite Create(string name, float width, float height)
        {
            return new Sprite { name = name, rect = new Rect(0, 0, width, height), bounds = new Bounds(new Vector3(), new Vector3(width, height, 0)) };
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, whereas Unity returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { }

        /// <summary>
        /// Always returns true and does nothing here, whereas Unity sets up the pass for drawing.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The live camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Engine.live.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.tag == "MainCamera"); }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                // The projection is always orthographic, with near 0.3, far 1000 and the fixed
                // Screen size, whereas Unity builds it from the camera's own settings.
                float w = orthographicSize * Screen.width / Screen.height;
                return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, 0.3f, 1000f);
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed and writable here, whereas Unity's Screen.width and height are read-only and
        /// follow the window.
        /// </summary>
        public static int width = 480;
        public static int height = 320;
    }

    /// <summary>Keeps every vertex it is given, with its colour, since nothing is drawn.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public const int QUADS = 7;
        public static List<Vector3> vertices = new List<Vector3>();
        public static Color color;

        /// <summary>
        /// The matrix and begin/end calls do nothing in this stub, whereas Unity's GL draws the
        /// primitives.
        /// </summary>
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadProjectionMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { vertices.Add(v); }
        public static void Color(Color c) { color = c; }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank PNG of the screen's size, since nothing is rendered.</summary>
        public static void CaptureScreenshot(string filename)
        {
            // The file is written at once here, whereas Unity writes it only after the current
            // frame has rendered.
            int w = Screen.width, h = Screen.height;
            var raw = new byte[(w * 3 + 1) * h];
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, w);
            BigEndian(header, 4, h);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            File.WriteAllBytes(filename, png.ToArray());
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i));
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var bytes = new byte[8 + body.Length + 4];
            BigEndian(bytes, 0, body.Length);
            for (int i = 0; i < 4; i++) bytes[4 + i] = (byte)type[i];
            body.CopyTo(bytes, 8);
            uint crc = 0xffffffff;
            for (int i = 4; i < 8 + body.Length; i++)
            {
                crc ^= bytes[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(bytes, 8 + body.Length, (int)~crc);
            s.Write(bytes, 0, bytes.Length);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The sprites of a sheet kept as Resources/PATH.png beside the program: square cells as
        /// high as the image, left to right.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file)) return new T[0];
            var b = File.ReadAllBytes(file);
            int w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
            int h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
            string leaf = Path.GetFileName(path);
            return Enumerable.Range(0, w / h).Select(i => (T)(Object)Sprite.Create(leaf + "_" + i, h, h)).ToArray();
        }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Length, channels, frequency and stream are ignored, so the clip holds no samples,
            // whereas Unity allocates them.
            return new AudioClip { name = name };
        }
    }

    /// <summary>Plays nothing; keeps what it was asked to play, as "name@volume".</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public List<string> played = new List<string>();

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            played.Add(clip.name + "@" + volumeScale.ToString("0.##", CultureInfo.InvariantCulture));
        }

        public void Play()
        {
            played.Add(clip.name + "@" + volume.ToString("0.##", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Members are numbered from 0 upward here, not with Unity's KeyCode values, so casts to int
    /// differ.
    /// </summary>
    public enum KeyCode { None, Space, Escape, A, D, P, R, S, W, Z, UpArrow, DownArrow, RightArrow, LeftArrow }

    /// <summary>The host sets which keys are held and the mouse axes before each frame.</summary>
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> before = new HashSet<KeyCode>();
        public static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) held.Add(key); else held.Remove(key);
        }

        internal static void EndFrame() { before = new HashSet<KeyCode>(held); }

        internal static void Reset() { held.Clear(); before.Clear(); axes.Clear(); }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !before.Contains(key); }

        /// <summary>Horizontal and Vertical come from the arrow and WASD keys, as Unity's defaults.</summary>
        public static float GetAxisRaw(string name)
        {
            if (name == "Horizontal") return Key(KeyCode.D, KeyCode.RightArrow) - Key(KeyCode.A, KeyCode.LeftArrow);
            if (name == "Vertical") return Key(KeyCode.W, KeyCode.UpArrow) - Key(KeyCode.S, KeyCode.DownArrow);
            return axes.TryGetValue(name, out float v) ? v : 0;
        }

        /// <summary>
        /// There is no smoothing here: unlike Unity's GetAxis, this returns the raw value at once.
        /// </summary>
        public static float GetAxis(string name) { return GetAxisRaw(name); }

        static float Key(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1 : 0; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void Break() { Console.WriteLine("Debug.Break: the editor would pause here"); }
    }

    /// <summary>Kept in a file (PlayerPrefs.txt in the working folder) that Save writes.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string _path = "PlayerPrefs.txt";

        public static string path
        {
            get { return _path; }
            set { _path = value; values = null; }
        }

        static Dictionary<string, int> Values()
        {
            if (values == null)
            {
                values = new Dictionary<string, int>();
                if (File.Exists(_path))
                    foreach (var line in File.ReadAllLines(_path))
                    {
                        var kv = line.Split('=');
                        if (kv.Length == 2 && int.TryParse(kv[1], out int n)) values[kv[0]] = n;
                    }
            }
            return values;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values().TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values()[key] = value; }

        public static void Save()
        {
            File.WriteAllLines(_path, Values().Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate = -1;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public class HideInInspector : Attribute { }

    public class Multiline : Attribute { }

    public class ExecuteInEditMode : Attribute { }

    public class Header : Attribute
    {
        public Header(string header) { }
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public class ScriptableObject : Object
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>
        /// A stub-only field: Unity's AnimatorStateInfo has no name and is matched by hashes or
        /// IsName.
        /// </summary>
        public string name;
    }

    /// <summary>
    /// The host gives the states in order. From the object's start one state is entered a frame,
    /// until the next one waits for a trigger; SetTrigger enters that state and play goes on.
    /// </summary>
    public class Animator : Behaviour
    {
        public class State
        {
            public string name, trigger;
            public StateMachineBehaviour[] behaviours;
        }

        public List<State> states = new List<State>();
        int current = -1;

        public void AddState(string name, string trigger, params StateMachineBehaviour[] behaviours)
        {
            states.Add(new State { name = name, trigger = trigger, behaviours = behaviours });
        }

        /// <summary>Stand-in only: true while the timeline has a state left to enter by itself.</summary>
        public bool playing
        {
            get { return current + 1 < states.Count && (current == -1 || states[current + 1].trigger == null); }
        }

        void Update()
        {
            if (playing) Enter(current + 1);
        }

        public void SetTrigger(string name)
        {
            int i = states.FindIndex(s => s.trigger == name);
            // The state is entered at once here, whereas in Unity a trigger only sets a parameter
            // that the next animator update acts on.
            if (i >= 0) Enter(i);
        }

        void Enter(int i)
        {
            current = i;
            foreach (var b in states[i].behaviours) b.OnStateEnter(this, new AnimatorStateInfo { name = states[i].name }, 0);
        }
    }
}
