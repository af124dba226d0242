using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One accessory item as the cat wears it, shipped as Resources/&lt;item name&gt; (AccessoryManager loads it by
/// the item's name): the parts it puts on the cat (Accessory prefabs under Resources/Accessory/) and the
/// motion, with its colour, that wearing it lets the cat play (CharacterState_AccessoryPose / Focus).
/// </summary>
public class WearAccessoryInfo : ScriptableObject
{
	[SerializeField]
	private List<Accessory> m_AccessoryList = new List<Accessory>();

	[SerializeField]
	private CharaAnime m_SpecialMotion = SpecialMotionList.None;

	[SerializeField]
	private Color m_SpecialMotionColor = Color.white;

	public List<Accessory> AccessoryList { get { return m_AccessoryList; } }

	public CharaAnime SpecialMotion { get { return m_SpecialMotion; } }

	public Color SpecialMotionColor { get { return m_SpecialMotionColor; } }

	/// <summary>The item this accessory is (its asset's name); NONE for a name that is no item.</summary>
	public ItemList ToItemList()
	{
		ItemList item;
		if (Enum.TryParse<ItemList>(name, out item))
		{
			return item;
		}
		return ItemList.NONE;
	}
}
