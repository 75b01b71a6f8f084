// Plain stand-in for the Unity engine's physics: rays against mesh colliders, and bodies of mass 1
// moved by their forces; turning by torque is not simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		/// <summary>
		/// Tests the ray against the triangles of each active mesh collider on a layer in the mask,
		/// giving the nearest hit's point and the face normal turned against the ray.
		/// </summary>
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit ();
			float nearest = maxDistance;
			bool hit = false;
			foreach (GameObject gameObject in Engine.objects) {
				if (gameObject.GetComponent<MeshCollider> () == null || !gameObject.activeInHierarchy || (layerMask & 1 << gameObject.layer) == 0) {
					continue;
				}
				Mesh mesh = gameObject.GetComponent<MeshFilter> ().mesh;
				for (int i = 0; i + 2 < mesh.triangles.Length; i += 3) {
					Vector3 a = gameObject.transform.TransformPoint (mesh.vertices [mesh.triangles [i]]);
					Vector3 e1 = gameObject.transform.TransformPoint (mesh.vertices [mesh.triangles [i + 1]]) - a;
					Vector3 e2 = gameObject.transform.TransformPoint (mesh.vertices [mesh.triangles [i + 2]]) - a;
					// The hit in the triangle's own coordinates u and v, t along the ray.
					Vector3 p = Vector3.Cross (ray.direction, e2);
					float det = Vector3.Dot (e1, p);
					if (Math.Abs (det) < 1e-9f) {
						continue;
					}
					Vector3 s = ray.origin - a;
					Vector3 q = Vector3.Cross (s, e1);
					float u = Vector3.Dot (s, p) / det;
					float v = Vector3.Dot (ray.direction, q) / det;
					float t = Vector3.Dot (e2, q) / det;
					if (u < 0f || v < 0f || u + v > 1f || t < 0f || t > nearest) {
						continue;
					}
					Vector3 normal = Vector3.Cross (e1, e2);
					if (Vector3.Dot (normal, ray.direction) > 0f) {
						normal = normal * -1f;
					}
					nearest = t;
					hit = true;
					hitInfo.point = ray.origin + ray.direction * t;
					hitInfo.normal = normal * (1f / normal.magnitude);
				}
			}
			return hit;
		}
	}

	public struct LayerMask
	{
		static Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }
		};

		/// <summary>
		/// A new name takes the next free user layer, from 8.
		/// </summary>
		public static int NameToLayer (string layerName)
		{
			int layer;
			if (!layers.TryGetValue (layerName, out layer)) {
				layer = layers.Count + 4;
				layers [layerName] = layer;
			}
			return layer;
		}
	}

	public class Rigidbody : Component
	{
		static readonly Vector3 gravity = new Vector3 (0f, -9.81f, 0f);
		public Vector3 velocity;
		public Vector3 centerOfMass;
		public bool useGravity = true;
		bool sleeping;
		Vector3 force;

		public Vector3 position {
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation {
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void Sleep ()
		{
			sleeping = true;
		}

		public void WakeUp ()
		{
			sleeping = false;
		}

		public void AddTorque (Vector3 torque)
		{
		}

		public void AddRelativeForce (float x, float y, float z)
		{
			force += rotation * new Vector3 (x, y, z);
		}

		/// <summary>
		/// With mass 1 the frame's force is the acceleration.
		/// </summary>
		internal void Step (float deltaTime)
		{
			if (!sleeping) {
				ConstantForce constant = GetComponent<ConstantForce> ();
				if (constant != null) {
					force += rotation * constant.relativeForce;
				}
				if (useGravity) {
					force += gravity;
				}
				velocity += force * deltaTime;
				position += velocity * deltaTime;
			}
			force = new Vector3 ();
		}
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 relativeForce;
		public Vector3 relativeTorque;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class MeshCollider : Component
	{
	}
}
