/*
 * Controls a hover ship. Initialize places it above the track at its start position, aligns it to
 * the track normal and shifts its centre of mass. Each frame, Update sleeps or wakes the rigidbody
 * to follow the level's gate and reads gamepad axes. It then sets a forward force from the thrust
 * and a speed-scaled yaw torque, torques the ship toward the track normal and pulls it toward a
 * fixed height above the raycast track surface. CreatePostProcess builds the ship's fading view
 * and keeps the level gate closed until that fade-in finishes.
 */
using System;
using UnityEngine;

public class Ship : MonoBehaviour
{
	private bool isInit;
	internal Level level;
	internal Track track;
	public bool isPlayerShip = true;
	public Camera shipCamera;
	public GameObject cameraContainer;
	public bool useGamepad = true;
	public int gamepadIndex;
	
	public float sensitivityTrust = 2f;
	public float sensitivityInverseTrust = 2f;
	
	public float trustMaximum = 10f;
	public float inverseTrustMaximum = 10f;
	internal float trustAmount;
	internal float invTrustAmount;
	internal float trustAmountNorm;
	internal float invTrustAmountNorm;
	internal float moveXAmount;
	internal float moveYAmount;
	internal float lookXAmount;
	internal float lookYAmount;
	private ConstantForce constantForce;
	public float turnRate = 200f;
	
	public float trackYAdjust = 10f;
	private Vector3 trackNormalRotation = new Vector3 ();
	
	private float rbPosY;
	
	public Vector3 centerOfMassAdjust = new Vector3 ();
	
	internal GameObject renderPostProcessObj;
	internal RenderPostProcess renderPostProcess;
	internal RenderPostProcess_Fade postFade;
	internal Vector3 startPosition = new Vector3 ();
	
	public void CreatePostProcess ()
	{
		CreatePostProcess (new Rect (0f, 0f, 1f, 1f));
	}			


	/// <summary>
	/// Instantiates the post-process prefab from Resources and points it at this ship's camera. It
	/// then parents it under one shared container, found by name or created on first use.
	/// </summary>
	public void CreatePostProcess (Rect ppRect)
	{		
		renderPostProcessObj = (GameObject)Instantiate (Resources.Load<GameObject> ("Rendering/RenderPostProcess"));
		renderPostProcess = renderPostProcessObj.GetComponent<RenderPostProcess> ();
		renderPostProcess.sourceRect = ppRect;
		
		renderPostProcess.sourceCamera = shipCamera;
		
		// Gameplay stays paused until this ship's fade-in raises FadeDone, whose handler reopens
		// the gate.
		level.enabled = false;
		
		postFade = renderPostProcess.gameObject.AddComponent<RenderPostProcess_Fade> ();
		postFade.FadeDone += new System.EventHandler (postFade_FadeDone);
		// Alpha starts at 0 so FadeIn runs the full fade from 0 to 1.
		postFade.alpha = 0f;
		postFade.FadeIn ();
		
		GameObject pcontainer = GameObject.Find ("_PostProcessContainer");
		if (pcontainer == null) {
			pcontainer = new GameObject ("_PostProcessContainer");
			pcontainer.layer = LayerMask.NameToLayer ("PPContainer");
			pcontainer.tag = "PPCont";
		}
		renderPostProcess.transform.parent = pcontainer.transform;
	}

	void postFade_FadeDone (object sender, System.EventArgs e)
	{
		level.enabled = true;
	}

	void ProcessInput ()
	{	
		if (!useGamepad)
			return;
		// Two-digit axis prefix: gamepadIndex 0 gives "G01", so the axes read are G01_M_X,
		// G01_L_Y, G01_T and so on.
		string axisPrefix = "G" + (gamepadIndex + 1).ToString ("00");
		moveXAmount = Input.GetAxis (axisPrefix + "_M_X") * -1f;
		moveYAmount = Input.GetAxis (axisPrefix + "_M_Y") * -1f;
		
		lookXAmount = Input.GetAxis (axisPrefix + "_L_X");
		lookYAmount = Input.GetAxis (axisPrefix + "_L_Y");
		
		// One trigger axis carries both directions: a value of 0.6 gives forward 0.6 and reverse
		// 0, while -0.4 gives forward 0 and reverse 0.4.
		float trVal = Input.GetAxis (axisPrefix + "_T");
		
		float forwardVal = 0f;
		if (trVal > 0f) {
			forwardVal = trVal;
			
		}
		float reverseVal = 0f;
		if (trVal < 0f) {
			reverseVal = trVal * -1f;
			
		}
		
		// Normalised thrust goes through Misc.TensionValue toward the trigger value with range
		// 0..1, the sensitivity and frame time, then through Misc.DeadValue with 0.001.
		// Multiplying by the maximum gives the force Update applies.
		trustAmountNorm = Misc.DeadValue (Misc.TensionValue (trustAmountNorm, forwardVal, 0f, 1f, sensitivityTrust, Time.deltaTime), 0.001f);
		invTrustAmountNorm = Misc.DeadValue (Misc.TensionValue (invTrustAmountNorm, reverseVal, 0f, 1f, sensitivityInverseTrust, Time.deltaTime), 0.001f);
		trustAmount = trustAmountNorm * trustMaximum;
		invTrustAmount = invTrustAmountNorm * inverseTrustMaximum;
	}

	public void Initialize ()
	{
		// Depends on Level.Curr being set; Level.Start assigns it before calling this.
		level = Level.Curr;
		track = level.track;
		if (!isPlayerShip) {
			this.shipCamera.gameObject.SetActive (false);
		}

		// Height comes from a downward raycast at the start position, and trackYAdjust lifts the
		// ship above the hit point.
		Vector3 ytr = track.trackBB.GetTrackPosition (startPosition);
		rbPosY = ytr.y + trackYAdjust;
		
		Vector3 defaultNormal = track.trackBB.trackNormal;
		
		Vector3 axis = Vector3.Cross (this.transform.up, defaultNormal);
		// Turns the rigidbody so its up axis matches the surface normal from that raycast.
		rigidbody.rotation = Quaternion.FromToRotation (transform.up, defaultNormal) * rigidbody.rotation;
		
		Level.Log (axis.ToString ("n3"));
		
		isInit = true;
		
		Vector3 defaultCenterOfMass = rigidbody.centerOfMass;
		defaultCenterOfMass += centerOfMassAdjust;
		rigidbody.centerOfMass = defaultCenterOfMass;
				
		rigidbody.position = new Vector3 (startPosition.x,
			                              ytr.y + trackYAdjust,
			                              startPosition.z);
		
		// Level.Start calls this before CreatePostProcess, so on that path postFade is still null
		// here.
		if (postFade != null)
			postFade.FadeIn ();

	}

	void Start ()
	{
		constantForce = GetComponent<ConstantForce> ();
		if (isPlayerShip) {
			shipCamera.aspect = (float)Screen.width / Screen.height;
		}

	}

	private bool levelEnabled;

	void Update ()
	{	
		if (!isInit)
			return;
		// Sleep and WakeUp run only when the gate changes, not every frame.
		if (levelEnabled != level.enabled) {
			levelEnabled = level.enabled;
			if (!levelEnabled) {
				rigidbody.Sleep ();
			} else {
				rigidbody.WakeUp();
			}
		}
		if (!level.enabled)
			return;
		ProcessInput ();

		// Net push along local z: forward thrust minus reverse thrust.
		constantForce.relativeForce = new Vector3 (0f, 0f, trustAmount - invTrustAmount);

		Vector3 trackPos = this.track.trackBB.GetTrackPosition (this.rigidbody.position);
		
		Vector3 defaultNormal = this.track.trackBB.trackNormal;
		
		Vector3 baseNormal = transform.up;
		
		// The target up vector turns toward the track normal by up to 3.5 radians per second. Its
		// cross product with the current up, scaled by 300, is the axis the correcting torque acts
		// around.
		Vector3 normal = Vector3.RotateTowards (baseNormal, defaultNormal, Time.deltaTime * 3.5f, 0.5f);
		
		Vector3 axis = Vector3.Cross (this.transform.up, normal);
		
		float velocity = rigidbody.velocity.magnitude;
		
		float velNorm = Misc.MapValue (velocity, 0f, 100f, 0f, 1f);
		
		axis *= 300f;
		
		// Speed is mapped from 0..100 onto 0..1, then the 0..0.3 part of that onto 0..1 and
		// limited to 0..1, so the yaw torque from steering is scaled down at low speed.
		float axisMod = Misc.LimitValue (Misc.MapValue (velNorm, 0f, 0.3f, 0f, 1f), 0f, 1);

		constantForce.relativeTorque = new Vector3 (0f, 
		                                            turnRate * -moveXAmount * axisMod, 
		                                            0f);
				
		// Correction components on x and z smaller than 2 are zeroed before the torque is applied;
		// y passes unchanged.
		if (Mathf.Abs (axis.x) < 2f) {
			axis.x = 0f;
		}
		if (Mathf.Abs (axis.z) < 2f) {
			axis.z = 0f;
		}
		rigidbody.AddTorque (axis);
		
		// Height error is taken against trackYAdjust above the surface, times 100. It is added as
		// local force and also written as vertical velocity; e.g. 0.5 below target gives 50.
		rbPosY = trackPos.y + trackYAdjust;
		float yforce = rbPosY - rigidbody.position.y;
		yforce *= 100f;
		if (Mathf.Abs (yforce) > 0.1f) {
			rigidbody.AddRelativeForce (0f, yforce, 0f);
			rigidbody.velocity = new Vector3 (rigidbody.velocity.x, yforce, rigidbody.velocity.z);
			
		} else if (!ySett) {
			ySett = true;
			rigidbody.useGravity = true;
		}
		
		
		if (isPlayerShip) {
			float maxz = 15f;
			// Camera container roll eases toward steering × 15 × normalised speed, limited to ±15
			// degrees, and a tenth of the roll is applied as yaw.
			camContZRot = Misc.TensionValue (camContZRot, moveXAmount * maxz * velNorm, -maxz, maxz, 1f, Time.deltaTime);
			cameraContainer.transform.localEulerAngles = new Vector3 (0f, camContZRot * 0.1f, camContZRot);
		}
	}

	private float camContZRot;
	bool ySett = false;
}
