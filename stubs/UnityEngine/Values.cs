// Stand-in for the Unity engine (plain): vectors, maths, random numbers and physics queries.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float) Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float) Math.PI / 180;
        public static float Cos(float f) => (float) Math.Cos(f);
        public static float Sin(float f) => (float) Math.Sin(f);
    }

    public static class Random
    {
        private static readonly System.Random Generator = new System.Random();

        /// <summary>Upper bound excluded; min when the bounds are equal.</summary>
        public static int Range(int min, int max) => max <= min ? min : Generator.Next(min, max);
    }

    public static class Physics
    {
        /// <summary>
        /// Measures from each collider's transform position and ignores the collider's shape,
        /// unlike Unity.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Object.FindObjectsOfType<Collider>().Where(c => (c.transform.position - position).magnitude <= radius).ToArray();
    }

    public static class Time
    {
        private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        /// <summary>
        /// Wall-clock seconds since this class was first used; Unity's Time.time stays fixed within
        /// a frame.
        /// </summary>
        public static float time => (float) Clock.Elapsed.TotalSeconds;
    }
}
