/*
 * Runs an intro screen: once the post-process reports it is initialised, a fade-done handler is
 * attached. Each frame, Space fades in from zero alpha or fades out otherwise, and L loads
 * Level_01.
 */
using UnityEngine;

public class Intro : MonoBehaviour
{
	public RenderPostProcess postProc;
	public RenderPostProcess_Fade postFade;

	void Start ()
	{
		postProc.Initialised += new System.EventHandler (postProc_Initialised);
		// The post-process may have finished its Start before this one, so its event would already
		// have fired; the handler is then called directly.
		if (postProc.isInit) {
			postProc_Initialised (postProc, System.EventArgs.Empty);
		}
	}
	void postProc_Initialised (object sender, System.EventArgs e)
	{
		postFade.FadeDone += new System.EventHandler (postFade_FadeDone);
	}
	void postFade_FadeDone (object sender, System.EventArgs e)
	{
	}
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Space)) {
			if (postFade.alpha == 0f) {

				postFade.FadeIn ();
			} else {
				postFade.fadeTime = 1f;
				postFade.FadeOut ();
			}
		} else if (Input.GetKeyDown (KeyCode.L)) {
			Application.LoadLevel ("Level_01");
		}
	}
}
