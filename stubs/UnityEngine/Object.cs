// Stand-in for the Unity engine, which is not rebuilt here: Object, Component and MonoBehaviour,
// with only the members the game's scripts call. The frame loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !(o == null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a GameObject or Component can be copied here; Unity's Instantiate also copies
            // other objects such as assets.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            foreach (Object clone in map.Values)
            {
                if (clone is Component c && !(clone is Transform))
                {
                    RemapFields(c, map);
                }
            }
            if (parent == null)
            {
                copy.sceneRoot = true;
                Engine.Activate(copy);
            }
            else
            {
                copy.transform.SetParent(parent);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { activeSelfField = source.activeSelf, sceneRoot = false };
            map[source] = copy;
            map[source.transform] = copy.transform;
            source.transform.CopyLayout(copy.transform);
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                // MemberwiseClone copies every field, private and unserialized ones too, and
                // RemapFields then remaps what it can while other references stay shared. Unity's
                // Instantiate copies only serialized fields.
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                (clone as MonoBehaviour)?.ResetEngineState();
                copy.components.Add(clone);
                Engine.Register(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        // Fields that point inside the copied tree point at the copies; lists and events are copied.
        static void RemapFields(Component clone, Dictionary<Object, Object> map)
        {
            for (Type t = clone.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(clone);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                    {
                        f.SetValue(clone, mapped);
                    }
                    else if (value is UnityEventBase e)
                    {
                        f.SetValue(clone, e.Copy());
                    }
                    else if (value is IList list && (f.FieldType.IsArray || f.FieldType.IsGenericType))
                    {
                        IList copy = f.FieldType.IsArray ? (IList)((Array)value).Clone() : (IList)Activator.CreateInstance(f.FieldType);
                        for (int i = 0; i < list.Count; i++)
                        {
                            object item = list[i] is Object io && map.TryGetValue(io, out Object m) ? m : list[i];
                            if (f.FieldType.IsArray) copy[i] = item; else copy.Add(item);
                        }
                        f.SetValue(clone, copy);
                    }
                }
            }
        }

        public static void Destroy(Object obj) { Engine.Destroy(obj, false); }

        public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, true); }

        public static T FindObjectOfType<T>() where T : Object { return Engine.FindObjectOfType<T>(); }

        public override string ToString() { return name; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Component
    {
        internal class Routine { public IEnumerator body; public float resumeAt; public int frame; public bool stopped; }
        internal class Timer { public string method; public float due; public float rate; }

        internal bool awoken, started;
        internal List<Routine> routines = new List<Routine>();
        internal List<Timer> timers = new List<Timer>();

        internal void ResetEngineState()
        {
            awoken = started = false;
            routines = new List<Routine>();
            timers = new List<Timer>();
        }

        public void Invoke(string methodName, float time)
        {
            timers.Add(new Timer { method = methodName, due = Engine.time + time, rate = -1 });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            timers.Add(new Timer { method = methodName, due = Engine.time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName) { timers.RemoveAll(t => t.method == methodName); }

        // Runs the routine to its first yield at once; the frame loop resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { body = routine };
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        public void StopAllCoroutines()
        {
            routines.ForEach(r => r.stopped = true);
            routines = new List<Routine>();
        }

        internal void Step(Routine r)
        {
            r.frame = Engine.frameCount;
            if (!r.body.MoveNext() || r.stopped)
            {
                routines.Remove(r);
                return;
            }
            r.resumeAt = r.body.Current is WaitForSeconds w ? Engine.time + w.seconds : 0;
        }
    }
}
