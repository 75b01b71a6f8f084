// Plain stand-in for the Unity engine: its object tree of game objects and their components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Copies a game object with its children and components; references inside the copied tree
		/// point at the copies.
		/// </summary>
		public static Object Instantiate (Object original)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object> ();
			// Only a game object can be copied here, and any other Object fails this cast. Unity,
			// by contrast, also takes a component, copies its game object and returns the copied
			// component.
			GameObject copy = Copy ((GameObject)original, null, copies);
			foreach (Component component in copies.Values.OfType<Component> ()) {
				for (Type type = component.GetType (); type != typeof (Component); type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						Object value = field.GetValue (component) as Object;
						if (value != null && copies.ContainsKey (value)) {
							field.SetValue (component, copies [value]);
						}
					}
				}
			}
			return copy;
		}

		static GameObject Copy (GameObject original, Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject (original.name);
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.active = original.active;
			copy.transform.parent = parent;
			copy.transform.position = original.transform.position;
			copy.transform.rotation = original.transform.rotation;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.localEulerAngles = original.transform.localEulerAngles;
			copies [original] = copy;
			copies [original.transform] = copy.transform;
			foreach (Component component in original.components.Where (c => !(c is Transform))) {
				copies [component] = copy.Add ((Component)component.MemberwiseClone ());
			}
			foreach (Transform child in original.transform) {
				Copy (child.gameObject, copy.transform, copies);
			}
			return copy;
		}

		/// <summary>
		/// The components of type T on the scene's active objects.
		/// </summary>
		public static T[] FindObjectsOfType<T> () where T : Object
		{
			return Engine.objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components).OfType<T> ().ToArray ();
		}
	}

	public class GameObject : Object
	{
		public int layer;
		public string tag = "Untagged";
		internal bool active = true;
		internal List<Component> components = new List<Component> ();
		public readonly Transform transform;

		public GameObject (string name)
		{
			this.name = name;
			transform = (Transform)Add (new Transform ());
			Engine.objects.Add (this);
		}

		public GameObject gameObject {
			get { return this; }
		}

		public Renderer renderer {
			get { return GetComponent<Renderer> (); }
		}

		internal bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value)
		{
			active = value;
		}

		public T GetComponent<T> () where T : Component
		{
			return (T)GetComponent (typeof (T));
		}

		public Component GetComponent (Type type)
		{
			return components.Find (type.IsInstanceOfType);
		}

		public T AddComponent<T> () where T : Component, new()
		{
			// No Awake is called here, unlike Unity, which calls it at once on an active object.
			// The script's first call is Start, in a later Engine.Frame.
			return (T)Add (new T ());
		}

		internal Component Add (Component component)
		{
			component.gameObject = this;
			components.Add (component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null) {
				behaviour.started = false;
				Engine.behaviours.Add (behaviour);
			}
			return component;
		}

		/// <summary>
		/// The first active object of the scene with that name, else null.
		/// </summary>
		public static GameObject Find (string name)
		{
			return Engine.objects.Find (o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public Rigidbody rigidbody {
			get { return GetComponent<Rigidbody> (); }
		}

		public T GetComponent<T> () where T : Component
		{
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	/// <summary>
	/// The engine calls a script's Start once, before its first Update, and its Update each frame.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	/// <summary>
	/// Position and rotation are the object's own in the world: moving a parent does not carry its
	/// children.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		public Vector3 position;
		internal Quaternion rotation = new Quaternion (0f, 0f, 0f, 1f);
		public Vector3 localScale = new Vector3 (1f, 1f, 1f);
		/// <summary>
		/// In this stub it is kept apart from rotation, so setting it turns nothing. In Unity,
		/// setting it sets the local rotation.
		/// </summary>
		public Vector3 localEulerAngles;
		Transform parentTransform;
		List<Transform> children = new List<Transform> ();

		public Vector3 up {
			get { return rotation * new Vector3 (0f, 1f, 0f); }
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null) {
					parentTransform.children.Remove (this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add (this);
				}
			}
		}

		public Vector3 TransformPoint (Vector3 point)
		{
			return position + rotation * new Vector3 (point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);
		}

		public IEnumerator GetEnumerator ()
		{
			return children.GetEnumerator ();
		}
	}
}
