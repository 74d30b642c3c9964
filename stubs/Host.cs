// The host part of the stand-in engine (not engine API): what the engine's player loop, scene
// files, touch screen and physics do for the game. The example and the tests drive it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Host
    {
        // The build's scene list, in order, and what puts a scene's objects in place when it loads.
        public static string[] scenes = new string[0];
        public static Action<string> sceneBuilder;

        public static int screenWidth = 1080, screenHeight = 1920;
        public static SystemLanguage language = SystemLanguage.English;
        public static string dataPath = ".";

        // Input state; the "down" states last one frame.
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static bool[] mouseHeld = new bool[3], mouseDown = new bool[3];
        public static Vector3 mousePosition;
        public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        // What the game asked of the platform.
        public static List<string> log = new List<string>();
        public static string openedUrl;
        public static bool quit;

        internal static List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        internal static List<UnityEngine.Coroutine> coroutines = new List<UnityEngine.Coroutine>();
        internal static int frame;
        internal static double time;

        static IEnumerable<MonoBehaviour> Running() =>
            GameObject.ActiveComponents<MonoBehaviour>().Where(m => m.started && m.enabled && !m.destroyed && m.gameObject.activeInHierarchy);

        public static void Frame(float dt = 0.02f)
        {
            frame++;
            time += dt;
            Time.deltaTime = dt;
            foreach (var m in pendingStarts.ToList())
                if (m.destroyed)
                    pendingStarts.Remove(m);
                else if (m.enabled && m.gameObject.activeInHierarchy)
                {
                    pendingStarts.Remove(m);
                    m.started = true;
                    m.Message("Start");
                }
            foreach (var m in Running())
                m.Message("FixedUpdate");
            Physics.Step(dt);
            foreach (var m in Running())
                m.Message("Update");
            NavMeshAgent.StepAll(dt);
            foreach (var c in coroutines.ToList())
                if (c.Ready && coroutines.Contains(c))
                    c.Step();
            foreach (var m in Running())
                m.Message("LateUpdate");
            foreach (var c in coroutines.ToList())
                if (c.endOfFrame && coroutines.Contains(c))
                    c.Step();
            coroutines.RemoveAll(c => c.done);
            Array.Clear(mouseDown);
            keysDown.Clear();
            if (SceneManager.pending != null)
                Open(SceneManager.pending);
        }

        public static void Run(float seconds, float dt = 0.02f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt)
                Frame(dt);
        }

        // Loads a scene now: every object not kept is destroyed, the scene becomes active, its
        // objects are put in place, and the kept objects get OnLevelWasLoaded.
        public static void Open(string scene)
        {
            SceneManager.pending = null;
            var kept = GameObject.all.Where(g => g.keep).ToList();
            foreach (var g in GameObject.all.Where(g => !g.keep && g.transform.parent == null).ToList())
                g.DestroyNow();
            SceneManager.active = new Scene { name = scene, buildIndex = Array.IndexOf(scenes, scene) };
            sceneBuilder?.Invoke(scene);
            foreach (var g in kept.Where(g => g.activeInHierarchy))
                g.SendMessage("OnLevelWasLoaded", SceneManager.active.buildIndex);
        }

        public static void Pause(bool paused)
        {
            foreach (var g in GameObject.all.ToList())
                g.SendMessage("OnApplicationPause", paused);
        }

        internal static void Error(Exception e)
        {
            log.Add("Exception: " + e);
            Console.Error.WriteLine(e);
        }

        // Clears the engine's state between tests.
        public static void Reset()
        {
            foreach (var g in GameObject.all.ToList())
                g.DestroyNow();
            pendingStarts.Clear();
            coroutines.Clear();
            Physics.Reset();
            PlayerPrefs.Forget();
            SceneManager.active = default;
            SceneManager.pending = null;
            axes.Clear();
            keysDown.Clear();
            mouseHeld = new bool[3];
            mouseDown = new bool[3];
            log.Clear();
            openedUrl = null;
            quit = false;
            sceneBuilder = null;
        }
    }
}
