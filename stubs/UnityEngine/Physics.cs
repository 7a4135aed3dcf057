// Engine stand-in: colliders, rigidbodies, triggers, overlap queries and the NavMeshAgent.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // ------------------------------------------------------------------ physics
    public class Collider : Component
    {
        public bool enabled { get { throw null; } set { } }
        public Bounds bounds { get { throw null; } }
    }
    public class SphereCollider : Collider
    {
        public float radius { get { throw null; } set { } }
    }
    public class BoxCollider : Collider
    {
    }
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get { throw null; } set { } }
        public Vector3 angularVelocity { get { throw null; } set { } }
        public bool isKinematic { get { throw null; } set { } }
        public float drag { get { throw null; } set { } }
        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void WakeUp() { }
    }
    public enum ForceMode { Impulse = 1, Acceleration = 5 }
    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius) { throw null; }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { throw null; }
        /// Host side: one physics step after the FixedUpdate messages (rigidbodies, trigger enter/exit, agents).
        internal static void Simulate(float deltaTime) { }
        /// Host side: forget colliders' contacts and the layer table (Engine.Reset).
        internal static void Clear() { }
    }

    // ------------------------------------------------------------------ navigation (in namespace UnityEngine in Unity 4; UnityEngine.AI from 5.5)
    public sealed class NavMeshAgent : Behaviour
    {
        public Vector3 destination { get { throw null; } set { } }
        public float stoppingDistance { get { throw null; } set { } }
        public Vector3 velocity { get { throw null; } set { } }
        public Vector3 desiredVelocity { get { throw null; } }
        public float remainingDistance { get { throw null; } }
        public bool hasPath { get { throw null; } }
        public bool isPathStale { get { throw null; } }
        public NavMeshPathStatus pathStatus { get { throw null; } }
        public float speed { get { throw null; } set { } }
        public bool SetDestination(Vector3 target) { throw null; }
        public void ResetPath() { }
        public void Stop() { }   // Unity 4 signature Stop(bool stopUpdates = false); deprecated 5.6
        public void Resume() { } // deprecated 5.6
    }
    public enum NavMeshPathStatus { PathComplete = 0 }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) { throw null; }
        public static implicit operator LayerMask(int intVal) { throw null; }
    }
}
