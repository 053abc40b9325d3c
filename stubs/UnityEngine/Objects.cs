// A stand-in for the Unity engine, not the engine: game objects, components and transforms in one
// scene. It does the host's part too: AddComponent calls Awake at once on an active object, or when
// the object is set active; Destroy calls OnDestroy and takes the object and its children out of
// the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>The first component (or game object) of that type on a live, active object.</summary>
		public static Object FindObjectOfType (Type type) {
			foreach (GameObject go in GameObject.scene) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		/// <summary>
		/// Takes effect at once, including the children and the OnDestroy calls; Unity's Destroy
		/// waits until after the current frame's update.
		/// </summary>
		public static void Destroy (Object obj) {
			GameObject go = obj as GameObject;
			if (go != null) {
				go.Remove();
			} else if (obj is Component) {
				Component c = (Component)obj;
				c.gameObject.components.Remove(c);
				Send(c, "OnDestroy");
			}
		}

		public static void DestroyImmediate (Object obj) { Destroy(obj); }

		/// <summary>Calls a message method such as Awake, of any access, declared on the type or a base.</summary>
		internal static void Send (object target, string message) {
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) {
					m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
					return;
				}
			}
		}
	}

	public sealed class GameObject : Object {
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject (string name) {
			this.name = name;
			scene.Add(this);
			AddComponent(typeof(Transform));
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		internal bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public void SetActive (bool value) {
			active = value;
			if (activeInHierarchy) Wake();
		}

		void Wake () {
			foreach (Component c in components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null) b.CallAwake();
			}
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeSelf) child.gameObject.Wake();
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent (Type componentType) {
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && activeInHierarchy) b.CallAwake();
			return c;
		}

		public T GetComponent<T> () { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T> () { return components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T> () {
			T found = GetComponent<T>();
			for (int i = 0; found == null && i < transform.childCount; i++)
				found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
			return found;
		}

		internal void Remove () {
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Remove();
			// In this stub OnDestroy goes to every behaviour, woken or not, while Unity sends it
			// only on objects that were once active.
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour) Send(c, "OnDestroy");
			transform.parent = null;
			scene.Remove(this);
			Coroutine.StopAll(this);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T> () { return gameObject.GetComponent<T>(); }
	}

	/// <summary>Position, rotation and scale relative to the parent; setting the parent keeps the world position and rotation.</summary>
	public class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children[index]; }
		public IEnumerator GetEnumerator () { return children.ToList().GetEnumerator(); }

		public Vector3 TransformPoint (Vector3 p) {
			Vector3 q = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return parentTransform == null ? q : parentTransform.TransformPoint(q);
		}

		public Vector3 TransformDirection (Vector3 d) { return rotation * d; }

		internal Vector3 InverseTransformPoint (Vector3 p) {
			Vector3 q = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			q = Quaternion.Inverse(localRotation) * (q - localPosition);
			return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
		}
	}

	public class MonoBehaviour : Component {
		bool awoken;

		/// <summary>
		/// Only Awake is sent here. Unity also sends OnEnable after it, then Start and Update on
		/// later frames, and this stub never calls those.
		/// </summary>
		internal void CallAwake () {
			if (awoken) return;
			awoken = true;
			Send(this, "Awake");
		}

		public Coroutine StartCoroutine (IEnumerator routine) { return Coroutine.Start(this, routine); }
		public void StopAllCoroutines () { Coroutine.StopAll(gameObject, this); }
		/// <summary>
		/// Does nothing in this stub, while Unity cancels the behaviour's pending Invoke calls.
		/// </summary>
		public void CancelInvoke () { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute {
		/// <summary>
		/// The text is ignored here, while Unity shows it as a header above the field in the
		/// Inspector.
		/// </summary>
		public HeaderAttribute (string header) { }
	}
}
