using UnityEngine;

/// <summary>
/// The order dialog's first order: the tutorial waits until the dialog is set to an order cat
/// (ShopOrderDialog.SetOrder) and then ends.
/// </summary>
public class Tutorial_ExtendsOrder : TutorialBase2<Tutorial_ExtendsOrder>
{
	public enum StateList
	{
		WAIT_SET_ORDER,
	}

	static bool HasSetOrder = false;

	public void WAIT_SET_ORDER()
	{
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_SET_ORDER && HasSetOrder)
		{
			NextTutorial(0.0f);
		}
	}

	public static void SetOrder(OrderIsland1CharaManager cat)
	{
		HasSetOrder = cat != null;
	}
}
