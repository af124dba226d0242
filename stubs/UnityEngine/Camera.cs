// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): an orthographic camera that draws nothing
// but converts between screen, viewport and world points from its transform, orthographicSize and Screen. It
// looks along its transform's +z.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		private const float NearClipPlane = 0.3f;
		private float m_Aspect = -1f;

		// The camera fills the screen.
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { m_Aspect = value; }
		}

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		// Viewport (0..1, 0..1, distance along the view) to world and back.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = orthographicSize;
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, position.z);
			Transform t = transform;
			return t.position + t.rotation * local;
		}

		private Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float halfH = orthographicSize;
			float halfW = halfH * aspect;
			if (halfH == 0f || halfW == 0f)
			{
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3(local.x / halfW * 0.5f + 0.5f, local.y / halfH * 0.5f + 0.5f, local.z);
		}

		private Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		private Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		// From the point on the near plane under the screen point, straight along the view.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 viewport = ScreenToViewportPoint(position);
			return new Ray(ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, NearClipPlane)), transform.forward);
		}
	}
}
