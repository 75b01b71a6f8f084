/// <summary>
/// Static helpers for Unity math, formatting and serialization; the public constructor creates an
/// instance with no state. Interpolation and mapping turn a 0-to-1 position into a value between
/// two ends, and Vector2FactorX turns a point back into such a position. The tension and dead-zone
/// helpers shape values changed each frame. Other helpers pack vectors and quaternions into bytes
/// and format them as bracketed text.
/// </summary>
public sealed class Misc
{
	public Misc()
	{
	}

	public static float Vector2FactorX(UnityEngine.Vector2 p0, UnityEngine.Vector2 p1, UnityEngine.Vector2 pos)
	{
		// Example: p0.x = 2, p1.x = 6, pos.x = 3 gives 1 / 4 = 0.25; points outside the span are
		// clamped to 0 or 1. Equal x values divide by zero.
		float spanX = p1.x - p0.x;
		float result = (pos.x - p0.x) / spanX;
		return LimitValue(result, 0f, 1f);
	}

	/// <summary>
	/// Not clamped, so pos outside 0..1 extrapolates; v0 = 10, v1 = 20, pos = 0.5 gives 15, and pos
	/// = 2 gives 30.
	/// </summary>
	public static float Interpolate(float v0, float v1, float pos)
	{
		float diff = v1 - v0;
		diff *= pos;
		return diff + v0;
	}

	public static UnityEngine.Vector2 Interpolate(UnityEngine.Vector2 v0, UnityEngine.Vector2 v1, float pos)
	{
		UnityEngine.Vector2 result = new UnityEngine.Vector2(v1.x - v0.x, v1.y - v0.y);
		result.x *= pos;
		result.y *= pos;
		result.x += v0.x;
		result.y += v0.y;
		return result;
	}

	public static UnityEngine.Vector3 Interpolate(UnityEngine.Vector3 v0, UnityEngine.Vector3 v1, float pos)
	{
		UnityEngine.Vector3 result = new UnityEngine.Vector3(v1.x - v0.x, v1.y - v0.y, v1.z - v0.z);
		result.x *= pos;
		result.y *= pos;
		result.z *= pos;
		result.x += v0.x;
		result.y += v0.y;
		result.z += v0.z;
		return result;
	}

	public static int PhaseValue(int val, int len)
	{
		return val % len;
	}

	/// <summary>
	/// Checks obj itself before its ancestors and recurses up the transform chain, returning null
	/// once the root lacks the component.
	/// </summary>
	public static UnityEngine.GameObject FindParentWithComponent(UnityEngine.GameObject obj, System.Type compoType)
	{
		if (obj.GetComponent(compoType) != null)
		{
			return obj;
		}
		if (obj.transform.parent != null)
		{
			return FindParentWithComponent(obj.transform.parent.gameObject, compoType);
		}
		return null;
	}

	public static float PhaseValue(float val, float interval)
	{
		float result = val;
		// A value exactly equal to interval is returned unchanged rather than wrapped to 0.
		if (result > interval)
		{
			result = val % interval;
		}
		else if (result < 0f)
		{
			// The remainder keeps the sign of val, so adding interval brings it into range: val =
			// -1, interval = 4 gives 4 + (-1) = 3.
			result = interval + val % interval;
		}
		return result;
	}

	public static UnityEngine.Color InterpolateColor(float pos, UnityEngine.Color c1, UnityEngine.Color c2)
	{
		// Each channel is mapped separately and not clamped, so pos should stay in 0..1 to get a
		// color between c1 and c2.
		float r = MapValuePos(pos, c1.r, c2.r);
		float g = MapValuePos(pos, c1.g, c2.g);
		float b = MapValuePos(pos, c1.b, c2.b);
		float a = MapValuePos(pos, c1.a, c2.a);
		return new UnityEngine.Color(r, g, b, a);
	}

	public static float MapValuePos(float val, float outMin, float outMax)
	{
		return outMin + (outMax - outMin) * val;
	}

	public static float MapValue(float val, float inMin, float inMax, float outMin, float outMax)
	{
		float clamped = val;
		if (clamped < inMin)
		{
			clamped = inMin;
		}
		if (clamped > inMax)
		{
			clamped = inMax;
		}
		// Example: val = 15, input 10..20, output 0..100 gives factor 0.5 and result 50; val = 25
		// clamps to 20 and gives 100.
		float factor = (clamped - inMin) / (inMax - inMin);
		return outMin + (outMax - outMin) * factor;
	}

	public static UnityEngine.Quaternion QuaternionFromByteArray(byte[] data, int startIndex)
	{
		// Reads four 4-byte floats in x, y, z, w order, the layout QuaternionToByteArray writes,
		// so data needs 16 bytes from startIndex or BitConverter throws.
		return new UnityEngine.Quaternion(
			System.BitConverter.ToSingle(data, startIndex),
			System.BitConverter.ToSingle(data, startIndex + 4),
			System.BitConverter.ToSingle(data, startIndex + 8),
			System.BitConverter.ToSingle(data, startIndex + 12));
	}

	public static UnityEngine.Vector3 Vector3FromByteArray(byte[] data, int startIndex)
	{
		return new UnityEngine.Vector3(
			System.BitConverter.ToSingle(data, startIndex),
			System.BitConverter.ToSingle(data, startIndex + 4),
			System.BitConverter.ToSingle(data, startIndex + 8));
	}

	public static byte[] QuaternionToByteArray(UnityEngine.Quaternion quat)
	{
		System.Collections.Generic.List<byte> list = new System.Collections.Generic.List<byte>();
		// BitConverter uses the machine's byte order, so bytes only round-trip between machines
		// with the same endianness.
		list.AddRange(System.BitConverter.GetBytes(quat.x));
		list.AddRange(System.BitConverter.GetBytes(quat.y));
		list.AddRange(System.BitConverter.GetBytes(quat.z));
		list.AddRange(System.BitConverter.GetBytes(quat.w));
		return list.ToArray();
	}

	public static byte[] Vector3ToByteArray(UnityEngine.Vector3 vec)
	{
		System.Collections.Generic.List<byte> list = new System.Collections.Generic.List<byte>();
		list.AddRange(System.BitConverter.GetBytes(vec.x));
		list.AddRange(System.BitConverter.GetBytes(vec.y));
		list.AddRange(System.BitConverter.GetBytes(vec.z));
		return list.ToArray();
	}

	public static float Vector3Angle(UnityEngine.Vector3 from, UnityEngine.Vector3 to)
	{
		// Vector3.Angle is unsigned (0..180) and the dot is negative exactly when that angle
		// exceeds 90, so 120 becomes -120 while 60 stays 60.
		float angle = UnityEngine.Vector3.Angle(from, to);
		float dot = UnityEngine.Vector3.Dot(from, to);
		if (dot < 0f)
		{
			angle = -angle;
		}
		return angle;
	}

	public static string QuaternionToString(UnityEngine.Quaternion quat, int precision)
	{
		// The "n" format uses the current culture with group separators, so 1234.5 with precision
		// 2 can print as "1,234.50".
		string format = "n" + precision.ToString();
		return "[" + quat.x.ToString(format) + ", " + quat.y.ToString(format) + ", " + quat.z.ToString(format) + ", " + quat.w.ToString(format) + "]";
	}

	public static string QuaternionToString(UnityEngine.Quaternion quat)
	{
		return QuaternionToString(quat, 2);
	}

	public static string Vector3ToString(UnityEngine.Vector3 vec, int precision)
	{
		string format = "n" + precision.ToString();
		return "[" + vec.x.ToString(format) + ", " + vec.y.ToString(format) + ", " + vec.z.ToString(format) + "]";
	}

	public static string Vector3ToString(UnityEngine.Vector3 vec)
	{
		return Vector3ToString(vec, 2);
	}

	public static string Vector2ToString(UnityEngine.Vector2 vec, int precision)
	{
		string format = "n" + precision.ToString();
		return "[" + vec.x.ToString(format) + ", " + vec.y.ToString(format) + "]";
	}

	public static string Vector2ToString(UnityEngine.Vector2 vec)
	{
		return Vector2ToString(vec, 2);
	}

	public static UnityEngine.Vector3 TensionValue(UnityEngine.Vector3 curVal, UnityEngine.Vector3 wantedVal, float min, float max, float sens, float deltaTime)
	{
		return new UnityEngine.Vector3(
			TensionValue(curVal.x, wantedVal.x, min, max, sens, deltaTime),
			TensionValue(curVal.y, wantedVal.y, min, max, sens, deltaTime),
			TensionValue(curVal.z, wantedVal.z, min, max, sens, deltaTime));
	}

	public static UnityEngine.Vector2 TensionValue(UnityEngine.Vector2 curVal, UnityEngine.Vector2 wantedVal, float min, float max, float sens, float deltaTime)
	{
		return new UnityEngine.Vector2(
			TensionValue(curVal.x, wantedVal.x, min, max, sens, deltaTime),
			TensionValue(curVal.y, wantedVal.y, min, max, sens, deltaTime));
	}

	public static float DeadValue(float val, float below)
	{
		// Only values strictly inside (-below, below) become 0; with below = 0.1, 0.05 becomes 0
		// but -0.1 is kept.
		if (val > 0f && val < below)
		{
			val = 0f;
		}
		else if (val < 0f && val > -below)
		{
			val = 0f;
		}
		return val;
	}

	public static float TensionValue(float curVal, float wantedVal, float min, float max, float sens, float deltaTime)
	{
		// This early return skips the min/max clamp, so a curVal outside the limits that equals
		// wantedVal comes back unclamped.
		if (curVal == wantedVal)
		{
			return curVal;
		}
		float result = curVal;
		float diff = wantedVal - curVal;
		// Moves a fraction sens * deltaTime of the remaining gap: cur 0, wanted 10, sens 2,
		// deltaTime 0.1 gives 2.
		result += diff * sens * deltaTime;
		if (result < min)
		{
			result = min;
		}
		if (result > max)
		{
			result = max;
		}
		return result;
	}

	public static float ClampValue(float curVal, float wantedVal, float min, float max, float rangeMin, float rangeMax)
	{
		return curVal;
	}

	public static float LimitValue(float val, float min, float max)
	{
		// The min check runs first.
		if (val < min)
		{
			return min;
		}
		if (val > max)
		{
			return max;
		}
		return val;
	}
}
