// Engine stand-in: object model (Object, Component, GameObject, Transform, MonoBehaviour messages and coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // ------------------------------------------------------------------ object model
    public class Object
    {
        static int s_nextInstanceId;

        [NonSerialized] internal int m_instanceId = ++s_nextInstanceId;
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] string m_name = "";

        public string name
        {
            get
            {
                Component component = this as Component;
                if ((object)component != null && (object)component.m_gameObject != null)
                {
                    return component.m_gameObject.name;
                }
                return m_name;
            }
            set
            {
                Component component = this as Component;
                if ((object)component != null && (object)component.m_gameObject != null)
                {
                    component.m_gameObject.name = value;
                    return;
                }
                m_name = value;
            }
        }

        public int GetInstanceID()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal static bool Alive(Object obj)
        {
            return (object)obj != null && !obj.m_destroyed;
        }

        public static void Destroy(Object obj)
        {
            Engine.DestroyLater(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.DestroyLater(obj, t);
        }

        public static void DestroyObject(Object obj) // legacy alias of Destroy (later deprecated)
        {
            Destroy(obj);
        }

        /// Keeps the object's whole hierarchy (from its root) through scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
            {
                go = ((Component)target).m_gameObject;
            }
            if ((object)go != null)
            {
                go.transform.root.gameObject.m_keepOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        /// The array has the requested element type, as Unity's, so callers may cast it to T[].
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.FindAll(type);
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }

        public static T FindObjectOfType<T>() where T : Object    // generic overloads: later Unity 4.x only
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> found = Engine.FindAll(typeof(T));
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = (T)found[i];
            }
            return result;
        }

        public static implicit operator bool(Object exists)
        {
            return Alive(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null && (object)y == null)
            {
                return true;
            }
            if ((object)y == null)
            {
                return x.m_destroyed;
            }
            if ((object)x == null)
            {
                return y.m_destroyed;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        // ---------------------------------------------------------------- Instantiate
        static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!Alive(original))
            {
                throw new ArgumentException("The thing you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if ((object)source == null && original is Component)
            {
                source = ((Component)original).m_gameObject;
            }
            if ((object)source == null)
            {
                // An Object that is neither a GameObject nor a Component is copied shallowly here,
                // so its reference-typed fields (arrays, lists, nested objects) stay shared with
                // the original, unlike Unity, which gives the clone its own copy of the serialized
                // data.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_instanceId = ++s_nextInstanceId;
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> originals = source.Subtree();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            foreach (GameObject go in originals)
            {
                GameObject copy = new GameObject(go.name);
                copy.layer = go.layer;
                copy.tag = go.tag;
                copy.m_activeSelf = go.m_activeSelf;
                map[go] = copy;
                map[go.transform] = copy.transform;
                Transform from = go.transform, to = copy.transform;
                to.m_localPosition = from.m_localPosition;
                to.m_localRotation = from.m_localRotation;
                to.m_localScale = from.m_localScale;
                if ((object)go != (object)source)
                {
                    Transform parent = (Transform)map[from.m_parent];
                    to.m_parent = parent;
                    parent.m_children.Add(to);
                }
                foreach (Component component in go.m_components)
                {
                    if (component is Transform)
                    {
                        continue;
                    }
                    Component made = (Component)Activator.CreateInstance(component.GetType(), true);
                    made.Attach(copy);
                    map[component] = made;
                    pairs.Add(new KeyValuePair<Component, Component>(component, made));
                }
            }
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
            }

            GameObject root = (GameObject)map[source];
            root.name = source.name + "(Clone)";
            if (placed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            else
            {
                root.transform.position = source.transform.position;
                root.transform.rotation = source.transform.rotation;
            }
            Engine.WakeTree(root);
            return map[original];
        }

        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type declaring = type; declaring != null && declaring != typeof(object); declaring = declaring.BaseType)
            {
                bool engineType = declaring.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    // Only public fields of user types are copied into the clone here, so a
                    // private field marked SerializeField keeps its constructor value in this
                    // stub, unlike Unity, which copies it.
                    if (!engineType && (!field.IsPublic || !Serialized(field.FieldType)))
                    {
                        continue;
                    }
                    field.SetValue(target, CopyValue(field.GetValue(source), map, depth));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if ((object)unityObject != null)
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string)
            {
                return value;
            }
            if (type.IsArray)
            {
                Array array = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; ++i)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth));
                }
                return copy;
            }
            if (type.Assembly == typeof(Object).Assembly || depth >= 7 || !UserSerializable(type))
            {
                return value;
            }
            object made = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
            CopyFields(value, made, type, map, depth + 1);
            return made;
        }

        static bool Serialized(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && Serialized(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                return !element.IsArray && Serialized(element);
            }
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            return UserSerializable(type);
        }

        static bool UserSerializable(Type type)
        {
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsGenericType && !type.IsInterface
                && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly
                && type.Assembly != typeof(Object).Assembly;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        internal void Attach(GameObject go)
        {
            m_gameObject = go;
            go.m_components.Add(this);
            MonoBehaviour behaviour = this as MonoBehaviour;
            if ((object)behaviour != null)
            {
                Engine.s_behaviours.Add(behaviour);
            }
        }

        public Transform transform { get { return m_gameObject.transform; } }
        public GameObject gameObject { get { return m_gameObject; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        // Unity 4-only component shortcuts (removed in Unity 5):
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T GetComponent<T>() where T : Component
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return m_gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            m_gameObject.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            m_gameObject.SendMessage(methodName, options);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                MonoBehaviour behaviour = this as MonoBehaviour;
                if ((object)behaviour != null)
                {
                    Engine.EnabledChanged(behaviour);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_onEnableSent;
        [NonSerialized] internal bool m_started;
        [NonSerialized] internal bool m_startQueued;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Engine.FindMessage(GetType(), methodName, false);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return Engine.StartCoroutine(this, null);
            }
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, new object[method.GetParameters().Length]));
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_components = new List<Component>();
        [NonSerialized] internal bool m_activeSelf = true;
        [NonSerialized] internal bool m_asset;
        [NonSerialized] internal bool m_keepOnLoad;
        [NonSerialized] Transform m_transform;
        [NonSerialized] int m_layer;
        [NonSerialized] string m_tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.Attach(this);
            Engine.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        /// <summary>
        /// Any int is stored as the layer in this stub, unlike Unity, which reports an error for a
        /// layer outside 0 to 31.
        /// </summary>
        public int layer { get { return m_layer; } set { m_layer = value; } }
        public bool activeSelf { get { return m_activeSelf; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which reports an error when
        /// the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } } // Unity 4-only shortcut

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; (object)t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// A prefab (Engine.Asset) or a child of one.
        internal bool IsAsset
        {
            get
            {
                for (Transform t = m_transform; (object)t != null; t = t.m_parent)
                {
                    if (t.m_gameObject.m_asset)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// Live, in the scene and active in the hierarchy: what receives messages and is found.
        internal bool Running
        {
            get { return !m_destroyed && activeInHierarchy && !IsAsset; }
        }

        internal List<GameObject> Subtree()
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(list);
            return list;
        }

        void AddSubtree(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform child in m_transform.m_children)
            {
                child.m_gameObject.AddSubtree(list);
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            Engine.ChangeHierarchy(this, delegate { m_activeSelf = value; });
        }

        public static GameObject Find(string name)
        {
            return Engine.FindByPath(name);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return m_transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in require.m_types)
                {
                    if ((object)GetComponent(required) == null)
                    {
                        AddComponent(required == typeof(Collider) ? typeof(BoxCollider) : required);
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null && Running)
            {
                Engine.WakeBehaviour(behaviour);
            }
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(list, includeInactive);
            }
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive) where T : Component
        {
            foreach (Component component in m_components)
            {
                if (component is T)
                {
                    list.Add((T)component);
                }
            }
            foreach (Transform child in m_transform.m_children)
            {
                if (includeInactive || child.m_gameObject.m_activeSelf)
                {
                    child.m_gameObject.CollectInChildren(list, includeInactive);
                }
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Deliver(methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Deliver(methodName, value, true, options);
        }

        void Deliver(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = Running && Engine.Deliver(this, methodName, value, hasValue);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal List<Transform> m_children = new List<Transform>();
        [NonSerialized] internal Vector3 m_localPosition = Vector3.zero;
        [NonSerialized] internal Quaternion m_localRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 m_localScale = Vector3.one;

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 position
        {
            get { return (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        /// <summary>
        /// Internal in this stub, while Unity exposes lossyScale publicly, so game code cannot read
        /// it here.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return (object)m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        /// <summary>
        /// Internal in this stub, while Unity's Transform.root is public, so game code cannot reach
        /// it here.
        /// </summary>
        internal Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_parent != null)
                {
                    t = t.m_parent;
                }
                return t;
            }
        }

        /// <summary>
        /// Internal in this stub, while Unity's TransformPoint is public, so game code cannot call
        /// it here.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, point);
            return (object)m_parent == null ? inParent : m_parent.TransformPoint(inParent);
        }

        /// <summary>
        /// Internal in this stub, while Unity's InverseTransformPoint is public; a zero scale axis
        /// also gives 0 on that axis here instead of a division by zero.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = (object)m_parent == null ? point : m_parent.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition), m_localScale);
        }

        static Vector3 Divide(Vector3 value, Vector3 scale)
        {
            return new Vector3(scale.x != 0f ? value.x / scale.x : 0f, scale.y != 0f ? value.y / scale.y : 0f, scale.z != 0f ? value.z / scale.z : 0f);
        }

        /// Keeps the world position, rotation and scale, as Unity's parent setter does.
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if ((object)value == (object)m_parent)
                {
                    return;
                }
                for (Transform t = value; (object)t != null; t = t.m_parent)
                {
                    if ((object)t == (object)this)
                    {
                        return;
                    }
                }
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                Engine.ChangeHierarchy(m_gameObject, delegate
                {
                    if ((object)m_parent != null)
                    {
                        m_parent.m_children.Remove(this);
                    }
                    m_parent = value;
                    if ((object)value != null)
                    {
                        value.m_children.Add(this);
                    }
                    position = worldPosition;
                    rotation = worldRotation;
                    m_localScale = (object)value == null ? worldScale : Divide(worldScale, value.lossyScale);
                });
            }
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.m_children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name) // deprecated after Unity 4 (use Find)
        {
            return Find(name);
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.magnitude > 1e-6f)
            {
                rotation = Quaternion.LookRotation(direction);
            }
        }

        public void Rotate(Vector3 eulerAngles)
        {
            Rotate(eulerAngles, Space.Self);
        }

        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion turn = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self)
            {
                m_localRotation = m_localRotation * turn;
            }
            else
            {
                rotation = turn * rotation;
            }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }
    }
}
