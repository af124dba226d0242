/*
 * Guides the player through enhancing a facility: it tops up blueprints, points at the shop to buy
 * the enhancer, waits for the enhancer to be placed, then steers them through the enhance dialogs
 * until the bakery's COINUP ability is unlocked. Each StateList entry has a public method of the
 * same name. Update polls a condition for the waiting states and calls NextTutorial when that
 * condition holds. Update also caches both enhance dialogs, which the state methods and checks
 * test with IsForefront, while HasBought and HasSet find the enhancer by name among the children
 * of FacilityEnhancerBox.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_FacilityEnhance : TutorialBase2<Tutorial_FacilityEnhance>
{
	public enum StateList
	{
		WAIT_RELEASE,

		PRESENT_BLUEPRINT,
		SPEECH_NYAS_1,

		// ショップから教材を購入
		SHOP_1,
		SHOP_2,
		WAIT_PURCHASE_AND_SET,

		SPEECH_GATE_2,
		SPEECH_GATE_3,
		WAIT_TAP_ENHANCER,
		WAIT_OPEN_DIALOG,
		SPEECH_GATE_4,

		// ダイアログからかまどを選択
		WAIT_TAP_BAKERY,

		// ダイアログから購入 -> 強化
		WAIT_TAP_COINUP_AND_POWERUP,

		// 光るの待ち
		WAIT_POWERUP_EFFECT,

		// 終了
		SPEECH_GATE_5,
		SPEECH_GATE_6,
	};
	
	private FacilityEnhanceDialog m_FacilityEnhance;
	private FacilityEnhanceDetailDialog m_FacilityEnhanceDetail;

	/// <summary>
	/// HasSet and HasBought use this cached name to find the enhancer among the children of
	/// FacilityEnhancerBox.
	/// </summary>
	static string m_FacilityEnhancerName = ItemList.FACILITYENHANCER.ToString();

	/* --------------------
	// Method
	// --------------------*/
	public void WAIT_RELEASE()
	{

	}

	public void PRESENT_BLUEPRINT()
	{
		// 設計図提供
		int num_bp = 5;
		// Tops the count up to num_bp without ever removing items: holding 2 adds 3, and holding 7
		// adds nothing.
		if(PlayerController.GetItemCount(ItemList.FACILITYBLUEPRINT1) < num_bp) {
			PlayerController.AddItemCount(ItemList.FACILITYBLUEPRINT1, num_bp - PlayerController.GetItemCount(ItemList.FACILITYBLUEPRINT1));
		}

		NextTutorial(0);
	}
	
	public void SPEECH_NYAS_1()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 61);
	}

	public void SHOP_1()
	{
		SaveProgress();
		SetArrowOnShopButtonAndWait(ShopType.BUILDING);
	}

	public void SHOP_2()
	{
		SaveProgress();
		// If an enhancer already sits in FacilityEnhancerBox, the shop arrow is skipped and the
		// tutorial moves on.
		if (!HasBought()) SetArrowOnShopItemAndWait(ItemList.FACILITYENHANCER.ToString(), false, true);
		else NextTutorial();
	}

	public void WAIT_PURCHASE_AND_SET()
	{
		SaveProgress();
	}

	public void SPEECH_GATE_2()
	{
		Speech(SpeechCatType.GATENYAN, 78);
	}

	public void SPEECH_GATE_3()
	{
		Speech(SpeechCatType.GATENYAN, 79);
	}

	public void WAIT_TAP_ENHANCER()
	{
		SaveProgress();

		// 強化士の傍に矢印
		Transform enhancer = null;
		// The first child with a matching name gets the arrow; if there is none, an error is
		// logged and the step is skipped so the player is not left waiting.
		foreach(Transform t in GameController.sInstance.FacilityEnhancerBox.transform) {
			if (t.name != ItemList.FACILITYENHANCER.ToString()) continue;
			enhancer = t;
			break;
		}

		if(enhancer != null) {
			line.ActiveGameArrow(new Vector3(0, 7, -0.01f), enhancer);
		}
		else {
			Debug.LogError("Skip Tutorial.");
			NextTutorial();
		}
	}

	public void WAIT_OPEN_DIALOG()
	{
		SaveProgress();
	}

	public void SPEECH_GATE_4()
	{
		Speech(SpeechCatType.VISITOR_CAT, 80, 1, false);
	}
	
	public void WAIT_TAP_BAKERY()
	{
		// The bakery is the shelf child named "1"; if the enhance dialog is not in front, this
		// step is skipped.
		if(DialogManager.I.IsForefront(m_FacilityEnhance)) {
			Transform bakerybutton = m_FacilityEnhance.transform.FindChild("Background/Scroller/FacilityEnhanceShelf(Clone)/1");
			line.ActiveUIArrow(new Vector3(0, 200, -10), bakerybutton);
		}
		else {
			Debug.LogError("Skip Tutorial.");
			NextTutorial();
		}
	}

	public void SPEECH_GATE_5()
	{
		Speech(SpeechCatType.GATENYAN, 81);
	}

	public void WAIT_TAP_COINUP_AND_POWERUP()
	{
		if(DialogManager.I.IsForefront(m_FacilityEnhanceDetail)) {
			// The arrow targets the COINUP entry of the detail dialog; if that dialog is not in
			// front, the step is skipped with an error log.
			Transform powerup = m_FacilityEnhanceDetail.transform.FindChild("Dialog/Dialog/SelectContents/SubContents/COINUP");
			line.ActiveUIArrow(new Vector3(0, 130, -0.01f), powerup);
		}
		else {
			Debug.LogError("Skip Tutorial.");
			NextTutorial();
		}
	}

	public void WAIT_POWERUP_EFFECT()
	{
		SaveProgress();
		NextTutorial(5);	// 擬音とか
	}

	public void SPEECH_GATE_6()
	{
		Speech(SpeechCatType.GATENYAN, 82);
	}

	protected override void Update()
	{
		base.Update();

		// Cache
		if(m_FacilityEnhance == null) {
			// These lookups run before the state checks below because those checks call
			// IsForefront on both dialogs.
			m_FacilityEnhance = UIController._GetDialog("DialogFacilityEnhance").GetComponent<FacilityEnhanceDialog>();
		}
		
		if(m_FacilityEnhanceDetail == null) {
			m_FacilityEnhanceDetail = UIController._GetDialog("DialogFacilityEnhanceDetail").GetComponent<FacilityEnhanceDetailDialog>();
		}
		
		// Update
		if(Progress == (int)StateList.WAIT_RELEASE) {
			// Nothing moves past WAIT_RELEASE until the facility enhance function is unlocked.
			if(FunctionController.I.IsFunctionUnlocked(FunctionType.FACILITY_ENHANCE))
				NextTutorial();
		}
		
		else if(Progress == (int)StateList.WAIT_PURCHASE_AND_SET) {
			if(HasSet()) NextTutorial();
		}
		
		else if(Progress == (int)StateList.WAIT_TAP_ENHANCER) {
			// WAIT_TAP_ENHANCER and WAIT_OPEN_DIALOG both advance once the enhance dialog is in
			// front.
			if(DialogManager.I.IsForefront(m_FacilityEnhance)) {
				NextTutorial();
			}
		}
		
		else if(Progress == (int)StateList.WAIT_OPEN_DIALOG) {
			if(DialogManager.I.IsForefront(m_FacilityEnhance)) {
				NextTutorial();
			}
		}
		
		else if(Progress == (int)StateList.WAIT_TAP_BAKERY) {
			// Opening the detail dialog for any other facility does not count; only BAKERY
			// advances.
			if(DialogManager.I.IsForefront(m_FacilityEnhanceDetail) && m_FacilityEnhanceDetail.GetFacilityId() == FACILITY_ID.BAKERY) {
				NextTutorial();
			}
		}
		
		else if(Progress == (int)StateList.WAIT_TAP_COINUP_AND_POWERUP) {
			if(FacilityEnhanceUtil.IsUnlockedAbility(FACILITY_ID.BAKERY, FacilityEnhanceUtil.ABILITY.COINUP)) {
				NextTutorial();
			}
			else if(!DialogManager.I.IsForefront(m_FacilityEnhanceDetail)) {
				// If the player closes the detail dialog before unlocking, PrevTutorial is called;
				// the entry before this state in StateList is WAIT_TAP_BAKERY, which points at the
				// bakery again.
				PrevTutorial();
			}
		}
	}

	bool HasSet()
	{
		foreach(Transform t in GameController.sInstance.FacilityEnhancerBox.transform) {
			if (t.name != m_FacilityEnhancerName) continue;
			// Only the first matching child is checked; an enhancer that is bought but not yet
			// fixed returns false, so WAIT_PURCHASE_AND_SET keeps waiting.
			return t.GetComponent<ObjectManager>().IsFixed();
		}
		return false;
	}

	bool HasBought()
	{
		foreach(Transform t in GameController.sInstance.FacilityEnhancerBox.transform) {
			if (t.name != m_FacilityEnhancerName) continue;
			// The named child merely existing counts as bought, whether or not it has been placed.
			return true;
		}
		return false;
	}
}
