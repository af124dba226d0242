// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): colliders as boxes and the ray queries
// against them. A ray hits the world-space bounds of every enabled collider on an active object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}

		public override string ToString()
		{
			return string.Format("Origin: {0}, Dir: {1}", m_Origin, m_Direction);
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal float m_Distance;

		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		/// <summary>
		/// Always the same fixed vector here, pointing toward negative z, while Unity gives the
		/// surface normal of the collider at the hit point.
		/// </summary>
		public Vector3 normal { get { return -Vector3.forward; } }
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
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

		public static bool Raycast(Ray ray)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, float maxDistance)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			return RaycastAll(ray, maxDistance, DefaultRaycastLayers);
		}

		// Nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Engine.s_Objects)
			{
				if (go.m_Destroyed || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					if (col == null || col.m_Destroyed || !col.enabled)
					{
						continue;
					}
					float d;
					if (col.bounds.IntersectRay(ray, out d) && d <= maxDistance)
					{
						RaycastHit h = new RaycastHit();
						h.m_Collider = col;
						h.m_Distance = d;
						h.m_Point = ray.GetPoint(d);
						hits.Add(h);
					}
				}
			}
			// Unity leaves the order of RaycastAll results undefined, while this stub sorts them
			// by distance. Raycast takes element 0 as the nearest hit.
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits.ToArray();
		}
	}

	public class Collider : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// The collider's local box (center, size) in its object's space.
		internal virtual Bounds LocalBox
		{
			get { return new Bounds(Vector3.zero, Vector3.zero); }
		}

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 lo = local.min;
				Vector3 hi = local.max;
				Bounds b = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z);
					b.Encapsulate(m.MultiplyPoint3x4(corner));
				}
				return b;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds LocalBox
		{
			get { return new Bounds(center, size); }
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override Bounds LocalBox
		{
			get
			{
				if (sharedMesh != null)
				{
					return sharedMesh.bounds;
				}
				// No mesh given: the object's own mesh (a sprite's quad), else the blank placeholder art's, a 2 x 2 quad.
				MeshFilter filter = GetComponent<MeshFilter>();
				// A MeshCollider in Unity with no sharedMesh is never hit, while this stub falls
				// back to a filter's mesh or to a 2 x 2 box.
				return filter != null && filter.sharedMesh != null && filter.sharedMesh.vertexCount > 0 ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, new Vector3(2f, 2f, 1f));
			}
		}
	}
}
