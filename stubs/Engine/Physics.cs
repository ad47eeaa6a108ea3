// Stand-in for the game engine's physics (UnityEngine: Collider, BoxCollider, Rigidbody, Physics,
// RaycastHit, Collision): axis-aligned boxes, bodies moved by velocity and gravity, trigger and
// collision messages to both sides, landing bodies pushed out of what they hit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Behaviour
	{
		public bool isTrigger;

		internal virtual Vector3 Center { get { return transform.position; } }
		internal virtual Vector3 HalfSize { get { return Vector3.zero; } }

		/// <summary>Enabled, on an active object of the open scene.</summary>
		internal bool Works { get { return !m_destroyed && enabled && gameObject.activeInHierarchy && !gameObject.IsPrefab; } }

		internal bool Contains(Vector3 point)
		{
			Vector3 c = Center, h = HalfSize;
			for (int axis = 0; axis < 3; axis++)
				if (Math.Abs(point[axis] - c[axis]) > h[axis])
					return false;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Vector3 Center { get { return transform.position + Vector3.Scale(center, transform.lossyScale); } }

		/// <summary>
		/// The transform's rotation is ignored, so the box stays axis-aligned, while Unity's
		/// BoxCollider turns with its object.
		/// </summary>
		internal override Vector3 HalfSize
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
		public bool detectCollisions = true;
		internal bool m_sleeping;

		/// <summary>
		/// Moves the transform at once; Unity applies MovePosition during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void Sleep() { m_sleeping = true; }
		public void WakeUp() { m_sleeping = false; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider.transform; } }
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity;

		static HashSet<long> s_triggers = new HashSet<long>();
		static HashSet<long> s_collisions = new HashSet<long>();
		static readonly Dictionary<long, Collider[]> s_pairs = new Dictionary<long, Collider[]>();

		internal static void Reset()
		{
			gravity = new Vector3(0, -9.81f, 0);
			s_triggers.Clear();
			s_collisions.Clear();
			s_pairs.Clear();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float nearest = float.PositiveInfinity;
			foreach (Collider c in (Collider[])Engine.Find(typeof(Collider), false))
			{
				// A box that holds the start point is not hit from inside.
				if (!c.Works || c.Contains(origin))
					continue;
				float distance;
				if (Enter(c, origin, dir, out distance) && distance <= maxDistance && distance < nearest)
				{
					nearest = distance;
					hitInfo.collider = c;
					hitInfo.distance = distance;
					hitInfo.point = origin + dir * distance;
				}
			}
			return hitInfo.collider != null;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude);
		}

		/// <summary>Where the ray first enters the box, by the slab method.</summary>
		static bool Enter(Collider c, Vector3 origin, Vector3 dir, out float distance)
		{
			Vector3 center = c.Center, half = c.HalfSize;
			float near = 0f, far = float.PositiveInfinity;
			distance = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float min = center[axis] - half[axis], max = center[axis] + half[axis];
				if (Math.Abs(dir[axis]) < 1e-9f)
				{
					if (origin[axis] < min || origin[axis] > max)
						return false;
					continue;
				}
				float t1 = (min - origin[axis]) / dir[axis], t2 = (max - origin[axis]) / dir[axis];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far)
					return false;
			}
			distance = near;
			return true;
		}

		/// <summary>Moves the bodies, then sends the messages of every touching pair.</summary>
		internal static void Step(float dt)
		{
			Rigidbody[] bodies = (Rigidbody[])Engine.Find(typeof(Rigidbody), false);
			foreach (Rigidbody body in bodies)
			{
				if (body.isKinematic || body.m_sleeping)
					continue;
				if (body.useGravity)
					body.velocity += gravity * dt;
				body.transform.position += body.velocity * dt;
			}

			HashSet<long> triggers = new HashSet<long>();
			HashSet<long> collisions = new HashSet<long>();
			Collider[] colliders = (Collider[])Engine.Find(typeof(Collider), false);
			foreach (Rigidbody body in bodies)
			{
				foreach (Collider own in CollidersOf(body))
				{
					// A sleeping body keeps the contacts it had.
					if (body.m_sleeping)
					{
						Keep(own, s_triggers, triggers);
						Keep(own, s_collisions, collisions);
						continue;
					}
					if (!body.detectCollisions)
						continue;
					foreach (Collider other in colliders)
						Touch(body, own, other, triggers, collisions);
				}
			}

			// Only trigger pairs get an exit message; unlike Unity, no OnCollisionExit is sent
			// when a colliding pair parts.
			foreach (long key in s_triggers)
			{
				Collider[] pair;
				if (!triggers.Contains(key) && s_pairs.TryGetValue(key, out pair) && pair[0] && pair[1])
				{
					Engine.Send(pair[0].gameObject, "OnTriggerExit", pair[1]);
					Engine.Send(pair[1].gameObject, "OnTriggerExit", pair[0]);
				}
			}
			s_triggers = triggers;
			s_collisions = collisions;
		}

		static List<Collider> CollidersOf(Rigidbody body)
		{
			List<Collider> found = new List<Collider>();
			foreach (Component c in body.gameObject.m_components)
				if (c is Collider)
					found.Add((Collider)c);
			return found;
		}

		static void Keep(Collider own, HashSet<long> before, HashSet<long> now)
		{
			foreach (long key in before)
				if ((int)(key >> 32) == own.m_id || (int)key == own.m_id)
					now.Add(key);
		}

		static void Touch(Rigidbody body, Collider own, Collider other, HashSet<long> triggers, HashSet<long> collisions)
		{
			if (own == other || !own.Works || !other.Works)
				return;
			Rigidbody otherBody = other.GetComponentInParent<Rigidbody>();
			if (otherBody == body)
				return;
			// A pair of two bodies is handled once, from the body whose collider has the lower id.
			if (otherBody != null && otherBody.gameObject == other.gameObject && !otherBody.m_sleeping
				&& otherBody.detectCollisions && other.m_id < own.m_id)
				return;
			if (otherBody != null && !otherBody.detectCollisions)
				return;

			Vector3 depth = Depth(own, other);
			if (depth.x < -1e-4f || depth.y < -1e-4f || depth.z < -1e-4f)
				return;

			long key = Key(own, other);
			s_pairs[key] = new[] { own, other };
			if (own.isTrigger || other.isTrigger)
			{
				// Trigger pairs get only enter and exit messages here; Unity also sends
				// OnTriggerStay each step while they overlap.
				triggers.Add(key);
				if (!s_triggers.Contains(key))
				{
					Engine.Send(own.gameObject, "OnTriggerEnter", other);
					if (other.Works)
						Engine.Send(other.gameObject, "OnTriggerEnter", own);
				}
				return;
			}

			bool ownMoves = !body.isKinematic;
			bool otherMoves = otherBody != null && !otherBody.isKinematic;
			if (!ownMoves && !otherMoves)
				return;
			if (ownMoves)
				PushOut(body, own, other, depth);
			else
				PushOut(otherBody, other, own, depth);

			collisions.Add(key);
			if (!s_collisions.Contains(key))
			{
				// The Collision carries only the other collider here; Unity's also gives contact
				// points, impulse and relative velocity.
				Engine.Send(own.gameObject, "OnCollisionEnter", new Collision { collider = other });
				Engine.Send(other.gameObject, "OnCollisionEnter", new Collision { collider = own });
			}
			if (own.Works && other.Works)
			{
				Engine.Send(own.gameObject, "OnCollisionStay", new Collision { collider = other });
				Engine.Send(other.gameObject, "OnCollisionStay", new Collision { collider = own });
			}
		}

		/// <summary>How far the boxes reach into each other along each axis; negative when apart.</summary>
		static Vector3 Depth(Collider a, Collider b)
		{
			Vector3 ca = a.Center, cb = b.Center, ha = a.HalfSize, hb = b.HalfSize;
			return new Vector3(
				ha.x + hb.x - Math.Abs(ca.x - cb.x),
				ha.y + hb.y - Math.Abs(ca.y - cb.y),
				ha.z + hb.z - Math.Abs(ca.z - cb.z));
		}

		/// <summary>Moves the body out of the other box along the shallowest axis and stops its motion
		/// into it.</summary>
		static void PushOut(Rigidbody body, Collider moving, Collider other, Vector3 depth)
		{
			int axis = 0;
			for (int i = 1; i < 3; i++)
				if (depth[i] < depth[axis])
					axis = i;
			if (depth[axis] <= 0f)
				return;
			float side = moving.Center[axis] >= other.Center[axis] ? 1f : -1f;
			Vector3 push = Vector3.zero;
			push[axis] = side * depth[axis];
			body.transform.position += push;
			Vector3 v = body.velocity;
			if (v[axis] * side < 0f)
			{
				v[axis] = 0f;
				body.velocity = v;
			}
		}

		static long Key(Collider a, Collider b)
		{
			int low = Math.Min(a.m_id, b.m_id), high = Math.Max(a.m_id, b.m_id);
			return ((long)low << 32) | (uint)high;
		}
	}
}
