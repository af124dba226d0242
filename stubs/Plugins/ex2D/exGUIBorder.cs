// Stand-in for the ex2D sprite plug-in's exGUIBorder: an asset naming (by texture id) the picture an exSpriteBorder
// stretches into a panel.
using UnityEngine;

public class exGUIBorder : ScriptableObject
{
	public string textureGUID;
}
