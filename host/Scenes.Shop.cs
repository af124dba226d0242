using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The shop's buy dialog (Resources/Dialog/DialogSHOPAkindo), which a tapped shop item opens: its buy button
		/// (PurchaseButton) calls the dialog's OnTappedAcceptButton, its other button (NonPurchaseButton) its
		/// OnTappedCancelButton; the item's icon, price icons and the pictures laid over the icon are sprites. Its other
		/// parts are filled as UIController fills a placeholder, with the texts shown.
		/// </summary>
		private static void AddShopAkindoDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogSHOPAkindo", Vector3.zero);
			ShopAkindoDialog dialog = template.AddComponent<ShopAkindoDialog>();
			dialog.m_BuyButton = AddAkindoButton(template, "PurchaseButton", new Vector3(150f, -205f, -1f), "OnTappedAcceptButton");
			dialog.m_NotBuyButton = AddAkindoButton(template, "NonPurchaseButton", new Vector3(-130f, -205f, -1f), "OnTappedCancelButton");
			dialog.m_BuyButtonText = AddText(dialog.m_BuyButton, "PurchaseText", Vector3.zero);
			dialog.m_NotBuyButtonText = AddText(dialog.m_NotBuyButton, "NonPurchaseText", Vector3.zero);
			dialog.m_IconTexture = AddSprite(Child(template, "ItemIcon", new Vector3(-120f, -20f, -1f))).GetComponent<exSprite>();
			dialog.m_PriceIcon = AddSprite(Child(template, "PriceIcon", new Vector3(60f, -20f, -1f))).GetComponent<exSprite>();
			Set(dialog, "m_subPriceIcon", AddSprite(Child(template, "SubPriceIcon", Vector3.zero)).GetComponent<exSprite>());
			Set(dialog, "m_ItemOptions", new exSprite[] { AddSprite(Child(template, "ItemIconOption0", Vector3.zero)).GetComponent<exSprite>(),
				AddSprite(Child(template, "ItemIconOption1", Vector3.zero)).GetComponent<exSprite>() });
			AddAkindoCruiseShipIcon(dialog);
			// The shop's extension shows the shop's picture (on a blank atlas) with an option part for each shop level.
			GameObject shopIcon = AddSprite(Child(template, "ExtendShopIcon", new Vector3(-120f, -20f, -1f)));
			shopIcon.GetComponent<exSprite>().SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1, false);
			dialog.m_ExtendShopIcon = shopIcon.AddComponent<ExtendShopIconManager>();
			dialog.m_ExtendShopIcon.m_ExtendShopIcon = shopIcon.GetComponent<exSprite>();
			UIController.MakePlaceholder(dialog.m_ExtendShopIcon);
			UIController.MakePlaceholder(dialog);
			foreach (TextMeshHelper text in template.GetComponentsInChildren<TextMeshHelper>(true))
			{
				if (text.m_TextMesh == null && text.GetComponent<TextMesh>() == null)
				{
					text.m_TextMesh = text.gameObject.AddComponent<TextMesh>();
				}
			}
			EngineHost.RegisterPrefab("Dialog/DialogSHOPAkindo", template);
		}

		/// <summary>A button of the buy dialog that calls the dialog's method of its own.</summary>
		private static GameObject AddAkindoButton(GameObject dialog, string name, Vector3 localPosition, string releasedMethod)
		{
			GameObject button = Child(dialog, name, localPosition);
			button.AddComponent<BoxCollider>().size = new Vector3(200f, 80f, 1f);
			ButtonManager manager = button.AddComponent<ButtonManager>();
			manager.CallBackClass = dialog;
			Set(manager, "m_ReleasedMethod", releasedMethod);
			return button;
		}
	}
}
