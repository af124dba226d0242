// Stand-in for the ex2D sprite plug-in's exPlane (and its namespaces ex2D, ex2D.Detail, ex2D.Math, ex2D.Toon,
// which the game only imports): the base of every ex2D component. It holds a flat quad's anchor, offset and size
// and keeps that quad in the object's MeshFilter (so colliders and bounds see it); nothing is drawn.
using UnityEngine;

namespace ex2D {}
namespace ex2D.Detail {}
namespace ex2D.Math {}
namespace ex2D.Toon {}

public class exPlane : MonoBehaviour
{
	// Where the plane's origin sits on the quad. The game writes some anchors under more than one spelling;
	// each spelling names the same anchor.
	public enum Anchor
	{
		TopLeft,
		TopCenter,
		TopRight,
		MidLeft,
		MidCenter,
		MidRight,
		BotLeft,
		BotCenter,
		BotRight,
		MIDDLE_CENTER = MidCenter,
		MID_CENTER = MidCenter,
		BOTTOM_CENTER = BotCenter,
		BOT_CENTER = BotCenter,
	}

	[SerializeField] protected Anchor m_anchor = Anchor.MidCenter;
	[SerializeField] protected Vector2 m_offset = Vector2.zero;
	// Unscaled size. A plane with no picture is the size of the 1x1 blank placeholder.
	[SerializeField] protected float m_width = 1.0f;
	[SerializeField] protected float m_height = 1.0f;

	public Camera renderCamera;

	protected bool m_meshDirty = true;

	public Anchor anchor
	{
		get { return m_anchor; }
		set { m_anchor = value; m_meshDirty = true; }
	}

	public Vector2 offset
	{
		get { return m_offset; }
		set { m_offset = value; m_meshDirty = true; }
	}

	public virtual float width
	{
		get { return m_width; }
		set { m_width = value; m_meshDirty = true; }
	}

	public virtual float height
	{
		get { return m_height; }
		set { m_height = value; m_meshDirty = true; }
	}

	public MeshFilter meshFilter
	{
		get
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null)
			{
				filter = gameObject.AddComponent<MeshFilter>();
			}
			return filter;
		}
	}

	// Scale and shear of the quad; the sprite classes hold them.
	protected virtual Vector2 planeScale { get { return Vector2.one; } }
	protected virtual Vector2 planeShear { get { return Vector2.zero; } }

	// UV rectangle of the picture shown; the whole texture unless a sprite picks an atlas element.
	protected virtual Rect planeUV { get { return new Rect(0.0f, 0.0f, 1.0f, 1.0f); } }

	// The quad in local space: scaled size, placed by the anchor, moved by the offset.
	protected Rect GetLocalRect()
	{
		Vector2 s = planeScale;
		float w = m_width * Mathf.Abs(s.x);
		float h = m_height * Mathf.Abs(s.y);
		int column = (int)m_anchor % 3;
		int row = (int)m_anchor / 3;
		float x = -w * 0.5f * column;
		float y = -h + h * 0.5f * row;
		return new Rect(x + m_offset.x, y + m_offset.y, w, h);
	}

	// A component of this kind always comes with a MeshFilter and a MeshRenderer.
	protected virtual void Awake()
	{
		if (GetComponent<MeshFilter>() == null)
		{
			gameObject.AddComponent<MeshFilter>();
		}
		if (GetComponent<MeshRenderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	protected virtual void LateUpdate()
	{
		if (m_meshDirty)
		{
			Commit();
		}
	}

	// Applies the changed values to the mesh now instead of at the end of the frame.
	public void Commit()
	{
		MeshFilter filter = meshFilter;
		if (filter.sharedMesh == null)
		{
			filter.sharedMesh = new Mesh();
		}
		WriteMesh(filter.sharedMesh);
	}

	public void CreateMeshIfNeeded()
	{
		if (meshFilter.sharedMesh == null)
		{
			Commit();
		}
	}

	public void ForceUpdateMesh(Mesh mesh)
	{
		if (mesh != null)
		{
			WriteMesh(mesh);
		}
	}

	protected void WriteMesh(Mesh mesh)
	{
		Rect r = GetLocalRect();
		Vector2 shear = planeShear;
		Rect uv = planeUV;
		mesh.vertices = new Vector3[]
		{
			new Vector3(r.xMin, r.yMin, 0.0f),
			new Vector3(r.xMin + shear.x, r.yMax, 0.0f),
			new Vector3(r.xMax + shear.x, r.yMax + shear.y, 0.0f),
			new Vector3(r.xMax, r.yMin + shear.y, 0.0f),
		};
		mesh.uv = new Vector2[]
		{
			new Vector2(uv.xMin, uv.yMin),
			new Vector2(uv.xMin, uv.yMax),
			new Vector2(uv.xMax, uv.yMax),
			new Vector2(uv.xMax, uv.yMin),
		};
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		mesh.RecalculateBounds();
		m_meshDirty = false;
	}
}
