// Stand-in for Unity's 2D physics queries: Physics2D.Raycast/OverlapPoint against box and circle colliders (axis-aligned, in world space).
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public bool isTrigger { get; set; }
		internal Vector2 Center => transform.TransformPoint(offset);
		public abstract bool OverlapPoint(Vector2 point);
		// Distance along the ray where it enters the collider, or -1.
		internal abstract float Enter(Vector2 origin, Vector2 dir, float distance);
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		Rect WorldRect { get { Vector3 s = transform.lossyScale; Vector2 sz = new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)); return new Rect(Center - sz / 2f, sz); } }
		public override bool OverlapPoint(Vector2 p) { Rect r = WorldRect; return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax; }
		internal override float Enter(Vector2 o, Vector2 d, float distance)
		{
			Rect r = WorldRect;
			float tmin = 0f, tmax = distance;
			for (int i = 0; i < 2; i++)
			{
				float lo = i == 0 ? r.xMin : r.yMin, hi = i == 0 ? r.xMax : r.yMax;
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) return -1f; continue; }
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return -1f;
			}
			return tmin;
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		public override bool OverlapPoint(Vector2 p) => (p - Center).sqrMagnitude <= WorldRadius * WorldRadius;
		internal override float Enter(Vector2 o, Vector2 d, float distance)
		{
			if (OverlapPoint(o)) return 0f;
			Vector2 m = o - Center;
			float b = Vector2.Dot(m, d), c = m.sqrMagnitude - WorldRadius * WorldRadius, disc = b * b - c;
			if (disc < 0f) return -1f;
			float t = -b - (float)Math.Sqrt(disc);
			return t >= 0f && t <= distance ? t : -1f;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 d = direction.normalized;
			foreach (var g in Engine.LiveObjects())
			{
				if ((layerMask & (1 << g.layer)) == 0) continue;
				foreach (var c in g.GetComponents<Collider2D>())
				{
					if (!c.enabled) continue;
					float t = c.Enter(origin, d, distance);
					// The hit normal is never set here, so it is always zero, whereas Unity
					// returns the surface normal at the hit point.
					if (t >= 0f) hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, distance = t, fraction = distance > 0f && !float.IsInfinity(distance) ? t / distance : 0f });
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			var hits = Cast(origin, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask).ToArray();
		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			var hits = Cast(point, Vector2.zero, 0f, layerMask);
			return hits.Count > 0 ? hits[0].collider : null;
		}
	}
}
