// The second island's parts the scene holds: the keeper of its extension areas, the map change dialog's question, and
// the buy dialog's picture of the cruise ship's extension, as the dialogs' prefabs hold them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The keeper of the second island's extension areas (ExtendAreaManager, found in the scene), which the celeb's
		/// tutorial and the missions ask; it holds no area yet.
		/// </summary>
		private static void AddExtendAreaManager(Dictionary<Type, Component> scene)
		{
			scene[typeof(ExtendAreaManager)] = new GameObject("ExtendAreaManager").AddComponent<ExtendAreaManager>();
		}

		/// <summary>
		/// The map change dialog's prefab (Resources/Dialog/DialogMapChange), which asks before the tram or an order
		/// card takes the player to the other island: its question (m_titleText), which the prefab holds.
		/// </summary>
		private static void AddMapChangeDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogMapChange", Vector3.zero);
			MapChangeDialog dialog = template.AddComponent<MapChangeDialog>();
			TextMeshHelper title = AddPopupText(template, "titleText");
			title.SetText("Go to the other island?");
			Set(dialog, "m_titleText", title);
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogMapChange", template);
		}

		/// <summary>
		/// The buy dialog's cruise ship icon (ShopAkindoDialog.m_ExtendCruiseShipIcon), which the cruise ship's extension
		/// shows: its sprite on a blank atlas, as the shop item's own icon.
		/// </summary>
		private static void AddAkindoCruiseShipIcon(ShopAkindoDialog dialog)
		{
			GameObject icon = AddSprite(Child(dialog.gameObject, "ExtendCruiseShipIcon", new Vector3(-120f, -20f, -1f)));
			icon.GetComponent<exSprite>().SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1, false);
			dialog.m_ExtendCruiseShipIcon = icon.AddComponent<ExtendCruiseShipIconManager>();
			dialog.m_ExtendCruiseShipIcon.m_ExtendCruiseShipIcon = icon.GetComponent<exSprite>();
		}
	}
}
