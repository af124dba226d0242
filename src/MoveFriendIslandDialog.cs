/*
 * Runs the dialog for picking a friend island to visit, in three list modes (recommended, fans,
 * favorites) shown six islands per page through islandBox. The lists, the per-mode offsets and
 * totals, and the current mode are static, so they last beyond a single open and are shared with
 * the static helpers through sInstance. Opening saves the game when at home, starts a fetch for
 * the current mode and runs OpenDialogRoutine. That routine animates the UI in, waits for the
 * fetch, then fills the page or closes. Mode and page changes back up the lists, then fetch or
 * page locally, and restore the backups on failure; buttons stay disabled until a fetch has
 * finished.
 */
using UnityEngine;
using evvotix.CommonEdition;
using System.Collections.Generic;
using System;

/// <summary>移動先選択ダイアログの挙動を管理したいカ・・・</summary>
public class MoveFriendIslandDialog : DialogBase
{
	/// <summary>1ページあたりの島数。</summary>
	private const int islandPerPage = 6;

	/// <summary>表示可能なページ数。</summary>
	private const int pageCount = 10;

	/// <summary>自分の島に余分な距離を加える幅。なんか足りないので</summary>
	private static float m_CatParentThickness = -5f;
	/// <summary>
	/// Set in Awake; the static accessors and callbacks reach the live dialog through it, and
	/// several of them do nothing while it is null.
	/// </summary>
	private static MoveFriendIslandDialog sInstance = null;

	[SerializeField]
	private exSprite bgSprite = null;
	[SerializeField]
	private Discovery discovery = null;
	[SerializeField]
	private GameObject ship = null;
	[SerializeField]
	private IslandBox islandBox = null;
	[SerializeField]
	private GameObject speechPrefab = null;

	[SerializeField]
	private GameObject[] sideButtons = null;

	[SerializeField]
	private TextMeshHelper pageText = null;

	[SerializeField]
	private GameObject catParent = null;

	[SerializeField]
	private iTween.EaseType setModeEaseType = iTween.EaseType.easeOutElastic;
	[SerializeField]
	private float setModeTime = 1f;

	[SerializeField]
	private iTween.EaseType setModeButtonEaseType = iTween.EaseType.easeOutElastic;
	[SerializeField]
	private float setModeButtonTime = 1f;

	[SerializeField]
	private Vector3 setModeActiveButtonScale = new Vector3(0.8f, 0.8f, 1f);
	[SerializeField]
	private Vector3 setModeInactiveButtonScale = Vector3.one;

	[SerializeField]
	private GameObject[] modeSelectButtons = null;
	[SerializeField]
	private GameObject[] modeTitles = null;

	[SerializeField]
	private float uiFadeoutDelay = 0.5f;
	[SerializeField]
	private float uiFadeoutTime = 1f;
	[SerializeField]
	private float uiFadeoutMoveLength = 200;
	[SerializeField]
	private iTween.EaseType uiFadeoutEaseType = iTween.EaseType.easeOutElastic;
	[SerializeField]
	private float gameCameraMoveLength = 25;
	[SerializeField]
	private iTween.EaseType gameCameraFadeoutEaseType = iTween.EaseType.linear;
	[SerializeField]
	private float bgAlpha = 1f;
	private IslandDecoShopList m_IslandDecoShopList = null;
	private float beforeUICameraSize = 200f;
	private Vector2 beforeBgSpriteScale = Vector2.one;
	private Vector3 beforeBgSpritePosition = Vector3.zero;
	/// <summary>
	/// True while OpenDialogRoutine runs; it stops a second routine from starting and, together
	/// with isRequestFinished, keeps buttons disabled.
	/// </summary>
	private bool openingDialog = false;
	private bool firstChange = true;

	/// <summary>
	/// Stores mode as the static currentMode and switches the tabs. Titles and select buttons are
	/// indexed by the MODE value, so modeSelectButtons needs at least as many entries as
	/// modeTitles. Unselected titles are hidden and shrunk to zero, so a title grows back from
	/// nothing in the tween below when it is selected later.
	/// </summary>
	private void _SetModeView(MODE mode)
	{
		currentMode = mode;
		int modeIndex = (int)mode;

		for (int i = 0; i < modeTitles.Length; i++)
		{
			modeTitles[i].SetActive(i == modeIndex);
			if (i != modeIndex)
				modeTitles[i].transform.localScale = Vector3.zero;

			iTween.ScaleTo(modeSelectButtons[i].gameObject, iTween.Hash(
				"scale", i != modeIndex ? setModeInactiveButtonScale : setModeActiveButtonScale,
				"time", setModeButtonTime,
				"easetype", setModeButtonEaseType
			));
		}

		iTween.ScaleTo(modeTitles[modeIndex].gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", setModeTime,
			"easetype", setModeEaseType
		));
	}

	/// <summary>
	/// With getData, the lists are backed up and a fetch is started; tabs and islands change only
	/// in the success callback, and on failure _Restore puts the old lists back so the previous
	/// mode stays on screen. Without getData only the tab view changes.
	/// </summary>
	private void _SetMode(MODE mode, bool getData = true)
	{
		// Tapping the tab that is already selected does nothing; the getData=false call from
		// OpenDialog passes through to refresh the view.
		if (currentMode == mode && getData)
			return;

		_BackupList();
		if (getData)
			_StartWebRequest(mode,
				islandOffset[_GetModeIndex(mode)],
				() =>
				{
					_SetModeView(mode);
					_SetIslands(mode);
				},
				() => _Restore()
			);
		else
			_SetModeView(mode);
	}

	private void Awake()
	{
		sInstance = this;

		if (m_IslandDecoShopList == null)
			m_IslandDecoShopList = (IslandDecoShopList)ResUtils.LoadResource("IslandDecoShopList.param");
	}

	/// <summary>
	/// Hides the trail and names, turns the far camera setting back on (FinishOpen turned it off),
	/// and fades the BGM out over one second before fading the main BGM back in.
	/// </summary>
	protected override void StartClose()
	{
		islandBox.DisableFireworkTrail();
		islandBox.ShowIslandName(false);

		GameController.CameraFarOn();
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1, () => EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1, SoundManager.GetMainBGM()));
	}



	#region 開く挙動付きダイアログ

	/// <summary>
	/// The view is first set to the stored mode without fetching. When not inside a friend island,
	/// the game is saved and backed up before leaving. The fetch gets empty callbacks because
	/// OpenDialogRoutine polls _IsRequestFinished and draws the islands itself.
	/// </summary>
	public void OpenDialog(MonoBehaviour dummy, bool immdiate = false)
	{
		_SetMode(currentMode, false);
		if (!FriendIslandController.In())
		{
			// 念の為セーブ。
			GameController.SaveAll();
			SaveDataManager.Backup(SaveDataManager.GetAllSaveData());
		}
		gameObject.SetActive(true);
		_StartWebRequest(currentMode, islandOffset[_GetModeIndex(currentMode)]
			, () => { }
			, () => { }
		);
		// The routine runs on dummy, so it continues or stops with that behaviour rather than with
		// this dialog.
		dummy.StartCoroutine(OpenDialogRoutine(currentMode, immdiate));
	}

	public static bool IsOpeningDialog
	{
		get { return sInstance.openingDialog; }
	}

	private void _UpdateBgAlpha(float a)
	{
		bgAlpha = a;
	}

	/// <summary>
	/// Returns at once if a previous run is still active. Islands are cleared first so the old page
	/// doesn't show during the fetch.
	/// </summary>
	private System.Collections.IEnumerator OpenDialogRoutine(MODE mode, bool immdiate)
	{
		if (openingDialog)
			yield break;

		islandBox.ClearIslands();

		openingDialog = true;

		// Animated path: the dialog starts at double scale and shrinks to 1 over 2 × uiFadeoutTime
		// after uiFadeoutDelay, while the background fades from 0 to 1 over uiFadeoutTime.
		if (!immdiate)
		{
			// カメラとか動かす。
			Camera uiCamera = UICamera.Get();
			Camera gameCamera = GameCamera.Get();

			// 諸々バックアップ。
			beforeUICameraSize = uiCamera.orthographicSize;
			beforeBgSpriteScale = bgSprite.scale;
			beforeBgSpritePosition = bgSprite.transform.localPosition;

			// 最終的にこの比率になる。
			float lastCameraSizeScale = (beforeUICameraSize - uiFadeoutMoveLength) / beforeUICameraSize;

			// 最終的に表示しきれなくなるのを避けるため2倍に拡大しておく。
			transform.localScale = new Vector3(2, 2, 1);

			// iTweenで表示する。
			iTween.ScaleTo(gameObject, iTween.Hash(
				"scale", new Vector3(1, 1, 1),
				"time", uiFadeoutTime + uiFadeoutTime,
				"delay", uiFadeoutDelay,
				"easetype", uiFadeoutEaseType
			));

			// bgをゆっくり表示。
			bgSprite.gameObject.SetActive(true);

			// Alpha is set directly and also stored in bgAlpha, because Update reapplies bgAlpha
			// every frame.
			_SetBgAlpha(bgAlpha = 0);
			// iTween calls _UpdateBgAlpha by name with each value; that method only stores it and
			// Update applies it, so renaming the method would stop the fade.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0f, "to", 1f,
				"time", uiFadeoutTime,
				"delay", uiFadeoutDelay,
				"onupdate", "_UpdateBgAlpha"
			));

			// With the defaults (delay 0.5, time 1) this waits 1.5 s, the end of the fade; the
			// scale tween keeps running until 2.5 s.
			yield return new WaitForSeconds(uiFadeoutTime + uiFadeoutDelay);
		}
		else
		{
			transform.localScale = Vector3.one;
			bgSprite.gameObject.SetActive(true);
			_SetBgAlpha(bgAlpha = 1);
		}

		// 通信終了待ち。
		while (!_IsRequestFinished())
			yield return null;

		// On failure, waits until no other active dialog is in front, such as the OK dialog from
		// the favorites fetch, then closes this one by name.
		if(!_IsRequestSuccessed())
		{
			while(
				Singleton<DialogManager>.I.IsShowingDialog() && 
				Singleton<DialogManager>.I.ForefrontPanel != this && 
				Singleton<DialogManager>.I.ForefrontPanel.gameObject.activeSelf
			)
			{
				yield return null;
			}
			UIController.CloseDialog(this.name);
		}
		else
		{
			_SetIslands(mode);
		}

		// Reached on both branches; buttons come back once isRequestFinished is also true.
		openingDialog = false;
	}

	#endregion


	#region 演出

	/// <summary>
	/// Shows the captain's speech bubble over the ship and waits until its finish callback has run.
	/// The bubble is parented to the ship and moved to local z -10 so it sits in front.
	/// </summary>
	private System.Collections.IEnumerator _SpeechDiscovery()
	{
		bool onFinish = false;
		GameObject speech = Instantiate(speechPrefab);
		speech.transform.parent = ship.transform;
		Vector3 pos = speech.transform.localPosition;
		pos.z = -10;
		speech.transform.localPosition = pos;
		speech.GetComponent<SpeechManager>().SetParam(speechManager =>
		{
			onFinish = true;

			Destroy(speechManager);
		}
		, "CAPTAINSPEECH7", UICamera.Get(), 0f, string.Empty, string.Empty, string.Empty);

		while (!onFinish)
			yield return null;
	}

	#endregion


	#region 閉じる挙動付きダイアログ

	/// <summary>
	/// Frees unused assets and forces a collection, then crossfades the music: a 0.5 s fade out,
	/// all SE stopped, and the friend island BGM faded in over 1 s.
	/// </summary>
	protected override void StartOpen()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		soundManager.FadeoutBGM(0.5f, () =>
		{
			soundManager.StopAllSE();
			soundManager.FadeinBGM(1, BGMClips.BGM_FriendIsland_DL);
		});
	}

	protected override void FinishOpen()
	{
		GameController.CameraFarOff();
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void FinishClose()
	{
		islandBox.ClearIslands();
		gameObject.SetActive(false);
	}

	#endregion

	/// <summary>
	/// Applies one white tint with alpha a to the background and to every exSprite under
	/// m_ScrollObj, so the scrolled contents fade along with it.
	/// </summary>
	private void _SetBgAlpha(float a)
	{
		Color color = new Color(1f, 1f, 1f, a);
		bgSprite.color = color;

		exSprite[] _array = m_ScrollObj.GetComponentsInChildren<exSprite>();
		foreach (var sprite in _array)
		{
			sprite.color = color;
		}
	}


	#region データ編集

	/// <summary>
	/// Runs every frame: reapplies bgAlpha, which the iTween fade updates, and rebuilds the page
	/// label.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		_SetBgAlpha(bgAlpha);
		_UpdatePageIndex();
	}

	/// <summary>
	/// Recommend and favorite lists are held in full, so paging only moves the offset and redraws.
	/// The fan list arrives one page at a time, so a new page needs a request with the new offset;
	/// if that request fails, the backed-up list is restored.
	/// </summary>
	private void _SetOffset(MODE mode, int offset)
	{
		_BackupList();
		if (mode == MODE.RECOMMEND || mode == MODE.FAVORITE)
		{
			_SetIslandOffset(mode, offset);
			_SetIslands(mode);
		}
		else
			_StartWebRequest(currentMode, offset, () => _SetIslands(mode), () => _Restore());
	}

	/// <summary>
	/// Steps one page with wrap-around. totalPage here is the island count rounded up to a whole
	/// page, not a page count: 14 islands give ((14 + 5) / 6) × 6 = 18. From offset 12, Right gives
	/// (12 + 6 + 18) % 18 = 0, the first page; from 0, Left gives (0 − 6 + 18) % 18 = 12. It needs
	/// totalCount above zero for the modulo.
	/// </summary>
	private void _MovePage(SideButtonTypes button)
	{
		int modeIndex = (int)currentMode;
		int deltaOffset = button == SideButtonTypes.Left
			? -islandPerPage
			: islandPerPage;

		int offset = islandOffset[modeIndex];
		int totalCount = _GetTotalIslands(currentMode);
		int totalPage = ((totalCount + islandPerPage - 1) / islandPerPage) * islandPerPage;

		offset = (((offset + deltaOffset) + totalPage) % totalPage);
		offset = (offset / islandPerPage) * islandPerPage;

		_SetOffset(currentMode, offset);

	}

	#endregion

	#region 外から触るやつら

	private void _SetIslandOffset(MODE mode, int offset)
	{
		islandOffset[_GetModeIndex(mode)] = offset;
	}

	/// <summary>
	/// Stores the total and clamps the offset to the start of a valid page. For example, a total of
	/// 14 gives 3 pages, so a stored offset of 24 (page index 4) is clamped to page index 2, offset
	/// 12. A total of zero still counts as one page, giving offset 0. The side arrows show only for
	/// more than one page.
	/// </summary>
	private void _SetPageInfo(MODE mode, int total)
	{
		int modeIndex = (int)mode;
		islandTotalCount[modeIndex] = total;

		// 最大ページ数。
		int maxPageIndex = _GetTotalPage(mode);

		// オフセット値最適化。
		int pageIndex = (islandOffset[modeIndex] / islandPerPage);
		islandOffset[modeIndex] = Mathf.Clamp(pageIndex, 0, maxPageIndex - 1) * islandPerPage;

		// ページ送りボタン表示切り替え。
		_ShowSideButton(maxPageIndex > 1);
	}

	/// <summary>
	/// Builds "count MEN(current/max PAGE)" from the string table; only non-Japanese text gets a
	/// space after the count. For example, 14 islands at offset 6 gives page 2 of 3.
	/// </summary>
	private void _UpdatePageIndex()
	{
		int maxPageIndex = _GetTotalPage(currentMode);
		if (maxPageIndex > 0)
		{
			int islandTotal = _GetTotalIslands(currentMode);
			// The favorites list holds the player's own island at index 0, and that island is not
			// counted.
			if (currentMode == MODE.FAVORITE)
				islandTotal--;

			// 現在表示可能なページ一覧。
			string nyan = string.Empty;
			if ((int)Property.LanguageIndex != (int)LANGUAGE_KIND.JAPANESE)
			{
				nyan = islandTotal + " " + GameString.GetString("MEN") +
				"(" + _GetCurPage(currentMode) + "/" + maxPageIndex + GameString.GetString("PAGE") + ")";
			}
			else
			{
				nyan = islandTotal + GameString.GetString("MEN") +
				"(" + _GetCurPage(currentMode) + "/" + maxPageIndex + GameString.GetString("PAGE") + ")";
			}

			// ページ指示UIの表示。
			pageText.gameObject.SetActive(true);
			pageText.SetText(nyan);
		}
		else
			pageText.gameObject.SetActive(false);
	}

	private static int _GetModeIndex(MODE mode)
	{
		return (int)mode;
	}

	private static int _GetTotalIslands(MODE mode)
	{
		return islandTotalCount[_GetModeIndex(mode)];
	}

	private static int _GetCurPage(MODE mode)
	{
		return (islandOffset[_GetModeIndex(mode)] / islandPerPage) + 1;
	}

	/// <summary>
	/// Rounds the island count up to whole pages with a floor of one: 0 → 1, 6 → 1, 7 → 2.
	/// </summary>
	private static int _GetTotalPage(MODE mode)
	{
		return Mathf.Max((islandTotalCount[_GetModeIndex(mode)] + islandPerPage - 1) / islandPerPage, 1);
	}

	/// <summary>
	/// Builds the current page for islandBox. myIslandIndex stays -1 unless the player's own island
	/// is on this page.
	/// </summary>
	protected void _SetIslands(MODE mode)
	{
		FriendListInfoModel[] islands = null;
		int myIslandIndex = -1;
		islands = new FriendListInfoModel[islandPerPage];

		int modeIndex = _GetModeIndex(mode);
		int offset = islandOffset[modeIndex];
		switch (mode)
		{
			// Fan data is already a single server page, so the whole friends list is passed
			// whatever the offset.
			case MODE.FAN:
				{
					islands = fanList.friends.ToArray();
				} break;

			case MODE.FAVORITE:
				{
					// Copies at most six entries from offset, and slots past the end stay null: 8
					// favorites at offset 6 copy 2 and leave 4 empty.
					int remain = Mathf.Min(islands.Length, favoriteList.Count - offset);

					favoriteList.CopyTo(offset, islands, 0, remain);
					// The player's own island is list entry 0, so it appears only on the first
					// page, in slot 0.
					myIslandIndex = offset == 0 ? 0 : -1;
				} break;

			case MODE.RECOMMEND:
				{
					// Recommended pages are sized to the entries left: 14 entries at offset 12
					// give 2 slots, and none left gives an empty array.
					int remain = Mathf.Min(_GetTotalIslands(mode) - islandOffset[modeIndex], islandPerPage);
					islands = new FriendListInfoModel[remain];

					if (remain > 0)
						recommendFriendList.CopyTo(offset, islands, 0, remain);
				} break;
		} // switch

		islandBox.SetIslands(islands, myIslandIndex);
	}
	#endregion


	#region ボタン操作

	/// <summary>
	/// Flag values: bit i selects sideButtons[i], so Left is element 0 and Right is element 1.
	/// </summary>
	private enum SideButtonTypes
	{
		Left = 1,
		Right = 1 << 1,
		Both = Left | Right,
	}

	//左右のボタンやらをON/OFFするやつ。
	private void _ShowSideButton(bool show, SideButtonTypes type = SideButtonTypes.Both)
	{
		for (int i = 0; i < sideButtons.Length; i++)
		{
			if ((((int)type >> i) & 1) == 0) continue;

			GameObject button = sideButtons[i];
			button.SetActive(show);

			// 表示する時はポコポコさせる。
			if (show)
			{
				Animation anime = button.GetComponentInChildren<Animation>();
				if (anime != null)
					anime.Play();
			}
		}
	}

	#endregion

	#region モード周り

	/// <summary>
	/// Values double as indexes into islandOffset, islandTotalCount, modeTitles and
	/// modeSelectButtons; NUM counts the three modes.
	/// </summary>
	protected enum MODE
	{
		RECOMMEND,
		FAN,
		FAVORITE,

		NUM,
	}

	/// <summary>
	/// Static mode and paging state last across dialog opens; each array has one slot per mode.
	/// </summary>
	private static MODE currentMode = MODE.FAVORITE;
	private static int oldModeOffset = 0;
	private static int oldModeTotal = 0;
	private static int[] islandOffset = new int[3];
	private static int[] islandTotalCount = new int[3];
	#endregion

	#region 通信周り

	///<summary>リクエスト指定中のモード</summary>
	private static MODE requestMode = currentMode;
	private static List<FriendListInfoModel> recommendFriendList = null;
	private static List<FriendListInfoModel> favoriteList = null;
	private static FriendFollowerListModel fanList = null;
	private static List<FriendListInfoModel> oldRecommendFriendList = null;
	private static List<FriendListInfoModel> oldFavoriteList = null;
	private static FriendFollowerListModel oldFanList = null;
	private bool isRequestFinished = false;

	/// <summary>
	/// Keeps references to the current lists before a fetch nulls one of them, so _RestoreList can
	/// put them back. Only references are kept, and fetches assign new lists rather than editing
	/// the old ones.
	/// </summary>
	private void _BackupList()
	{
		oldRecommendFriendList = recommendFriendList;
		oldFavoriteList = favoriteList;
		oldFanList = fanList;
	}
	private void _ClearBackupList()
	{
		oldRecommendFriendList = null;
		oldFavoriteList = null;
		oldFanList = null;
	}
	private void _RestoreList()
	{
		recommendFriendList = oldRecommendFriendList;
		favoriteList = oldFavoriteList;
		fanList = oldFanList;
	}

	/// <summary>
	/// On failure, puts back the old lists and recomputes paging from the stored total. It redraws
	/// only if the requested mode's list is non-null after restoring.
	/// </summary>
	private void _Restore()
	{
		MODE mode = currentMode;

		_RestoreList();
		_SetPageInfo(mode, islandTotalCount[_GetModeIndex(mode)]);
		if (_IsRequestSuccessed())
			_SetIslands(mode);
	}

	private bool _IsRequestFinished()
	{
		return isRequestFinished;
	}

	public static bool IsRequestSuccessed()
	{
		return sInstance != null && sInstance._IsRequestSuccessed();
	}

	/// <summary>
	/// Success means the list for the last requested mode is non-null; each network fetch nulls
	/// that list first and sets it only on valid data.
	/// </summary>
	private bool _IsRequestSuccessed()
	{
		switch (requestMode)
		{
			case MODE.FAN: return fanList != null;
			case MODE.FAVORITE: return favoriteList != null;
			case MODE.RECOMMEND: return recommendFriendList != null;

			default: return false;
		}
	}

	/// <summary>
	/// Records the mode for _IsRequestSuccessed, then serves recommendations from the cache or
	/// starts a fetch. The fetch callbacks set isRequestFinished only after onSuccess or onFailed
	/// has run.
	/// </summary>
	private void _StartWebRequest(MODE mode, int offset, Action onSuccess, Action onFailed)
	{
		requestMode = mode;

		// おすすめは同。 追加更新はしない。
		if (requestMode == MODE.RECOMMEND && recommendFriendList != null)
		{
			// Cached recommendations finish synchronously: no request is made, the page is applied
			// locally, then onSuccess runs.
			isRequestFinished = true;
			_SetOffset(mode, offset);
			_SetPageInfo(mode, recommendFriendList.Count);

			if (onSuccess != null)
				onSuccess();

			return;
		}

		// Arrows are hidden while a request is pending; _SetPageInfo shows them again on success.
		_ShowSideButton(false);
		isRequestFinished = false;
		switch (requestMode)
		{
			// Fans alone are fetched with an offset and limit, one page of six at a time.
			case MODE.FAN: _StartGetFanList(onSuccess, onFailed, offset, islandPerPage); break;
			case MODE.FAVORITE: _StartGetFavoriteList(offset, onSuccess, onFailed); break;
			case MODE.RECOMMEND: _StartGetRecommend(offset, onSuccess, onFailed); break;
		} // switch
	}

	//フォローされているユーザーリスト
	private void _StartGetFanList(Action onSuccess, Action onFailed
		, int offset, int limit)
	{
		fanList = null;
		WebRequest.sInstance.GetFriendFollowerList(offset, limit,
			(model) =>
			{
				fanList = model;
				_SetIslandOffset(MODE.FAN, offset);
				_SetPageInfo(MODE.FAN, fanList.followerCount);

				if (onSuccess != null)
					onSuccess();

				isRequestFinished = true;
			},
			() =>
			{
				if (onFailed != null)
					onFailed();
				isRequestFinished = true;
			}
		);
	}

	//おすすめリストをクリア
	public static void ClearRecommendIsland()
	{
		recommendFriendList = null;
	}

	//おすすめリスト更新
	private void _StartGetRecommend(int offset, Action onSuccess, Action onFailed)
	{
		// Nulls the cache and requests islandPerPage × pageCount = 60 users at once; later paging
		// reuses this list until ClearRecommendIsland runs.
		ClearRecommendIsland();
		WebRequest.sInstance.GetRecommendUserList(islandPerPage * pageCount
			, (model) =>
			{
				List<FriendListInfoModel> list = new List<FriendListInfoModel>();
				list.AddRange(model.randomUsers);
				recommendFriendList = list;

				_SetIslandOffset(MODE.RECOMMEND, offset);
				_SetPageInfo(MODE.RECOMMEND, recommendFriendList.Count);

				if (onSuccess != null)
					onSuccess();

				isRequestFinished = true;
			},
			() =>
			{
				if (onFailed != null)
					onFailed();
				isRequestFinished = true;
			}
		);
	}

	//お気に入りを更新
	private void _StartGetFavoriteList(int offset, Action onSuccess, Action onFailed)
	{
		favoriteList = null;

		// Shop and field levels are sent only from home; inside a friend island both stay -1.
		int shopLevel = -1;
		int playerPlaceLevel = -1;
		if (!FriendIslandController.In())
		{
			shopLevel = ShopLevelController.GetShopLevel();
			playerPlaceLevel = MapController.sInstance.GetLvOfExtendedField();
		}
		WebRequest.sInstance.GetFriendFollowList(model =>
		{
			if (_ValidateFavoriteList(model))
			{
				// The player's own island goes first, which _SetIslands and _UpdatePageIndex
				// depend on.
				favoriteList = new List<FriendListInfoModel>();
				favoriteList.Add(model.myIsland);
				favoriteList.AddRange(model.friends);

				_SetIslandOffset(MODE.FAVORITE, offset);
				_SetPageInfo(MODE.FAVORITE, favoriteList.Count);

				PlayerController.sInstance.m_MyIslandInfo = model.myIsland;

				if (onSuccess != null)
					onSuccess();

				isRequestFinished = true;
			}
			else
			{
				// On invalid data the player is shown an OK dialog, and the failure callback
				// runs once it is dismissed. favoriteList stays null, so _IsRequestSuccessed
				// reports failure.
				UIController.OpenOkDialogStartCoroutine(null,
				GameString.GetString("FRIEND_ISLAND_DATAFAILED1"), () =>
				{
					if (onFailed != null)
						onFailed();

					isRequestFinished = true;
				});
			}
		},
		() =>
		{
			if (onFailed != null)
				onFailed();

			isRequestFinished = true;
		}, shopLevel, playerPlaceLevel);
	}

	private static bool _ValidateFavoriteList(FriendFollowListModel model)
	{
		return model != null && model.myIsland != null && model.myIsland.friendDetail != null && model.friends != null;
	}
	#endregion

	#region Button

	/// <summary>
	/// Input is ignored during the opening routine and while any fetch is pending.
	/// </summary>
	private bool _IsButtonEnabled()
	{
		return !openingDialog && isRequestFinished;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		if (!_IsButtonEnabled())
			return;

		switch (iButton.name)
		{
			// At home this closes the dialog; inside a friend island it flags that the dialog
			// should not reopen and returns home.
			case "CloseButton":
				{
					if (!FriendIslandController.In())
						UIController.CloseDialog(name);
					else
					{
						GameController.DontOpenMoveFriendIslandDialog = true;
						FriendIslandController.BackToHome();
					}
				} break;

			case "CatParent":
				{
					Akindo akindo = iButton.GetComponent<Akindo>();
					if (akindo != null)
					{
						akindo.TapAction();
						EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SailorVoice);
					}
				} break;

			// Until the decoration tutorial ends, a tap advances the tutorial, and the shop opens
			// only after the tutorial has finished.
			case "Fireworks":
				{
					if (!TutorialController.IsTutorialEnd("SuggestDecoration"))
					{
						StartCoroutine(WaitCloseTutorialDialog());
					}
					else
					{
						UIController.OpenDialog("DialogIslandDecoShop");
					}
				}
				break;

			case "ConnectButton":
				{
					UIController.OpenDialog("DialogConnectMethodSelect");
					Tutorial_InIslandMap.OnTapConnectFriend();
				} break;

			case "FanButton":
				{
					_SetMode(MODE.FAN);
				} break;

			case "FavoriteButton":
				{
					_SetMode(MODE.FAVORITE);
				} break;

			case "RecommendButton":
				{
					_SetMode(MODE.RECOMMEND);
					Tutorial_InIslandMap.OnTapRecommend();
				} break;

			case "LeftArrow":
				{
					_MovePage(SideButtonTypes.Left);
				} break;

			case "RightArrow":
				{
					_MovePage(SideButtonTypes.Right);
				} break;

		} // switch
	}

	private System.Collections.IEnumerator WaitCloseTutorialDialog()
	{
		Tutorial_SuggestDecoration.OnTapFWIcon();
		while (!TutorialController.IsTutorialEnd("SuggestDecoration"))
		{
			yield return null;
		}

		UIController.OpenDialog("DialogIslandDecoShop");
	}

	#endregion

	#region Public Callback

	public static void SetFriendListInBootScene(FriendListModel model)
	{

	}

	public static void DiscoveryNewFriendIsland(FriendListInfoModel info)
	{
		if (sInstance != null)
			sInstance.StartCoroutine(sInstance._DiscoveryNewFriendIsland(info));
	}

	/// <summary>
	/// Opens the discovery popup, holds it for one second after it finishes opening, waits for it
	/// to close, and only then adds the new island to the box.
	/// </summary>
	public System.Collections.IEnumerator _DiscoveryNewFriendIsland(FriendListInfoModel info)
	{
		bool onFinished = false;

		discovery.Open(info, () => onFinished = true);

		while (!onFinished)
			yield return null;

		yield return new WaitForSeconds(1);

		onFinished = false;
		discovery.Close(() => onFinished = true);

		while (!onFinished)
			yield return null;

		islandBox.SetNewFriendIsland(info);
	}

	public static FriendIslandIcon GetMyIsland() 
	{
		if(sInstance == null){ return null; }
		return sInstance.islandBox.GetMyIsland(); 
	}

	public static void SaveFavorite(FriendIslandModel model)
	{

	}

	public static void LoadFavorite(FriendIslandModel model)
	{

	}

	public override bool IsMoneyEnable() { return false; }

	#endregion

	/// <summary>
	/// Puts the cat parent back at local z m_CatParentThickness (-5), keeping x and y.
	/// </summary>
	public static void ResetCatPosition()
	{
		if(sInstance != null)
		{
			Vector3 pos = sInstance.catParent.transform.localPosition;
			sInstance.catParent.transform.localPosition = new Vector3(pos.x, pos.y, m_CatParentThickness);
		}
	}
	
	/// <summary>
	/// Unlike ResetCatPosition, this sets the world z to toZ + offset.
	/// </summary>
	public static void SetCatPosition(float toZ, float offset)
	{
		if (sInstance != null)
		{
			Vector3 pos = sInstance.catParent.transform.position;
			sInstance.catParent.transform.position = new Vector3(pos.x, pos.y, toZ + offset);
		}
	}
}
