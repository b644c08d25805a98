// Stand-in for the Unity engine: the value types (Vector2, Vector3, Quaternion, Color, Rect), Mathf
// and Random.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	[Serializable]
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		internal static Vector3 Unscale(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	// Kept as Euler angles: the stand-in never rotates anything it draws.
	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;

		public static Quaternion identity { get { return new Quaternion(); } }

		public static Quaternion Euler(float x, float y, float z) { return new Quaternion { x = x % 360f, y = y % 360f, z = z % 360f }; }

		internal static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

		internal Vector3 eulerAngles { get { return new Vector3(x, y, z); } }

		public static bool operator ==(Quaternion a, Quaternion b) { return a.x == b.x && a.y == b.y && a.z == b.z; }

		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals(object o) { return o is Quaternion q && this == q; }

		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
	}

	[Serializable]
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }

		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
	}

	[Serializable]
	public struct Rect
	{
		private float m_x, m_y, m_width, m_height;

		internal Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_width = width; m_height = height; }

		public float xMin { get { return m_x; } }

		public float yMin { get { return m_y; } }

		public float xMax { get { return m_x + m_width; } }

		public float yMax { get { return m_y + m_height; } }
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }

		public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }

		public static float Floor(float f) { return (float)Math.Floor(f); }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }

		public static float Log10(float f) { return (float)Math.Log10(f); }

		public static float Max(float a, float b) { return a > b ? a : b; }

		public static float Min(float a, float b) { return a < b ? a : b; }

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Math.Abs(target - current) <= maxDelta) return target;
			return current + Math.Sign(target - current) * maxDelta;
		}

		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }

		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
	}

	public static class Random
	{
		internal static System.Random s_random = new System.Random();

		public static float value { get { return (float)s_random.NextDouble(); } }

		// Both ends included, as in Unity.
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }

		// The upper end excluded, as in Unity; an empty range gives min.
		public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
	}
}
