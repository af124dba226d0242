// Stand-in for the ex2D sprite plug-in's exSpriteBase: the scale, shear, colour and atlas shared by exSprite and
// exSpriteBorder, held as values (the colour is only kept; nothing is drawn).
using UnityEngine;

public class exSpriteBase : exPlane
{
	[SerializeField] protected Vector2 m_scale = Vector2.one;
	[SerializeField] protected Vector2 m_shear = Vector2.zero;
	[SerializeField] protected Color m_color = Color.white;
	[SerializeField] protected exAtlas m_atlas;

	public Vector2 scale
	{
		get { return m_scale; }
		set { m_scale = value; m_meshDirty = true; }
	}

	public Vector2 shear
	{
		get { return m_shear; }
		set { m_shear = value; m_meshDirty = true; }
	}

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public exAtlas atlas
	{
		get { return m_atlas; }
	}

	// The quad's rectangle in local space, scale, anchor and offset applied.
	public Rect boundingRect
	{
		get { return GetLocalRect(); }
	}

	protected override Vector2 planeScale { get { return m_scale; } }
	protected override Vector2 planeShear { get { return m_shear; } }
}
