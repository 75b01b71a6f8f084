/*
 * Each test resets the shared static engine with Player.Start and advances it with Player.Step
 * scripts, in which a trailing number is the count of frames run. The tests then find the intro,
 * ships and track by object name and check fades, post-process layers, split views, ship physics
 * and the track quadtree. Step counts are chosen to land before or after a transition, so the
 * order of steps within a test matters.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Plays the player's scenes through the engine's frames, as the game joins them.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Builds the object name from the number, so ShipNo (2) looks up "Ship2"; only valid once a
	/// level holding that ship is loaded.
	/// </summary>
	static Ship ShipNo (int number)
	{
		return GameObject.Find ("Ship" + number).GetComponent<Ship> ();
	}

	/// <summary>
	/// Reads the fade held by the Intro component, so it only works while the intro scene is
	/// loaded.
	/// </summary>
	static RenderPostProcess_Fade IntroFade ()
	{
		return GameObject.Find ("Intro").GetComponent<Intro> ().postFade;
	}

	/// <summary>
	/// Level_01 with both views faded in and the level enabled.
	/// </summary>
	static void StartLevel ()
	{
		Player.Start ();
		Player.Step ("L");
		// The level turns enabled between 59 and 64 frames after loading (see
		// LevelStartsShipsOnTheTrackWithSplitViews), so 70 frames leave it running.
		Player.Step ("70");
	}

	[Fact]
	public void IntroFadesOutAndInThenLoadsTheLevel ()
	{
		Player.Start ();
		// The fade is partway after 55 frames, at 0 ten frames later, and back at 1 after a second
		// Space and 65 frames.
		Player.Step ("Space 55");
		Assert.True (IntroFade ().alpha > 0f);
		Player.Step ("10");
		Assert.Equal (0f, IntroFade ().alpha);
		Player.Step ("Space 65");
		Assert.Equal (1f, IntroFade ().alpha);
		Player.Step ("L");
		Assert.Equal ("Level_01", Application.loadedLevelName);
		Assert.NotNull (GameObject.Find ("Level"));
	}

	[Fact]
	public void PostProcessInitialisesOnceOnItsOwnLayer ()
	{
		Player.Start ();
		RenderPostProcess postProc = GameObject.Find ("Intro").GetComponent<Intro> ().postProc;
		int early = 0, late = 0;
		// The early handler is added before the first frame and the late one after it; only early
		// counts, so Initialised fires once, on the first frame.
		postProc.Initialised += (sender, e) => early++;
		Player.Step ("10");
		postProc.Initialised += (sender, e) => late++;
		Player.Step ("10");
		Assert.Equal (1, early);
		Assert.Equal (0, late);
		Assert.True (postProc.isInit);
		Assert.Equal (1920, postProc.sourceCamera.targetTexture.width);
		Assert.Equal (1080, postProc.sourceCamera.targetTexture.height);
		int layer = postProc.targetPlane.layer;
		// The target camera draws only the plane's layer and the source camera leaves that layer
		// out, so the plane is never drawn into its own source texture.
		Assert.Equal (1 << layer, postProc.targetCamera.cullingMask);
		Assert.Equal (0, postProc.sourceCamera.cullingMask & 1 << layer);
		Player.Step ("L");
		Player.Step ("1");
		// Each later post process takes the next layer up, so ship 1 is at layer + 1 and ship 2 at
		// layer + 2.
		Assert.Equal (layer + 1, ShipNo (1).renderPostProcess.targetPlane.layer);
		Assert.Equal (layer + 2, ShipNo (2).renderPostProcess.targetPlane.layer);
	}

	[Fact]
	public void FadeIsDoneOnceAndReversesFromItsCurrentAlpha ()
	{
		Player.Start ();
		RenderPostProcess_Fade fade = IntroFade ();
		int done = 0;
		fade.FadeDone += (sender, e) => done++;
		Player.Step ("Space 31");
		float alpha = fade.alpha;
		fade.FadeIn ();
		// FadeIn starts from the current alpha, so one frame moves it by at most 0.02 instead of
		// jumping.
		Player.Step ("1");
		Assert.InRange (fade.alpha, alpha, alpha + 0.02f);
		Player.Step ("57");
		Assert.Equal (0, done);
		// FadeDone fires between frames 58 and 61 after the reversal, then stays at one for the
		// next 30 frames.
		Player.Step ("3");
		Assert.Equal (1, done);
		Assert.Equal (1f, fade.alpha);
		Player.Step ("30");
		Assert.Equal (1, done);
	}

	[Fact]
	public void LevelStartsShipsOnTheTrackWithSplitViews ()
	{
		Player.Start ();
		Player.Step ("L");
		// Ship 3 starts heading +x; the tilt to the track normal keeps that heading.
		ShipNo (3).rigidbody.rotation = Quaternion.FromToRotation (new Vector3 (0f, 0f, 1f), new Vector3 (1f, 0f, 0f));
		// The rotation is set before the level's first frame, so the placement on the track starts
		// from it.
		Player.Step ("1");
		Ship one = ShipNo (1), two = ShipNo (2), three = ShipNo (3);
		Assert.Equal (1f, (three.rigidbody.rotation * new Vector3 (0f, 0f, 1f)).x, 4);
		Assert.Equal (three.track.trackBB.trackNormal.z, three.transform.up.z, 4);
		// The start (5, 0, 20) is over track height 4.
		Assert.Equal (new Vector3 (5f, 4f + one.trackYAdjust, 20f), one.transform.position);
		// Two player ships split the 1920 wide screen into two 960 wide halves, and their planes
		// sit at x = 0.05 and -0.05.
		Assert.Equal (960, one.shipCamera.targetTexture.width);
		Assert.Equal (1080, two.shipCamera.targetTexture.height);
		Assert.Equal (0.05f, one.renderPostProcess.targetPlane.transform.position.x, 5);
		Assert.Equal (-0.05f, two.renderPostProcess.targetPlane.transform.position.x, 5);
		// Ship 3's camera is absent from the cameras found in the scene.
		Assert.DoesNotContain (three.shipCamera, Object.FindObjectsOfType<Camera> ());
		// 1 + 58 = 59 frames after loading the level is still disabled; by 64 it is enabled.
		Player.Step ("58");
		Assert.False (Level.Curr.enabled);
		Player.Step ("5");
		Assert.True (Level.Curr.enabled);
	}

	[Fact]
	public void OnePlayerShipGetsOneFullScreenView ()
	{
		Player.Start ();
		Player.Step ("L");
		// Cleared before the first frame, so only ship 1 gets a post process and its view spans
		// the full 1920 width.
		ShipNo (2).isPlayerShip = false;
		Player.Step ("1");
		Assert.Single (Object.FindObjectsOfType<RenderPostProcess> ());
		Assert.Equal (1920, ShipNo (1).shipCamera.targetTexture.width);
	}

	[Fact]
	public void ThrustDrivesPlayerOneOverTheRisingTrack ()
	{
		StartLevel ();
		Ship one = ShipNo (1), two = ShipNo (2);
		Vector3 twoAt = two.transform.position;
		Player.Step ("G01_T=1 120");
		Assert.True (one.rigidbody.velocity.z > 10f);
		Assert.True (one.transform.position.z > 30f);
		// Ship 2 gets no input, so it stays within 0.5 of where it started.
		Assert.InRange (two.transform.position.z, twoAt.z - 0.5f, twoAt.z + 0.5f);
		// The hover holds it trackYAdjust over the strip, which rises 0.2 a unit.
		Assert.InRange (one.transform.position.y - one.transform.position.z * 0.2f, one.trackYAdjust - 0.1f, one.trackYAdjust + 0.1f);
	}

	[Fact]
	public void ReverseThrustDrivesPlayerOneBackward ()
	{
		StartLevel ();
		Ship one = ShipNo (1);
		Player.Step ("G01_T=-1 60");
		float speed = one.rigidbody.velocity.z;
		Player.Step ("60");
		// After 120 frames of reverse input the force is within 5% of -inverseTrustMaximum.
		Assert.InRange (one.GetComponent<ConstantForce> ().relativeForce.z, -one.inverseTrustMaximum, -0.95f * one.inverseTrustMaximum);
		Assert.True (one.rigidbody.velocity.z < speed - 5f);
		Assert.True (one.transform.position.z < 15f);
	}

	[Fact]
	public void SteeringGrowsWithSpeedAndRollsTheCamera ()
	{
		StartLevel ();
		Ship one = ShipNo (1);
		ConstantForce force = one.GetComponent<ConstantForce> ();
		// Steering left turns toward -y and rolls the camera toward +z.
		Player.Step ("G01_M_X=-1");
		// At rest the torque is under 2% of turnRate; at speed it reaches turnRate * speed / 30
		// within 5%, so at speed 15 it is half turnRate.
		Assert.InRange (-force.relativeTorque.y, 0f, 0.02f * one.turnRate);
		Player.Step ("G01_T=1 120");
		float speed = one.rigidbody.velocity.magnitude;
		Assert.InRange (-force.relativeTorque.y, 0.95f * one.turnRate * speed / 30f, 1.05f * one.turnRate * speed / 30f);
		Vector3 angles = one.cameraContainer.transform.localEulerAngles;
		// The roll lies between 0.5 and 15 * speed / 100 degrees, and the yaw is always a tenth of
		// it.
		Assert.InRange (angles.z, 0.5f, 15f * speed / 100f);
		Assert.Equal (angles.z * 0.1f, angles.y, 5);
	}

	[Fact]
	public void EscapeFadesBothViewsOutThenQuits ()
	{
		Player.Start ();
		Player.Step ("L");
		// The first Escape comes right after loading, and 70 frames later view one is at alpha 1
		// with the engine still running.
		Player.Step ("Escape 70");
		Ship one = ShipNo (1), two = ShipNo (2);
		Assert.Equal (1f, one.postFade.alpha);
		Assert.False (Engine.quit);
		// A 2 second fade on ship two makes the quit wait for the slower view: after 70 frames one
		// is at 0 and two is not, and quit comes only once both reach 0.
		two.postFade.fadeTime = 2f;
		Player.Step ("Escape 70");
		Assert.Equal (0f, one.postFade.alpha);
		Assert.True (two.postFade.alpha > 0f);
		Assert.False (Engine.quit);
		Player.Step ("60");
		Assert.Equal (0f, two.postFade.alpha);
		Assert.True (Engine.quit);
	}

	[Fact]
	public void TrackQuadtreeHoldsItsVertices ()
	{
		StartLevel ();
		Track track = GameObject.Find ("Track").GetComponent<Track> ();
		TrackBB root = track.trackBB;
		// The root holds every vertex index, and AssertInside checks that each child's vertices
		// lie inside its bounds.
		Assert.Equal (track.trMeshVertices.Count, root.indices.Count);
		AssertInside (track, root);
		Vector3 point = new Vector3 (5f, 0f, 20f);
		// Without the vertex flag, Find returns the leaf at bspDepth that contains the point; a
		// point off the track gives null.
		TrackBB leaf = root.Find (point, false);
		Assert.Equal (track.bspDepth, leaf.depth);
		Assert.True (leaf.Contains (point));
		// No vertex lies in the quarters holding the point, so the root is the deepest with one.
		Assert.Same (root, root.Find (point, true));
		Assert.Null (root.Find (new Vector3 (50f, 0f, 20f), false));
		Assert.Equal (2, root.FindNearIndex (new Vector3 (9f, 0f, 21f)));
	}

	/// <summary>
	/// Recurses only through nodes with hasCh, checking all four quarters at each level.
	/// </summary>
	static void AssertInside (Track track, TrackBB node)
	{
		if (node.hasCh) {
			foreach (TrackBB child in new[] { node.cbbTopLeft, node.cbbTopRight, node.cbbBottLeft, node.cbbBottRight }) {
				Assert.All (child.indices, i => Assert.True (child.Contains (track.trMeshVertices [i])));
				AssertInside (track, child);
			}
		}
	}

	[Fact]
	public void TrackPositionsComeFromTheTrackSurface ()
	{
		StartLevel ();
		TrackBB trackBB = GameObject.Find ("Track").GetComponent<Track> ().trackBB;
		Vector3 under = trackBB.GetTrackPosition (new Vector3 (3f, 50f, 45f));
		// x and z are kept and y is the surface height: the strip rises 0.2 a unit, so z = 45
		// gives 9.
		Assert.Equal (new Vector3 (3f, 9f, 45f), under);
		// A point off the track returns the same vector as the previous query.
		Assert.Equal (under, trackBB.GetTrackPosition (new Vector3 (50f, 0f, 100f)));
		// Between rows 2 and 3, whose corners stand at heights 4 and 6.
		Assert.Equal (5f, trackBB.GetTrackPosition (new Vector3 (0f, 0f, 25f), 2).y, 4);
	}
}
