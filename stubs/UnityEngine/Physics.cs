// Stands in for the engine's physics: colliders and rigidbodies hold values; a ray meets the world-aligned
// boxes of active box colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The base Collider reports no bounds, so only BoxCollider can be hit.
	/// </summary>
	public struct Ray
	{
		Vector3 origin_;
		Vector3 direction_;

		public Ray(Vector3 origin, Vector3 direction)
		{
			origin_ = origin;
			direction_ = direction.normalized;
		}

		public Vector3 origin
		{
			get { return origin_; }
			set { origin_ = value; }
		}

		public Vector3 direction
		{
			get { return direction_; }
			set { direction_ = value.normalized; }
		}

		public Vector3 GetPoint(float distance)
		{
			return origin_ + direction_ * distance;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(names, layerName);
		}
	}

	public class Collider : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set { enabledValue = value; }
		}

		internal virtual bool Bounds(out Vector3 min, out Vector3 max)
		{
			min = max = Vector3.zero;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			// The box stays aligned to the world axes: rotation moves the center but never turns
			// the box, unlike Unity's oriented box.
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
			s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			min = c - s;
			max = c + s;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			return RaycastAll(ray, maxDistance, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Vector3 min, max;
				float d;
				if (!c.Bounds(out min, out max) || !Hit(ray, min, max, out d) || d > maxDistance)
					continue;
				RaycastHit h = new RaycastHit();
				h.collider = c;
				h.distance = d;
				h.point = ray.GetPoint(d);
				// The normal points back along the ray, not the face normal Unity reports.
				h.normal = -ray.direction;
				hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		static bool Hit(Ray ray, Vector3 min, Vector3 max, out float distance)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1E-8f)
				{
					if (o < min[i] || o > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
				}
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax)
					return false;
			}
			if (tmax < 0f)
				return false;
			// A ray starting inside a box hits at distance zero; Unity reports no collider the ray
			// starts inside.
			distance = Math.Max(tmin, 0f);
			return true;
		}
	}
}
