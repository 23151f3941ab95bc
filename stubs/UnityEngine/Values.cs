// Stand-in for the Unity engine, which these machines lack: the value types (vectors, rotations,
// colours, rects) with the engine's conventions, y up, z forward, x right, angles in degrees.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		/// <summary>
		/// Any index other than 0 or 1 gives z in this stub, unlike Unity, which throws for an
		/// index outside 0 to 2.
		/// </summary>
		public float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 toTarget = target - current;
			float distance = toTarget.magnitude;
			if (distance <= maxDistanceDelta || distance == 0f)
			{
				return target;
			}
			return current + toTarget / distance * maxDistanceDelta;
		}

		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	/// <summary>
	/// Euler angles are applied z, then x, then y, and read back within 0 to 360.
	/// </summary>
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			double half = angle * Mathf.Deg2Rad / 2.0;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public Vector3 eulerAngles
		{
			get
			{
				// Read from the rotation matrix of y * x * z.
				float m00 = 1f - 2f * (y * y + z * z), m02 = 2f * (x * z + w * y), m10 = 2f * (x * y + w * z);
				float m11 = 1f - 2f * (x * x + z * z), m12 = 2f * (y * z - w * x), m20 = 2f * (x * z - w * y);
				float m22 = 1f - 2f * (x * x + y * y);
				float sinX = Math.Max(-1f, Math.Min(1f, -m12));
				double ex = Math.Asin(sinX), ey, ez = 0.0;
				if (Math.Abs(sinX) < 0.9999f)
				{
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					ey = Math.Atan2(-m20, m00);
				}
				return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
			}
			set { this = Euler(value); }
		}

		static float Wrap(double radians)
		{
			float degrees = (float)(radians * Mathf.Rad2Deg) % 360f;
			return degrees < 0f ? degrees + 360f : degrees;
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float dot = from.x * to.x + from.y * to.y + from.z * to.z + from.w * to.w;
			if (dot < 0f)
			{
				// The same rotation by the shorter arc.
				to = new Quaternion(-to.x, -to.y, -to.z, -to.w);
				dot = -dot;
			}
			double theta = Math.Acos(Math.Min(1f, dot));
			float angle = 2f * (float)theta * Mathf.Rad2Deg;
			if (angle <= maxDegreesDelta)
			{
				return to;
			}
			double t = maxDegreesDelta / angle, s = Math.Sin(theta);
			float a = (float)(Math.Sin((1 - t) * theta) / s), b = (float)(Math.Sin(t * theta) / s);
			return new Quaternion(a * from.x + b * to.x, a * from.y + b * to.y, a * from.z + b * to.z, a * from.w + b * to.w);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude == 0f)
			{
				return identity;
			}
			Vector3 r = Vector3.Cross(upwards, f);
			r = r.sqrMagnitude < 1e-10f ? Vector3.right : r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			// The columns r, u, f make the rotation matrix.
			float trace = r.x + u.y + f.z;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4f);
			}
			if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
				return new Quaternion(s / 4f, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
				return new Quaternion((u.x + r.y) / s, s / 4f, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			float s2 = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
			return new Quaternion((f.x + r.z) / s2, (f.y + u.z) / s2, s2 / 4f, (r.y - u.x) / s2);
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
	}

	/// <summary>
	/// Seeded, so that the same input gives the same run.
	/// </summary>
	public static class Random
	{
		static int currentSeed;
		/// <summary>
		/// The generator starts from seed 0, so runs repeat until the seed is set; Unity instead
		/// starts from a seed that differs on each launch.
		/// </summary>
		static System.Random generator = new System.Random(0);

		public static int seed
		{
			get { return currentSeed; }
			set { currentSeed = value; generator = new System.Random(value); }
		}

		/// <summary>
		/// NextDouble never returns 1, so this stub gives values from 0 up to but not including 1,
		/// while Unity's Random.value can also return 1.
		/// </summary>
		public static float value { get { return (float)generator.NextDouble(); } }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = insideUnitSphere;
				}
				while (v.sqrMagnitude < 1e-4f);
				return v.normalized;
			}
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white { get { return new Color(1f, 1f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f); } }

		public static implicit operator Color32(Color c)
		{
			return new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
		}

		static byte Byte(float f) { return (byte)Math.Round(Math.Max(0f, Math.Min(1f, f)) * 255f); }
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public bool Contains(Vector3 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }

		public override string ToString() { return string.Format("({0:F0}, {1:F0}, {2:F0}, {3:F0})", x, y, width, height); }
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	/// <summary>
	/// Only Escape is defined here; Unity's KeyCode has every key, and Escape is 27 there too.
	/// </summary>
	public enum KeyCode { Escape = 27 }

	public enum Space { World, Self }

	public enum TextAnchor { UpperLeft, MiddleCenter }
}
