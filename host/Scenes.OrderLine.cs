// The order line's scroll and its cards' buttons and order rows.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The order line's cards lie on its scrolling object, which moves sideways (OrderLineDialog: its limit, a card
		/// CHILD_POSITION, 380, past the three in view): each island's panel starts a card to the left, so the first three
		/// cards stand in view; a drag on the back behind them scrolls.
		/// </summary>
		private static void AddOrderLineScroll(GameObject template, OrderLineDialog dialog)
		{
			GameObject back = Child(template, "Back", new Vector3(0f, 0f, 10f));
			back.tag = "Scroller";
			back.AddComponent<BoxCollider>().size = new Vector3(1136f, 640f, 1f);
			dialog.m_ScrollObj = Child(template, "ScrollObj", Vector3.zero);
			dialog.m_ScrollState = DialogBase.ScrollState.WIDTH;
			Set(dialog, "m_Island1ListPanel", Child(dialog.m_ScrollObj, "Island1ListPanel", new Vector3(-380f, 0f, 0f)).transform);
			Set(dialog, "m_Island2ListPanel", Child(dialog.m_ScrollObj, "Island2ListPanel", new Vector3(-380f, 0f, 0f)).transform);
		}

		/// <summary>
		/// A visitor's card's own buttons before its paper, which call the card back: the bye-bye button (ButtonByeBye)
		/// at its foot sends the visitor home. The first island's card has its check box (SelectCheckBox, its tick
		/// inside, off) at its top right, which marks the visitor for the dialog's DeleteSelectButton, and the rows of
		/// the visitor's order (Item_0 to Item_2: the item's icon, the count asked and held, its name and a tick when
		/// enough are held), which its menu fills (OrderLineDialogBase.SetUpItem, which also clears the check box).
		/// </summary>
		private static void AddOrderLineCardParts(OrderLineDialogBase card)
		{
			AddOrderLineCardButton(card, "ButtonByeBye", new Vector3(0f, -160f, -1f), new Vector3(200f, 60f, 1f));
			if (card is OrderLineDialogIsland1Cat)
			{
				GameObject box = AddOrderLineCardButton(card, "SelectCheckBox", new Vector3(140f, 160f, -1f), new Vector3(60f, 60f, 1f));
				Set(card, "m_selectCheckButton", box);
				GameObject tick = Child(box, "CheckIcon", Vector3.zero);
				tick.SetActive(false);
				Set(card, "m_selectCheckIcon", tick);
				Set(card, "m_isIsland1", true);
				List<ItemIconSprite> icons = new List<ItemIconSprite>();
				List<TextMeshHelper>[] texts = new List<TextMeshHelper>[] { new List<TextMeshHelper>(), new List<TextMeshHelper>(), new List<TextMeshHelper>() };
				List<GameObject> checks = new List<GameObject>();
				for (int i = 0; i < 3; i++)
				{
					GameObject row = Child(card.gameObject, "Item_" + i, new Vector3(0f, 80f - i * 70f, -1f));
					icons.Add(AddSprite(Child(row, "Icon", new Vector3(-130f, 0f, 0f))).AddComponent<ItemIconSprite>());
					texts[0].Add(AddText(row, "NeedCount", new Vector3(-80f, 0f, 0f)));
					texts[1].Add(AddText(row, "OwnCount", new Vector3(-30f, 0f, 0f)));
					texts[2].Add(AddText(row, "Name", new Vector3(60f, 0f, 0f)));
					checks.Add(Child(row, "EnoughCheck", new Vector3(140f, 0f, 0f)));
				}
				Set(card, "m_needItemIcons", icons);
				Set(card, "m_itemNeedCounts", texts[0]);
				Set(card, "m_itemOwnCounts", texts[1]);
				Set(card, "m_itemNames", texts[2]);
				Set(card, "m_enoughChecks", checks);
			}
		}

		private static GameObject AddOrderLineCardButton(OrderLineDialogBase card, string name, Vector3 localPosition, Vector3 size)
		{
			GameObject button = Child(card.gameObject, name, localPosition);
			button.AddComponent<BoxCollider>().size = size;
			button.AddComponent<ButtonManager>().CallBackClass = card.gameObject;
			return button;
		}
	}
}
