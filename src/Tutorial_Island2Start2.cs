/*
 * Tutorial steps that walk the player through buying, building and using the donut shop. The
 * purchase steps point arrows at the shop button and the item, then wait for placement. Update
 * finds the shop lazily, and it advances two steps itself: once the shop is open, and once an
 * old-fashioned donut is in the inventory. Between them, the player is guided to open the shop
 * popup and press cook.
 */
using UnityEngine;

public class Tutorial_Island2Start2 : TutorialBase2<Tutorial_Island2Start2>
{
	#region TutorialBase

	public enum StateList
	{
		WAIT_PURCHASE_DONUTSHOP1,
		WAIT_PURCHASE_DONUTSHOP2,
		WAIT_PURCHASE_DONUTSHOP3,
		WAIT_END_BUILD,
		SPEECH59,
		WAIT_OPEN_POPUP,
		WAIT_CREATE1,
		WAIT_CREATE2,
		WAIT_CREATE_END_DONUT
	}

	private ProcessingFacilityManager m_DonutShop;

	public void WAIT_PURCHASE_DONUTSHOP1()
	{
		SetArrowOnShopButtonAndWait(ShopType.BUILDING);
	}

	public void WAIT_PURCHASE_DONUTSHOP2()
	{
		SetArrowOnShopItemAndWait(FACILITY_ID.DONUTSHOP.ToString());
	}
	
	public void WAIT_PURCHASE_DONUTSHOP3()
	{
		WaitPurchaseObjectIfEndForceDisposition(FACILITY_ID.DONUTSHOP.ToString());
	}

	public void WAIT_END_BUILD()
	{
		SaveProgress();
	}

	public void SPEECH59()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 59, 0, true);
	}

	public void WAIT_OPEN_POPUP()
	{
		SaveProgress();

		// If this donut is already being made, the popup and cook steps are skipped and the
		// tutorial jumps straight to waiting for the finished donut.
		if(m_DonutShop.IsCreatingItem(ItemList.DONUTOLDFASHIONED))
		{
			this.MoveTutorial((int)StateList.WAIT_CREATE_END_DONUT);
		}
		else
		{
			// The arrow sits at offset (0, 3.5, 4) from the shop and waits for the facility popup
			// of the donut shop.
			ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.FACILITY
			                            , m_DonutShop.transform
			                            , new Vector3(0, 3.5f, 4)
			                            , FACILITY_ID.DONUTSHOP.ToString()
			                            );
		}
	}

	public void WAIT_CREATE1()
	{
		// Set before pointing at the popup's first button.
		PrevTutorialOffset = 1;
		ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.FACILITY
		                              , "Button_0");
	}

	public void WAIT_CREATE2()
	{
		ActiveArrowAndWaitTapButton(Tutorial.ButtonType.FACILITY_COOK);
	}

	public void WAIT_CREATE_END_DONUT()
	{
		SaveProgress();
	}

	#endregion // TutorialBase

	private void Update()
	{
		base.Update();

		// The shop is searched for every frame until it is found.
		if (m_DonutShop == null)
		{
			Transform donutshop = TutorialUtility.GetDonutShop();
			if ( donutshop != null )
			{
				m_DonutShop = donutshop.GetComponent<ProcessingFacilityManager>();
			}
		}

		switch ( Progress )
		{
		case (int)StateList.WAIT_END_BUILD:
			// ドーナツ屋が開店したかどうか
			if ( m_DonutShop.IsOpening )
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_CREATE_END_DONUT:
				// Advances once the player holds at least one old-fashioned donut.
				if(0 < PlayerController.GetItemCount(ItemList.DONUTOLDFASHIONED))
				{
					NextTutorial();
				}
				break;
		}
	}
}
