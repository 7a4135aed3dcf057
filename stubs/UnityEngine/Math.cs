// Engine stand-in: Unity's value types and maths (left-handed, degrees).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // ------------------------------------------------------------------ value types
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) {}
        public static Vector2 zero { get { throw null; } }
        public static Vector2 one { get { throw null; } }
        public static float Distance(Vector2 a, Vector2 b) { throw null; }
        public static bool operator ==(Vector2 lhs, Vector2 rhs) { throw null; }
        public static bool operator !=(Vector2 lhs, Vector2 rhs) { throw null; }
        public static implicit operator Vector2(Vector3 v) { throw null; }
        public static implicit operator Vector3(Vector2 v) { throw null; }
    }
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) {}
        public Vector3(float x, float y) {}
        public static Vector3 zero { get { throw null; } }
        public static Vector3 one { get { throw null; } }
        public static Vector3 up { get { throw null; } }
        public static Vector3 down { get { throw null; } }
        public static Vector3 forward { get { throw null; } }
        public static Vector3 right { get { throw null; } }
        public float magnitude { get { throw null; } }
        public Vector3 normalized { get { throw null; } }
        public static float Distance(Vector3 a, Vector3 b) { throw null; }
        public static float Angle(Vector3 from, Vector3 to) { throw null; }
        public static Vector3 Cross(Vector3 lhs, Vector3 rhs) { throw null; }
        public static Vector3 Lerp(Vector3 from, Vector3 to, float t) { throw null; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { throw null; }
        public static Vector3 operator -(Vector3 a, Vector3 b) { throw null; }
        public static Vector3 operator -(Vector3 a) { throw null; }
        public static Vector3 operator *(Vector3 a, float d) { throw null; }
        public static Vector3 operator *(float d, Vector3 a) { throw null; }
        public static bool operator ==(Vector3 lhs, Vector3 rhs) { throw null; }
        public static bool operator !=(Vector3 lhs, Vector3 rhs) { throw null; }
    }
    public struct Vector4
    {
        public Vector4(float x, float y, float z, float w) {}
    }
    public struct Quaternion
    {
        public float x;
        public static Quaternion identity { get { throw null; } }
        public Vector3 eulerAngles { get { throw null; } set { } }
        public static Quaternion Euler(float x, float y, float z) { throw null; }
        public static Quaternion Euler(Vector3 euler) { throw null; }
        public static float Angle(Quaternion a, Quaternion b) { throw null; }
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) { throw null; }
        public static Quaternion LookRotation(Vector3 forward) { throw null; }
        public static Quaternion Lerp(Quaternion from, Quaternion to, float t) { throw null; }
        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) { throw null; }
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) { throw null; }
    }
    public struct Color
    {
        public float g;
        public Color(float r, float g, float b) {}
        public static Color red { get { throw null; } }
        public static Color green { get { throw null; } }
        public static Color white { get { throw null; } }
        public static Color black { get { throw null; } }
        public static Color yellow { get { throw null; } }
        public static Color magenta { get { throw null; } }
        public static Color gray { get { throw null; } }
        public static Color grey { get { throw null; } }
        public static bool operator ==(Color lhs, Color rhs) { throw null; }
        public static bool operator !=(Color lhs, Color rhs) { throw null; }
    }
    public struct Rect
    {
        public Rect(float left, float top, float width, float height) {}
        public float x { get { throw null; } set { } }
        public float y { get { throw null; } set { } }
        public float width { get { throw null; } set { } }
        public float height { get { throw null; } set { } }
        public bool Contains(Vector2 point) { throw null; }
        public bool Contains(Vector3 point) { throw null; }
        public static bool operator ==(Rect lhs, Rect rhs) { throw null; }
        public static bool operator !=(Rect lhs, Rect rhs) { throw null; }
    }
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) {}
        public Vector3 center { get { throw null; } set { } }
        public bool Contains(Vector3 point) { throw null; }
        public bool Intersects(Bounds bounds) { throw null; }
        public bool IntersectRay(Ray ray) { throw null; }
    }
    public struct Ray
    {
        public Vector3 GetPoint(float distance) { throw null; }
    }
    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint) {}
        public bool Raycast(Ray ray, out float enter) { throw null; }
    }
    public sealed class Mathf
    {
        public const float Deg2Rad = 0.0174532924f;
        public static float Sin(float f) { throw null; }
        public static float Cos(float f) { throw null; }
        public static int CeilToInt(float f) { throw null; }
        public static float Clamp(float value, float min, float max) { throw null; }
        public static float Lerp(float from, float to, float t) { throw null; }
    }
    public sealed class Random
    {
        public static float Range(float min, float max) { throw null; }
        public static int Range(int min, int max) { throw null; }
        public static float value { get { throw null; } }
    }
}
