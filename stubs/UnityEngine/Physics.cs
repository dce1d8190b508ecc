// Stand-in for Unity's physics: colliders are boxes or spheres for hit tests (Raycast, RaycastAll, Linecast,
// OverlapSphere) and for a plain contact pass each frame (OnCollisionEnter, OnTriggerEnter when bounds begin to
// overlap); Rigidbody keeps its state and moves nothing by itself; a NavMeshAgent walks straight to its
// destination at its speed each frame (no mesh: every point is reachable), turning to face where it goes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }

		/// <summary>
		/// A MeshCollider, or any collider without an override, gets its Renderer's bounds here, or
		/// else a box of the transform's position and scale, unlike Unity, which uses the
		/// collider's own shape.
		/// </summary>
		public virtual Bounds bounds
		{
			get
			{
				Renderer r = GetComponent<Renderer>();
				if (r != null) return r.bounds;
				return new Bounds(transform.position, transform.lossyScale);
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f))));
				return b;
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), Vector3.one * r * 2);
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), Vector3.Scale(s, new Vector3(radius * 2, height, radius * 2)));
			}
		}
	}

	public class MeshCollider : Collider { }

	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		public Vector3 velocity, angularVelocity;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Every ForceMode is treated as Force here, so velocity gains force divided by mass times
		/// deltaTime; in Unity, Impulse and VelocityChange act at once with no deltaTime, and
		/// Acceleration and VelocityChange ignore mass.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity += force / Math.Max(mass, 1e-4f) * Time.deltaTime; }
		/// <summary>
		/// The position is ignored here, so no torque results, unlike Unity.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
		/// <summary>
		/// Torque is ignored here, and angularVelocity never changes, unlike Unity.
		/// </summary>
		public void AddTorque(Vector3 torque) { }
		public void AddTorque(Vector3 torque, ForceMode mode) { }
		public void Sleep() { velocity = Vector3.zero; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector3 relativeVelocity;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		// the enabled colliders of the active objects in the layers asked, from the roots down, an inactive object's subtree left out
		static List<Collider> Colliders(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject r in Runtime.Roots) Collect(r.transform, layerMask, list);
			return list;
		}

		static void Collect(Transform t, int layerMask, List<Collider> list)
		{
			GameObject go = t.gameObject;
			if (!go.activeSelfFlag || go.asset) return;
			if (!go.destroyed && (layerMask & (1 << go.layer)) != 0)
				foreach (Collider c in go.GetComponents<Collider>())
					if (c.enabled) list.Add(c);
			foreach (Transform child in t.children) Collect(child, layerMask, list);
		}

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return RaycastAll(new Ray(origin, direction), distance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return RaycastAll(new Ray(origin, direction), distance, layerMask); }

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				float d;
				if (c.bounds.IntersectRay(ray, out d) && d <= distance)
					hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hit = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }

		public static bool Linecast(Vector3 start, Vector3 end) { return Linecast(start, end, DefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			return Raycast(start, end - start, Vector3.Distance(start, end), layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit)
		{
			return Raycast(new Ray(start, end - start), out hit, Vector3.Distance(start, end), DefaultRaycastLayers);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask)
		{
			return Raycast(new Ray(start, end - start), out hit, Vector3.Distance(start, end), layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, DefaultRaycastLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				Vector3 lo = b.min, hi = b.max;
				Vector3 q = new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
				if ((q - position).sqrMagnitude <= radius * radius) list.Add(c);
			}
			return list.ToArray();
		}

		// the pairs of colliders (both ways round) whose bounds overlapped at the last contact pass
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		/// <summary>The frame's contact pass: where a collider on an object with a Rigidbody begins to overlap another
		/// object's collider, both objects get OnTriggerEnter(the other collider) if either is a trigger, else
		/// OnCollisionEnter(a Collision with the other collider).</summary>
		internal static void Contacts()
		{
			// Only Enter messages are sent, never OnCollisionStay, OnCollisionExit, OnTriggerStay
			// or OnTriggerExit as in Unity.
			List<Collider> all = Colliders(~0);
			// only contacts that a script of either object takes are followed
			List<bool> heard = all.ConvertAll(c => Hears(c.gameObject));
			Bounds?[] bounds = new Bounds?[all.Count];
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			List<KeyValuePair<Collider, Collider>> begun = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
			{
				if (all[i].GetComponent<Rigidbody>() == null) continue;
				for (int j = 0; j < all.Count; j++)
				{
					if (i == j || !heard[i] && !heard[j]) continue;
					if (bounds[i] == null) bounds[i] = all[i].bounds;
					if (bounds[j] == null) bounds[j] = all[j].bounds;
					if (!Overlap(bounds[i].Value, bounds[j].Value) || all[i].transform.root == all[j].transform.root) continue;
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(all[i], all[j]);
					if (!now.Add(pair)) continue;	// met already the other way round
					now.Add(new KeyValuePair<Collider, Collider>(all[j], all[i]));
					if (!touching.Contains(pair)) begun.Add(pair);
				}
			}
			touching = now;
			foreach (KeyValuePair<Collider, Collider> pair in begun)
			{
				Collider a = pair.Key, b = pair.Value;
				// an earlier contact of this frame may have put one of them out
				if (a.destroyed || b.destroyed || !a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
				if (a.isTrigger || b.isTrigger)
				{
					a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
					b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					// relativeVelocity is left at zero here, unlike Unity.
					a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b }, SendMessageOptions.DontRequireReceiver);
					b.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = a }, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		static bool Hears(GameObject go)
		{
			foreach (Component c in go.components)
				if (c is MonoBehaviour && (Runtime.FindMethod(c.GetType(), "OnCollisionEnter") != null || Runtime.FindMethod(c.GetType(), "OnTriggerEnter") != null))
					return true;
			return false;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}

		/// <summary>
		/// Both calls do nothing here, so the contact pass still reports the pair, unlike Unity.
		/// </summary>
		public static void IgnoreCollision(Collider a, Collider b) { }
		public static void IgnoreLayerCollision(int a, int b, bool ignore) { }
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, radius = 0.5f;
		public bool updateRotation = true, updatePosition = true, isStopped;
		Vector3 m_Destination;
		public Vector3 velocity;
		public bool hasPath;

		public Vector3 destination { get { return m_Destination; } set { m_Destination = value; hasPath = true; } }
		public bool SetDestination(Vector3 target) { destination = target; isStopped = false; return true; }
		public void Stop() { isStopped = true; }
		public void Stop(bool stopUpdates) { isStopped = true; }
		public void Resume() { isStopped = false; }
		public void ResetPath() { hasPath = false; }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, destination) : 0f; } }
		public void Warp(Vector3 position) { transform.position = position; }

		/// <summary>One frame's walk: straight on to the destination, stopping at the stopping distance.</summary>
		internal void Step(float dt)
		{
			// Speed is reached at once and the turn is instant, so acceleration and angularSpeed
			// are ignored here, unlike Unity.
			velocity = Vector3.zero;
			if (!hasPath || isStopped || !updatePosition) return;
			Vector3 to = m_Destination - transform.position;
			float left = to.magnitude - stoppingDistance;
			if (left <= 0 || speed <= 0) return;
			Vector3 dir = to.normalized;
			float step = Math.Min(speed * dt, left);
			transform.position += dir * step;
			velocity = dir * speed;
			Vector3 flat = new Vector3(dir.x, 0, dir.z);
			if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
		}
	}
}
