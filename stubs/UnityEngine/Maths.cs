// Plain stand-in for the Unity engine: its maths types, with the members that the game's scripts call.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static float Distance (Vector2 a, Vector2 b)
		{
			return new Vector3 (a.x - b.x, a.y - b.y).magnitude;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y) : this (x, y, 0f)
		{
		}

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude {
			get { return (float)Math.Sqrt (Dot (this, this)); }
		}

		public static Vector3 operator + (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d)
		{
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		public static float Dot (Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		/// <summary>
		/// The angle between the two directions, in degrees.
		/// </summary>
		public static float Angle (Vector3 from, Vector3 to)
		{
			double cos = Dot (from, to) / (from.magnitude * to.magnitude);
			return (float)(Math.Acos (Math.Clamp (cos, -1.0, 1.0)) * 180.0 / Math.PI);
		}

		/// <summary>
		/// Turns current toward target by at most maxRadiansDelta, and moves its length toward
		/// target's by at most maxMagnitudeDelta.
		/// </summary>
		public static Vector3 RotateTowards (Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float length = current.magnitude + Math.Clamp (target.magnitude - current.magnitude, -maxMagnitudeDelta, maxMagnitudeDelta);
			Vector3 from = current * (1f / current.magnitude);
			Vector3 to = target * (1f / target.magnitude);
			float angle = Angle (from, to) * (float)Math.PI / 180f;
			if (angle <= maxRadiansDelta) {
				return to * length;
			}
			// The unit direction at right angles to from, in the plane of from and to.
			Vector3 side = to - from * Dot (from, to);
			side = side * (1f / side.magnitude);
			return (from * (float)Math.Cos (maxRadiansDelta) + side * (float)Math.Sin (maxRadiansDelta)) * length;
		}

		public string ToString (string format)
		{
			return "(" + x.ToString (format) + ", " + y.ToString (format) + ", " + z.ToString (format) + ")";
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>
		/// The shortest turn from one direction to the other: the axis is their cross product, and the
		/// half angle comes from adding their lengths' product to w.
		/// </summary>
		public static Quaternion FromToRotation (Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 axis = Vector3.Cross (fromDirection, toDirection);
			float w = fromDirection.magnitude * toDirection.magnitude + Vector3.Dot (fromDirection, toDirection);
			float length = (float)Math.Sqrt (Vector3.Dot (axis, axis) + w * w);
			return new Quaternion (axis.x / length, axis.y / length, axis.z / length, w / length);
		}

		/// <summary>
		/// The turn by rhs, then by lhs.
		/// </summary>
		public static Quaternion operator * (Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion (lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator * (Quaternion rotation, Vector3 point)
		{
			Vector3 axis = new Vector3 (rotation.x, rotation.y, rotation.z);
			Vector3 t = Vector3.Cross (axis, point) * 2f;
			return point + t * rotation.w + Vector3.Cross (axis, t);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b) : this (r, g, b, 1f)
		{
		}

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMax {
			get { return x + width; }
		}

		public float yMax {
			get { return y + height; }
		}

		/// <summary>
		/// Includes the min edges and excludes the max ones.
		/// </summary>
		public bool Contains (Vector2 point)
		{
			return point.x >= x && point.x < xMax && point.y >= y && point.y < yMax;
		}
	}

	public static class Mathf
	{
		public static float Abs (float f)
		{
			return Math.Abs (f);
		}

		public static float Atan2 (float y, float x)
		{
			return (float)Math.Atan2 (y, x);
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray (Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction * (1f / direction.magnitude);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
	}
}
