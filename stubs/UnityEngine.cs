// Stand-in for the Unity engine (namespaces UnityEngine and UnityEngine.SceneManagement): only the members that the
// game's scripts call, behaving as the engine does where the scripts depend on it. Nothing is drawn or played aloud;
// the engine's loop itself is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) =>
            Engine.components.FirstOrDefault(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);

        /// <summary>
        /// The argument is cast to GameObject, so passing a component throws here, where the engine
        /// would keep that component's object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes. The engine wakes a newly activated behaviour at once, while here
        /// Awake waits for the next Engine frame.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Engine.components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        public T GetComponentInParent<T>() where T : Component =>
            GetComponent<T>() ?? (transform.parent == null ? null : transform.parent.gameObject.GetComponentInParent<T>());

        /// <summary>
        /// A tag that was never defined gives null in this stub, where the engine throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);

        // Calls the method of that name, private or public, on every behaviour of this object, as the engine does.
        public void SendMessage(string methodName, object value = null)
        {
            // A method name that no behaviour has is ignored silently here, where the engine by
            // default logs an error for a message with no receiver.
            foreach (var behaviour in GetComponents<MonoBehaviour>())
            {
                behaviour.Send(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        // Runs the routine to its first yield now; the engine resumes it once a frame.
        public void StartCoroutine(IEnumerator routine)
        {
            // The yielded value is ignored, so every yield waits exactly one frame, whereas the
            // engine honours what is yielded, such as a wait for seconds.
            if (routine.MoveNext())
            {
                Engine.coroutines.Add((this, routine));
            }
        }

        internal void Send(string methodName, object value = null)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var arguments = method?.GetParameters().Length == 1 ? new[] { value } : null;
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, CultureInfo.InvariantCulture);
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 position, eulerAngles;
        public Transform parent { get; private set; }
        readonly List<Transform> children = new List<Transform>();

        // Keeps the world position, as the engine does by default.
        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>
        /// Euler angles are summed per axis and % keeps the sign, so turning by -90 from 0 gives
        /// -90, where the engine reports 270.
        /// </summary>
        public void Rotate(float x, float y, float z) =>
            eulerAngles = new Vector3((eulerAngles.x + x) % 360f, (eulerAngles.y + y) % 360f, (eulerAngles.z + z) % 360f);

        public Matrix4x4 localToWorldMatrix => new Matrix4x4(
            System.Numerics.Matrix4x4.CreateFromYawPitchRoll(eulerAngles.y * MathF.PI / 180f, eulerAngles.x * MathF.PI / 180f, eulerAngles.z * MathF.PI / 180f)
            * System.Numerics.Matrix4x4.CreateTranslation(position.x, position.y, position.z));
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public override string ToString() => FormattableString.Invariant($"RGBA({r}, {g}, {b}, {a})");
    }

    public record struct Matrix4x4(System.Numerics.Matrix4x4 value);

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size;
    }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class AudioSource : Component
    {
        public float volume = 1f;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Engine.Log.WriteLine($"[Audio] {gameObject.name} plays");
        }

        public void Pause()
        {
            isPlaying = false;
            Engine.Log.WriteLine($"[Audio] {gameObject.name} paused");
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    // The editor's drawing: each cube is kept and printed, not drawn.
    public static class Gizmos
    {
        public static Matrix4x4 matrix;
        public static Color color;
        public static readonly List<(Matrix4x4 matrix, Color color, Vector3 center, Vector3 size)> cubes = new List<(Matrix4x4, Color, Vector3, Vector3)>();

        public static void DrawCube(Vector3 center, Vector3 size)
        {
            cubes.Add((matrix, color, center, size));
            Engine.Log.WriteLine($"[Gizmos] cube {size} at {center} in the space at {matrix.value.Translation}, {color}");
        }
    }

    // The device's saved keys, kept in a small text file so that they last between two runs of the game.
    public static class PlayerPrefs
    {
        static string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BusGame", "PlayerPrefs.txt");
        static Dictionary<string, object> keys;

        public static string FilePath
        {
            get => filePath;
            set { filePath = value; keys = null; }
        }

        static Dictionary<string, object> Keys => keys ??= !File.Exists(filePath) ? new Dictionary<string, object>()
            : File.ReadAllLines(filePath).Select(line => line.Split('\t')).ToDictionary(part => part[0], part => Parse(part[1], part[2]));

        static object Parse(string type, string value) => type switch
        {
            "Int32" => int.Parse(value, CultureInfo.InvariantCulture),
            "Single" => float.Parse(value, CultureInfo.InvariantCulture),
            _ => value,
        };

        static T Get<T>(string key, T fallback) => Keys.TryGetValue(key, out var value) && value is T found ? found : fallback;

        /// <summary>
        /// Every set is written to the file at once, where the engine saves on PlayerPrefs.Save or
        /// on quitting.
        /// </summary>
        static void Set(string key, object value)
        {
            Keys[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllLines(filePath, keys.Select(k => $"{k.Key}\t{k.Value.GetType().Name}\t{Convert.ToString(k.Value, CultureInfo.InvariantCulture)}"));
        }

        public static bool HasKey(string key) => Keys.ContainsKey(key);
        public static int GetInt(string key) => Get(key, 0);
        public static float GetFloat(string key) => Get(key, 0f);
        public static string GetString(string key) => Get(key, "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            keys = new Dictionary<string, object>();
            File.Delete(filePath);
        }
    }

    public static class Application
    {
        public static AsyncOperation LoadLevelAsync(string levelName) => SceneManagement.SceneManager.LoadSceneAsync(levelName);

        public static void OpenURL(string url) => Engine.Log.WriteLine($"[Application] opens {url}");

        public static void Quit()
        {
            Engine.quit = true;
            Engine.Log.WriteLine("[Application] quits");
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    public static class QualitySettings
    {
        static int level;

        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestLoad(sceneName);
    }
}
