/*
 * Sets up a race level at startup. It registers itself as the static current level, applies the
 * skybox and ambient light, and pairs each child ship with the start position at the same child
 * index before initialising it. The first two player ships get a post-process view, full screen
 * for one or two half-width views for two. Escape fades those views out, and the application quits
 * once no fade is still running.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Level : MonoBehaviour
{
	/// <summary>
	/// Gameplay gate read by every Ship each frame; Ship.CreatePostProcess clears it and the ship's
	/// fade-in completion sets it again.
	/// </summary>
	internal bool enabled;
	public static Level Curr;
	public bool enableRenderToTexture = true;
	public Material skyboxMaterial;
	public Color ambientColor = new Color (0.3f, 0.3f, 0.3f);
	List<Ship> ships = new List<Ship> ();
	List<Vector3> startPositions = new List<Vector3> ();
	public Track track;
	public GameObject shipsObject;
	public GameObject startPositionsObject;
	
	private Ship player1Ship;
	private Ship player2Ship;
	
	public static void Log (string msg)
	{
		Debug.Log (msg);
	}

	public static void LogErr (string msg)
	{
		Debug.LogError (msg);
	}
	void Start ()
	{
		Curr = this;
		
		RenderSettings.skybox = skyboxMaterial;
		RenderSettings.ambientLight = ambientColor;
	
		foreach (Transform tr in startPositionsObject.transform) {
			startPositions.Add (tr.transform.position);
		}
		int shipInd = 0;
		foreach (Transform tr in shipsObject.transform) {
			Ship ship = tr.gameObject.GetComponent<Ship> ();
			ships.Add (ship);
	
			// Ship child i takes start position child i, so there must be at least as many start
			// positions as ships or the list index throws.
			ship.startPosition = startPositions [shipInd];
			shipInd++;
	
			ship.Initialize ();
	
			if (ship.isPlayerShip && player1Ship == null) {
				player1Ship = ship;
			} else if (ship.isPlayerShip && player2Ship == null) {
				player2Ship = ship;
			}
		}

		if (enableRenderToTexture) {
			if (player1Ship != null && player2Ship == null) {
				player1Ship.CreatePostProcess ();
			} else if (player1Ship != null && player2Ship != null) {

				// Each view is half the screen width. The rect x of 0.5 and -0.5 only shifts each
				// target plane, by 0.05 and -0.05 units, because texture size uses only width and
				// height.
				player1Ship.CreatePostProcess (new Rect (0.5f, 0f, 0.5f, 1f));
				player2Ship.CreatePostProcess (new Rect (-0.5f, 0f, 0.5f, 1f));
			}
		} else {
			// Without post-processing no fade-in will ever set the gate, so gameplay is enabled
			// directly.
			enabled = true;
		}
	}
	void Update ()
	{
		if (!enabled)
			return;
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// Cleared first so Escape is handled only once and the ships freeze while the fade-out
			// runs.
			enabled = false;
			if (player1Ship != null) {
				player1Ship.postFade.FadeDone += new System.EventHandler (postFade_FadeDone);
				player1Ship.postFade.FadeOut ();
			}
			if (player2Ship != null) {
				player2Ship.postFade.FadeDone += new System.EventHandler (postFade_FadeDone);
				player2Ship.postFade.FadeOut ();
			}
		}
	}
	void postFade_FadeDone (object sender, System.EventArgs e)
	{
		Level.Log ("Fade Done...");
		// Both ships share this handler; quitting waits until neither view is still fading.
		bool fade = false;
		if (player1Ship != null) {
			fade |= player1Ship.postFade.fading;
		}
		if (player2Ship != null) {
			fade |= player2Ship.postFade.fading;
		}
		if (!fade) {
			Log("Exit App...");
			Application.Quit ();
		}
	}
}
