// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): position, rotation and scale of an object
// in a real parent/children hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Scales are multiplied axis by axis and the parents' rotations are ignored, so under
			// a rotated, non-uniformly scaled parent this can differ from Unity, which derives
			// lossyScale from the full matrix.
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		// The view direction of a camera on this object.
		internal Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return Matrix4x4.Inverse(localToWorldMatrix); }
		}

		public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		// ---- Hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent)
			{
				return;
			}
			for (Transform t = parent; t != null; t = t.m_Parent)
			{
				if (t == this)
				{
					Debug.LogError("Can't set a transform's parent to itself or one of its children: " + name);
					return;
				}
			}
			bool wasActive = m_GameObject.activeInHierarchy;
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = Object.IsDead(parent) ? null : parent;
			if (m_Parent != null)
			{
				m_Parent.m_Children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				if (m_Parent == null)
				{
					m_LocalScale = worldScale;
				}
				else
				{
					Vector3 ps = m_Parent.lossyScale;
					m_LocalScale = new Vector3(ps.x != 0f ? worldScale.x / ps.x : worldScale.x, ps.y != 0f ? worldScale.y / ps.y : worldScale.y, ps.z != 0f ? worldScale.z / ps.z : worldScale.z);
				}
			}
			if (m_GameObject.activeInHierarchy != wasActive)
			{
				Engine.RefreshTree(m_GameObject);
			}
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return m_Children[index];
		}

		// A descendant by name or "a/b" path (inactive ones included).
		public Transform Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				if (part == "..")
				{
					current = current.m_Parent;
					if (current == null)
					{
						return null;
					}
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.m_GameObject.m_Name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}
	}
}
