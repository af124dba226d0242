// Stand-in for the ex2D sprite plug-in's exSpriteBorder: a nine-sliced panel of any width and height whose picture
// and border widths come from an exGUIBorder on an atlas. It keeps them and the quad; nothing is drawn.
using UnityEngine;

public class exSpriteBorder : exSpriteBase
{
	[SerializeField] protected exGUIBorder m_guiBorder;
	[SerializeField] protected int m_index = -1;

	protected override Rect planeUV
	{
		get
		{
			exAtlas.Element element = (m_atlas != null) ? m_atlas.GetElement(m_index) : null;
			return (element != null) ? element.coords : base.planeUV;
		}
	}

	// Takes the border's picture from `atlas`; the panel keeps its own width and height.
	public void SetBorder(exGUIBorder border, exAtlas atlas)
	{
		m_guiBorder = border;
		m_atlas = atlas;
		m_index = (border != null && atlas != null) ? atlas.GetIndexByGUID(border.textureGUID) : -1;
		m_meshDirty = true;
	}
}
