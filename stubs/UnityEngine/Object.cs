// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform): plain objects in one scene, messages found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && m_destroyed); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>
        /// Unity defers Destroy to the end of the current frame. This stub runs OnDisable and
        /// OnDestroy and marks the object destroyed at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject) ((GameObject)obj).DestroyTree();
            else if (obj is Component) ((Component)obj).DestroyComponent();
            else obj.m_destroyed = true;
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            if (go != null) go.m_dontDestroy = true;
        }

        /// <summary>
        /// Unity also accepts a component, copying its GameObject and returning the matching copy,
        /// and it copies serialized field values. Here the argument must be a GameObject, and each
        /// component comes back as a fresh instance of its type.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)GameObject.Clone((GameObject)(Object)original, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        internal bool m_awoken;

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        internal virtual bool isEnabled { get { return true; } }

        internal void DestroyComponent()
        {
            if (m_awoken && isEnabled && gameObject.activeInHierarchy) PlayerLoop.Send(this, "OnDisable");
            if (m_awoken) PlayerLoop.Send(this, "OnDestroy");
            m_destroyed = true;
            gameObject.m_components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal override bool isEnabled { get { return enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal readonly List<float[]> m_invokes = new List<float[]>();
        readonly List<string> m_invokeNames = new List<string>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(routine);
            m_coroutines.Add(co);
            co.Step();
            return co;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_invokeNames.Add(methodName);
            m_invokes.Add(new float[] { Time.time + time, repeatRate });
        }

        public void CancelInvoke()
        {
            m_invokeNames.Clear();
            m_invokes.Clear();
        }

        internal void StepInvokes()
        {
            foreach (float[] inv in m_invokes.ToArray())
            {
                while (m_invokes.Contains(inv) && Time.time >= inv[0])
                {
                    inv[0] += inv[1];
                    PlayerLoop.Send(this, m_invokeNames[m_invokes.IndexOf(inv)]);
                }
            }
        }

        internal void StepCoroutines()
        {
            foreach (Coroutine co in m_coroutines.ToArray())
            {
                co.Step();
                if (co.done) m_coroutines.Remove(co);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal bool m_asset;
        internal bool m_dontDestroy;
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_asset = asset;
            Transform t = new Transform();
            t.gameObject = this;
            m_components.Add(t);
            if (!asset) s_all.Add(this);
        }

        public Transform transform { get { return (Transform)m_components[0]; } }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.parent;
                return m_active && (ReferenceEquals(p, null) ? !m_asset : p.gameObject.activeInHierarchy);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in s_all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go.name == name || (name.Contains("/") && go.path.EndsWith(name.TrimStart('/')))) return go;
            }
            return null;
        }

        string path { get { return ReferenceEquals(transform.parent, null) ? name : transform.parent.gameObject.path + "/" + name; } }

        public void SetActive(bool value)
        {
            if (value == m_active) return;
            bool was = activeInHierarchy;
            m_active = value;
            if (was != activeInHierarchy) Propagate(value);
        }

        internal void Propagate(bool active)
        {
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                if (active && !mb.m_awoken) { mb.m_awoken = true; PlayerLoop.Send(mb, "Awake"); }
                if (mb.enabled && mb.m_awoken && !mb.m_destroyed) PlayerLoop.Send(mb, active ? "OnEnable" : "OnDisable");
            }
            foreach (Transform child in transform.m_children.ToArray())
            {
                if (child.gameObject.m_active) child.gameObject.Propagate(active);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                PlayerLoop.s_behaviours.Add(mb);
                if (activeInHierarchy)
                {
                    mb.m_awoken = true;
                    PlayerLoop.Send(mb, "Awake");
                    if (mb.enabled && !mb.m_destroyed) PlayerLoop.Send(mb, "OnEnable");
                }
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components) if (c is T && !c.m_destroyed) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !m_active) return;
            foreach (Component c in m_components) if (c is T) list.Add((T)(object)c);
            foreach (Transform child in transform.m_children) child.gameObject.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>
        /// Unity's SendMessage logs an error when no component has the method, since its default
        /// option requires a receiver; in this stub a missing method is silently skipped.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in m_components.ToArray()) PlayerLoop.Send(c, methodName, value);
        }

        internal void DestroyTree()
        {
            if (m_destroyed) return;
            foreach (Transform child in transform.m_children.ToArray()) child.gameObject.DestroyTree();
            bool active = activeInHierarchy;
            foreach (Component c in m_components.ToArray())
            {
                if (c is Transform) continue;
                if (c.m_awoken && active && c.isEnabled) PlayerLoop.Send(c, "OnDisable");
                if (c.m_awoken) PlayerLoop.Send(c, "OnDestroy");
            }
            foreach (Component c in m_components) c.m_destroyed = true;
            transform.parent = null;
            m_destroyed = true;
            s_all.Remove(this);
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject go = new GameObject(original.name);
            go.m_active = false;
            go.layer = original.layer;
            if (!ReferenceEquals(parent, null)) go.transform.parent = parent;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localScale = original.transform.localScale;
            foreach (Component c in original.m_components) if (!(c is Transform)) go.AddComponent(c.GetType());
            foreach (Transform child in original.transform.m_children) Clone(child.gameObject, go.transform);
            if (ReferenceEquals(parent, null)) go.SetActive(original.m_active);
            else go.m_active = original.m_active;
            return go;
        }
    }

    public class Transform : Component
    {
        Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                bool was = gameObject.activeInHierarchy;
                if (!ReferenceEquals(m_parent, null)) m_parent.m_children.Remove(this);
                m_parent = value;
                if (!ReferenceEquals(value, null)) value.m_children.Add(this);
                if (was != gameObject.activeInHierarchy) gameObject.Propagate(!was);
            }
        }

        /// <summary>
        /// This only adds the parent's position and ignores the parents' rotation and scale.
        /// Unity's position applies the whole parent transform.
        /// </summary>
        public Vector3 position
        {
            get { return ReferenceEquals(m_parent, null) ? localPosition : m_parent.position + localPosition; }
            set { localPosition = ReferenceEquals(m_parent, null) ? value : value - m_parent.position; }
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index) { return m_children[index]; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.m_children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public sealed class Coroutine
    {
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        int m_waitFrame;
        internal bool done;

        internal Coroutine(IEnumerator routine) { m_stack.Push(routine); }

        internal void Step()
        {
            while (!done)
            {
                if (m_wait != null && !Ready()) return;
                m_wait = null;
                IEnumerator top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); done = true; return; }
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { m_stack.Push((IEnumerator)y); continue; }
                m_wait = y ?? this;
                m_waitFrame = Time.frameCount;
                return;
            }
        }

        bool Ready()
        {
            if (m_wait is WaitForSeconds) return Time.time >= ((WaitForSeconds)m_wait).m_until;
            if (m_wait is Coroutine && m_wait != this) return ((Coroutine)m_wait).done;
            if (m_wait is AsyncOperation) return ((AsyncOperation)m_wait).isDone;
            return Time.frameCount > m_waitFrame;
        }
    }

    public class WaitForSeconds
    {
        internal float m_until;
        public WaitForSeconds(float seconds) { m_until = Time.time + seconds; }
    }

    /// <summary>A yield that holds a coroutine while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// This is a fixed value that is never changed, so a yield on it resumes on the next step.
        /// Unity's AsyncOperation stays false until its work completes.
        /// </summary>
        public bool isDone = true;
    }

    /// <summary>
    /// The player loop the host drives: RunFrame runs one frame, Quit ends the play.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        public static float deltaTime = 1f / 30f;

        public static void RunFrame()
        {
            s_behaviours.RemoveAll(b => b.m_destroyed);
            Time.frameCount++;
            Time.time += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            GUI.labels.Clear();
            MonoBehaviour[] list = s_behaviours.ToArray();
            foreach (MonoBehaviour b in list)
            {
                if (Live(b) && !b.m_started) { b.m_started = true; Send(b, "Start"); }
            }
            foreach (string msg in new[] { "FixedUpdate", "Update", null, "LateUpdate", "OnGUI" })
            {
                foreach (MonoBehaviour b in list)
                {
                    if (!Live(b) || !b.m_started) continue;
                    if (msg != null) { Send(b, msg); continue; }
                    b.StepCoroutines();
                    b.StepInvokes();
                }
            }
        }

        static bool Live(MonoBehaviour b) { return !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        public static void Quit()
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray()) if (!b.m_destroyed) Send(b, "OnApplicationQuit");
        }

        /// <summary>Destroys every object of the scene and starts the clock again.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_all.ToArray()) if (ReferenceEquals(go.transform.parent, null)) Object.Destroy(go);
            s_behaviours.Clear();
            Time.frameCount = 0;
            Time.time = Time.realtimeSinceStartup = 0;
        }

        internal static void Send(Component c, string msg, params object[] args)
        {
            string key = c.GetType().FullName + ":" + msg;
            MethodInfo m;
            if (!s_methods.TryGetValue(key, out m))
            {
                for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == msg && x.GetParameters().Length <= 1);
                }
                s_methods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { args.Length > 0 ? args[0] : null }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loading a scene destroys every root object not kept by DontDestroyOnLoad.</summary>
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (ReferenceEquals(go.transform.parent, null) && !go.m_dontDestroy) Object.Destroy(go);
            }
        }
    }
}
