// Stand-in for the engine's physics, plain: rigidbodies move by velocity (gravity where asked),
// moving solid boxes are pushed out of static ones along the shallowest axis, triggers report
// overlaps, and rays hit axis-aligned boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.position + Vector3.Scale(center, transform.lossyScale), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// Rays and overlaps use the cube around the scaled sphere, so its corners count as hits,
		/// unlike Unity, which tests the true sphere.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float d = 2f * radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(d, d, d));
			}
		}
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		const float skin = 1e-4f;
		static HashSet<Tuple<Collider, Collider>> contacts = new HashSet<Tuple<Collider, Collider>>();
		static HashSet<Tuple<Collider, Collider>> triggers = new HashSet<Tuple<Collider, Collider>>();

		static bool Moving(Collider c)
		{
			Rigidbody r = c.rigidbody;
			return r != null && !r.isKinematic;
		}

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody r in Engine.Live<Rigidbody>())
			{
				if (r.isKinematic) continue;
				if (r.useGravity) r.velocity += gravity * dt;
				r.transform.position += r.velocity * dt;
			}

			List<Collider> all = Engine.Live<Collider>().FindAll(c => c.enabled);
			HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
			foreach (Collider mover in all)
			{
				if (mover.isTrigger || !Moving(mover)) continue;
				List<Collider> solids = all.FindAll(c => !c.isTrigger && !Moving(c) && Overlap(mover.bounds, c.bounds) > 0);
				// The deepest overlap first, so a seam between two boxes does not stop a body sliding over both.
				solids.Sort((a, b) => Overlap(mover.bounds, b.bounds).CompareTo(Overlap(mover.bounds, a.bounds)));
				foreach (Collider solid in solids)
				{
					Bounds m = mover.bounds, s = solid.bounds;
					if (Overlap(m, s) <= 0) continue;
					float px = Math.Min(m.max.x - s.min.x, s.max.x - m.min.x);
					float py = Math.Min(m.max.y - s.min.y, s.max.y - m.min.y);
					Rigidbody body = mover.rigidbody;
					Vector3 v = body.velocity, p = body.transform.position;
					// Bodies are pushed only along x or y, and an overlap needs area in x and y,
					// so depth in z is never resolved, unlike Unity's 3D physics.
					if (py <= px)
					{
						float dir = m.center.y < s.center.y ? -1f : 1f;
						p.y += dir * py;
						if (v.y * dir < 0) v.y = 0;
					}
					else
					{
						float dir = m.center.x < s.center.x ? -1f : 1f;
						p.x += dir * px;
						if (v.x * dir < 0) v.x = 0;
					}
					body.transform.position = p;
					body.velocity = v;
					Tuple<Collider, Collider> pair = Tuple.Create(mover, solid);
					touching.Add(pair);
					// Only OnCollisionEnter is sent, whereas Unity also sends OnCollisionStay and
					// OnCollisionExit.
					if (!contacts.Contains(pair))
					{
						mover.SendMessage("OnCollisionEnter", new Collision { collider = solid }, SendMessageOptions.DontRequireReceiver);
						solid.SendMessage("OnCollisionEnter", new Collision { collider = mover }, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			contacts = touching;

			HashSet<Tuple<Collider, Collider>> overlapping = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
					if (a.rigidbody == null && b.rigidbody == null) continue;
					if (Overlap(a.bounds, b.bounds) > 0) overlapping.Add(Tuple.Create(a, b));
				}
			foreach (Tuple<Collider, Collider> pair in overlapping)
			{
				if (!triggers.Contains(pair)) Both(pair, "OnTriggerEnter");
				Both(pair, "OnTriggerStay");
			}
			foreach (Tuple<Collider, Collider> pair in triggers)
				if (!overlapping.Contains(pair) && pair.Item1 && pair.Item2) Both(pair, "OnTriggerExit");
			triggers = overlapping;
		}

		static void Both(Tuple<Collider, Collider> pair, string message)
		{
			if (pair.Item1 && pair.Item2) pair.Item1.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
			if (pair.Item1 && pair.Item2) pair.Item2.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>The overlap area in x and y, 0 where the boxes only touch or lie apart.</summary>
		static float Overlap(Bounds a, Bounds b)
		{
			float ox = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
			float oy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
			float oz = Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z);
			return ox > skin && oy > skin && oz >= 0 ? ox * oy : 0f;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, ~0); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray.origin, ray.direction, out hit, maxDistance, ~0); }

		/// <summary>The nearest enabled solid collider on the mask's layers; a ray starting inside a box does not hit it.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			float best = maxDistance;
			Vector3 d = direction / direction.magnitude;
			foreach (Collider c in Engine.Live<Collider>())
			{
				// Triggers are always skipped, whereas Unity's rays hit triggers unless
				// Physics.queriesHitTriggers is turned off.
				if (!c.enabled || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				bool miss = false;
				for (int axis = 0; axis < 3 && !miss; axis++)
				{
					float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
					float dir = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
					float min = axis == 0 ? b.min.x : axis == 1 ? b.min.y : b.min.z;
					float max = axis == 0 ? b.max.x : axis == 1 ? b.max.y : b.max.z;
					if (Math.Abs(dir) < 1e-9f) { miss = o < min || o > max; continue; }
					float t1 = (min - o) / dir, t2 = (max - o) / dir;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (miss || near > far || near < 0 || near > best) continue;
				best = near;
				hit = new RaycastHit { point = origin + d * near, distance = near, collider = c };
			}
			return hit.collider != null;
		}
	}
}
