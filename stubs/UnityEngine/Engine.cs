// Stand-in for the Unity engine's player loop, which is not rebuilt here. Not engine API: the host
// (and the tests) drive it: Play activates the scene, Frame runs one frame, Pause and Quit send the
// application messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<GameObject> toDestroy = new List<GameObject>();
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static bool playing;
        public static float time;
        public static int frameCount;
        /// <summary>Exceptions thrown by the scripts; the engine logs them and goes on.</summary>
        public static List<Exception> Errors = new List<Exception>();

        /// <summary>Drops the current scene, as when another scene loads.</summary>
        public static void Reset()
        {
            objects.ForEach(o => o.destroyed = true);
            behaviours.ForEach(b => b.destroyed = true);
            objects.Clear();
            behaviours.Clear();
            toDestroy.Clear();
            Errors.Clear();
            playing = false;
            time = 0;
            frameCount = 0;
        }

        /// <summary>Marks an object as a prefab template: it lies outside the scene and never wakes.</summary>
        public static GameObject MakePrefab(GameObject template)
        {
            template.sceneRoot = false;
            return template;
        }

        /// <summary>Starts the scene: every active behaviour wakes.</summary>
        public static void Play()
        {
            playing = true;
            foreach (GameObject root in Roots())
            {
                Activate(root);
            }
        }

        /// <summary>The scene's root objects, in the order they were made.</summary>
        public static List<GameObject> Roots()
        {
            return objects.Where(o => o.transform.parent == null && o.inScene).ToList();
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
            }
        }

        // Awake runs once, when a behaviour is first active in the scene.
        internal static void Activate(GameObject go)
        {
            if (!playing || !go.activeInHierarchy || !go.inScene)
            {
                return;
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!b.awoken && !b.destroyed)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Activate(child.gameObject);
            }
        }

        static List<MonoBehaviour> Running()
        {
            return behaviours.Where(b => b.awoken && !b.destroyed && b.gameObject.activeInHierarchy).ToList();
        }

        public static void Frame(float deltaTime)
        {
            frameCount++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in Running())
            {
                Call(b, "Update");
            }
            foreach (MonoBehaviour b in Running())
            {
                foreach (MonoBehaviour.Timer t in b.timers.Where(t => t.due <= time).ToList())
                {
                    if (t.rate < 0) b.timers.Remove(t); else t.due += t.rate;
                    Call(b, t.method);
                }
                foreach (MonoBehaviour.Routine r in b.routines.ToList())
                {
                    if (!r.stopped && r.frame < frameCount && r.resumeAt <= time)
                    {
                        Guard(() => b.Step(r), () => b.routines.Remove(r));
                    }
                }
            }
            FlushDestroyed();
        }

        public static void Pause(bool paused)
        {
            Running().ForEach(b => Call(b, "OnApplicationPause", paused));
            if (!paused)
            {
                // The remote settings service fetches again when the application comes back.
                RemoteSettings.ForceUpdate();
            }
        }

        public static void Quit()
        {
            Running().ForEach(b => Call(b, "OnApplicationQuit"));
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (immediate) DestroyNow(go); else toDestroy.Add(go);
        }

        /// <summary>Destroys what was marked during the frame, as at its end.</summary>
        public static void FlushDestroyed()
        {
            List<GameObject> batch = toDestroy.ToList();
            toDestroy.Clear();
            batch.ForEach(DestroyNow);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b && b.awoken)
                {
                    Call(b, "OnDestroy");
                }
                c.destroyed = true;
            }
            go.transform.parent?.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
            behaviours.RemoveAll(b => b.gameObject == (object)go);
        }

        internal static T FindObjectOfType<T>() where T : Object
        {
            return objects.Where(o => o.inScene && o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        /// <summary>Calls a method by name (private ones too) as the engine's messages do; false when there is none.</summary>
        internal static bool Call(object target, string name, params object[] args)
        {
            var key = (target.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = target.GetType(); m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                }
                methods[key] = m;
            }
            if (m == null)
            {
                return false;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] values = args.Select((a, i) => a is string s && ps[i].ParameterType != typeof(string)
                ? Convert.ChangeType(s, ps[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture) : a).ToArray();
            Guard(() => m.Invoke(target, values), null);
            return true;
        }

        /// <summary>Runs a piece of script code; an exception is logged and kept, and the engine goes on.</summary>
        public static void Guard(Action action, Action onError)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException ti ? ti.InnerException : e;
                Errors.Add(inner);
                Console.Error.WriteLine("Exception: " + inner);
                onError?.Invoke();
            }
        }
    }
}
