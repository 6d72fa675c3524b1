// Stand-in for the Unity engine's own loop, which the console host (example/) and the tests drive: scene loads
// from a table of scenes that the host builds in code, Awake, Start, Update, Invoke, coroutines and key presses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        // A power of two, so that game time adds up exactly.
        public const float frameSeconds = 1f / 64f;

        // The scenes by name; each builds its objects and sets their fields, before they wake.
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static TextWriter Log = Console.Out;
        public static string sceneName;
        public static bool quit;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static (string scene, AsyncOperation operation)? loading;

        public static IEnumerable<GameObject> Objects => objects.ToList();

        // Nothing is left to do but the next frame: no scene is loading, no coroutine is running and every active
        // behaviour has started.
        public static bool Idle => loading == null && coroutines.Count == 0 && Active().All(b => b.started);

        public static void Press(KeyCode key) => keysDown.Add(key);

        internal static AsyncOperation RequestLoad(string scene)
        {
            var operation = new AsyncOperation();
            loading = (scene, operation);
            Log.WriteLine($"[Scene] loading {scene}");
            return operation;
        }

        // Leaves the current scene, keeping what was given to DontDestroyOnLoad, then builds and wakes the new one.
        public static void Load(string scene)
        {
            Destroy(o => !Kept(o));
            sceneName = scene;
            scenes[scene]();
            Wake();
            Log.WriteLine($"[Scene] {scene} loaded");
        }

        public static void Frame()
        {
            Time.deltaTime = frameSeconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Wake();
            foreach (var behaviour in Active().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in Active())
            {
                behaviour.Send("Update");
            }
            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                if (due.owner != null)
                {
                    due.owner.Send(due.method);
                }
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.owner == null || !coroutine.routine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }
            keysDown.Clear();

            if (loading is var (scene, operation))
            {
                if (operation.progress < 0.9f)
                {
                    operation.progress = 0.9f;
                }
                else
                {
                    loading = null;
                    Load(scene);
                    operation.progress = 1f;
                    operation.isDone = true;
                }
            }
        }

        // Ends the game as a new start of the program would find it, saved keys aside.
        public static void Reset()
        {
            Destroy(o => true);
            invokes.Clear();
            coroutines.Clear();
            loading = null;
            sceneName = null;
            quit = false;
            Time.timeScale = 1f;
            Time.time = 0f;
        }

        static List<MonoBehaviour> Active() => components.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy).ToList();

        static void Wake()
        {
            foreach (var behaviour in Active().Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
        }

        static bool Kept(GameObject o) => o.kept || o.transform.parent != null && Kept(o.transform.parent.gameObject);

        static void Destroy(Func<GameObject, bool> which)
        {
            foreach (var o in objects.Where(which).ToList())
            {
                o.destroyed = true;
                objects.Remove(o);
                foreach (var component in o.components)
                {
                    component.destroyed = true;
                    components.Remove(component);
                }
            }
        }
    }
}
