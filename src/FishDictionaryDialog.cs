using UnityEngine;

/// <summary>The fish book (opened by name "DialogFishDictionary"); a fish's button, named by its item, opens its page.</summary>
public class FishDictionaryDialog : DialogBase
{
	/// <summary>The scale a fish's icon is drawn at (its item's icon scale).</summary>
	public static Vector2 GetFishSize(ItemList fish)
	{
		ItemListParam.InnerClass param = GameController.GetItemParam(fish);
		return new Vector2(param.IconScaleX, param.IconScaleY);
	}

	protected override void Opened()
	{
		CheckTouch();
		UpdateReverb();
		OverLimitCheck();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		default:
			ItemList fish;
			if (System.Enum.TryParse(iButton.name, out fish))
			{
				UIController.OpenDialogFishDictionaryDetail(fish);
			}
			break;
		}
	}
}
