// The harbour's and the travel base's repairs, the traveler menu's trip lengths, the cats' speech balloon and the
// visiting traveler's dialog: the parts of the island scene and prefabs they need, as the scene
// would hold them.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The broken harbour (FisheryController's BrokenFisheryHarbor) at the foot of the harbour's pier under its
		/// HarborLocator, clear of the fishing place's rod box, shown instead of the harbour until it is repaired: a
		/// building of the FISHERY kind repaired for its price and time; done, it gives the first boat
		/// (ExtendBuildingObject.FinishExtendFisheryHarbor, found by its name).
		/// </summary>
		private static void AddBrokenHarbour(FisheryController controller, GameObject locator)
		{
			GameObject broken = Child(locator, "BrokenFisheryHarbor", new Vector3(0f, 0f, -1f));
			broken.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 1f);
			ExtendBuildingObject repair = broken.AddComponent<ExtendBuildingObject>();
			Set(repair, "m_BuildingType", ExtendBuildingObject.ExtendBuildingType.FISHERY);
			SetRepair(repair);
			Set(controller, "m_BrokenFisheryHarbor", repair);
		}

		/// <summary>The travel base's repair: it unlocks nothing else (ExtendType.NONE); the base hears it is done.</summary>
		private static void SetTravelBaseRepair(ExtendBuildingObject repair)
		{
			Set(repair, "m_extendType", ExtendBuildingObject.ExtendType.NONE);
			SetRepair(repair);
		}

		/// <summary>A building's repair as the cave's and the tram's: 3,000 coins, 10 minutes, no gate cats.</summary>
		private static void SetRepair(ExtendBuildingObject repair)
		{
			Set(repair, "m_Price", 3000);
			Set(repair, "m_BuildTime", 600);
			Set(repair, "m_GateNyanCount", 0);
			UIController.MakePlaceholder(repair);
		}

		/// <summary>
		/// The traveler menu's trip page (TravelerDialogSetTime): a button for each trip length, its ButtonNo the
		/// length's place in the page's m_Times, its text the length.
		/// </summary>
		private static void AddTripTimeButtons(GameObject template)
		{
			TravelerDialogSetTime page = template.GetComponentInChildren<TravelerDialogSetTime>(true);
			int[] times = (int[])typeof(TravelerDialogSetTime).GetField("m_Times", FIELDS).GetValue(page);
			for (int i = 0; i < times.Length; i++)
			{
				GameObject button = AddDialogButton(page.gameObject, "SetTimeButton" + i, new Vector3(i * 150f - 150f, -100f, -5f));
				button.GetComponent<ButtonManager>().ButtonNo = i;
				AddText(button, "Text", Vector3.zero).SetText(UIUtility.ConvertTime(times[i]));
			}
		}

		/// <summary>
		/// A visiting traveler's dialog's prefab (Resources/Dialog/DialogOtherTraveler): its like icon, which is its like
		/// button (ButtonNo LikeBtn, its collider the one the dialog locks), showing one of two pictures of a blank atlas
		/// (before and after the like); its other fields are filled as UIController fills a placeholder.
		/// </summary>
		private static void AddOtherTravelerDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogOtherTraveler", Vector3.zero);
			OtherTravelerDialog dialog = template.AddComponent<OtherTravelerDialog>();
			GameObject like = AddDialogButton(template, "LikeIcon", new Vector3(200f, -100f, -5f));
			like.GetComponent<ButtonManager>().ButtonNo = 1;
			exSprite icon = AtlasSprite(like);
			icon.atlas.elements = new exAtlas.Element[]
			{
				new exAtlas.Element { name = "Suteki_before", textureGUID = "Suteki_before" },
				new exAtlas.Element { name = "Suteki_after", textureGUID = "Suteki_after" },
			};
			Set(dialog, "m_likeIcon", icon);
			Set(dialog, "m_likeIconCollider", like.GetComponent<BoxCollider>());
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogOtherTraveler", template);
		}

		/// <summary>
		/// The speech balloon a cat speaks in (CatController.SpeechNoLabel: a visiting traveler's words), over the cat:
		/// its text, and where the cat stands while it talks (CatAnchor, the cat's own place).
		/// </summary>
		private static void AddSpeechPrefab(CatController cats, GameObject prefabs)
		{
			GameObject speech = Child(prefabs, "Speech", Vector3.zero);
			speech.AddComponent<SpeechManager>().m_Text = AddPopupText(speech, "Text");
			Child(speech, "CatAnchor", Vector3.zero);
			cats.m_SpeechPrefab = speech;
		}
	}
}
