// Stand-in for the game engine (UnityEngine): scene objects, their components and transforms, and
// a behaviour's life (OnEnable, Start, Update, OnGUI, coroutines), with only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object o)
        {
            if (o != null)
            {
                Player.destroyQueue.Add(o);
            }
        }

        /// <summary>
        /// For a child object this stub keeps the whole root hierarchy it belongs to, whereas Unity
        /// applies DontDestroyOnLoad only to root objects and warns for any other.
        /// </summary>
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o is Component c ? c.gameObject : o as GameObject;
            go.transform.root.gameObject.keep = true;
        }

        /// <summary>
        /// Copies a scene object with its components and children; references between them point
        /// at the copies.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // The copy keeps the original's name, unlike Unity, which appends "(Clone)" to the
            // name of the copied object.
            GameObject go = original is Component c ? c.gameObject : original as GameObject;
            var copies = new Dictionary<Object, Object>();
            GameObject copy = go.Copy(null, copies);
            foreach (Object o in copies.Values)
            {
                for (Type t = o.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(o) is Object v && copies.TryGetValue(v, out Object to))
                        {
                            f.SetValue(o, to);
                        }
                    }
                }
            }
            copy.transform.localPosition = go.transform.position;
            copy.transform.localRotation = go.transform.rotation;
            copy.transform.localScale = go.transform.lossyScale;
            copy.Activate();
            return original is Component ? (T)copies[original] : copy as T;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Player.objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    found.AddRange(go.GetComponents<T>());
                }
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal bool keep;
        bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Player.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            active = value;
            Activate();
        }

        /// <summary>
        /// Calls OnEnable on each behaviour below this object that has just become active and
        /// enabled.
        /// </summary>
        internal void Activate()
        {
            foreach (Behaviour b in GetComponentsInChildren<Behaviour>(true))
            {
                b.CheckEnabled();
            }
        }

        /// <summary>
        /// No Awake is sent here or anywhere else in this stub, while Unity calls Awake on a new
        /// behaviour before its OnEnable.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            if (c is Transform t)
            {
                components.Remove(transform);
                transform = t;
                components.Insert(0, t);
            }
            else
            {
                components.Add(c);
            }
            if (c is Behaviour b)
            {
                Player.behaviours.Add(b);
                b.CheckEnabled();
            }
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() where T : class
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(GetComponents<T>());
                foreach (Transform child in transform.children)
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// The options are ignored, so a missing receiver gives no error here, unlike Unity with
        /// RequireReceiver, which logs one.
        /// </summary>
        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(false))
            {
                b.Send(methodName);
            }
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name);
            copies[this] = copy;
            copy.tag = tag;
            copy.layer = layer;
            copy.active = active;
            copy.components.Clear();
            foreach (Component c in components)
            {
                Component cc = c.Clone();
                cc.gameObject = copy;
                copies[c] = cc;
                copy.components.Add(cc);
                if (cc is Transform t)
                {
                    copy.transform = t;
                    t.children = new List<Transform>();
                    t.parent = parent;
                    if (parent != null)
                    {
                        parent.children.Add(t);
                    }
                }
                if (cc is Behaviour b)
                {
                    Player.behaviours.Add(b);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform, copies);
            }
            return copy;
        }

        /// <summary>
        /// The name is compared whole, so a path such as "Parent/Child", which Unity's Find
        /// resolves, matches nothing here.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Player.objects)
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Player.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() where T : class { return gameObject.GetComponentInParent<T>(); }

        /// <summary>
        /// A copy for Instantiate; a component that keeps its own copy of an asset lets the copy
        /// make its own again.
        /// </summary>
        internal virtual Component Clone() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        bool wasEnabled;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                CheckEnabled();
            }
        }

        internal bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }

        internal override Component Clone()
        {
            var b = (Behaviour)base.Clone();
            b.wasEnabled = false;
            if (b is MonoBehaviour m)
            {
                m.started = false;
            }
            return b;
        }

        /// <summary>
        /// Only OnEnable is ever sent; disabling a behaviour, deactivating its object or destroying
        /// it sends no OnDisable or OnDestroy here, unlike Unity.
        /// </summary>
        internal void CheckEnabled()
        {
            bool now = isActiveAndEnabled;
            if (now && !wasEnabled && this is MonoBehaviour m)
            {
                wasEnabled = true;
                m.Send("OnEnable");
            }
            wasEnabled = now;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;

        internal object Send(string methodName)
        {
            Type type = GetType();
            if (!methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[(type, methodName)] = method;
            }
            if (method == null)
            {
                return null;
            }
            try
            {
                object result = method.Invoke(this, null);
                if (result is IEnumerator e)
                {
                    StartCoroutine(e);
                }
                return result;
            }
            catch (TargetInvocationException ex)
            {
                Debug.Log(ex.InnerException.ToString());
                return null;
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            Player.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            foreach (Coroutine c in Player.coroutines)
            {
                if (c.routine == routine)
                {
                    c.done = true;
                }
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>
        /// Runs the routine to its next yield, once its wait is over; it ends with its object.
        /// </summary>
        internal void Step()
        {
            // The routine ends here only when its behaviour or object is destroyed; Unity also
            // stops it when its object is deactivated.
            if (done || owner.destroyed || owner.gameObject.destroyed)
            {
                done = true;
                return;
            }
            if (Time.time < resumeTime)
            {
                return;
            }
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                done = true;
            }
            // Only WaitForSeconds delays the routine; any other yielded value waits just one
            // frame, whereas Unity waits for a yielded Coroutine or IEnumerator to finish.
            if (!done && routine.Current is WaitForSeconds w)
            {
                resumeTime = Time.time + w.seconds;
            }
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        internal Transform root { get { return parent == null ? this : parent.root; } }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            Vector3 s = lossyScale;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
                position = p;
                rotation = r;
            }
        }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                return new Vector3(localScale.x * ps.x, localScale.y * ps.y, localScale.z * ps.z);
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }

        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>
        /// The rect assumes a centred pivot and a size equal to sizeDelta, where Unity's rect
        /// depends on the pivot and anchors.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
