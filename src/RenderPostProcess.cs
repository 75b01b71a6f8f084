/*
 * Sends a source camera's image into a render texture sized to a fraction of the screen. That
 * texture is shown on a plane that only the target camera sees, on its own layer, and the target
 * camera can optionally render into a second texture assigned to a material. Each instance claims
 * the next layer upward from 20 through a static counter, then sets isInit and raises Initialised.
 * Listeners attached after Start must check isInit themselves.
 */
using System;
using UnityEngine;

public class RenderPostProcess : MonoBehaviour
{
	internal bool isInit;
	internal static int layerIndex;
	public Camera sourceCamera;
	private RenderTexture sourceRenderTexture;
	public GameObject targetPlane;
	public Camera targetCamera;
	private RenderTexture targetRenderTexture;
	public Material renderTargetMaterial;
	public bool renderToTexture = true;
	public Rect sourceRect = new Rect (0f, 0f, 1f, 1f);

	internal event EventHandler Initialised;
	
	void Start ()
	{		
		// Texture size is the rect fraction of the screen, e.g. width 0.5 on a 1920-pixel screen
		// gives 960 pixels.
		int w = (int)(sourceRect.width * Screen.width);
		int h = (int)(sourceRect.height * Screen.height);
		
		float screenAspect = (float)Screen.width / Screen.height;
		
		sourceRenderTexture = new RenderTexture (w, h, 24);
		sourceRenderTexture.Create ();
		sourceCamera.targetTexture = sourceRenderTexture;
		sourceCamera.aspect = sourceRect.width / sourceRect.height;

		// Instances take layers 20, 21 and so on, and each source camera excludes its own plane's
		// layer so it never films its own output.
		int layerInd = 20 + layerIndex;
		sourceCamera.cullingMask &= ~(1 << layerInd);
		targetCamera.cullingMask = 1 << layerInd;
		
		targetPlane.gameObject.SetActive (true);
		targetPlane.layer = layerInd;
		// Replaces the aspect set above; a half-width rect on a 16:9 screen gives 0.5 / 1 × 1.78 ≈
		// 0.89.
		sourceCamera.aspect = sourceRect.width / sourceRect.height * screenAspect;
		targetPlane.transform.localScale = new Vector3 (sourceRect.width * screenAspect, sourceRect.height);
		targetPlane.transform.position = new Vector3 (sourceRect.x * 0.1f, sourceRect.y * 0.1f, 0f);
		targetPlane.renderer.material.mainTexture = sourceRenderTexture;
		
		if (renderToTexture) {
			targetRenderTexture = new RenderTexture (w, h, 24);
			targetRenderTexture.Create ();
			targetCamera.targetTexture = targetRenderTexture;
			if (renderTargetMaterial != null) {
				renderTargetMaterial.mainTexture = targetRenderTexture;
			
			}
		}
		layerIndex++;
		isInit = true;
		// Only handlers attached before this point are notified; later subscribers rely on isInit.
		if (Initialised != null) {
			Initialised (this, EventArgs.Empty);
			
		}
	
	}
	
	
	
	void Update ()
	{
		
	}
}
