/*
 * Fills one pack entry with an item icon, its count and at most one option badge. SetItem applies
 * the sprite, scale and offset through ShopIconHelper. SetOptionIcon then reads the item's option
 * flags to pick a badge.
 */
using UnityEngine;


public class ShopPackItem : MonoBehaviour
{
	[SerializeField] exSprite m_itemIcon;
	[SerializeField] exSprite[] m_iconOptions;
	[SerializeField] TextMeshHelper m_itemCount;
	
	[SerializeField] GameObject m_optionCat;
	[SerializeField] GameObject m_optionSound;
	[SerializeField] GameObject m_optionTile;
	[SerializeField] GameObject m_optionCatSound;

	[SerializeField] GameObject m_optionCatTile;
		
		
	public void SetItem(ItemList _item, int count)
	{
		m_itemIcon.GetComponent<ItemIconSprite>().SetSprite(_item);
		m_itemIcon.useTextureOffset = true;
		m_itemIcon.scale = ShopIconHelper.GetItemIconScale(_item, m_itemIcon);
		m_itemIcon.offset = ShopIconHelper.GetItemIconOffset(_item);

		ShopIconHelper.ItemIconOptionCheck(m_iconOptions, m_itemIcon, _item, this);
		SetOptionIcon(_item);

		m_itemCount.SetText(count.ToString());
	}
	
	void SetOptionIcon(ItemList item)
	{
		// All five badges are turned off first, so a reused entry keeps no badge from a previous
		// item.
		m_optionCat.SetActive(false);
		m_optionSound.SetActive(false);
		m_optionTile.SetActive(false);
		m_optionCatSound.SetActive(false);
		m_optionCatTile.SetActive(false);

		ItemListParam.InnerClass param = GameController.GetItemParam(item);
		
		// Flags are tested in priority order, and CAT with SOUND wins over CAT with TILE. For
		// example, CAT|SOUND|TILE shows only the cat-sound badge, and SOUND|TILE without CAT shows
		// only the sound badge.
		if((param.OptionIconType & ShopOptionIconType.CAT) != 0)
		{
			if((param.OptionIconType & ShopOptionIconType.SOUND) != 0)
			{
				m_optionCatSound.SetActive(true);
			}
			else if((param.OptionIconType & ShopOptionIconType.TILE) != 0)
			{
				m_optionCatTile.SetActive(true);
			}	
			else
			{
				m_optionCat.SetActive(true);
			}					
		}
		else if((param.OptionIconType & ShopOptionIconType.SOUND) != 0)
		{
			m_optionSound.SetActive(true);			
		}
		else if((param.OptionIconType & ShopOptionIconType.TILE) != 0)
		{
			m_optionTile.SetActive(true);
		}
	}
}
