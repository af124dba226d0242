using UnityEngine;

/// <summary>
/// The figure that shows an accessory in the shop's speech dialog: its body (the sprites of its object)
/// stays hidden while the accessory loads, so that body and accessory appear together.
/// </summary>
public class AccessoryMannequin : MonoBehaviour
{
	/// <summary>Shows or hides the body; true when the body is shown.</summary>
	public bool SetBodyVisible(bool visible)
	{
		foreach (exSprite sprite in GetComponents<exSprite>())
		{
			sprite.enabled = visible;
		}
		return visible;
	}
}
