/*
 * Shows the action buttons beside an object being bought or moved and carries out the one pressed.
 * PurchasePattern and MovePattern store TargetObject and choose which of the in-box, custom-deco
 * and turn buttons appear; decide and cancel always appear. SetButtons lays the visible buttons
 * out in a row centred on x = 0. ButtonReleased dispatches on the pressed button's GameObject
 * name, so scene names must match its case labels. Awake publishes sInstance and hides all five
 * buttons until a pattern is chosen.
 */
using UnityEngine;

public class ObjectMoveAssistButtons : MonoBehaviour
{
	public ObjectManager TargetObject
	{
		get
		{
			return this.m_TargetObject;
		}
		set
		{
			this.m_TargetObject = value;
		}
	}

	private Vector3 GetPosition(int max, int index)
	{
		// Spaces buttons 100 apart around x = 0 at y = -50; with max 3, indices 0, 1 and 2 land at
		// -100, 0 and 100.
		return new Vector3((float)((max - 1) * -50 + index * 100), -50f, 0f);
	}

	private void Awake()
	{
		ObjectMoveAssistButtons.sInstance = this;
		this.m_DecideButton.SetActive(false);
		this.m_CancelButton.SetActive(false);
		this.m_InBoxButton.SetActive(false);
		this.m_CustomButton.SetActive(false);
		this.m_TurnButton.SetActive(false);
	}

	private void SetButtons(bool inBox, bool cdp, bool turn)
	{
		bool showDecide = true;
		bool showCancel = true;
		// Decide and cancel always count, so count runs from 2 to 5; in-box plus turn gives 4,
		// placed at x = -150, -50, 50 and 150.
		int count = ((!showDecide) ? 0 : 1) + ((!inBox) ? 0 : 1) + ((!showCancel) ? 0 : 1) + ((!cdp) ? 0 : 1) + ((!turn) ? 0 : 1);
		this.m_DecideButton.SetActive(showDecide);
		this.m_CancelButton.SetActive(showCancel);
		this.m_InBoxButton.SetActive(inBox);
		this.m_CustomButton.SetActive(cdp);
		this.m_TurnButton.SetActive(turn);
		int index = 0;
		// index advances only for shown buttons, keeping the order decide, cancel, in-box, custom,
		// turn with no gaps; hidden buttons park at the origin.
		this.m_DecideButton.transform.localPosition = ((!showDecide) ? Vector3.zero : this.GetPosition(count, index++));
		this.m_CancelButton.transform.localPosition = ((!showCancel) ? Vector3.zero : this.GetPosition(count, index++));
		this.m_InBoxButton.transform.localPosition = ((!inBox) ? Vector3.zero : this.GetPosition(count, index++));
		this.m_CustomButton.transform.localPosition = ((!cdp) ? Vector3.zero : this.GetPosition(count, index++));
		this.m_TurnButton.transform.localPosition = ((!turn) ? Vector3.zero : this.GetPosition(count, index++));
	}

	public bool IsDecideActive()
	{
		return this.m_DecideButton.activeSelf;
	}

	public Transform GetDecideTransform()
	{
		return this.m_DecideButton.transform;
	}

	public void PurchasePattern(ObjectManager targetObject)
	{
		this.TargetObject = targetObject;
		// A purchase never offers in-box or custom-deco; turn shows only if the object is
		// turnable.
		this.SetButtons(false, false, this.TargetObject.IsTurnable());
	}

	public void MovePattern(ObjectManager targetObject)
	{
		this.TargetObject = targetObject;
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(targetObject.m_Item);
		// Deco-part shop types and all other items follow separate rule sets.
		if (ItemUtility.IsShopTypeDecoparts(itemParam.ShopType))
		{
			this.MoveDecoPattern();
		}
		else
		{
			this.MoveNonDecoPattern();
		}
	}

	private void MoveDecoPattern()
	{
		// Fences and not-inverted items can be boxed but not turned; items passing
		// IsSecondIslandCatShop and upgrading objects can only be turned; other deco parts get
		// both.
		if (MapController.sInstance.IsFenceObject(this.TargetObject.m_ObjectType))
		{
			this.SetButtons(true, false, false);
		}
		else if (NotInvertedItem.IsNotInvertedItem(this.TargetObject.m_Item, this.TargetObject.gameObject))
		{
			this.SetButtons(true, false, false);
		}
		else if (ItemUtility.IsSecondIslandCatShop(this.TargetObject.m_Item))
		{
			this.SetButtons(false, false, true);
		}
		else
		{
			UpgradeEventManager upgradeEvent = this.TargetObject.GetComponent<UpgradeEventManager>();
			if (upgradeEvent != null && upgradeEvent.IsUpgrading())
			{
				this.SetButtons(false, false, true);
			}
			else
			{
				this.SetButtons(true, false, true);
			}
		}
	}

	private void MoveNonDecoPattern()
	{
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(this.TargetObject.m_Item);
		// A field in state NONE can be boxed and turned; a field in any other state falls through
		// to the later checks.
		if (this.TargetObject.m_Item == ItemList.FIELD)
		{
			FieldManager field = this.TargetObject.GetComponent<FieldManager>();
			if (field != null && field.m_State == FieldManager.FieldState.NONE)
			{
				this.SetButtons(true, false, true);
				return;
			}
		}
		// Flowerbeds get only decide and cancel.
		if (this.TargetObject.m_Item == ItemList.FLOWERBED)
		{
			this.SetButtons(false, false, false);
			return;
		}
		// These objects can be boxed and turned: storage-capable facilities, FacilityDecoSub
		// parts, breeders neither breeding nor holding a completion item, non-upgrading objects,
		// enhancers and easels.
		ProcessingFacilityManager processingFacility = this.TargetObject.GetComponent<ProcessingFacilityManager>();
		if (processingFacility != null && processingFacility.CanStorage)
		{
			this.SetButtons(true, false, true);
		}
		else
		{
			FacilityDecoMain decoMain = this.TargetObject.GetComponent<FacilityDecoMain>();
			if (decoMain != null && decoMain.CanStorage)
			{
				this.SetButtons(true, false, true);
			}
			else if (this.TargetObject.GetComponent<FacilityDecoSub>() != null)
			{
				this.SetButtons(true, false, true);
			}
			else
			{
				EventBreedManager eventBreed = this.TargetObject.GetComponent<EventBreedManager>();
				if (eventBreed != null && !eventBreed.IsBreeding() && !eventBreed.HasCompletionItem())
				{
					this.SetButtons(true, false, true);
				}
				else
				{
					UpgradeEventManager upgradeEvent = this.TargetObject.GetComponent<UpgradeEventManager>();
					if (upgradeEvent != null && !upgradeEvent.IsUpgrading())
					{
						this.SetButtons(true, false, true);
					}
					else if (this.TargetObject.GetComponent<FacilityEnhancer>() != null)
					{
						this.SetButtons(true, false, true);
					}
					else if (itemParam != null && itemParam.ShopType == ShopType.EASEL)
					{
						this.SetButtons(true, false, true);
					}
					else if (itemParam != null && itemParam.ShopType == ShopType.CDP_MAIN)
					{
						// Only CDP_MAIN shop items get all three optional buttons; anything
						// matched by no earlier rule can only be turned.
						this.SetButtons(true, true, true);
					}
					else
					{
						this.SetButtons(false, false, true);
					}
				}
			}
		}
	}

	public void ButtonReleased(ButtonManager iButton)
	{
		// Dispatch uses the GameObject name, so renaming a button in the scene silently disables
		// its action.
		string name = iButton.name;
		switch (name)
		{
		case "DecideButton":
			TouchController.sInstance.OnPushDecideButton();
			break;
		case "CancelButton":
			TouchController.sInstance.OnPushCancelButton();
			break;
		case "InBoxButton":
		{
			TouchController.SetMovingModeFlag(false);
			this.TargetObject.ObjectPutAway();
			// During a purchase nothing is returned to the box. Otherwise the object goes back as
			// a CDP box entry for CDP_MAIN, or as one box item under its ObjectName. The
			// parameters here are looked up by transform name, not by m_Item.
			if (!TouchController.sInstance.GetPurchaseFlag())
			{
				ItemListParam.InnerClass itemParam = GameController.GetItemParam(this.TargetObject.transform.name);
				if (itemParam.ShopType == ShopType.CDP_MAIN)
				{
					GameController.sInstance.CDPBox.OnInBoxObject(this.TargetObject.GetComponent<CustomDecoPartsObject>());
				}
				else
				{
					PlayerController.AddBoxItemList(itemParam.ObjectName, 1);
				}
			}
			this.TargetObject.Destroy();
			TouchController.sInstance.CloseObjectMoveAssist();
			this.TargetObject = null;
			// Both deco-part connection checks rerun after the object is gone.
			GameController.sInstance.m_ConnectDecoPart.AllDecoPartCheck();
			GameController.sInstance.m_ConnectTileDecoPart.AllDecoPartCheck();
			break;
		}
		case "CustomDecoButton":
		{
			int edgeLength = this.TargetObject.EdgeLength();
			// An EdgeLength of -1 is handled like a blocked area and shows the caution text
			// instead of the dialog; the dialog also needs a CustomDecoPartsObject on the target.
			if (edgeLength != -1 && MapController.sInstance.IsSpaced(this.TargetObject.m_Coord, edgeLength, this.TargetObject))
			{
				CustomDecoPartsObject customDecoParts = this.TargetObject.GetComponent<CustomDecoPartsObject>();
				if (customDecoParts != null)
				{
					UIController.OpenShopAkindoCDPDialog(this.TargetObject.m_Item, customDecoParts);
				}
			}
			else
			{
				TouchController.sInstance.CreateFieldCaution(TouchController.sInstance.m_ObjectMoveAssist.transform, GameString.GetString("FIELDCAUTION6", false, true), Color.black);
			}
			break;
		}
		case "TurnButton":
			this.TargetObject.ObjectTurn();
			break;
		}
	}

	/// <summary>
	/// Set in Awake, so the most recently awoken instance wins.
	/// </summary>
	public static ObjectMoveAssistButtons sInstance;

	[SerializeField]
	private GameObject m_DecideButton;

	[SerializeField]
	private GameObject m_CancelButton;

	[SerializeField]
	private GameObject m_InBoxButton;

	[SerializeField]
	private GameObject m_TurnButton;

	[SerializeField]
	private GameObject m_CustomButton;

	private ObjectManager m_TargetObject;
}
