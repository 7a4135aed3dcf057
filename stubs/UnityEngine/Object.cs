// Engine stand-in: object model (Object, Component, GameObject, Transform, MonoBehaviour messages and coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // ------------------------------------------------------------------ object model
    public class Object
    {
        public string name { get; set; }
        public int GetInstanceID() { throw null; }
        public static void Destroy(Object obj) { }
        public static void Destroy(Object obj, float t) { }
        public static void DestroyObject(Object obj) { } // legacy alias of Destroy (later deprecated)
        public static Object Instantiate(Object original) { throw null; }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { throw null; }
        public static Object FindObjectOfType(Type type) { throw null; }
        public static Object[] FindObjectsOfType(Type type) { throw null; }
        public static T FindObjectOfType<T>() where T : Object { throw null; }    // generic overloads: later Unity 4.x only
        public static T[] FindObjectsOfType<T>() where T : Object { throw null; }
        public static implicit operator bool(Object exists) { throw null; }
        public static bool operator ==(Object x, Object y) { throw null; }
        public static bool operator !=(Object x, Object y) { throw null; }
    }

    public class Component : Object
    {
        public Transform transform { get { throw null; } }
        public GameObject gameObject { get { throw null; } }
        public string tag { get { throw null; } set { } }
        // Unity 4-only component shortcuts (removed in Unity 5):
        public Collider collider { get { throw null; } }
        public Rigidbody rigidbody { get { throw null; } }
        public Renderer renderer { get { throw null; } }
        public Animation animation { get { throw null; } }
        public ParticleSystem particleSystem { get { throw null; } }

        public Component GetComponent(Type type) { throw null; }
        public T GetComponent<T>() where T : Component { throw null; }
        public T GetComponentInChildren<T>() where T : Component { throw null; }
        public T[] GetComponentsInChildren<T>() where T : Component { throw null; }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { throw null; }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { }
        public void SendMessage(string methodName, SendMessageOptions options) { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get { throw null; } set { } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { throw null; }
        public Coroutine StartCoroutine(string methodName) { throw null; }
    }

    public sealed class GameObject : Object
    {
        public Transform transform { get { throw null; } }
        public int layer { get { throw null; } set { } }
        public bool activeSelf { get { throw null; } }
        public string tag { get { throw null; } set { } }
        public void SetActive(bool value) { }
        public ParticleSystem particleSystem { get { throw null; } } // Unity 4-only shortcut

        public static GameObject Find(string name) { throw null; }
        public T AddComponent<T>() where T : Component { throw null; }
        public T GetComponent<T>() where T : Component { throw null; }
        public T GetComponentInChildren<T>() where T : Component { throw null; }
        public T[] GetComponentsInChildren<T>() where T : Component { throw null; }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 position { get { throw null; } set { } }
        public Vector3 localPosition { get { throw null; } set { } }
        public Quaternion rotation { get { throw null; } set { } }
        public Quaternion localRotation { get { throw null; } set { } }
        public Vector3 localScale { get { throw null; } set { } }
        public Vector3 forward { get { throw null; } set { } }
        public Vector3 right { get { throw null; } set { } }
        public Vector3 up { get { throw null; } set { } }
        public Transform parent { get { throw null; } set { } }
        public int childCount { get { throw null; } }
        public Transform Find(string name) { throw null; }
        public Transform FindChild(string name) { throw null; } // deprecated after Unity 4 (use Find)
        public Transform GetChild(int index) { throw null; }
        public void LookAt(Transform target) { }
        public void LookAt(Vector3 worldPosition) { }
        public void Rotate(Vector3 eulerAngles) { }
        public void Rotate(Vector3 eulerAngles, Space relativeTo) { }
        public void Rotate(Vector3 axis, float angle) { }
        public void RotateAround(Vector3 point, Vector3 axis, float angle) { }
        public void Translate(Vector3 translation) { }
        public IEnumerator GetEnumerator() { throw null; }
    }
}
