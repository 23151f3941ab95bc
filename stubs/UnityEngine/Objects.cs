// Stand-in for the Unity engine, which these machines lack: objects, components, behaviours and the
// transform hierarchy, with the engine's rules for cloning, destroying and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		/// <summary>
		/// A destroyed object is equal to null.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return ReferenceEquals(this, other); }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Clones a GameObject with its children; each component is a new instance carrying the
		/// original's field values.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject can be cloned in this stub; a component fails the cast, while
			// Unity clones the component's object and returns the copied component.
			GameObject source = (GameObject)original;
			GameObject clone = GameObject.Copy(source, null, source.name + "(Clone)");
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj != null)
			{
				Engine.destroyQueue.Add(obj);
			}
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal bool activeSelf = true;
		internal readonly List<Component> components = new List<Component>();

		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		internal static GameObject Copy(GameObject original, Transform parent, string name)
		{
			GameObject copy = new GameObject(name);
			copy.tag = original.tag;
			copy.layer = original.layer;
			copy.activeSelf = original.activeSelf;
			copy.transform.parent = parent;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			foreach (Component c in original.components)
			{
				if (!(c is Transform))
				{
					copy.Attach(c.Copy());
				}
			}
			foreach (Transform child in original.transform.children)
			{
				Copy(child.gameObject, copy.transform, child.gameObject.name);
			}
			return copy;
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// In this stub only the flag changes; Unity also calls OnEnable or OnDisable on the
		/// object's behaviours.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		public bool CompareTag(string tag) { return this.tag == tag; }

		/// <summary>
		/// Active scene objects only.
		/// </summary>
		public static GameObject Find(string name)
		{
			// This stub compares whole names only, while Unity also accepts a path with slashes
			// through the hierarchy.
			foreach (GameObject go in Engine.objects)
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					return (T)c;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Attach(new T());
		}

		Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		/// <summary>
		/// Calls the method of that name, public or not, on each component.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				received |= c.Call(methodName, value);
			}
			if (!received)
			{
				Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
			}
		}

		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }
		public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Camera camera { get { return gameObject.GetComponent<Camera>(); } }

		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		internal virtual Component Copy()
		{
			// MemberwiseClone copies every field, private ones too, and keeps references and lists
			// shared with the original; Unity copies serialized fields and points references
			// inside the cloned hierarchy at the clones.
			Component c = (Component)MemberwiseClone();
			c.destroyed = false;
			return c;
		}

		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				methods[key] = m;
			}
			return m;
		}

		/// <summary>
		/// Calls a script method by name; an exception it throws is written to standard error with
		/// its stack, as the engine does, and the caller goes on.
		/// </summary>
		internal bool Call(string name, object value)
		{
			MethodInfo m = Method(GetType(), name);
			if (m == null)
			{
				return false;
			}
			try
			{
				m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
			}
			return true;
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so setting it calls neither OnEnable nor OnDisable as Unity
		/// does.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal override Component Copy()
		{
			MonoBehaviour b = (MonoBehaviour)base.Copy();
			b.started = false;
			return b;
		}

		public static void print(object message) { Debug.Log(message); }
	}

	/// <summary>
	/// Position and rotation with a parent and children; there is no scale.
	/// </summary>
	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Setting it keeps the world pose.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null)
				{
					value.children.Add(this);
				}
				position = p;
				rotation = r;
			}
		}

		public Vector3 TransformPoint(Vector3 point) { return rotation * point + position; }
		public Vector3 InverseTransformPoint(Vector3 point) { return Quaternion.Inverse(rotation) * (point - position); }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}
	}
}
