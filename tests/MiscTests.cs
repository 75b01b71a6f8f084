/*
 * Checks Misc helpers on known inputs: clamping and wrapping arithmetic, byte encodings read back
 * at an offset, fixed-format text for vectors, and the search for an ancestor with a component.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class MiscTests
{
	[Fact]
	public void ValueMaths ()
	{
		// MapValue clamps its input to the in range first.
		Assert.Equal (25f, Misc.MapValue (2.5f, 0f, 10f, 0f, 100f));
		// 15 is clamped to 10 before mapping, giving the top of the out range, 100.
		Assert.Equal (100f, Misc.MapValue (15f, 0f, 10f, 0f, 100f));
		// TensionValue moves a share of the gap and clamps; an exact match returns unclamped.
		Assert.Equal (2f, Misc.TensionValue (0f, 10f, 0f, 10f, 2f, 0.1f), 5);
		Assert.Equal (1f, Misc.TensionValue (0f, 10f, 0f, 1f, 2f, 0.1f));
		Assert.Equal (5f, Misc.TensionValue (5f, 5f, 0f, 1f, 2f, 0.1f));
		// Magnitudes below the dead band become 0; a value exactly at the band is kept.
		Assert.Equal (0f, Misc.DeadValue (-0.0005f, 0.001f));
		Assert.Equal (0.001f, Misc.DeadValue (0.001f, 0.001f));
		Assert.Equal (0f, Misc.LimitValue (-1f, 0f, 1f));
		Assert.Equal (1f, Misc.LimitValue (2f, 0f, 1f));
		// Gives 0 + 0.6 * (0.5 - 0) = 0.3.
		Assert.Equal (0.3f, Misc.Interpolate (0.6f, 0f, 0.5f), 5);
		// Float values wrap into the range up to 4: -1 gives 3, 9 gives 1 and 4 stays 4.
		Assert.Equal (3f, Misc.PhaseValue (-1f, 4f));
		Assert.Equal (1f, Misc.PhaseValue (9f, 4f));
		Assert.Equal (4f, Misc.PhaseValue (4f, 4f));
		Assert.Equal (-1, Misc.PhaseValue (-5, 4));
	}

	[Fact]
	public void ByteConversionsRoundTrip ()
	{
		Vector3 v = new Vector3 (1.5f, -2f, 3.25f);
		Quaternion q = new Quaternion (0.1f, -0.2f, 0.3f, 0.9f);
		// The leading byte shifts the data; a Vector3 takes three 4-byte floats, so the quaternion
		// starts at 1 + 12 = 13.
		byte[] data = new byte[] { 7 }.Concat (Misc.Vector3ToByteArray (v)).Concat (Misc.QuaternionToByteArray (q)).ToArray ();
		Assert.Equal (v, Misc.Vector3FromByteArray (data, 1));
		Assert.Equal (q, Misc.QuaternionFromByteArray (data, 13));
	}

	[Fact]
	public void TextForms ()
	{
		// Fixed to the invariant culture so groups use "," and decimals use "."; two decimals
		// unless a count is passed, as the quaternion's 1 is.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Assert.Equal ("[1,234.50, -2.00, 0.00]", Misc.Vector3ToString (new Vector3 (1234.5f, -2f, 0f)));
		Assert.Equal ("[0.1, -0.2, 0.3, 0.9]", Misc.QuaternionToString (new Quaternion (0.1f, -0.2f, 0.3f, 0.9f), 1));
		Assert.Equal ("[1.00, 2.00]", Misc.Vector2ToString (new Vector2 (1f, 2f)));
	}

	[Fact]
	public void FindParentWithComponentWalksUpTheTree ()
	{
		GameObject root = new GameObject ("Root");
		root.AddComponent<Camera> ();
		GameObject child = new GameObject ("Child");
		child.transform.parent = root.transform;
		child.AddComponent<Renderer> ();
		GameObject leaf = new GameObject ("Leaf");
		leaf.transform.parent = child.transform;
		// The search starts at the object itself, as child finds its own Renderer, then climbs
		// parents and gives null when none has the component.
		Assert.Same (root, Misc.FindParentWithComponent (leaf, typeof (Camera)));
		Assert.Same (child, Misc.FindParentWithComponent (child, typeof (Renderer)));
		Assert.Null (Misc.FindParentWithComponent (leaf, typeof (Rigidbody)));
	}
}
