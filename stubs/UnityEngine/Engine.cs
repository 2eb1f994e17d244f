// Stand-in for the Unity engine: the host side. The start (example/) and the tests register the scene
// builders and resources here and run the player loop one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
        public static bool QuitRequested;
        public static string SceneName { get; private set; }

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<AsyncOperation> SceneLoads = new List<AsyncOperation>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;
        static string pendingScene;

        class Routine { public MonoBehaviour Owner; public IEnumerator Body; public float Until; }

        public static void LoadScene(string name) { pendingScene = name; }

        public static void AddResource(string path, GameObject prefab)
        {
            Roots.Remove(prefab);
            Resources[path] = prefab;
        }

        /// <summary>The open scene's objects, depth first, with their depth.</summary>
        public static IEnumerable<(GameObject obj, int depth)> Objects(bool activeOnly)
        {
            var stack = new Stack<(Transform, int)>(Roots.Select(r => (r.transform, 0)).Reverse());
            while (stack.Count > 0)
            {
                var (t, depth) = stack.Pop();
                if (activeOnly && !t.gameObject.activeSelf) continue;
                yield return (t.gameObject, depth);
                for (int i = t.childCount - 1; i >= 0; i--) stack.Push((t.GetChild(i), depth + 1));
            }
        }

        static List<Behaviour> Behaviours(bool activeOnly) =>
            Objects(activeOnly).SelectMany(o => o.obj.components.OfType<Behaviour>()).ToList();

        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)(now - lastFrame);
            Time.time += Time.deltaTime;
            lastFrame = now;

            foreach (var load in SceneLoads.ToList())
            {
                load.progress = Math.Min(0.9f, load.progress + 0.3f);
                if (load.progress >= 0.9f && load.allowSceneActivation)
                {
                    SceneLoads.Remove(load);
                    pendingScene = load.sceneName;
                    load.isDone = true;
                }
            }
            if (pendingScene != null) SwapScene();

            var behaviours = Behaviours(true);
            foreach (var b in behaviours.Where(b => !b.started && b.enabled && !b.destroyed))
            {
                b.started = true;
                SendMessage(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy))
                SendMessage(b, "Update");

            foreach (var r in routines.ToList())
            {
                if (r.Owner.destroyed) { routines.Remove(r); continue; }
                if (r.Until > Time.time || (r.Body.Current is AsyncOperation op && !op.isDone)) continue;
                routines.Remove(r);
                Step(r);
            }
        }

        static void SwapScene()
        {
            // OnDestroy goes to every behaviour, inactive ones included. Unity sends it only to
            // objects that have been active.
            foreach (var b in Behaviours(false)) Destroyed(b);
            Roots.Clear();
            routines.Clear();
            SceneLoads.Clear();
            SceneName = pendingScene;
            pendingScene = null;
            Scenes[SceneName]();
        }

        internal static void Destroyed(Behaviour b)
        {
            SendMessage(b, "OnDestroy");
            b.destroyed = true;
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body) =>
            Step(new Routine { Owner = owner, Body = body });

        internal static void StopRoutines(MonoBehaviour owner) => routines.RemoveAll(r => r.Owner == owner);

        static void Step(Routine r)
        {
            bool more = false;
            Try(() => more = r.Body.MoveNext());
            if (!more) return;
            // Only WaitForSeconds and an unfinished AsyncOperation hold a routine back. Any other
            // yielded value, a Coroutine included, resumes it next frame, where Unity would wait
            // for that coroutine to end.
            r.Until = r.Body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            routines.Add(r);
        }

        /// <summary>Calls the named method (public or not, no parameters) as Unity sends a message.</summary>
        public static void SendMessage(Component target, string method)
        {
            var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null);
            if (m != null) Try(() => m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        /// <summary>Runs a call; an exception is printed as Debug.LogError prints, and ends only that call.</summary>
        public static void Try(Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.LogError(e); }
        }
    }
}
