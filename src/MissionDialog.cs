/*
 * Shows the player's missions in a scrolling dialog with two views: current missions taken from
 * MissionController, and completed missions fetched from the server. The DialogBase lifecycle
 * overrides switch music and camera on open and close. Current-mission rows are kept in
 * m_MissionObjects by mission key and reused across refreshes, while completed rows are rebuilt on
 * every fetch and destroyed when the dialog returns to the current view or closes. m_ScrollObj
 * always points at whichever scroller is on screen, and each frame the background texture follows
 * that scroller's movement.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionDialog : DialogBase {
	[SerializeField]
	private DialogBackground m_Background = null;

	//	通常
	[SerializeField]
	private GameObject m_ObjectPrefab = null;
	//通常　コンテンツ
	[SerializeField]
	private Transform m_scroller = null;
	[SerializeField]
	private GameObject m_normalTab = null;
	/// <summary>
	/// Replaced on every RenewList call by the list from MissionController.
	/// </summary>
	List<MissionModel> m_MissionModels = null;

	//	済み
	[SerializeField]
	private Transform m_completedScroller = null;
	[SerializeField]
	private GameObject m_completedTab = null;
	List<MissionModel> m_CompletedMissionModels = null;


	//	タイトル
	[SerializeField]
	private Transform titleTransform = null;
	[SerializeField]
	private exSprite titleIcon;
	[SerializeField]
	private TextMeshHelper titleText;
	[SerializeField]
	private TextMeshHelper titleCount;
	[SerializeField]
	private GameObject m_nextRoot;

	/// <summary>
	/// Vertical spacing between rows. The scroll limit is also derived from it.
	/// </summary>
	readonly float DISTANCE_OBJECT = 200.0f;
	/// <summary>
	/// Added to each row's y, so the first row sits at 70 rather than 0.
	/// </summary>
	readonly float OBJECT_OFFSET_Y = 70.0f;

	/// <summary>
	/// Scroller position from the previous frame. It must be reset whenever m_ScrollObj changes, or
	/// the next CheckTouch sees a jump and shifts the background.
	/// </summary>
	Vector3 beforeScrollerPos = Vector3.zero;

	/// <summary>
	/// Keyed by MissionModel.key, so a mission keeps its row object across refreshes.
	/// </summary>
	Dictionary<string, MissionObject> m_MissionObjects = new Dictionary<string, MissionObject>();
	Dictionary<int, MissionObject> m_CompletedMissionObjects = new Dictionary<int, MissionObject>();

	/// <summary>
	/// First listed mission whose count has reached its target, set in RenewList. FinishOpen
	/// scrolls to it once and then clears it.
	/// </summary>
	private Transform m_CompletedMissionTransform;


	//	最初にダイアログが開かれた時の処理
	protected override void StartOpen() {

		// Normal view: m_normalTab hidden and m_completedTab shown. ShowCompletedList swaps them.
		m_normalTab.SetActive (false);
		m_completedTab.SetActive(true);

		RenewList ();

		//実績を既読フラグ設定
		MissionController.I.UpdateSaveData ();

		// Fades the current BGM out over one second, then stops sound effects and fades in the
		// mission board music. StartClose mirrors this with the main BGM.
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1.0f , () => {
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0f, BGMClips.BGM_MissionBoard_DL, null);
		});
	}


	//	画面の開き始めの処理
	protected override void Open() {}


	//	画面が開いた時の処理
	protected override void FinishOpen() {

		RepositionTitle ();

		beforeScrollerPos = m_ScrollObj.transform.localPosition;

		// Paired with CameraFarOn in StartClose.
		GameController.CameraFarOff ();

		if (m_CompletedMissionTransform != null)
		{
			// Auto-scrolls to the first completed mission found by RenewList and clears the field
			// when done, so it does not repeat.
			StartAutoScroll (m_CompletedMissionTransform.position , 0.0f, () => {
				m_CompletedMissionTransform = null;
			});
		}
	}



	//	画面が開いてる間の処理
	protected override void Opened() {
		CheckTouch();

		UpdateReverb();

		OverLimitCheck();

		RepositionTitle ();
	}




	//	ダイアログ基底スクリプトにあるあらゆるコルーチンやaction,timerが止まった後に、この関数が呼ばれます
	//	ダイアログを閉じ始めた時の処理

	protected override void StartClose() {
		GameController.CameraFarOn ();
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1.0f , () => {
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0f, SoundManager.GetMainBGM(), null);
		});
	}



	//	ダイアログ閉じてる間の処理
	protected override void Close() {}


	//	画面が閉じ終わった時の処理
	protected override void FinishClose() {

		// Restores the normal view so the next open starts from the current-mission list.
		foreach(KeyValuePair<string , MissionObject > missionObject in m_MissionObjects )
		{
			missionObject.Value.gameObject.SetActive(true);
		}

		m_normalTab.SetActive (false);
		m_completedTab.SetActive(true);

		foreach(KeyValuePair<string , MissionObject > missionObject in m_MissionObjects )
		{
			missionObject.Value.gameObject.SetActive(true);
		}

		//コンテンツの中身削除
		Transform[] trans = m_completedScroller.GetComponentsInChildren<Transform>();
		foreach(Transform tran in trans)
		{
			if(m_completedScroller != tran)
			{
				Destroy(tran.gameObject);
			}
		}

		// Points scrolling back at the current-mission scroller in case the dialog closed while
		// the completed view was shown.
		m_ScrollObj = m_scroller.gameObject;

		gameObject.SetActive(false);

		MissionController.I.RemoveNew ();

		//ミッションボードの更新を促す
		MissionBoard.CheckAllBoard ();

	}



	/// <summary>
	/// Determines whether the dialog is money enable.
	/// </summary>
	/// <returns><c>true</c> if this instance is money enable; otherwise, <c>false</c>.</returns>
	public override bool IsMoneyEnable() {
		return false;
	}

	/// <summary>
	/// Checks the touch.
	/// </summary>
	protected override void CheckTouch() {

		base.CheckTouch();

		//背面移動
		Vector3 current_pos = m_ScrollObj.transform.localPosition;
		// Background moves opposite to the scroller, at full rate horizontally and two thirds
		// vertically. For example, a scroller rising by 30 gives a y offset of -20.
		Vector2 backMove = new Vector2 (beforeScrollerPos.x - current_pos.x,(beforeScrollerPos.y - current_pos.y) * 2.0f/3.0f);

		ScrollBackground (backMove);

		beforeScrollerPos = m_ScrollObj.transform.localPosition;

	}

	/// <summary>
	/// 背面画像のスクロール
	/// </summary>
	/// <param name="moveValue"></param>
	private void ScrollBackground( Vector2 moveValue )
	{
		if (m_Background != null) {
			moveValue = new Vector2 (moveValue.x, moveValue.y );
            m_Background.AddTextureOffset(moveValue);
		}
	}

	public override void ButtonReleased( ButtonManager iButton ){
		// Buttons are matched by their GameObject name. Only the close button is handled.
		switch( iButton.name ){
		case "CloseButton":
			UIController.CloseDialogNonAnimation( this.name , null );
			break;
		default:
				
			break;
		}
	}

	public void SetTitle()
	{
		int level = MissionController.I.GetLevel ();

		// Medal sprite name is built from the level, so level 3 gives "mission_medal_03".
		SpriteUtility.SetSpriteFromName(this.titleIcon,"mission_medal_0"+level, ItemMaterialType.Default);
		titleText.SetText (MissionController.I.GetTitle());

		int nextCount = MissionController.I.GetNextCount ();
		titleCount.SetText (nextCount + "");

		// With no next count left, the next-count block is hidden and the title drops from y 14 to
		// -5.
		if (nextCount <= 0) {
			m_nextRoot.SetActive (false);
			titleText.transform.localPosition = new Vector3 (-139,-5,-1);
		} else {
			m_nextRoot.SetActive (true);
			titleText.transform.localPosition = new Vector3 (-139,14,-1);
		}

	}

	public void RepositionTitle()
	{
	}



	public void RenewList( ) {

		// Mission state is refreshed before the list is read, so the rows and title reflect
		// current progress.
		MissionController.I.UpdateStaticMissionState ();

		m_MissionModels = MissionController.I.GetMissionList ();

		float objectOffsetY = this.OBJECT_OFFSET_Y;

		float maxDistance = 0.0f;

		if (m_MissionModels == null || m_MissionModels.Count == 0) {
			maxDistance = DISTANCE_OBJECT;
		} else {
			// The limit excludes the first row's offset. Three missions give 200 * 2 - 70 = 330;
			// one mission gives -70, which the Max below clamps to 0.
			maxDistance = (DISTANCE_OBJECT * (m_MissionModels.Count - 1)) - objectOffsetY;
		}
		SetLimit (Mathf.Max(maxDistance,0));

		int calcCount = 0;

		List<string> nowExistKeyList = new List<string>();

		if (m_MissionModels != null) {
			foreach (MissionModel m in m_MissionModels) {

				MissionObject obj;
				if (m_MissionObjects.ContainsKey (m.key)) {
					obj = m_MissionObjects [m.key];
					// Rows are placed at y = 70 - 200 * index: 70, -130, -330 and so on.
					obj.cTransform.localPosition = new Vector3 (0, -DISTANCE_OBJECT * calcCount + objectOffsetY, 0);
				} else {
					GameObject instance = GameObject.Instantiate (m_ObjectPrefab) as GameObject;
					obj = instance.GetComponent<MissionObject> ();
					obj.cTransform.parent = m_scroller;
					obj.cTransform.localPosition = new Vector3 (0, -DISTANCE_OBJECT * calcCount + objectOffsetY, 0);
					obj.cTransform.localScale = Vector3.one;
					m_MissionObjects.Add (m.key, obj);
				}
				// Only the first completed mission in list order is kept, because the field is set
				// only while it is null.
				if(m.count >= m.targetCount && m_CompletedMissionTransform == null)
				{
					m_CompletedMissionTransform = obj.cTransform;
				}

				obj.SetUI (this, m);

				nowExistKeyList.Add (m.key);

				calcCount++;
			}
		}

		// Keys are collected first and removed afterwards, because removing from a Dictionary
		// while enumerating it throws.
		List<string> deleteKeyList = new List<string>();

		foreach (KeyValuePair<string , MissionObject > missionObject in m_MissionObjects ) {
			// Compares against the mission key held by the row object. Rows whose mission no
			// longer appears in the list are destroyed.
			if(!nowExistKeyList.Contains(missionObject.Value.mission.key))
			{
				deleteKeyList.Add (missionObject.Key);
			}
		}

		nowExistKeyList = null;

		foreach (string key in deleteKeyList) {
			GameObject.Destroy (m_MissionObjects [key].gameObject);
			m_MissionObjects.Remove (key);

		}

		deleteKeyList = null;


		SetTitle ();
	}


	public void ShowList()
	{

		foreach(KeyValuePair<string , MissionObject > missionObject in m_MissionObjects )
		{
			missionObject.Value.gameObject.SetActive(true);
		}

		m_normalTab.SetActive (false);
		m_completedTab.SetActive(true);

		foreach(KeyValuePair<string , MissionObject > missionObject in m_MissionObjects )
		{
			missionObject.Value.gameObject.SetActive(true);
		}

		//コンテンツの中身削除
		Transform[] trans = m_completedScroller.GetComponentsInChildren<Transform>();
		foreach(Transform tran in trans)
		{
			if(m_completedScroller != tran)
			{
				Destroy(tran.gameObject);
			}
		}

		m_ScrollObj = m_scroller.gameObject;
		// Resets the saved position after switching scrollers so the background does not jump.
		beforeScrollerPos = m_ScrollObj.transform.localPosition;

		RenewList ();

		RepositionTitle ();
	}

	public void OnReleasedShowCompleted()
	{
		// On success the completed list is built. On failure a network error dialog shows the
		// returned errors.
		WebRequest.sInstance.getCompletedMissionList (
		//OK
		(recvModels) => {

			ShowCompletedList(recvModels);

		}, (List<string> _error) => {

			UIController.OpenNetworkErrorDialog(_error, null);

		});

	}

	/// <summary>
	/// 完了済みのミッション一覧を作成
	/// </summary>
	/// <param name="recvModels">受信モデル</param>
	public void ShowCompletedList(MissionCompleteRecvModel recvModels)
	{
		// A null response leaves the current view unchanged.
		if(recvModels == null || recvModels.missions == null)
		{
			return;
		}

		m_normalTab.SetActive (true);
		m_completedTab.SetActive (false);

		foreach(KeyValuePair<string , MissionObject > missionObject in m_MissionObjects )
		{
			missionObject.Value.gameObject.SetActive(false);
		}



		List<MissionModel> missionModels = new List<MissionModel> ();

		foreach (MissionReceiveModel.ReceiveModel model in recvModels.missions) {
			missionModels.Add (new MissionModel (model));
		}

		// Every fetch starts the completed list scrolled to the top.
		m_completedScroller.transform.localPosition = Vector3.zero;
		m_ScrollObj = m_completedScroller.gameObject;

		beforeScrollerPos = m_ScrollObj.transform.localPosition;

		RepositionTitle ();

		float maxDistance = 0.0f;
		if (missionModels == null || missionModels.Count == 0) {
			maxDistance = DISTANCE_OBJECT;
		} else {
			// Unlike RenewList, this limit does not subtract the offset. Three missions give 400.
			maxDistance = DISTANCE_OBJECT * (missionModels.Count - 1);
		}
		SetLimit (Mathf.Max(maxDistance,0));

		float objectOffsetY = this.OBJECT_OFFSET_Y;

		int calcCount = 0;

		if (missionModels != null) {
			foreach (MissionModel m in missionModels) {
				// Completed rows are always new instances. ShowList and FinishClose destroy them.
				GameObject instance = GameObject.Instantiate (m_ObjectPrefab) as GameObject;
				MissionObject obj = instance.GetComponent<MissionObject> ();
				obj.cTransform.parent = m_completedScroller;
				// z of -1 places these rows in front of the default z of 0 used for current rows.
				obj.cTransform.localPosition = new Vector3 (0, -DISTANCE_OBJECT * calcCount + objectOffsetY, -1);
				obj.cTransform.localScale = Vector3.one;
				obj.SetUI (this, m);
				obj.SetAchieved ();

				calcCount++;

			}
		}
	}
}
