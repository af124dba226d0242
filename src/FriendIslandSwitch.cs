/*
 * Runs the loading screen that moves into the game_newIsland scene, either on the player's own
 * island or on a friend's. Start loads the scene additively with activation held back and launches
 * two coroutines side by side. _SetSaveData fetches and installs the friend's save data, handles
 * failures, loads second-island assets when map 1 is chosen, resets static state and then allows
 * activation. _Load drives the loading meter until the scene is done, applies the like and friend
 * flags captured earlier, fades this object's sprites and destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendIslandSwitch : MonoBehaviour
{
	/// <summary>
	/// Results of LoadIslandData; any value other than SUCCESS and NOT_FOUND_SECOND_ISLAND makes
	/// _SetSaveData abandon the move.
	/// </summary>
	private enum ISLAND_LOAD_ERROR
	{
		NOT_FOUND_SECOND_ISLAND = -3,
		VERSION_ERROR = -2,
		LOAD_ERROR = -1,
		SUCCESS = 0,
	}

	[SerializeField]
	Material[] useMaterials;

	[SerializeField]
	float fadeoutTime = 1.0f;

	[SerializeField]
	LoadingMeter loadingMeter;

	[SerializeField]
	ShootingStarManager shootingStar;

	[SerializeField]
	Camera m_loadCamera = null;

	AsyncOperation loadOperation;
	bool inAdbancedBackup;
	bool m_isLoadSecondMap = false;
	/// <summary>
	/// Added to the scene's own progress in _Load; set from the second-island download, or to 0.1
	/// otherwise.
	/// </summary>
	float m_loadProgress = 0;
	GameObject m_openingSecond = null;
	// The friend's island's marks, shown once the island's UI is up.
	bool m_alreadyLike = false;
	bool m_alreadyFriend = false;

	void Awake()
	{
		TextureManager.Retains(useMaterials);

		loadingMeter.SetMeter(0);

		BootController.QuitBootScene = false;
	}

	void Start()
	{
		DialogBase.ResetStaticValues();
		loadOperation = Application.LoadLevelAdditiveAsync("game_newIsland");
		// Activation waits until the end of _SetSaveData, so save data and static resets are in
		// place before the new scene starts.
		loadOperation.allowSceneActivation = false;

		GC.Collect();
		Resources.UnloadUnusedAssets();

		FriendIslandController.OnStartLoadIsland();
		// Snapshot taken now, so _Load waits for a backup only if one was already running at
		// start.
		inAdbancedBackup = GameController.InAdvancedBackup;
		StartCoroutine(_Load());
		// Runs alongside _Load; while activation is held, loadOperation.isDone stays false, so
		// _Load cannot leave its progress loop before this coroutine finishes.
		StartCoroutine(_SetSaveData(FriendIslandController.MoveIslandUserId));

		BackGroundAnimation.sInstance.SetBg(false, true);
	}

	private IEnumerator _SetSaveData(string userId)
	{
		var cacheRes = new List<ResourceHolder>(); // ロード中キャッシュされないように保持

		bool isMoveFriend = !string.IsNullOrEmpty(userId);
		bool isFriendSave = false;
		bool isMoveError = false;

		//----------------------------------------------------------------------
		// 島へ移動 -> セーブデータを書き換え
		//----------------------------------------------------------------------
		if (isMoveFriend) {
			// Defaults to LOAD_ERROR, which stands when FriendIslandController.FaildLoad is
			// already set and no request is made.
			ISLAND_LOAD_ERROR ret = ISLAND_LOAD_ERROR.LOAD_ERROR;

			// 通信失敗：ここに入ってきたらおかしい・・・＞ｍ＜
			if (!FriendIslandController.FaildLoad) {
				IEnumerator act = LoadIslandData(userId);
				// Steps the nested iterator by hand so its last yielded value, the error code,
				// stays readable in act.Current.
				while(act.MoveNext()) { yield return act.Current; }

				ret = (ISLAND_LOAD_ERROR)act.Current;
			}

			yield return null;

			// 通信失敗：ここに入ってきたらおかしい・・・＞ｍ＜
			if (ret == ISLAND_LOAD_ERROR.LOAD_ERROR) {
				bool onFinished = false;
				UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("FRIEND_ISLAND_DATAFAILED1"), () => onFinished = true);
				while (!onFinished) { yield return null; }
			}

			if (null != Singleton<DialogManager>.I) {
				// ダイアログ内でロードするのを防止
				if (Singleton<DialogManager>.I.IsShowingDialog()) {
					StartCoroutine(WaitForCloseDialog());
				}
			}

			isFriendSave = true;

			// A missing second island only forces LoadMapNo 0 and keeps the friend's save.
			if (ret == ISLAND_LOAD_ERROR.NOT_FOUND_SECOND_ISLAND) {
				GameController.LoadMapNo = 0;
			}
			// データが壊れてたりした場合
			else if (ret != ISLAND_LOAD_ERROR.SUCCESS) {
				bool onFinished = false;
				UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("FRIEND_ISLAND_DATAFAILED2"), () => onFinished = true);
				while (!onFinished) { yield return null; }

				// 家データが壊れてても招待招待の場合は isMyIslandError=false だから自分の島をロードしない→自分の島をロードさせる
				if (SaveDataManager.IsFriendSaveData()) {
					GameController.LoadMapNo = 0;
				}

				// 自分の島もロードがおかしかったら
				var mySave = FriendIslandController.GetMyIslandData();
				if (mySave != null) {
					GameController.LoadMapNo = (int)(mySave.m_commonData.user.curMap);
				}

				// Cancels the move and clears isFriendSave, so SetFriendSaveData below receives
				// false.
				FriendIslandController.CancelMoveIsland();

				isFriendSave = false;
			}
			else if (GameController.LoadMapNo == -1) {
				// -1 becomes 0 on both the friend and own paths.
				GameController.LoadMapNo = 0;
			}
		}else if (GameController.LoadMapNo == -1) {
			GameController.LoadMapNo = 0;
		}

		// 第2島をロードする
		if (GameController.LoadMapNo == 1 && isMoveError == false) {
			int loadState = 0;
			bool isLoadAssetStart = false;
			bool isCreatedSecondMap = false;

			// Friend save data is treated as having the second map created; for the own save its
			// flag decides, which also gates the opening story below.
			if(SaveDataManager.IsFriendSaveData()){
				isCreatedSecondMap = true;
			} else {
				isCreatedSecondMap = SaveDataManager.GetSaveData().m_commonData.systemData.isCreateSecondMap;
			}

			var islandDataCtrl = new ChangeIsland_second();

			// Completion comes through callbacks: loadState becomes 1 once the bundles load and -1
			// if the list or bundle load fails. The loop below polls it every frame.
			islandDataCtrl.LoadAssetList(!isCreatedSecondMap, () => {
				isLoadAssetStart = true;
				islandDataCtrl.LoadAssetBundles(
					()=> loadState = 1, 
					() => loadState = -1
				);
			},() => {
				loadState = -1;
			});

			while (loadState == 0) {
				if (isLoadAssetStart) {
					m_loadProgress = (islandDataCtrl.GetProgress() / 100.0f) * 85.0f;
				}
				yield return null;
			}

			if (loadState == -1) {
				bool onFinished = false;
				UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("DOWNLOAD_FAILURE_ISLAND2"), () => onFinished = true);
				while (!onFinished) { yield return null; }

				if (isMoveFriend) {
					if (GameController.LoadMapNo == -1) {
						FriendIslandController.CancelMoveIsland();
						isFriendSave = false;
					} else {
						GameController.LoadMapNo = 0;
					}
				}else {
					GameController.LoadMapNo = 0;
				}
			} else {
				// キャシュされないよう保持
				cacheRes.Add(Singleton<ResourceManager>.I.GetResource("MDL_SecondMap_DL"));
				cacheRes.Add(Singleton<ResourceManager>.I.GetResource("TEX_SecondMap_Field_DL"));
				cacheRes.Add(Singleton<ResourceManager>.I.GetResource("TEX_SecondMap_Park_DL"));

				// Only the own island's first entry into a not-yet-created second map plays the
				// picture story and then the fall, and both finish before activation.
				if (!isMoveFriend && !isCreatedSecondMap) {
					// 開放カメラを非アクティブにして次のカメラを表示する
					m_loadCamera.cullingMask = 1 <<  LayerMask.NameToLayer("Opening");
					loadingMeter.gameObject.SetActive(false);

					var storyList = new List<ResourceHolder>();
					ResourceHolder storyBG = Singleton<ResourceManager>.I.GetResource("TEX_SecondStory_op_bg_DL");
					storyList.Add(Singleton<ResourceManager>.I.GetResource("TEX_SecondStory_1_DL"));
					storyList.Add(Singleton<ResourceManager>.I.GetResource("TEX_SecondStory_2_DL"));
					storyList.Add(Singleton<ResourceManager>.I.GetResource("TEX_SecondStory_3_DL"));
					storyList.Add(Singleton<ResourceManager>.I.GetResource("TEX_SecondStory_4_DL"));

					m_openingSecond = (GameObject)Instantiate(Resources.Load("OpeningSecond"));
					m_openingSecond.transform.localPosition = new Vector3(5000, 5000, -600);
					var opening = m_openingSecond.GetComponent<OpeningSecond>();

					// 絵本開始
					opening.SetupPictureStory(m_loadCamera, storyList, storyBG);
					opening.PlayPictureStory();

					while(opening.IsPictureStoryPlaying) yield return null;
					// 隕石開始
					opening.PlayFall(true);
					while(opening.IsFalling) yield return null;
				}
			}
		} else {
			// プログレスバー用のプログレス刻んでおく
			m_loadProgress = 0.1f;
		}

		SaveDataManager.SetFriendSaveData(isFriendSave);

		_ResetValues();

		if (!isMoveFriend) {
			TutorialLine.StopTutorialByNews = false;
		}

		GC.Collect();
		Resources.UnloadUnusedAssets();

		yield return null;

		GC.Collect();
		Resources.UnloadUnusedAssets();

		loadOperation.allowSceneActivation = true;
	}

	private IEnumerator LoadIslandData(string userId)
	{
		// Stays SUCCESS unless a request fails, the install fails, the second island is missing or
		// the version is newer; the final yield hands it to the caller.
		ISLAND_LOAD_ERROR errorCode = ISLAND_LOAD_ERROR.SUCCESS;
		int version = 0;
		bool success = true;
		bool isNoData = false;
		bool isComplete = false;
		string commonData = string.Empty;
		List<string> islandList = new List<string>();

		// 事前に保存情報をゲットしておきたいので
		WebRequest.sInstance.LoadFriendIslandDataPartial(userId, (result) => {
			if (result.GetErrorCode() == WebAPI.Response.UserError.SUCCESS) {
				if (string.IsNullOrEmpty(result.common)) {
					isNoData = true;
				} else {
					commonData = result.common;
					islandList.Add(result.island_1);
					islandList.Add(result.island_2);

					FriendIslandController.IsCatFood = result.isCatfood;
					FriendIslandController.IsButterfly = result.isButterfly;
					FriendIslandController.IsFunassyi = result.isFunassyi;
					FriendIslandController.s_subData = result.subData;

					m_alreadyLike = result.alreadyLike;
					m_alreadyFriend = result.alreadyFriend;
				}
			} else {
				isNoData = true;
			}

			isComplete = true;
		}, () => {
			UIController.OpenNetworkErrorDialog(null, () => {
				isComplete = true;
			});

			// On transport failure, completion waits for the error dialog, and this errorCode
			// skips both install paths, so LOAD_ERROR is returned.
			errorCode = ISLAND_LOAD_ERROR.LOAD_ERROR;
		});

		while (!isComplete) {
			yield return null;
		}

		// 分離前のデータ
		if (isNoData) {
			bool finished = false;
			string oldSaveData = string.Empty;

			WebRequest.sInstance.LoadFriendIslandData(userId, (result) => {
				if (result.GetErrorCode() == WebAPI.Response.UserError.SUCCESS) {
					oldSaveData = result.saveData;

					FriendIslandController.IsCatFood = result.isCatfood;
					FriendIslandController.IsButterfly = result.isButterfly;
					FriendIslandController.IsFunassyi = result.isFunassyi;
					FriendIslandController.s_subData = result.subData;

					m_alreadyLike = result.alreadyLike;
					m_alreadyFriend = result.alreadyFriend;
				} else {
					UIController.OpenNetworkErrorDialog(result.error, null);
					errorCode = ISLAND_LOAD_ERROR.LOAD_ERROR;
				}

				finished = true;
			}, () => {
				UIController.OpenNetworkErrorDialog(null, () => {
					finished = true;
				});
				errorCode = ISLAND_LOAD_ERROR.LOAD_ERROR;
			});

			while (!finished) {
				yield return null;
			}

			if (!string.IsNullOrEmpty(oldSaveData)) {
				success = FriendIslandController.SetFriendIslandSaveData(oldSaveData, out version);
			}
		}
		// 分離後のデータ
		else if (errorCode == ISLAND_LOAD_ERROR.SUCCESS) {
			success = FriendIslandController.SetFriendIslandSaveData(commonData, islandList, out version);
			// A missing or empty second island string gives NOT_FOUND_SECOND_ISLAND after the
			// install, unless the install failed and LOAD_ERROR replaces it below.
			if(islandList.Count < 2 ||  string.IsNullOrEmpty(islandList[1])){
				errorCode = ISLAND_LOAD_ERROR.NOT_FOUND_SECOND_ISLAND;
			}
		}

		if (!success) {
			errorCode = ISLAND_LOAD_ERROR.LOAD_ERROR;
		}

		// セーブデータが新しいバージョン
		if (success && version > Property.SAVE_DATA_VERSION) {
			errorCode = ISLAND_LOAD_ERROR.VERSION_ERROR;

			bool onFinished = false;
			UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("FRIEND_ISLAND_DATAFAILED3"), () => onFinished = true);
			while (!onFinished) { yield return null; }
		}

		// Last yielded value, so the caller's manual MoveNext loop leaves it in Current.
		yield return errorCode;
	}

	/// <summary>
	/// 何かしらのダイアログが開いている場合はフリーズするまで待ち
	/// </summary>
	private IEnumerator WaitForCloseDialog()
	{
		// Returns at once when no dialog is open; otherwise polls each frame and waits one more
		// frame after the last one closes.
		if (Singleton<DialogManager>.I.IsShowingDialog()) {
			while (Singleton<DialogManager>.I.IsShowingDialog()) {
				yield return null;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Clears static state across game systems before the new scene activates; TravelerController
	/// and BackGroundAnimation are touched only when their instances exist.
	/// </summary>
	private static void _ResetValues()
	{
		DecopartsManager.ResetStaticValues();
		DialogBase.ResetStaticValues();
		Character.ResetStaticValues();
		TutorialBase.ResetStaticValues();
		SpeechManager.ResetStaticValues();
		TutorialLine.ResetStaticValues();
		TouchController.ResetStaticValues();
		DebugMenu.ResetStaticValues();
		TreeManager.ResetStaticValues();
		TextMeshHelper.ResetStaticValues();
		FieldManager.ResetStaticValues();
		ObjectManager.ResetStaticValues();
		GameController.ResetStaticValues();
		UIController.ResetStaticValues();
		FlowerBedManager.ResetStaticValues();
		CatController.ResetStaticValues();
		SaveDataMaintenance.ResetValues();

		if( EL_Singleton<TravelerController>.GetInstance () != null )
		{
			TravelerController tc = EL_Singleton<TravelerController>.GetInstance();
			tc.ResetValues();
		}

		CharacterStateBase.ClearParams();
		ParadeCarBase.ClearParams();
		if (null != BackGroundAnimation.sInstance) {
			BackGroundAnimation.sInstance.SetBg(false, true);
		}
	}

	IEnumerator _Load()
	{
		do {
			// Scene progress plus m_loadProgress, capped at 0.999 so the meter never reads full
			// while loading; for example, 0.5 + 0.1 shows 0.6.
			float per = Mathf.Clamp(loadOperation.progress + m_loadProgress, 0, 0.999f);
			loadingMeter.SetMeter(per);
			yield return null;
		} while (!loadOperation.isDone);

		// The flags captured by LoadIslandData are applied only after activation, and only when
		// FriendIslandController.In() holds.
		if (FriendIslandController.In()) {
			UIController.sInstance.SetAlreadyLike(m_alreadyLike);
			UIController.sInstance.SetAlreadyFriend(m_alreadyFriend);
		}

		yield return null;

		loadingMeter.Hide();

		if (inAdbancedBackup) {
			while (GameController.InAdvancedBackup) {
				yield return null;
			}
		}

		shootingStar.emit = false;
		shootingStar.AllStarTap();

		yield return StartCoroutine (FadeOutBg ());

		BootController.QuitBootScene = true;

		if (!FriendIslandController.In()) {
			LocalNotificationPlugin.CancelAll();
		}

		Destroy(gameObject);
	}

	IEnumerator FadeOutBg()
	{
		AlphaSetter	setter = new AlphaSetter();
		// Captures the alphas of sprites under this loading object, so each fades from its own
		// starting alpha.
		setter.Initialize(gameObject);
		for (float t = 0; t < fadeoutTime; t += Time.deltaTime) {
			// Linear fade: with fadeoutTime 1.0, at t = 0.25 the factor is 0.75. The loop can end
			// with t just below fadeoutTime, so SetAlpha(0) afterward finishes the fade.
			float a = Mathf.Clamp01(1 - t / fadeoutTime);
			setter.SetAlpha(a);
			yield return null;
		}
		setter.SetAlpha(0);
		yield return null;
	}

	void OnDestroy()
	{
		if (m_openingSecond) {
			var opening = m_openingSecond.GetComponent<OpeningSecond>();
			opening.FadeOut(true);
		}

		TextureManager.Releases(useMaterials);
	}
}
