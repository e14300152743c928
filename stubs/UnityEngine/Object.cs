// Stand-in for the Unity engine, which can't run here: objects, components, transforms and
// coroutines, with only the members that the scripts and the player call.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object tests false, like null.
    /// </summary>
    public class Object
    {
        internal bool m_destroyed;


        public static implicit operator bool(Object _object)
        {
            return _object != null && !_object.m_destroyed;
        }


        /// <summary>
        /// Copies the original's whole hierarchy and components. Fields that pointed inside it
        /// point at the copy; assets such as materials and meshes stay shared. The copies join
        /// the scene and are awoken at once.
        /// </summary>
        public static T Instantiate<T>(T _original) where T : Object
        {
            GameObject root = _original as GameObject ?? (_original as Component).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            Collect(root, copies);

            foreach (Object copy in copies.Values)
            {
                for (System.Type type = copy.GetType(); type != null; type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(copy) is Object inside && copies.TryGetValue(inside, out Object mapped))
                            field.SetValue(copy, mapped);
                    }
                }

                if (copy is GameObject go)
                {
                    go.m_components = go.m_components.ConvertAll(_c => (Component)copies[_c]);
                    Engine.m_scene.Add(go);
                }
                else if (copy is Transform t)
                    t.m_children = t.m_children.ConvertAll(_c => (Transform)copies[_c]);
            }

            Engine.Awake(copies.Values);
            return (T)copies[_original];
        }


        private static void Collect(GameObject _original, Dictionary<Object, Object> _copies)
        {
            _copies[_original] = (Object)_original.MemberwiseClone();
            foreach (Component component in _original.m_components)
                _copies[component] = (Object)component.MemberwiseClone();

            foreach (Transform child in _original.transform.m_children)
                Collect(child.gameObject, _copies);
        }


        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object _object)
        {
            Engine.m_toDestroy.Add(_object);
        }


        internal virtual void Kill()
        {
            m_destroyed = true;
        }
    }


    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        private bool m_active = true;


        /// <summary>
        /// Joins the scene while a scene is being built; made at any other time it is an asset.
        /// </summary>
        public GameObject()
        {
            transform = AddComponent<Transform>();
            if (Engine.m_building)
                Engine.m_scene.Add(this);
        }


        public Transform transform { get; private set; }

        public bool activeSelf => m_active;

        /// <summary>
        /// An inactive parent makes its children inactive.
        /// </summary>
        public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);


        public void SetActive(bool _value)
        {
            m_active = _value;
        }


        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.m_gameObject = this;
            m_components.Add(component);
            return component;
        }


        /// <summary>
        /// The first component that is a T, subclasses included.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
            {
                if (component is T found)
                    return found;
            }
            return default;
        }


        internal override void Kill()
        {
            base.Kill();
            Engine.m_scene.Remove(this);
            foreach (Component component in m_components)
                component.Kill();

            foreach (Transform child in transform.m_children.ToArray())
                child.gameObject.Kill();

            transform.parent = null;
        }
    }


    public class Component : Object
    {
        internal GameObject m_gameObject;


        public GameObject gameObject => m_gameObject;

        public Transform transform => m_gameObject.transform;


        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }
    }


    public class Transform : Component
    {
        internal List<Transform> m_children = new List<Transform>();
        private Transform m_parent;


        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public int childCount => m_children.Count;

        public Vector3 position => m_parent == null ? localPosition : m_parent.position + m_parent.rotation * localPosition;


        public Transform parent
        {
            get { return m_parent; }
            set
            {
                m_parent?.m_children.Remove(this);
                m_parent = value;
                value?.m_children.Add(this);
            }
        }


        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }


        public Transform GetChild(int _index)
        {
            return m_children[_index];
        }


        /// <summary>
        /// Turns the forward axis towards a world point, keeping the world's up axis upright.
        /// </summary>
        public void LookAt(Vector3 _worldPosition)
        {
            Vector3 d = _worldPosition - position;
            float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
            float pitch = -Mathf.Atan2(d.y, Mathf.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
            rotation = Quaternion.AngleAxis(yaw, Vector3.up) * Quaternion.AngleAxis(pitch, Vector3.right);
        }
    }


    /// <summary>
    /// A script. The engine calls its Awake, Start, Update and OnDestroy by name, as Unity does.
    /// </summary>
    public class MonoBehaviour : Component
    {
        private static readonly Dictionary<string, MethodInfo> m_methods = new Dictionary<string, MethodInfo>();

        internal bool m_awoken;
        internal bool m_started;


        /// <summary>
        /// Runs the routine to its first yield now; the engine resumes it after each Update.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator _routine)
        {
            Coroutine coroutine = new Coroutine(this, _routine);
            if (coroutine.Advance())
                Engine.m_coroutines.Add(coroutine);
            return coroutine;
        }


        public void StopCoroutine(IEnumerator _routine)
        {
            Engine.m_coroutines.RemoveAll(_c => _c.m_routine == _routine);
        }


        internal void Call(string _name)
        {
            string key = GetType().FullName + "." + _name;
            if (!m_methods.TryGetValue(key, out MethodInfo method))
                m_methods[key] = method = GetType().GetMethod(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            method?.Invoke(this, null);
        }


        internal override void Kill()
        {
            base.Kill();
            if (m_awoken)
                Call("OnDestroy");
        }
    }


    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private double m_resumeAt;
        private int m_frame = -1;


        internal Coroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            m_owner = _owner;
            m_routine = _routine;
            m_stack.Push(_routine);
        }


        /// <summary>
        /// Runs to the next yield once it is due: null waits a frame, WaitForSeconds waits scaled
        /// time, and a yielded IEnumerator runs nested until it ends. False once it has ended.
        /// </summary>
        internal bool Advance()
        {
            if (m_frame == Engine.frameCount || Engine.m_levelTime < m_resumeAt)
                return true;

            m_frame = Engine.frameCount;
            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                if (!top.MoveNext())
                    m_stack.Pop();
                else if (top.Current is IEnumerator nested)
                    m_stack.Push(nested);
                else
                {
                    m_resumeAt = top.Current is WaitForSeconds wait ? Engine.m_levelTime + wait.m_seconds : 0;
                    return true;
                }
            }
            return false;
        }
    }


    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;


        public WaitForSeconds(float _seconds)
        {
            m_seconds = _seconds;
        }
    }
}
