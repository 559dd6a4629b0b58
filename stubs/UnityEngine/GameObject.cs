// Stand-in for the Unity engine, which is not rebuilt here: GameObject and its RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        // A root object of the scene; prefab templates are not (see Engine.MakePrefab).
        internal bool sceneRoot = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform in this stub. In Unity, a new GameObject gets a
            // plain Transform.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get { return activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool inScene
        {
            get { return transform.parent == null ? sceneRoot && !destroyed : transform.parent.gameObject.inScene; }
        }

        /// <summary>
        /// This stub never calls OnEnable or OnDisable, which Unity sends when an object is
        /// switched on or off.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelfField = value;
            if (value)
            {
                Engine.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.Register(c);
            Engine.Activate(this);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // Finds an active scene object by name, or by a path from a root object.
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject root in Engine.objects.Where(o => o.transform.parent == null && o.inScene).ToList())
            {
                if (parts.Length > 1 && root.name == parts[0])
                {
                    Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return Engine.objects.FirstOrDefault(o => parts.Length == 1 && o.name == path && o.inScene && o.activeInHierarchy);
        }

        public void SendMessage(string methodName, object value)
        {
            bool found = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                found |= Engine.Call(b, methodName, value == null ? new object[0] : new[] { value });
            }
            if (!found)
            {
                // This stub only logs a missing receiver, whereas Unity's default RequireReceiver
                // option reports it as an error.
                Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentTransform; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// This stub keeps the local position and scale unchanged. Unity's SetParent keeps the
        /// world position by default and adjusts the local values instead.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            Engine.Activate(gameObject);
        }

        public void SetAsLastSibling()
        {
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal virtual void CopyLayout(Transform target)
        {
            target.localPosition = localPosition;
            target.localScale = localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, pivot, sizeDelta, anchoredPosition;

        internal override void CopyLayout(Transform target)
        {
            base.CopyLayout(target);
            var rect = (RectTransform)target;
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.pivot = pivot;
            rect.sizeDelta = sizeDelta;
            rect.anchoredPosition = anchoredPosition;
        }
    }
}
