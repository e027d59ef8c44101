// Stand-in for the Unity engine's scene graph: objects, components, behaviours and transforms,
// with only the members that the game's scripts and the start call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;

		public virtual string name { get; set; }

		static bool Alive(Object o) => !(o is null) && !o.destroyed;

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o && this == o;
		public override int GetHashCode() => base.GetHashCode();

		// Destroyed at the end of the frame.
		public static void Destroy(Object obj) {
			Host.pendingDestroys.Add(obj);
		}

		// A game object goes with its children; an asset, such as a sprite or a texture, is freed.
		public static void DestroyImmediate(Object obj) {
			if (obj is GameObject go) {
				go.transform.Detach();
				go.Remove();
			} else if (!(obj is null)) {
				obj.destroyed = true;
			}
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public Transform transform { get; }

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<RectTransform>();
			Host.roots.Add(transform);
		}

		public bool activeSelf => active;

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			active = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			return Add<T>(null);
		}

		// A scene load sets the serialized fields before Awake.
		internal T Add<T>(Action<T> fields) where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			fields?.Invoke(component);
			if (component is MonoBehaviour behaviour) {
				Host.behaviours.Add(behaviour);
				behaviour.Send("Awake");
			}
			return component;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component component in components) {
				if (component is T found) {
					return found;
				}
			}
			return null;
		}

		// Only active objects are found, as in Unity.
		public static GameObject Find(string name) {
			foreach (GameObject go in Host.Active()) {
				if (go.name == name) {
					return go;
				}
			}
			return null;
		}

		internal void Remove() {
			destroyed = true;
			foreach (Component component in components) {
				component.destroyed = true;
				if (component is MonoBehaviour behaviour) {
					Host.behaviours.Remove(behaviour);
				}
			}
			foreach (Transform child in transform.children) {
				child.gameObject.Remove();
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		// Runs to the first yield at once, then resumes once a frame.
		public void StartCoroutine(IEnumerator routine) {
			if (routine.MoveNext()) {
				Host.coroutines.Add((this, routine));
			}
		}

		// Calls the message's method, public or private, as Unity does.
		internal void Send(string message, params object[] args) {
			var method = Host.Message(GetType(), message);
			if (method == null) {
				return;
			}
			try {
				method.Invoke(this, args);
			} catch (System.Reflection.TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}
	}

	public class Transform : Component {
		internal Transform parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Vector3 position {
			get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
			set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
		}

		internal Vector3 TransformPoint(Vector3 point) {
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parent == null ? local : parent.TransformPoint(local);
		}

		internal Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 local = (parent == null ? point : parent.InverseTransformPoint(point)) - localPosition;
			local = Quaternion.Inverse(localRotation) * local;
			return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
		}

		public void SetParent(Transform newParent, bool worldPositionStays) {
			Vector3 world = position;
			Detach();
			parent = newParent;
			(newParent == null ? Host.roots : newParent.children).Add(this);
			if (worldPositionStays) {
				position = world;
			}
		}

		internal void Detach() {
			(parent == null ? Host.roots : parent.children).Remove(this);
		}

		// A direct child, active or not.
		public Transform FindChild(string name) {
			return children.Find(child => child.name == name);
		}
	}

	public class RectTransform : Transform {
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 offsetMin;
		public Vector2 offsetMax;

		public Rect rect {
			get {
				Vector2 size = offsetMax - offsetMin;
				return new Rect(-size.x * pivot.x, -size.y * pivot.y, size.x, size.y);
			}
		}
	}
}
