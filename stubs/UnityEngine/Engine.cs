// Stand-in for the Unity engine, not the engine: its player loop on a simulated clock, keys, scenes
// and PlayerPrefs, with only the members that the game, its example and its tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The player loop, driven by the host: scenes are built in code and registered by index, and
    /// each frame advances the clock by a fixed step, so runs repeat exactly.
    /// </summary>
    public static class Engine
    {
        public static float step = 0.02f;
        public static int loadedLevel;
        public static bool quit;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();
        internal static List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
        internal static int levelToLoad = -1;

        static Action[] scenes;
        static bool loading, focused = true;

        /// <summary>
        /// Starts afresh, as a new run of the program: clears the clock, then loads scene 0, which
        /// destroys every object, kept ones included.
        /// </summary>
        public static void Start(params Action[] sceneBuilders)
        {
            objects.ForEach(go => go.kept = false);
            invokes.Clear();
            routines.Clear();
            doomed.Clear();
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
            Time.timeScale = 1;
            quit = false;
            focused = true;
            scenes = sceneBuilders;
            Load(0);
        }

        /// <summary>
        /// One frame: Start, Update, due Invokes, coroutine steps, then destruction and a level load.
        /// Without focus, only real time passes.
        /// </summary>
        public static void Frame(params KeyCode[] keys)
        {
            Time.realtimeSinceStartup += step;
            if (!focused)
                return;
            Input.keys = keys;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Live().Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (MonoBehaviour b in Live())
                if (b.on)
                    b.Send("Update");
            foreach (var call in invokes.ToList())
                if (call.time <= Time.time && invokes.Remove(call) && !call.target.gameObject.destroyed)
                    call.target.Send(call.method);
            foreach (var r in routines.ToList())
                if (!r.owner.on || !r.routine.MoveNext())
                    routines.Remove(r);
            foreach (GameObject go in doomed.ToList())
                Kill(go);
            doomed.Clear();
            if (levelToLoad >= 0)
                Load(levelToLoad);
            Input.keys = new KeyCode[0];
        }

        public static void Focus(bool hasFocus)
        {
            focused = hasFocus;
            foreach (MonoBehaviour b in Live())
                b.Send("OnApplicationFocus", hasFocus);
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<MonoBehaviour>().Where(b => b.on).ToList();
        }

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, then builds the scene and enables it.
        /// </summary>
        static void Load(int index)
        {
            levelToLoad = -1;
            foreach (GameObject go in objects.Where(go => go.transform.parent == null && !go.kept).ToList())
                Kill(go);
            loadedLevel = index;
            loading = true;
            scenes[index]();
            loading = false;
            foreach (GameObject go in objects.Where(go => go.transform.parent == null).ToList())
                Refresh(go);
        }

        /// <summary>
        /// Sends OnEnable or OnDisable to the scripts of go and its children whose state changed.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            bool live = !loading && !go.destroyed && go.activeInHierarchy;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => b.on != live).ToList())
            {
                b.on = live;
                b.Send(live ? "OnEnable" : "OnDisable");
            }
            foreach (Transform child in go.transform.children.ToList())
                Refresh(child.gameObject);
        }

        internal static void Kill(GameObject go)
        {
            if (go.destroyed)
                return;
            go.destroyed = true;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.on)
                {
                    b.on = false;
                    b.Send("OnDisable");
                }
                b.Send("OnDestroy");
            }
            foreach (Transform child in go.transform.children.ToList())
                Kill(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
            objects.Remove(go);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { A, D, F, J, K, L, S, Semicolon }

    public static class Input
    {
        internal static KeyCode[] keys = new KeyCode[0];

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }
    }

    public static class Application
    {
        public static void LoadLevel(int index)
        {
            Engine.levelToLoad = index;
        }

        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    /// <summary>
    /// Kept in a file, one key=value a line: PlayerPrefs.txt in the working folder, or the file
    /// that the environment variable PLAYERPREFS names.
    /// </summary>
    public static class PlayerPrefs
    {
        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt";

        static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
        }

        public static string GetString(string key)
        {
            return Read().TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static int GetInt(string key)
        {
            int.TryParse(GetString(key), out int value);
            return value;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class HideInInspector : Attribute
    {
    }
}
