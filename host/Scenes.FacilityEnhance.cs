// The facility enhancer's list dialog.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The facility enhancer's list (Resources/Dialog/DialogFacilityEnhance): its scroller (Background/Scroller), the
		/// shelf the dialog stands there (FacilityEnhanceShelf) and the facility button it copies onto the shelf for each
		/// facility (with its name's text), both hidden, and the close button.
		/// </summary>
		private static void AddFacilityEnhanceDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogFacilityEnhance", Vector3.zero);
			FacilityEnhanceDialog dialog = template.AddComponent<FacilityEnhanceDialog>();
			dialog.m_Scroller = Child(Child(template, "Background", Vector3.zero), "Scroller", new Vector3(-320f, 100f, -1f)).transform;
			dialog.m_ShelfPrefab = Child(template, "FacilityEnhanceShelf", Vector3.zero);
			GameObject button = AddDialogButton(template, "FacilityButton", Vector3.zero);
			AddPopupText(button, "NameText");
			dialog.m_FacilityButtonPrefab = button.GetComponent<ButtonManager>();
			AddDialogButton(template, "CloseButton", new Vector3(450f, 250f, -1f));
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogFacilityEnhance", template);
		}
	}
}
