// Does the engine's part for the game: builds its scenes in code, serves its prefab and placeholder
// material through Resources, and runs frames from standard input, one line a step.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Player
{
	const float frameTime = 1f / 60f;
	static readonly Vector3[] startPositions = {
		new Vector3 (5f, 0f, 20f), new Vector3 (-5f, 0f, 20f), new Vector3 (0f, 0f, 40f)
	};

	static void Main ()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Start ();
		string line;
		while (!Engine.quit && (line = Console.ReadLine ()) != null) {
			Step (line);
			Console.WriteLine (Report ());
		}
	}

	/// <summary>
	/// Registers the assets and scenes, and loads the Intro.
	/// </summary>
	public static void Start ()
	{
		Engine.Reset ();
		GameObject prefab = new GameObject ("RenderPostProcess");
		RenderPostProcess postProc = prefab.AddComponent<RenderPostProcess> ();
		postProc.targetPlane = Child ("TargetPlane", prefab);
		postProc.targetPlane.AddComponent<Renderer> ().material = new Material ();
		postProc.targetPlane.SetActive (false);
		postProc.targetCamera = Child ("TargetCamera", prefab).AddComponent<Camera> ();
		Engine.AddAsset ("Rendering/RenderPostProcess", prefab);
		Engine.AddAsset ("Rendering/Materials/RenderTargetAlpha", new Material ());
		Engine.AddLevel ("Intro", BuildIntro);
		Engine.AddLevel ("Level_01", BuildLevel);
		Engine.LoadLevel ("Intro");
	}

	/// <summary>
	/// A key name is pressed in the step's first frame, NAME=VALUE sets an axis and a whole number
	/// is the step's count of frames.
	/// </summary>
	public static void Step (string line)
	{
		int frames = 1;
		foreach (string word in line.Split ((char[])null, StringSplitOptions.RemoveEmptyEntries)) {
			string[] axis = word.Split ('=');
			float value;
			int count;
			KeyCode key;
			if (axis.Length == 2 && float.TryParse (axis [1], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
				Engine.SetAxis (axis [0], value);
			} else if (int.TryParse (word, out count)) {
				frames = count;
			} else if (Enum.TryParse (word, out key)) {
				Engine.Press (key);
			} else {
				Console.Error.WriteLine ("Can't read: " + word);
			}
		}
		for (int i = 0; i < frames && !Engine.quit; i++) {
			Engine.Frame (frameTime);
		}
	}

	static string Report ()
	{
		string report = Time.time.ToString ("F2") + " " + Application.loadedLevelName;
		foreach (RenderPostProcess_Fade fade in Object.FindObjectsOfType<RenderPostProcess_Fade> ()) {
			report += " view " + fade.alpha.ToString ("F2");
		}
		foreach (Ship ship in Object.FindObjectsOfType<Ship> ()) {
			report += " | " + ship.gameObject.name + " " + ship.transform.position.ToString ("F1") + " speed " + ship.rigidbody.velocity.magnitude.ToString ("F1") + " roll " + ship.cameraContainer.transform.localEulerAngles.z.ToString ("F2");
		}
		return report;
	}

	static GameObject Child (string name, GameObject parent)
	{
		GameObject child = new GameObject (name);
		child.transform.parent = parent.transform;
		return child;
	}

	static void BuildIntro ()
	{
		Camera camera = new GameObject ("Camera").AddComponent<Camera> ();
		GameObject view = (GameObject)Object.Instantiate (Resources.Load<GameObject> ("Rendering/RenderPostProcess"));
		view.GetComponent<RenderPostProcess> ().sourceCamera = camera;
		Intro intro = new GameObject ("Intro").AddComponent<Intro> ();
		intro.postProc = view.GetComponent<RenderPostProcess> ();
		intro.postFade = view.AddComponent<RenderPostProcess_Fade> ();
	}

	static void BuildLevel ()
	{
		Track track = new GameObject ("Track").AddComponent<Track> ();
		track.trackMesh = new GameObject ("TrackMesh");
		track.trackMesh.layer = LayerMask.NameToLayer ("Track");
		track.trackMesh.AddComponent<MeshFilter> ().mesh = Strip ();
		track.trackMesh.AddComponent<MeshCollider> ();
		GameObject ships = new GameObject ("Ships");
		GameObject starts = new GameObject ("StartPositions");
		for (int i = 0; i < startPositions.Length; i++) {
			Ship ship = Child ("Ship" + (i + 1), ships).AddComponent<Ship> ();
			ship.gameObject.AddComponent<Rigidbody> ().useGravity = false;
			ship.gameObject.AddComponent<ConstantForce> ();
			ship.cameraContainer = Child ("CameraContainer", ship.gameObject);
			ship.shipCamera = Child ("Camera", ship.cameraContainer).AddComponent<Camera> ();
			ship.gamepadIndex = i;
			// The first two are players 1 and 2; the third is driven by no gamepad.
			ship.isPlayerShip = ship.useGamepad = i < 2;
			Child ("Start" + (i + 1), starts).transform.position = startPositions [i];
		}
		Level level = new GameObject ("Level").AddComponent<Level> ();
		level.track = track;
		level.skyboxMaterial = new Material ();
		level.shipsObject = ships;
		level.startPositionsObject = starts;
	}

	/// <summary>
	/// A straight strip 20 wide and 200 long rising toward +z. One edge runs forward and the other
	/// back, then the first vertex comes again, so vertex i faces vertex count - i - 2, as
	/// TrackBB.GetFSIndex expects.
	/// </summary>
	static Mesh Strip ()
	{
		const int rows = 21;
		Vector3[] vertices = new Vector3[rows * 2 + 1];
		List<int> triangles = new List<int> ();
		for (int r = 0; r < rows; r++) {
			vertices [r] = new Vector3 (10f, r * 2f, r * 10f);
			vertices [rows * 2 - 1 - r] = new Vector3 (-10f, r * 2f, r * 10f);
			if (r > 0) {
				triangles.AddRange (new int[] { r - 1, r, rows * 2 - r, r, rows * 2 - 1 - r, rows * 2 - r });
			}
		}
		vertices [rows * 2] = vertices [0];
		Mesh mesh = new Mesh ();
		mesh.vertices = vertices;
		mesh.triangles = triangles.ToArray ();
		return mesh;
	}
}
