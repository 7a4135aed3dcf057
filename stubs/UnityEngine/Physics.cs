// Engine stand-in: colliders, rigidbodies, triggers, overlap queries and the NavMeshAgent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // ------------------------------------------------------------------ physics
    public class Collider : Component
    {
        private bool m_enabled = true;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger { get; set; }

        /// The world box; an empty box (centre and size zero) while the collider is off or its object inactive.
        public Bounds bounds { get { return enabled && gameObject.activeInHierarchy ? worldBounds : new Bounds(); } }

        /// World axis-aligned box: a unit box at the transform, scaled by its lossy scale.
        internal virtual Bounds worldBounds { get { return new Bounds(transform.position, Physics.Abs(transform.lossyScale)); } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// Shape test against a sphere in world space (box shapes by their world bounds).
        internal virtual bool OverlapsSphere(Vector3 position, float radius)
        {
            Bounds box = worldBounds;
            Vector3 closest = Vector3.Max(box.min, Vector3.Min(box.max, position));
            return (closest - position).sqrMagnitude <= radius * radius;
        }
    }

    public class SphereCollider : Collider
    {
        private float m_radius = 0.5f;

        public float radius { get { return m_radius; } set { m_radius = value; } }
        public Vector3 center { get; set; }

        internal Vector3 worldCenter { get { return transform.position + transform.rotation * Vector3.Scale(center, transform.lossyScale); } }

        internal float worldRadius
        {
            get
            {
                Vector3 scale = Physics.Abs(transform.lossyScale);
                return m_radius * Math.Max(scale.x, Math.Max(scale.y, scale.z));
            }
        }

        internal override Bounds worldBounds { get { return new Bounds(worldCenter, Vector3.one * (2f * worldRadius)); } }

        internal override bool OverlapsSphere(Vector3 position, float radius)
        {
            float reach = worldRadius + radius;
            return (worldCenter - position).sqrMagnitude <= reach * reach;
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 m_size = Vector3.one;

        public Vector3 center { get; set; }
        public Vector3 size { get { return m_size; } set { m_size = value; } }

        /// The box turned by the transform's rotation, enclosed in a world axis-aligned box.
        internal override Bounds worldBounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Quaternion rotation = transform.rotation;
                Vector3 extents = Physics.Abs(Vector3.Scale(m_size, scale)) * 0.5f;
                Vector3 x = Physics.Abs(rotation * new Vector3(extents.x, 0f, 0f));
                Vector3 y = Physics.Abs(rotation * new Vector3(0f, extents.y, 0f));
                Vector3 z = Physics.Abs(rotation * new Vector3(0f, 0f, extents.z));
                return new Bounds(transform.position + rotation * Vector3.Scale(center, scale), (x + y + z) * 2f);
            }
        }
    }

    public sealed class Rigidbody : Component
    {
        private float m_mass = 1f;
        private Vector3 m_acceleration;
        private Vector3 m_velocityChange;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float drag { get; set; }
        public float mass { get { return m_mass; } set { m_mass = value; } }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        /// Force and Acceleration act over the next step; Impulse and VelocityChange at once on it.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Force: m_acceleration += force * (1f / m_mass); break;
                case ForceMode.Acceleration: m_acceleration += force; break;
                case ForceMode.Impulse: m_velocityChange += force * (1f / m_mass); break;
                case ForceMode.VelocityChange: m_velocityChange += force; break;
            }
        }

        /// <summary>
        /// Does nothing: bodies never sleep in this stub, whereas in Unity a resting body sleeps
        /// until WakeUp or a force wakes it.
        /// </summary>
        public void WakeUp() { }

        internal void Step(float deltaTime)
        {
            if (!isKinematic)
            {
                // Only the fed forces and drag change the velocity. No gravity is added, unlike
                // Unity, where a body with useGravity (on by default) falls, and nothing here
                // stops a body at other colliders.
                Vector3 v = velocity + m_acceleration * deltaTime + m_velocityChange;
                v *= Math.Max(0f, 1f - drag * deltaTime);
                velocity = v;
                transform.position += v * deltaTime;
            }
            m_acceleration = Vector3.zero;
            m_velocityChange = Vector3.zero;
        }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public static class Physics
    {
        private static readonly int[] s_ignoredLayers = new int[32];
        private static HashSet<Contact> s_contacts = new HashSet<Contact>();

        /// Enabled colliders (of active objects) whose shape reaches the sphere.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider.enabled && collider.OverlapsSphere(position, radius))
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ValidLayer(layer1) && ValidLayer(layer2) && (s_ignoredLayers[layer1] & (1 << layer2)) != 0;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            IgnoreLayerCollision(layer1, layer2, true);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (!ValidLayer(layer1) || !ValidLayer(layer2))
            {
                throw new ArgumentException("Layer numbers must be between 0 and 31");
            }
            if (ignore)
            {
                s_ignoredLayers[layer1] |= 1 << layer2;
                s_ignoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                s_ignoredLayers[layer1] &= ~(1 << layer2);
                s_ignoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        /// Host side: one physics step after the FixedUpdate messages (rigidbodies, agents, trigger enter/exit).
        internal static void Simulate(float deltaTime)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Step(deltaTime);
            }
            foreach (NavMeshAgent agent in Object.FindObjectsOfType<NavMeshAgent>())
            {
                if (agent.enabled)
                {
                    agent.Step(deltaTime);
                }
            }
            // Only OnTriggerEnter and OnTriggerExit come out of a step. Unlike Unity, no
            // OnTriggerStay is sent for pairs that stay, and solid colliders get no OnCollision
            // messages.
            UpdateTriggers();
        }

        /// Host side: forget colliders' contacts and the layer table (Engine.Reset).
        internal static void Clear()
        {
            s_contacts = new HashSet<Contact>();
            Array.Clear(s_ignoredLayers, 0, s_ignoredLayers.Length);
        }

        /// Trigger pairs: one side a trigger, one side with a rigidbody (its own or a parent's), not the
        /// same body, layers not ignored. Exits are sent before enters, to both objects.
        private static void UpdateTriggers()
        {
            List<Collider> colliders = new List<Collider>();
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider.enabled)
                {
                    colliders.Add(collider);
                    bodies.Add(collider.attachedRigidbody);
                }
            }

            HashSet<Contact> contacts = new HashSet<Contact>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (bodies[i] != null || bodies[j] != null)
                        && !ReferenceEquals(bodies[i], bodies[j]) && !ReferenceEquals(a.gameObject, b.gameObject)
                        && !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) && Overlap(a, b))
                    {
                        contacts.Add(new Contact(a, b));
                    }
                }
            }

            HashSet<Contact> previous = s_contacts;
            s_contacts = contacts;
            foreach (Contact contact in previous)
            {
                if (!contacts.Contains(contact))
                {
                    Notify(contact, "OnTriggerExit");
                }
            }
            foreach (Contact contact in contacts)
            {
                if (!previous.Contains(contact))
                {
                    Notify(contact, "OnTriggerEnter");
                }
            }
        }

        private static void Notify(Contact contact, string message)
        {
            if (contact.First && contact.First.gameObject)
            {
                Engine.Send(contact.First.gameObject, message, contact.Second);
            }
            if (contact.Second && contact.Second.gameObject)
            {
                Engine.Send(contact.Second.gameObject, message, contact.First);
            }
        }

        private static bool Overlap(Collider a, Collider b)
        {
            SphereCollider sphere = a as SphereCollider;
            Collider other = b;
            if (!sphere)
            {
                sphere = b as SphereCollider;
                other = a;
            }
            if (sphere)
            {
                return other.OverlapsSphere(sphere.worldCenter, sphere.worldRadius);
            }
            return a.worldBounds.Intersects(b.worldBounds);
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }

        private static bool ValidLayer(int layer)
        {
            return layer >= 0 && layer < 32;
        }

        /// An unordered pair of colliders, by identity.
        private struct Contact : IEquatable<Contact>
        {
            public readonly Collider First;
            public readonly Collider Second;

            public Contact(Collider first, Collider second)
            {
                First = first;
                Second = second;
            }

            public bool Equals(Contact other)
            {
                return (ReferenceEquals(First, other.First) && ReferenceEquals(Second, other.Second))
                    || (ReferenceEquals(First, other.Second) && ReferenceEquals(Second, other.First));
            }

            public override bool Equals(object obj)
            {
                return obj is Contact && Equals((Contact)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(First) ^ RuntimeHelpers.GetHashCode(Second);
            }
        }
    }

    // ------------------------------------------------------------------ navigation (in namespace UnityEngine in Unity 4; UnityEngine.AI from 5.5)
    /// Moves straight to its destination at its speed in the physics step, facing its motion; it stops
    /// inside the stopping distance and drops the path on arrival.
    public sealed class NavMeshAgent : Behaviour
    {
        private float m_speed = 3.5f;
        private Vector3 m_destination;
        private bool m_hasPath;
        private bool m_stopped;

        public Vector3 destination { get { return m_destination; } set { SetDestination(value); } }
        public float stoppingDistance { get; set; }
        public Vector3 velocity { get; set; }
        public float speed { get { return m_speed; } set { m_speed = value; } }
        /// <summary>
        /// Both values are fixed: the path is never stale and always complete. Unity reports
        /// partial or invalid paths when the destination cannot be reached.
        /// </summary>
        public bool isPathStale { get { return false; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
        public bool hasPath { get { return m_hasPath; } }
        public float remainingDistance { get { return m_hasPath ? Vector3.Distance(transform.position, m_destination) : 0f; } }

        public Vector3 desiredVelocity
        {
            get { return Moving ? (m_destination - transform.position).normalized * m_speed : Vector3.zero; }
        }

        private bool Moving
        {
            get { return m_hasPath && !m_stopped && remainingDistance > 1e-5f && !(remainingDistance < stoppingDistance); }
        }

        /// A new destination also ends a Stop. The navmesh is the flat ground the agent stands on: a point
        /// above it (a helicopter chased) is taken at the agent's height.
        public bool SetDestination(Vector3 target)
        {
            target.y = transform.position.y;
            m_destination = target;
            m_hasPath = true;
            m_stopped = false;
            // Always true. Unity returns false when the destination could not be requested.
            return true;
        }

        public void ResetPath()
        {
            m_hasPath = false;
            velocity = Vector3.zero;
        }

        public void Stop() // Unity 4 signature Stop(bool stopUpdates = false); deprecated 5.6
        {
            m_stopped = true;
            velocity = Vector3.zero;
        }

        public void Resume() // deprecated 5.6
        {
            m_stopped = false;
        }

        internal void Step(float deltaTime)
        {
            velocity = Vector3.zero;
            if (!m_hasPath || m_stopped)
            {
                return;
            }
            Vector3 offset = m_destination - transform.position;
            float distance = offset.magnitude;
            if (distance < stoppingDistance)
            {
                return;
            }
            if (distance <= 1e-5f)
            {
                m_hasPath = false;
                return;
            }
            // The agent moves at full speed from the first step and turns at once to face its
            // motion. In Unity, acceleration and angularSpeed limit both.
            float travel = Math.Min(m_speed * deltaTime, distance);
            Vector3 direction = offset * (1f / distance);
            transform.position += direction * travel;
            if (deltaTime > 0f)
            {
                velocity = direction * (travel / deltaTime);
            }
            Vector3 facing = new Vector3(direction.x, 0f, direction.z);
            if (facing.sqrMagnitude > 1e-8f)
            {
                transform.rotation = Quaternion.LookRotation(facing);
            }
        }
    }
    public enum NavMeshPathStatus { PathComplete = 0 }

    public struct LayerMask
    {
        /// <summary>
        /// Set through the int conversion but never read back. Unlike Unity's LayerMask, there is
        /// no value property and no conversion to int.
        /// </summary>
        private int m_mask;

        /// The layer's index in the host's layer table (Engine.SetLayers), or -1.
        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(Names, layerName);
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_mask = intVal;
            return mask;
        }

        internal static string[] Names = new string[0];
    }
}
