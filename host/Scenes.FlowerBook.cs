// The flower book's dialogs: its list and a flower's page.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The flower book's list (Resources/Dialog/DialogFlowerDictionary): where its buttons stand (List, twelve to a
		/// row across the screen), the flower button it copies there for each flower (with its name's and count's texts
		/// and its new mark), hidden, and the close button; and a flower's page (DialogFlowerDictionaryDetail) with its
		/// two goals' texts and marks (a mark shown while its goal is reached), its other fields filled as UIController
		/// fills a placeholder.
		/// </summary>
		private static void AddFlowerBookDialogs(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogFlowerDictionary", Vector3.zero);
			FlowerDictionaryDialog dialog = template.AddComponent<FlowerDictionaryDialog>();
			dialog.m_List = Child(template, "List", new Vector3(-495f, 200f, -1f)).transform;
			GameObject button = AddDialogButton(template, "FlowerButton", Vector3.zero);
			button.GetComponent<BoxCollider>().size = new Vector3(86f, 56f, 1f);
			AddPopupText(button, "NameText");
			AddPopupText(button, "CountText");
			Child(button, "NewMark", Vector3.zero);
			button.SetActive(false);
			dialog.m_FlowerButtonPrefab = button.GetComponent<ButtonManager>();
			AddDialogButton(template, "CloseButton", new Vector3(500f, 280f, -1f));
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogFlowerDictionary", template);

			GameObject page = Child(prefabs, "DialogFlowerDictionaryDetail", Vector3.zero);
			FlowerDictionaryDetailDialog detail = page.AddComponent<FlowerDictionaryDetailDialog>();
			detail.m_AchieveTexts.Add(AddPopupText(page, "AchieveText1"));
			detail.m_AchieveTexts.Add(AddPopupText(page, "AchieveText2"));
			detail.m_AchieveMarks.Add(Child(page, "AchieveMark1", Vector3.zero));
			detail.m_AchieveMarks.Add(Child(page, "AchieveMark2", Vector3.zero));
			UIController.MakePlaceholder(detail);
			EngineHost.RegisterPrefab("Dialog/DialogFlowerDictionaryDetail", page);
		}
	}
}
