// Stand-in for the Unity engine's value types and maths (Vector2, Vector3, Quaternion, Color,
// Rect, Mathf, Random): the members the game scripts call, with the real arithmetic. Not Unity's code.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public override string ToString() {
			return string.Format("({0:F1}, {1:F1})", x, y);
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float this[int index] {
			// Here any index other than 0 or 1 reads or writes z, while Unity throws for an index
			// outside 0 to 2.
			get { return index == 0 ? x : index == 1 ? y : z; }
			set {
				if(index == 0) x = value;
				else if(index == 1) y = value;
				else z = value;
			}
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

		public Vector3 normalized {
			get {
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public void Normalize() {
			this = normalized;
		}

		public static float Dot(Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Distance(Vector3 a, Vector3 b) {
			return (a - b).magnitude;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object o) {
			return o is Vector3 && this == (Vector3)o;
		}

		public override int GetHashCode() {
			return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
		}

		public override string ToString() {
			return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			axis = axis.normalized;
			double half = angle * Mathf.Deg2Rad / 2.0;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		// Unity's order: about z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) {
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler) {
			return Euler(euler.x, euler.y, euler.z);
		}

		public Vector3 eulerAngles {
			get {
				float sinX = 2.0f * (w * x - y * z);
				float ex = Math.Abs(sinX) >= 1.0f ? 90.0f * Math.Sign(sinX) : (float)Math.Asin(sinX) * Mathf.Rad2Deg;
				float ey = (float)Math.Atan2(2.0f * (w * y + x * z), 1.0f - 2.0f * (x * x + y * y)) * Mathf.Rad2Deg;
				float ez = (float)Math.Atan2(2.0f * (w * z + x * y), 1.0f - 2.0f * (x * x + z * z)) * Mathf.Rad2Deg;
				return new Vector3(Mathf.Repeat(ex, 360.0f), Mathf.Repeat(ey, 360.0f), Mathf.Repeat(ez, 360.0f));
			}
		}

		public static Quaternion Inverse(Quaternion q) {
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public static float Dot(Quaternion a, Quaternion b) {
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static float Angle(Quaternion a, Quaternion b) {
			float dot = Math.Min(Math.Abs(Dot(a, b)), 1.0f);
			return (float)Math.Acos(dot) * 2.0f * Mathf.Rad2Deg;
		}

		public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
			from = from.normalized;
			to = to.normalized;
			float dot = Vector3.Dot(from, to);
			if(dot < -0.999999f) {
				Vector3 axis = Vector3.Cross(Vector3.right, from);
				if(axis.sqrMagnitude < 1e-6f) {
					axis = Vector3.Cross(Vector3.up, from);
				}
				return AngleAxis(180.0f, axis);
			}
			Vector3 c = Vector3.Cross(from, to);
			Quaternion q = new Quaternion(c.x, c.y, c.z, 1.0f + dot);
			float m = (float)Math.Sqrt(Dot(q, q));
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public static Quaternion LookRotation(Vector3 forward) {
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			Vector3 f = forward.normalized;
			if(f.sqrMagnitude < 1e-10f) {
				return identity;
			}
			Vector3 r = Vector3.Cross(upwards, f).normalized;
			if(r.sqrMagnitude < 1e-10f) {
				return FromToRotation(Vector3.forward, f);
			}
			Vector3 u = Vector3.Cross(f, r);
			float trace = r.x + u.y + f.z;
			Quaternion q;
			if(trace > 0) {
				float s = (float)Math.Sqrt(trace + 1.0f) * 2.0f;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			}
			else if(r.x > u.y && r.x > f.z) {
				float s = (float)Math.Sqrt(1.0f + r.x - u.y - f.z) * 2.0f;
				q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			else if(u.y > f.z) {
				float s = (float)Math.Sqrt(1.0f + u.y - r.x - f.z) * 2.0f;
				q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			else {
				float s = (float)Math.Sqrt(1.0f + f.z - r.x - u.y) * 2.0f;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
			}
			return q;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2.0f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }

		public static Color Lerp(Color a, Color b, float t) {
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }
		public static Color operator +(Color c, Color d) { return new Color(c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a); }
		public static Color operator -(Color c, Color d) { return new Color(c.r - d.r, c.g - d.g, c.b - d.b, c.a - d.a); }
	}

	public struct Rect {
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180.0f;
		public const float Rad2Deg = 180.0f / PI;

		public static bool Approximately(float a, float b) {
			return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
		}

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Exp(float p) { return (float)Math.Exp(p); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Clamp(float value, float min, float max) {
			return value < min ? min : value > max ? max : value;
		}

		public static float Clamp01(float value) {
			return Clamp(value, 0.0f, 1.0f);
		}

		public static float Lerp(float a, float b, float t) {
			return a + (b - a) * Clamp01(t);
		}

		public static float Repeat(float t, float length) {
			// This stub does not clamp the result to the range 0 to length, unlike Unity's Repeat,
			// which does.
			return t - Floor(t / length) * length;
		}
	}

	public static class Random {
		static System.Random generator = new System.Random();

		public static int seed {
			// Here the seed can only be written, while Unity's seed could also be read; the
			// numbers come from System.Random, so a given seed gives different sequences than in
			// Unity.
			set { generator = new System.Random(value); }
		}

		public static float value {
			get { return (float)generator.NextDouble(); }
		}

		// The int form leaves max out; the float form may return max.
		public static int Range(int min, int max) {
			return max <= min ? min : generator.Next(min, max);
		}

		public static float Range(float min, float max) {
			return min + value * (max - min);
		}
	}
}
