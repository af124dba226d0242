using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the dress-up dialogs: the cat they dress (m_CharacterAccessory) is the one whose accessories
/// AccessoryCopyUI puts on every cat, and finishing the copy closes that UI.
/// </summary>
public class AccessoryDialogBase : DialogBase
{
	[SerializeField]
	protected CharacterAccessoryManager m_CharacterAccessory;

	public virtual List<Accessory> GetAccessoriesList()
	{
		return new List<Accessory>(m_CharacterAccessory.GetAccessoryList());
	}

	public virtual void OnFinishCopy()
	{
		AccessoryCopyUI.sInstance.CloseUI();
	}
}
