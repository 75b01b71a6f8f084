/*
 * Fades the post-process plane by swapping its material for an alpha material loaded from
 * Resources, keeping the plane's texture, and writing _Alpha to it every frame. FadeIn and FadeOut
 * start a timed interpolation from the current alpha to 1 or 0. Update advances that interpolation
 * and raises FadeDone once, when the elapsed time passes fadeTime.
 */
using System;
using UnityEngine;

public class RenderPostProcess_Fade : MonoBehaviour
{
	public float alpha = 1f;
	private float prevAlpha = 1f;
	public float fadeTime = 1f;

	private RenderPostProcess rPost;
	private Material alphaMaterial;
	private bool isInit;
	internal bool fading;


	private float targetFadeAlpha;
	private float startFadeAlpha = 1f;
	private float fadeStartTime;
	
	public event EventHandler FadeDone;
	void RaiseFadeDone(){
		if (FadeDone != null) {
			FadeDone(this, EventArgs.Empty);
		}
	}

	void Start ()
	{
		rPost = GetComponent<RenderPostProcess> ();

		// Assumes the RenderPostProcess on this object has a target plane with a renderer; the
		// alpha material takes over that plane's texture.
		alphaMaterial = Resources.Load<Material> ("Rendering/Materials/RenderTargetAlpha");
		
		Material baseMat = rPost.targetPlane.renderer.material;
		rPost.targetPlane.renderer.material = alphaMaterial;
		alphaMaterial.mainTexture = baseMat.mainTexture;


		alphaMaterial.SetFloat ("_Alpha", alpha);
		isInit = true;
		
		// If the post-process already initialised, its event has fired, so the handler is called
		// directly instead of subscribing.
		if (rPost.isInit) {
			rPost_Initialised(rPost, EventArgs.Empty);
		
		} else {
			rPost.Initialised += new EventHandler (rPost_Initialised);
		}
	}

	void rPost_Initialised (object sender, EventArgs e)
	{
		// A fade requested before initialisation restarts its clock here, so fadeTime counts from
		// initialisation.
		if (fading) {
			alpha = startFadeAlpha;
			fadeStartTime = Time.time;
		}
	}

	void Update ()
	{
		if (!isInit)
			return;

		if (fading) {
			float elapsed = Time.time - fadeStartTime;
			float alphaFadeTime = elapsed / fadeTime;
			// On the last step the factor is clamped to 1 so alpha lands on the target; with
			// fadeTime 1 and elapsed 1.2 it uses 1, not 1.2.
			if (elapsed > fadeTime) {
				alphaFadeTime = 1f;
				fading = false;
				RaiseFadeDone ();
			}
			alpha = Misc.Interpolate (startFadeAlpha, targetFadeAlpha, alphaFadeTime);
		}

		// Written every frame, even when not fading, so direct changes to alpha show immediately.
		rPost.targetPlane.renderer.material.SetFloat ("_Alpha", alpha);
	}

	public void FadeIn ()
	{
		targetFadeAlpha = 1f;
		startFadeAlpha = alpha;
		fadeStartTime = Time.time;
		fading = true;
	}

	public void FadeOut ()
	{
		targetFadeAlpha = 0f;
		startFadeAlpha = alpha;
		fadeStartTime = Time.time;
		fading = true;
	}


}
