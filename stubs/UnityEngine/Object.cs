// Stand-in for the Unity engine: objects, components, the hierarchy and the script lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Copy(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Copy(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Copy(original, null, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            // Only GameObjects: passing a component throws at this cast, where Unity removes just
            // that component. The object also goes at once, not after the current Update loop as
            // in Unity.
            GameObject go = (GameObject)obj;
            if (go.destroyed)
                return;
            go.transform.parent = null;
            go.Destroyed();
        }

        public static void Destroy(Object obj, float delay)
        {
            FrameLoop.Later(delay, () => Destroy(obj));
        }

        /// <summary>
        /// A component here throws at the cast, while Unity keeps the component's GameObject; Unity
        /// also acts only on root objects, which this does not check.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            ((GameObject)obj).keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FrameLoop.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        // A copy of the whole hierarchy; references that lead inside it point at the copies, as
        // for a prefab. Like Unity, only public fields are copied.
        static T Copy<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool suspended = FrameLoop.suspended;
            FrameLoop.suspended = true;
            GameObject copy = CloneTree(source, parent, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    // Every public instance field is copied, even of types Unity does not
                    // serialize such as dictionaries, which are shared by reference; private
                    // fields marked SerializeField keep the values the new instance was built
                    // with, unlike Unity.
                    foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                        f.SetValue(pair.Value, CloneValue(f.GetValue(pair.Key), map));
                }
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            FrameLoop.suspended = suspended;
            copy.Refresh();
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // Keeps the source's name; Unity adds "(Clone)" to the name of the copied root.
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
            go.transform.parentTransform = parent;
            parent?.children.Add(go.transform);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = go;
                go.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                var result = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(CloneValue(array.GetValue(i), map), i);
                return result;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    result.Add(CloneValue(item, map));
                return result;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        internal bool keepOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            FrameLoop.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            Refresh();
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Refresh();
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(components.OfType<T>());
                foreach (Transform child in transform)
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            }
            return found.ToArray();
        }

        // Sends Awake, OnEnable and OnDisable to this object and its children as their state in
        // the hierarchy changes; held back while a scene or a copy is being built.
        internal void Refresh()
        {
            if (FrameLoop.suspended)
                return;
            bool on = activeInHierarchy;
            foreach (Behaviour b in components.OfType<Behaviour>().ToArray())
                b.SetOn(on);
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Refresh();
        }

        /// <summary>
        /// No OnDestroy is sent, only the OnDisable that Refresh gives, while Unity calls OnDestroy
        /// on each script.
        /// </summary>
        internal void Destroyed()
        {
            destroyed = true;
            FrameLoop.objects.Remove(this);
            Refresh();
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Destroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // Parent rotation and scale take no part: world position is the parent's position plus
            // localPosition, unlike Unity.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
                gameObject.Refresh();
            }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled here sends no OnEnable or OnDisable until the object is next refreshed,
        /// while Unity sends them at once.
        /// </summary>
        public bool enabled = true;
        internal bool on;

        internal virtual void SetOn(bool value) { on = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        class Routine { public IEnumerator body; public string name; public int frame; public float until; }
        class Call { public string method; public float due; public float repeat; }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        readonly List<Routine> routines = new List<Routine>();
        readonly List<Call> calls = new List<Call>();
        bool awoken;
        internal bool started;

        internal override void SetOn(bool value)
        {
            if (value && !awoken)
            {
                awoken = true;
                Send("Awake");
            }
            value &= enabled;
            if (value == on)
                return;
            on = value;
            // Clearing here means disabling only the script, at its next refresh, also ends its
            // coroutines, which in Unity stop only when the GameObject goes inactive.
            if (!value)
                routines.Clear();
            Send(value ? "OnEnable" : "OnDisable");
        }

        internal object Send(string method, params object[] args)
        {
            var key = (GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return m?.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // FixedUpdate and Update; Start first, once.
        internal void Tick(string method)
        {
            if (!started)
            {
                started = true;
                Send("Start");
            }
            if (method != null && gameObject.activeInHierarchy && enabled)
                Send(method);
        }

        public void Invoke(string methodName, float time)
        {
            calls.Add(new Call { method = methodName, due = Time.time + time, repeat = -1 });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            calls.Add(new Call { method = methodName, due = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke() { calls.Clear(); }

        public void CancelInvoke(string methodName) { calls.RemoveAll(c => c.method == methodName); }

        public Coroutine StartCoroutine(string methodName)
        {
            return Begin((IEnumerator)Send(methodName), methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Begin(routine, null);
        }

        public void StopCoroutine(string methodName) { routines.RemoveAll(r => r.name == methodName); }

        public void StopAllCoroutines() { routines.Clear(); }

        Coroutine Begin(IEnumerator body, string name)
        {
            var routine = new Routine { body = body, name = name };
            routines.Add(routine);
            Advance(routine);
            return new Coroutine();
        }

        void Advance(Routine routine)
        {
            routine.frame = Time.frameCount;
            // Any yielded value but WaitForSeconds counts as a one-frame wait, so a yielded
            // Coroutine does not wait for that coroutine to end as it does in Unity.
            if (!routine.body.MoveNext())
                routines.Remove(routine);
            else
                routine.until = Time.time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0f);
        }

        // Due Invokes on any live object; coroutine steps only while active.
        internal void RunTimers()
        {
            foreach (Call c in calls.ToArray())
            {
                if (c.due > Time.time + 0.0001f || !calls.Contains(c))
                    continue;
                if (c.repeat < 0)
                    calls.Remove(c);
                else
                    c.due += c.repeat;
                Send(c.method);
            }
            if (!gameObject.activeInHierarchy)
                return;
            foreach (Routine r in routines.ToArray())
            {
                if (routines.Contains(r) && r.frame < Time.frameCount && r.until <= Time.time + 0.0001f)
                    Advance(r);
            }
        }
    }

    public class Coroutine { }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
