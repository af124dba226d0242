// The order line's scroll.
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
	}
}
