// Stand-in for the Unity engine (UnityEngine): a plain replacement with only the members this
// project calls, written from those calls. Host does the player loop's part: frames, life cycle,
// coroutines and the scene's objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        // As in Unity, an unset or destroyed object equals null and is false.
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            GameObject found = Host.objects.FirstOrDefault(go => go.activeInHierarchy && go.GetComponent<T>());
            return found ? found.GetComponent<T>() : null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            Host.objects.Add(this);
            AddComponent<Transform>();
        }

        public bool activeInHierarchy { get { return activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) { activeSelf = value; }

        /// <summary>Awake runs here, as Unity runs it when the component is added.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this, name = name };
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    /// <summary>Positions are world positions; a parent only groups its children.</summary>
    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            if (parent) parent.children.Remove(this);
            parent = newParent;
            if (newParent) newParent.children.Add(this);
        }

        public IEnumerator GetEnumerator() { return children.GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Calls a life-cycle method by name, private ones too, if the class has it.</summary>
        internal void Call(string method)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) ((Action)m.CreateDelegate(typeof(Action), this))();
        }

        public void StartCoroutine(IEnumerator routine)
        {
            if (Host.Advance(routine)) Host.coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForSeconds : CustomYieldInstruction
    {
        readonly float end;
        public WaitForSeconds(float seconds) { end = Time.time + seconds; }
        public override bool keepWaiting { get { return Time.time < end; } }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            deltaTime = seconds;
            time += seconds;
        }
    }

    /// <summary>The host's calls: what Unity's player does around the game's code.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

        public static IEnumerable<GameObject> Objects { get { return objects; } }

        /// <summary>
        /// Runs one frame: Start for behaviours that have not started, Update for each behaviour on
        /// an active object, then the coroutines. Input set for this frame is cleared after it.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.Advance(seconds);
            List<MonoBehaviour> live = objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b && b.gameObject.activeInHierarchy)) b.Call("Update");
            foreach (var c in coroutines.ToArray())
            {
                if (c.Value.Current is CustomYieldInstruction wait && wait.keepWaiting && c.Key) continue;
                if (!c.Key || !Advance(c.Value)) coroutines.Remove(c);
            }
            Input.Clear();
        }

        /// <summary>Runs a coroutine on until it waits; false once it has ended.</summary>
        internal static bool Advance(IEnumerator routine)
        {
            do
            {
                if (!routine.MoveNext()) return false;
            } while (routine.Current is CustomYieldInstruction wait && !wait.keepWaiting);
            return true;
        }

        /// <summary>Unloads the scene: every object is destroyed.</summary>
        public static void Clear()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            coroutines.Clear();
        }
    }
}
