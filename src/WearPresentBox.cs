/*
 * Passes an item on to the ItemIconSprite it holds, through SetSprite.
 */
using UnityEngine;

public class WearPresentBox : MonoBehaviour {
	private ItemIconSprite m_Itemsprite;

	public void SetSprite( ItemList item )
	{
		m_Itemsprite.SetSprite( item );
	}

}
