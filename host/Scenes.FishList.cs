// The fish book's list dialog.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The fish book (Resources/Dialog/DialogFishDictionary): its scroll object (Scroller/ScrollObj, its first row at
		/// the top), which a drag on the back behind it scrolls; the fish's button it copies there for each fish (its
		/// "Fish" sprite), which calls back the dialog, hidden; and the close button.
		/// </summary>
		private static void AddFishDictionaryDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogFishDictionary", Vector3.zero);
			FishDictionaryDialog dialog = template.AddComponent<FishDictionaryDialog>();
			GameObject back = Child(template, "Back", new Vector3(0f, 0f, 10f));
			back.tag = "Scroller";
			back.AddComponent<BoxCollider>().size = new Vector3(1136f, 640f, 1f);
			dialog.m_ScrollObj = Child(Child(template, "Scroller", new Vector3(0f, 170f, -1f)), "ScrollObj", Vector3.zero);
			dialog.m_ScrollState = DialogBase.ScrollState.HEIGHT;
			dialog.m_PhotoObject = AddDialogButton(template, "PhotoObject", Vector3.zero);
			dialog.m_PhotoObject.GetComponent<BoxCollider>().size = new Vector3(140f, 160f, 1f);
			AddSprite(Child(dialog.m_PhotoObject, "Fish", Vector3.zero));
			dialog.m_PhotoObject.SetActive(false);
			AddDialogButton(template, "CloseButton", new Vector3(450f, 250f, -1f));
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogFishDictionary", template);
		}
	}
}
