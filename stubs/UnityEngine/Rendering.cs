// Plain stand-in for the Unity engine's rendering types: plain data, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float aspect;
		public RenderTexture targetTexture;
		public int cullingMask = -1;
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class Material : Object
	{
		public Texture mainTexture;
		Dictionary<string, float> floats = new Dictionary<string, float> ();

		public void SetFloat (string name, float value)
		{
			floats [name] = value;
		}
	}

	public class Texture : Object
	{
	}

	public class RenderTexture : Texture
	{
		public int width;
		public int height;

		/// <summary>
		/// The depth argument is ignored here, unlike Unity, which keeps it as the texture's depth.
		/// </summary>
		public RenderTexture (int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public bool Create ()
		{
			// Always true and allocates nothing, unlike Unity, which creates the texture on the
			// GPU and reports whether that worked.
			return true;
		}
	}

	public class GUIStyle
	{
	}
}
