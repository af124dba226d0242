// The island scene's parts for the fish book's pages: a fish's page, the dialog of its goals' answer, and the event
// fish book with its photo template.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The fish book's stamp pictures (goal reached or not) and its rarity stars, by the names the code picks.</summary>
		private static readonly string[] FISH_BOOK_SPRITES = new string[] { "achieve_on", "achieve_off", "rare_star_1", "rare_star_2", "rare_star_3" };

		/// <summary>
		/// A fish's page (Resources/Dialog/DialogFishDictionaryDetail, with the parts FishDictionaryDetailDialog.Awake
		/// finds by name: the fish and its shadow, its number, name and tips, its record, its lures, its rarity stars
		/// and its three goals with their stamps), the dialog of its goals' answer (DialogFishingAchieveAccept) and
		/// the event fish book (DialogEventFishDictionary: its photo template, one copy a fish, and the scroll the
		/// copies go under).
		/// </summary>
		private static void AddFishBook(GameObject prefabs)
		{
			exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
			atlas.elements = new exAtlas.Element[FISH_BOOK_SPRITES.Length];
			for (int i = 0; i < FISH_BOOK_SPRITES.Length; i++)
			{
				atlas.elements[i] = new exAtlas.Element { name = FISH_BOOK_SPRITES[i] };
			}

			GameObject page = Child(prefabs, "DialogFishDictionaryDetail", Vector3.zero);
			page.AddComponent<Animation>();
			page.AddComponent<exSpriteBorder>();
			GameObject photo = Child(page, "PhotoBg", new Vector3(-200f, 80f, -1f));
			Child(photo, "FishSprite", Vector3.zero).AddComponent<exSprite>();
			Child(photo, "FishShadow", Vector3.zero).AddComponent<exSprite>();
			Child(photo, "Bubbles", Vector3.zero);
			AddPopupText(Child(photo, "NameBg", new Vector3(0f, -120f, 0f)), "NameText");
			GameObject stars = Child(photo, "Stars", new Vector3(0f, 120f, 0f));
			for (int i = 0; i < 7; i++)
			{
				AddFishBookSprite(stars, "star_" + i, new Vector3(i * 20f - 60f, 0f, 0f), atlas);
			}
			AddPopupText(page, "NumberText").transform.localPosition = new Vector3(-200f, 250f, -1f);
			GameObject detail = Child(page, "DetailBg", new Vector3(200f, 150f, -1f));
			AddPopupText(detail, "TipsText");
			Child(detail, "LureText", Vector3.zero);
			GameObject lures = Child(detail, "Lures", new Vector3(0f, -60f, 0f));
			for (int i = 0; i < 3; i++)
			{
				Child(lures, "Lure_" + i, new Vector3(i * 60f - 60f, 0f, 0f)).AddComponent<exSprite>();
			}
			Set(page.AddComponent<FishDictionaryDetailDialog>(), "m_LureTextPos", new Vector3[] { new Vector3(-60f, -60f, 0f), new Vector3(-90f, -60f, 0f), new Vector3(-120f, -60f, 0f) });
			GameObject record = Child(page, "RecordBg", new Vector3(200f, 20f, -1f));
			AddPopupText(AddPopupText(record, "RecordSizeTitleText").gameObject, "RecordSizeText").transform.localPosition = new Vector3(120f, 0f, 0f);
			TextMeshHelper count = AddPopupText(record, "RecordCountTitleText");
			count.transform.localPosition = new Vector3(0f, -40f, 0f);
			AddPopupText(count.gameObject, "RecordCountText").transform.localPosition = new Vector3(120f, 0f, 0f);
			GameObject goals = Child(page, "AchieveBg", new Vector3(200f, -120f, -1f));
			for (int i = 1; i <= 3; i++)
			{
				GameObject goal = AddFishBookSprite(goals, "Achieve_" + i, new Vector3(0f, 60f - i * 40f, 0f), atlas);
				AddPopupText(goal, "AchieveText");
				Child(goal, "Light", Vector3.zero);
				GameObject stamp = Child(goals, "AchieveStamp_" + i, new Vector3(150f, -60f, -1f));
				stamp.AddComponent<exSprite>();
				stamp.AddComponent<Animation>();
				Child(goals, "AchieveStamp_" + i + "_us", new Vector3(150f, -60f, -1f));
			}
			UIController.MakePlaceholder(page.GetComponent<FishDictionaryDetailDialog>());
			EngineHost.RegisterPrefab("Dialog/DialogFishDictionaryDetail", page);

			AddBookAcceptDialog<FishingAchieveAcceptDialog>(prefabs, "DialogFishingAchieveAccept");

			GameObject book = Child(prefabs, "DialogEventFishDictionary", Vector3.zero);
			EventFishDictionaryDialog bookDialog = book.AddComponent<EventFishDictionaryDialog>();
			bookDialog.m_ScrollObj = Child(book, "Scroll", new Vector3(0f, 170f, -1f));
			bookDialog.m_PhotoObject = Child(book, "PhotoObject", Vector3.zero);
			GameObject button = Child(bookDialog.m_PhotoObject, "Photo", new Vector3(0f, 0f, -1f));
			button.AddComponent<BoxCollider>().size = new Vector3(140f, 160f, 1f);
			button.AddComponent<ButtonManager>().CallBackClass = book;
			Child(button, "New", new Vector3(50f, 60f, -1f));
			foreach (string part in new string[] { "Fish", "Background" })
			{
				Child(bookDialog.m_PhotoObject, part, Vector3.zero).AddComponent<exSprite>();
			}
			for (int i = 1; i <= 3; i++)
			{
				Child(AddFishBookSprite(bookDialog.m_PhotoObject, "Achieve" + i, new Vector3(i * 40f - 80f, -60f, -1f), atlas), "Light", Vector3.zero);
			}
			UIController.MakePlaceholder(bookDialog);
			EngineHost.RegisterPrefab("Dialog/DialogEventFishDictionary", book);
		}

		/// <summary>A sprite of the fish book's atlas (the code switches its picture by name).</summary>
		private static GameObject AddFishBookSprite(GameObject parent, string name, Vector3 localPosition, exAtlas atlas)
		{
			GameObject sprite = Child(parent, name, localPosition);
			sprite.AddComponent<exSprite>().SetSprite(atlas, -1, false);
			return sprite;
		}
	}
}
