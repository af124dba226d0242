/*
 * Fills a fish encyclopedia detail dialog for one fish and reports its newly reached achievements
 * to the server. Awake caches child widgets by hierarchy path and must run before Setup, which
 * reads the fish's parameters and its catch record from either the normal or the event store
 * (chosen by m_isEvent). When there is no record, placeholder texts and a dark silhouette are
 * shown instead of the fish. Setup ends by starting AfterOpenDialog, which waits for the dialog's
 * own Animation to stop and then either shows the stamp directly or lets AchieveRequest show it
 * after the server answers. FinishOpen clones the bubble templates, and FinishClose destroys the
 * active bubbles, clears m_isEvent and hides the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 図鑑の魚詳細ビューを管理するクラス
/// </summary>
public class FishDictionaryDetailDialog : DialogBase
{
	/// <summary>
	/// ディクショナリ状態
	/// </summary>
	public enum DialogState
	{
		/// <summary>
		/// NONE is -1 so that the view values start at 0, with DICTIONARY_VIEW and BAITSHOP_VIEW
		/// following as 1 and 2.
		/// </summary>
		NONE = -1,
		NORMAL_VIEW = 0,
		DICTIONARY_VIEW,
		BAITSHOP_VIEW
	}

	#region // Text widget
	/// <summary>図鑑番号</summary>
	private TextMeshHelper m_NumberText;
	/// <summary>魚名</summary>
	private TextMeshHelper m_NameText;
	/// <summary>釣り方</summary>
	private TextMeshHelper m_TipsText;
	/// <summary>記録 - サイズ</summary>
	private TextMeshHelper m_RecordSizeText;
	/// <summary>記録 - 回数</summary>
	private TextMeshHelper m_RecordCountText;
	/// <summary>実績1</summary>
	private TextMeshHelper m_Achieve1Text;
	/// <summary>実績2</summary>
	private TextMeshHelper m_Achieve2Text;
	/// <summary>実績3</summary>
	private TextMeshHelper m_Achieve3Text;
	#endregion

	#region // Sprite widget
	/// <summary>実績1</summary>
	private exSprite m_Achieve1Sprite;
	/// <summary>実績2</summary>
	private exSprite m_Achieve2Sprite;
	/// <summary>実績3</summary>
	private exSprite m_Achieve3Sprite;
	/// <summary>実績スタンプ1</summary>
	private GameObject m_AchieveStamp1;
	/// <summary>実績スタンプ2</summary>
	private GameObject m_AchieveStamp2;
	/// <summary>実績スタンプ3</summary>
	private GameObject m_AchieveStamp3;
	/// <summary>レアリティ星</summary>
	private Transform m_Stars;
	/// <summary>ダイアログ背景スプライト</summary>
	private exSpriteBorder m_DialogBg;
	#endregion

	/// <summary>魚オブジェクト</summary>
	private Transform m_FishObject;
	/// <summary>ルア名標示</summary>
	private Transform m_LureText;
	/// <summary>ルアずアイコン格納ボックス</summary>
	private Transform m_LureBox;
	/// <summary>魚影スプライト</summary>
	private exSprite m_FishShadowSprite;
	/// <summary>泡位置オブジェクト</summary>
	private Transform m_BubbleParent;
	/// <summary>イベント図鑑かどうか</summary>
	private bool m_isEvent;

	/// <summary>ルアテキストの座標設定</summary>
	[SerializeField] private Vector3[] m_LureTextPos;

	/// <summary>釣り餌のスプライトリスト</summary>
	private Transform m_LuresObject;
	/// <summary>
	/// Keyed by child name, so SetLureView walks the lure sprites in sorted name order rather than
	/// hierarchy order and pairs the i-th entry with Bait[i]. Two lure children with the same name
	/// would make Add throw.
	/// </summary>
	private SortedList<string, exSprite> m_LureList = new SortedList<string, exSprite>();

	/// <summary>全実績達成時の背景色</summary>
	private Color BG_COLOR_CLEAR = new Color(1f, 0.9140625f, 0.265625f);

	/// <summary>
	/// The base Awake runs first, then every widget is looked up by a fixed child path. A renamed
	/// or moved child makes FindChild return null, and the chained GetComponent then throws here.
	/// </summary>
	protected void Awake()
	{
		base.Awake();

		m_FishObject = transform.FindChild("PhotoBg/FishSprite");
		m_FishShadowSprite = transform.FindChild("PhotoBg/FishShadow").GetComponent<exSprite>();
		m_NumberText = transform.FindChild("NumberText").GetComponent<TextMeshHelper>();
		m_NameText = transform.FindChild("PhotoBg/NameBg/NameText").GetComponent<TextMeshHelper>();
		m_TipsText = transform.FindChild("DetailBg/TipsText").GetComponent<TextMeshHelper>();
		m_RecordSizeText = transform.FindChild("RecordBg/RecordSizeTitleText/RecordSizeText").GetComponent<TextMeshHelper>();
		m_RecordCountText = transform.FindChild("RecordBg/RecordCountTitleText/RecordCountText").GetComponent<TextMeshHelper>();
		m_Achieve1Text = transform.FindChild("AchieveBg/Achieve_1/AchieveText").GetComponent<TextMeshHelper>();
		m_Achieve2Text = transform.FindChild("AchieveBg/Achieve_2/AchieveText").GetComponent<TextMeshHelper>();
		m_Achieve3Text = transform.FindChild("AchieveBg/Achieve_3/AchieveText").GetComponent<TextMeshHelper>();
		m_Achieve1Sprite = transform.FindChild("AchieveBg/Achieve_1").GetComponent<exSprite>();
		m_Achieve2Sprite = transform.FindChild("AchieveBg/Achieve_2").GetComponent<exSprite>();
		m_Achieve3Sprite = transform.FindChild("AchieveBg/Achieve_3").GetComponent<exSprite>();
		m_LureBox = transform.FindChild("DetailBg/Lures");
		m_AchieveStamp1 = transform.FindChild("AchieveBg/AchieveStamp_1").gameObject;
		m_AchieveStamp2 = transform.FindChild("AchieveBg/AchieveStamp_2").gameObject;
		m_AchieveStamp3 = transform.FindChild("AchieveBg/AchieveStamp_3").gameObject;
		// The "_us" stamp variants are switched off once here; SetStamp only ever toggles the
		// three stamps cached above.
		transform.FindChild("AchieveBg/AchieveStamp_1_us").gameObject.SetActive(false);
		transform.FindChild("AchieveBg/AchieveStamp_2_us").gameObject.SetActive(false);
		transform.FindChild("AchieveBg/AchieveStamp_3_us").gameObject.SetActive(false);
		m_LureText = transform.FindChild("DetailBg/LureText");
		m_Stars = transform.FindChild("PhotoBg/Stars");
		m_DialogBg = GetComponent<exSpriteBorder>();

		// The lure list is filled once from the Lures children; SetLureView later only shows,
		// hides and reloads these sprites.
		foreach (Transform lureObj in transform.FindChild("DetailBg/Lures"))
		{
			m_LureList.Add(lureObj.name, lureObj.GetComponent<exSprite>());
		}
		// The two record headings are static, so they are set once by string key instead of on
		// every Setup.
		transform.FindChild("RecordBg/RecordSizeTitleText").GetComponent<TextMeshHelper>().SetTextByKeyString("BEST_RECORD", true);
		transform.FindChild("RecordBg/RecordCountTitleText").GetComponent<TextMeshHelper>().SetTextByKeyString("FISHING_COUNT", true);

		m_BubbleParent = transform.FindChild("PhotoBg/Bubbles");
	}

	/// <summary>
	/// Tapping stamp 1 or 2 plays one rating sound and stamp 3 plays another. The sound plays on
	/// every tap, but the TapStamp animation is only started when nothing is playing, so rapid taps
	/// do not restart it. FishSprite is accepted but does nothing.
	/// </summary>
	public void ButtonTap(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "FishSprite":
				break;
			case "AchieveStamp_1":
			case "AchieveStamp_2":
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishRating4, -1);
				if (!iButton.GetComponent<Animation>().isPlaying)
				{
					iButton.GetComponent<Animation>().Play("TapStamp");
				}
				break;
			case "AchieveStamp_3":
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishRating1, -1);
				if (!iButton.GetComponent<Animation>().isPlaying)
				{
					iButton.GetComponent<Animation>().Play("TapStamp");
				}
				break;
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				// Closes this dialog by name without a closing animation.
				UIController.CloseDialogNonAnimation(this.name, null);
				break;
		}
	}
	protected override void StartOpen() { }

	protected override void Open() { }

	protected override void FinishOpen()
	{
		// The children are copied into a list first because the clones are parented to the same
		// Transform, and adding to it while iterating it would change the enumeration.
		List<GameObject> bubbles = new List<GameObject>();
		foreach (Transform parent in m_BubbleParent)
		{
			bubbles.Add(parent.gameObject);
		}

		foreach (GameObject bubble in bubbles)
		{
			// Each clone takes its template's local position, gets unit scale and is activated.
			GameObject newBubble = Instantiate(bubble);
			newBubble.SetParent(m_BubbleParent);
			newBubble.SetlocalPosition(bubble.transform.localPosition);
			newBubble.SetlocalOneScale();
			newBubble.SetActive(true);
		}
	}

	protected override void Opened()
	{
		CheckTouch();
		UpdateReverb();
		OverLimitCheck();
		return;
	}

	protected override void StartClose() { }

	protected override void Close() { }

	protected override void FinishClose()
	{
		// Only active children are destroyed. Unity defers Destroy to the end of the frame, so the
		// loop over the same Transform is not disturbed.
		foreach (Transform parent in m_BubbleParent)
		{
			if (parent.gameObject.activeSelf)
			{
				Destroy(parent.gameObject);
			}
		}
		// Reset so that a later Setup that omits isEvent falls back to the normal store.
		m_isEvent = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 初期セットアップ
	/// </summary>
	/// <param name="fish">魚ID</param>
	/// <param name="isEvent">イベント図鑑かどうか</param>
	public void Setup(ItemList fish, bool isEvent = false)
	{
		m_isEvent = isEvent;
		// fishInfo supplies Id, Name, Rare, Bait and DictionarySizeRate for everything below; the
		// number text pads Id to three digits, e.g. 7 becomes "007".
		var fishInfo = FishingController.GetFishParam(fish);

		FishingModel.FishRecord record;
		// m_isEvent also decides which server call AchieveRequest makes later, so it must be set
		// before the coroutine starts. A null record means the fish has not been caught, and every
		// section below branches on that.
		if (!m_isEvent)
		{
			record = FishingController.GetFishRecord(fish);
		}
		else
		{
			record = EventFishDictionaryController.I.GetFishRecord(fish);
		}
		// 図鑑番号
		m_NumberText.SetText(string.Empty + GameString.GetString("FISHNUMBER") + " " + string.Format("{0:D3}", fishInfo.Id));
		// 魚名
		string fishName = GameString.GetString(record == null ? "SECRETTEXT1" : fishInfo.Name.ToString());
		// Names of up to 10 characters use size 10 and longer ones size 8, e.g. a 12-character
		// name gets 8.
		m_NameText.GetComponent<TextMesh>().characterSize = (fishName.Length <= 10) ? 10 : 8;
		m_NameText.SetText(fishName);
		// レアリティ星
		SetStarView(fishInfo);
		// 釣り方
		m_TipsText.SetText(GameString.GetString(record == null ? "SECRETTEXT2" : fishInfo.Name.ToString() + "_TIPS"));
		// 記録 - サイズ
		m_RecordSizeText.SetText(record == null ? "---" : string.Format(GameString.GetString("Centimeter"), "<color='#ed7d2a'>" + record.size + "</color>"));
		// 記録 - 回数
		m_RecordCountText.SetText(string.Format(GameString.GetString("FISHCOUNT"), "<color='#ed7d2a'>" + (record == null ? "0" : record.count.ToString()) + "</color>"));

		// // ルア
		SetLureView(fishInfo);

		// 魚画像
		ItemListParam.InnerClass param = GameController.GetItemParam(fish);
		// With no item parameter, the whole image block is skipped and the sprites keep whatever
		// the previous Setup loaded.
		if (param != null)
		{
			// Any pending load is cancelled before the new sprite is assigned, so a slow earlier
			// load cannot overwrite it.
			m_FishObject.GetComponent<exSprite>().CancelLoad();
			SpriteUtility.SetItemSprite3(m_FishObject.GetComponent<exSprite>(), fish, ItemMaterialType.Default);
			m_FishObject.GetComponent<exSprite>().LoadDynamicSprite();

			float baseLength = 0f;
			float rate = 0f;

			// The longer side becomes the base length; a zero length is treated as 1 so that the
			// division below cannot fail before the sprite size is known.
			if (m_FishObject.GetComponent<exSprite>().width - m_FishObject.GetComponent<exSprite>().height < 0f)
			{
				baseLength = m_FishObject.GetComponent<exSprite>().height;
			}
			else
			{
				baseLength = m_FishObject.GetComponent<exSprite>().width;
			}
			if (baseLength == 0f) baseLength = 1f;
			// Scales the longer side to 200 units, e.g. a 400x100 sprite gets rate 0.5.
			rate = 200.0f / baseLength;
			m_FishObject.GetComponent<exSprite>().scale = new Vector2(rate, rate);
			// The fish sits below centre by height / 4.5 (a height of 90 gives -20) and at z -10.
			// DictionarySizeRate then scales the transform on top of the sprite scale, and the
			// shadow uses the same rate.
			m_FishObject.localPosition = new Vector3(0f, -m_FishObject.GetComponent<exSprite>().height / 4.5f, -10f);
			m_FishObject.localScale = Vector3.one * fishInfo.DictionarySizeRate;

			m_FishShadowSprite.CancelLoad();
			SpriteUtility.SetItemSprite3(m_FishShadowSprite, fish, ItemMaterialType.SimpleColor);
			m_FishShadowSprite.LoadDynamicSprite();
			// The silhouette uses the SimpleColor material tinted dark grey.
			m_FishShadowSprite.color = new Color(0.24f, 0.24f, 0.24f);
			m_FishShadowSprite.transform.localScale = Vector3.one * fishInfo.DictionarySizeRate;

			// Exactly one of the two is visible: the fish when a record exists, the silhouette
			// otherwise.
			m_FishObject.gameObject.SetActive(record != null);
			m_FishShadowSprite.gameObject.SetActive(record == null);

			// Removes a leftover float tween so that reusing the dialog does not stack a second
			// tween from AfterOpenDialog.
			iTween existITween = m_FishObject.GetComponent<iTween>();
			if (existITween != null)
			{
				Destroy(existITween);
			}
		}

		// 実績達成条件
		m_Achieve1Text.SetText(record == null ? GameString.GetString("SECRETTEXT3") : FishingAchievement.GetAchievementText(fish, 1));
		m_Achieve2Text.SetText(record == null ? GameString.GetString("SECRETTEXT3") : FishingAchievement.GetAchievementText(fish, 2));
		m_Achieve3Text.SetText(record == null ? GameString.GetString("SECRETTEXT3") : FishingAchievement.GetAchievementText(fish, 3));

		// Counts the achievements with a state above 0; a count of 3 turns the background to
		// BG_COLOR_CLEAR.
		int stampCount = 0;

		// 実績解除状態
		if (record != null)
		{
			// Any positive state counts as unlocked here; IsNew separately treats states 1 and 2
			// as not yet reported.
			if (record.achieve1_state > 0)
			{
				SetAchieve(m_Achieve1Sprite, true);
				stampCount++;
			}
			else
			{
				SetAchieve(m_Achieve1Sprite, false);
			}

			if (record.achieve2_state > 0)
			{
				SetAchieve(m_Achieve2Sprite, true);
				stampCount++;
			}
			else
			{
				SetAchieve(m_Achieve2Sprite, false);
			}

			if (record.achieve3_state > 0)
			{
				SetAchieve(m_Achieve3Sprite, true);
				stampCount++;
			}
			else
			{
				SetAchieve(m_Achieve3Sprite, false);
			}
		}
		else
		{
			SetAchieve(m_Achieve1Sprite, false);
			SetAchieve(m_Achieve2Sprite, false);
			SetAchieve(m_Achieve3Sprite, false);
		}

		// スタンプ
		SetStamp(0);

		// 全実績達成時の背景色
		m_DialogBg.color = (stampCount != 3) ? Color.white : BG_COLOR_CLEAR;
		// The stamp for stampCount is not shown yet; SetStamp(0) above hides all three until the
		// coroutine or the server reply shows one.
		StartCoroutine(AfterOpenDialog(fishInfo.Name, record, stampCount));
	}

	private void SetAchieve(exSprite targetSprite, bool unlocked)
	{
		// Swaps the frame within the sprite's own atlas by name and toggles its "Light" child,
		// which must exist.
		targetSprite.SetSprite(targetSprite.atlas, targetSprite.atlas.GetIndexByName(unlocked ? "achieve_on" : "achieve_off"));
		var Light = targetSprite.transform.FindChild("Light");
		Light.gameObject.SetActive(unlocked);
	}

	/// <summary>
	/// スタンプ表示
	/// </summary>
	/// <param name="count">解除数</param>
	private void SetStamp(int count, bool isAnimate = false)
	{
		// スタンプ1
		m_AchieveStamp1.GetComponent<exSprite>().scale = new Vector2(1.5f, 1.5f);
		// Each stamp is reset to scale 1.5 and no rotation before it is shown, so a pose left by
		// an earlier animation does not persist. Only the stamp matching count is active, and a
		// count of 0 hides all of them.
		m_AchieveStamp1.transform.localEulerAngles = Vector3.zero;
		m_AchieveStamp1.SetActive(count == 1);
		// スタンプ2
		m_AchieveStamp2.GetComponent<exSprite>().scale = new Vector2(1.5f, 1.5f);
		m_AchieveStamp2.transform.localEulerAngles = Vector3.zero;
		m_AchieveStamp2.SetActive(count == 2);
		// スタンプ3
		m_AchieveStamp3.GetComponent<exSprite>().scale = new Vector2(1.5f, 1.5f);
		m_AchieveStamp3.transform.localEulerAngles = Vector3.zero;
		m_AchieveStamp3.SetActive(count == 3);

		// Stamps 1 and 2 share one animation; stamp 3 uses the special one.
		if (isAnimate)
		{
			if (count == 1)
			{
				m_AchieveStamp1.GetComponent<Animation>().Play("FishAchieveStamp");
			}
			else if (count == 2)
			{
				m_AchieveStamp2.GetComponent<Animation>().Play("FishAchieveStamp");
			}
			else if (count == 3)
			{
				m_AchieveStamp3.GetComponent<Animation>().Play("FishAchieveStampSpecial");
			}
		}
	}

	/// <summary>
	/// レアリティ星
	/// </summary>
	private void SetStarView(FishListParam.InnerClass fishInfo)
	{
		// The star count is the child count minus Rare, e.g. 6 star children with Rare 2 give 4,
		// which picks rare_star_2 (below 3 gives rare_star_1, 5 or more gives rare_star_3).
		var starCount = m_Stars.childCount - (int)fishInfo.Rare;
		var starName = "rare_star_1";
		if (starCount < 3)
		{
			starName = "rare_star_1";
		}
		else if (starCount < 5)
		{
			starName = "rare_star_2";
		}
		else
		{
			starName = "rare_star_3";
		}

		// それぞれ獲得した星を描画
		foreach (Transform star in m_Stars)
		{
			// Children must be named "star_N" with an integer N, or int.Parse throws. Stars with N
			// at or above the count are greyed, so with a count of 4, star_0 to star_3 stay white.
			var number = int.Parse(star.name.Replace("star_", string.Empty));
			var starSprite = star.GetComponent<exSprite>();
			starSprite.SetSprite(starSprite.atlas, starSprite.atlas.GetIndexByName(starName));
			starSprite.color = (number >= starCount) ? new Color(0.26f, 0.26f, 0.26f, 1f) : Color.white;
		}
	}

	/// <summary>
	/// ルア
	/// </summary>
	private void SetLureView(FishListParam.InnerClass fishInfo)
	{
		int i = 0;
		int lureCount = 0;
		foreach (var lure in m_LureList)
		{
			// A slot is shown only when Bait has an entry at the same index and it is not NONE;
			// every other slot is hidden.
			if (i < fishInfo.Bait.Length && fishInfo.Bait[i] != ItemList.NONE)
			{
				lure.Value.CancelLoad();
				SpriteUtility.SetItemSprite3(lure.Value, GameController.GetItemNameByName(fishInfo.Bait[i].ToString()), ItemMaterialType.Default);
				lure.Value.LoadDynamicSprite();
				lure.Value.gameObject.SetActive(true);
				lureCount++;
			}
			else
			{
				lure.Value.gameObject.SetActive(false);
			}
			i++;
		}

		// The label position is chosen by the number shown, e.g. 2 lures use m_LureTextPos[1].
		// With no lures, or too few positions, the label and box are hidden.
		if (lureCount > 0 && m_LureTextPos.Length > lureCount - 1)
		{
			m_LureText.localPosition = m_LureTextPos[lureCount - 1];
			m_LureBox.gameObject.SetActive(true);
			m_LureText.gameObject.SetActive(true);
		}
		else
		{
			m_LureBox.gameObject.SetActive(false);
			m_LureText.gameObject.SetActive(false);
		}

		// Looked up lazily by the same path as m_LureBox.
		if (m_LuresObject == null)
		{
			m_LuresObject = transform.FindChild("DetailBg/Lures");
		}

		// More than three lures are shrunk to 0.7 so that they fit.
		if (lureCount > 3)
		{
			m_LuresObject.localScale = new Vector3(0.7f, 0.7f, 1f);
		}
		else
		{
			m_LuresObject.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	private IEnumerator AfterOpenDialog(ItemList fish, FishingModel.FishRecord record, int stampCount)
	{
		// With nothing pending, the final stamp is shown at once and animated only when all three
		// achievements are unlocked; otherwise the stamp waits for the server reply in
		// AchieveRequest.
		if (!IsNew(record))
		{
			SetStamp(stampCount, stampCount >= 3);
		}

		// Waits one frame at a time until the dialog's own opening animation has stopped.
		while (GetComponent<Animation>().isPlaying)
		{
			yield return null;
		}

		AchieveRequest(fish, record, stampCount);

		// A caught fish bobs 15 units up and back over 3 seconds, looping.
		if (record != null)
		{
			iTween.MoveBy(m_FishObject.gameObject,
				iTween.Hash("y", 15f,
				"time", 3f,
				"easetype", "easeInOutQuad",
				"looptype", "pingpong"));
		}
	}

	private void AchieveRequest(ItemList fish, FishingModel.FishRecord record, int stampCount)
	{
		// Only records with a state of 1 or 2 are sent; all others make no request.
		if (IsNew(record))
		{
			// 実績解除状態の設定
			var fishParam = GameController.GetItemParam(fish);
			if (!m_isEvent)
			{
				// When acceptCount is above 0, the Accept dialog is shown and the stamp animates
				// in its callback; otherwise Exist is shown and the stamp appears without
				// animation. In both cases the server's three states replace the record's before
				// it is saved.
				WebRequest.sInstance.setFishingAchievement(fishParam.ObjectId, record,
	(result) =>
	{
		if (result.acceptCount > 0)
		{
			UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Accept,
				() =>
				{
					SetStamp(stampCount, true);
				});
		}
		else
		{
			UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Exist);
			SetStamp(stampCount, false);
		}
		record.achieve1_state = result.achieve1;
		record.achieve2_state = result.achieve2;
		record.achieve3_state = result.achieve3;
		FishingController.SetFishRecord(record, fish);
	},
	() =>
	{
		// On a network error the stamp is shown without animation and the record keeps its unsent
		// states, so the next opening tries again.
		UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.NetworkError);
		SetStamp(stampCount, false);
	}
	);
			}
			else
			{
				// Same flow as the normal store, but it sends the event name, clears isNew and
				// saves through the event controller.
				WebRequest.sInstance.setEventFishingAchievement(EventFishDictionaryController.I.GetEventName(), fishParam.ObjectId, record,
				(result) =>
				{
					if (result.acceptCount > 0)
					{
						UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Accept,
						() =>
						{
							SetStamp(stampCount, true);
						});
					}
					else
					{
						UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Exist);
						SetStamp(stampCount, false);
					}
					record.isNew = false;
					record.achieve1_state = result.achieve1;
					record.achieve2_state = result.achieve2;
					record.achieve3_state = result.achieve3;
					EventFishDictionaryController.I.SetFishRecord(record, fish, true);
				},
				() =>
				{
					UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.NetworkError);
					SetStamp(stampCount, false);
				}
				);
			}
		}
	}

	private bool IsNew(FishingModel.FishRecord record)
	{
		// No record means nothing to report; any slot in state 1 or 2 counts as pending.
		if (record == null)
			return false;

		return ((record.achieve1_state == 1 || record.achieve1_state == 2)
			|| (record.achieve2_state == 1 || record.achieve2_state == 2)
			|| (record.achieve3_state == 1 || record.achieve3_state == 2));
	}

	public override bool IsMoneyEnable() { return false; }
}
