// Stand-in for the Unity engine, which these machines lack: the camera's rays, colliders, raycasts
// and the collisions that scripts are told of.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A perspective camera with a vertical field of view of 60 degrees.
	/// </summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		/// <summary>
		/// The enabled camera on the object tagged "MainCamera".
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
				{
					Camera c = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
					if (c != null && c.enabled)
					{
						return c;
					}
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		float HalfHeight { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// Pixels count from the bottom left of the screen.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 local = new Vector3((2f * position.x / Screen.width - 1f) * HalfHeight * Aspect,
				(2f * position.y / Screen.height - 1f) * HalfHeight, 1f);
			return new Ray(transform.position, transform.TransformDirection(local));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			return new Vector3((local.x / (local.z * HalfHeight * Aspect) + 1f) * Screen.width / 2f,
				(local.y / (local.z * HalfHeight) + 1f) * Screen.height / 2f, local.z);
		}
	}

	public class Collider : Component
	{
		public Vector3 center;

		/// <summary>
		/// The distance along the ray to the first hit; a ray that starts inside or on the collider
		/// does not hit it.
		/// </summary>
		internal virtual bool Hit(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override bool Hit(Ray ray, out float distance)
		{
			Vector3 toCenter = transform.TransformPoint(center) - ray.origin;
			float along = Vector3.Dot(toCenter, ray.direction);
			float outside = toCenter.sqrMagnitude - radius * radius;
			distance = along - Mathf.Sqrt(along * along - outside);
			return outside > 0f && along > 0f && along * along >= outside;
		}

		internal bool Overlaps(Collider other)
		{
			Vector3 c = transform.TransformPoint(center);
			SphereCollider sphere = other as SphereCollider;
			if (sphere != null)
			{
				return Vector3.Distance(c, sphere.transform.TransformPoint(sphere.center)) < radius + sphere.radius;
			}
			BoxCollider box = other as BoxCollider;
			return box != null && Vector3.Distance(c, box.transform.TransformPoint(box.Closest(box.transform.InverseTransformPoint(c)))) < radius;
		}
	}

	/// <summary>
	/// A box of half sizes extents about center, turned with its transform.
	/// </summary>
	public class BoxCollider : Collider
	{
		public Vector3 extents = new Vector3(0.5f, 0.5f, 0.5f);

		internal Vector3 Closest(Vector3 local)
		{
			Vector3 d = local - center;
			return center + new Vector3(Math.Max(-extents.x, Math.Min(extents.x, d.x)),
				Math.Max(-extents.y, Math.Min(extents.y, d.y)), Math.Max(-extents.z, Math.Min(extents.z, d.z)));
		}

		internal override bool Hit(Ray ray, out float distance)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = Quaternion.Inverse(transform.rotation) * ray.direction;
			float near = 0f, far = float.MaxValue;
			bool inside = true;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				inside &= Math.Abs(o[i]) <= extents[i];
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (Math.Abs(o[i]) > extents[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (-extents[i] - o[i]) / d[i], t2 = (extents[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = near;
			return !inside && near <= far;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public static class Physics
	{
		/// <summary>
		/// Skips the layer "Ignore Raycast", as the engine's default does.
		/// </summary>
		const int IgnoreRaycastLayer = 2;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
		}

		/// <summary>
		/// The nearest hit among the active colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			foreach (Collider c in Colliders())
			{
				float distance;
				if (c.gameObject.layer != IgnoreRaycastLayer && c.Hit(ray, out distance) && distance <= maxDistance
					&& (hitInfo.collider == null || distance < hitInfo.distance))
				{
					hitInfo.point = ray.GetPoint(distance);
					hitInfo.distance = distance;
					hitInfo.collider = c;
				}
			}
			return hitInfo.collider != null;
		}

		internal static List<Collider> Colliders()
		{
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in Engine.objects)
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						if (c is Collider)
						{
							colliders.Add((Collider)c);
						}
					}
				}
			}
			return colliders;
		}

		static readonly HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		/// <summary>
		/// A behaviour with OnCollisionEnter gets it once when a collider of its object starts to
		/// overlap another active collider.
		/// </summary>
		internal static void Collide()
		{
			List<Collider> colliders = Colliders();
			foreach (Collider a in colliders)
			{
				SphereCollider sphere = a as SphereCollider;
				if (sphere == null || !Engine.HasStartedMethod(a.gameObject, "OnCollisionEnter"))
				{
					continue;
				}
				foreach (Collider b in colliders)
				{
					Tuple<Collider, Collider> pair = Tuple.Create(a, b);
					if (b.gameObject != a.gameObject && sphere.Overlaps(b))
					{
						if (touching.Add(pair))
						{
							Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
						}
					}
					else
					{
						touching.Remove(pair);
					}
				}
			}
		}

		internal static void Forget() { touching.Clear(); }
	}
}
