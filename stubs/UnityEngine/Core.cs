// Stand-in for the Unity engine: objects, components, transforms and behaviours, as the app's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only a GameObject can be copied here, whereas Unity's Instantiate also clones a
        /// component along with its object.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object =>
            (T)(Object)Copy((GameObject)(Object)original, null);

        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name);
            copy.activeSelf = original.activeSelf;
            copy.transform.CopyLayout(original.transform);
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (var c in original.components.Where(c => !(c is Transform))) copy.Add(c.Copy());
            for (int i = 0; i < original.transform.childCount; i++) Copy(original.transform.GetChild(i).gameObject, copy.transform);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // A component is removed at once, and a GameObject passed in is left alone. Unity
            // destroys either, at the end of the frame.
            if (obj is Component c && c.gameObject.components.Remove(c) && c is Behaviour b) Engine.Destroyed(b);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new RectTransform());
            Engine.Roots.Add(this);
        }

        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new() => Add(new T());

        internal T Add<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            // Awake runs at once even on an inactive object, whereas Unity waits until the object
            // is first active.
            if (c is Behaviour b) Engine.SendMessage(b, "Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;
        internal Vector2 size;
        internal Vector2 anchored;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            // worldPositionStays is ignored and no position is adjusted, unlike Unity.
            if (parent != null) parent.children.Remove(this); else Engine.Roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this); else Engine.Roots.Add(gameObject);
        }

        internal void CopyLayout(Transform from)
        {
            localPosition = from.localPosition;
            localScale = from.localScale;
            rotation = from.rotation;
            size = from.size;
            anchored = from.anchored;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Rect rect => new Rect(0, 0, size.x, size.y);
        public Vector2 anchoredPosition { get => anchored; set => anchored = value; }

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            if (axis == Axis.Horizontal) size.x = value; else size.y = value;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started, destroyed;

        internal override Component Copy()
        {
            var copy = (Behaviour)base.Copy();
            copy.started = copy.destroyed = false;
            return copy;
        }
    }

    /// <summary>A screen-space canvas scaled with the screen's width, as a CanvasScaler does, from the scenes' 1920 layout.</summary>
    public class Canvas : Behaviour { public float scaleFactor => Screen.width / 1920f; }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.StartRoutine(this, routine);
            return new Coroutine();
        }

        public void StopAllCoroutines() => Engine.StopRoutines(this);
    }

    public class Coroutine { }

    public static class Resources
    {
        public static Object Load(string path) => Engine.Resources.TryGetValue(path, out var found) ? found : null;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var load = new AsyncOperation { sceneName = sceneName };
            Engine.SceneLoads.Add(load);
            return load;
        }
    }
}
