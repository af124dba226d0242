/*
 * Shows one island entry with a name label, a medal, optional fireworks, a shop-level icon and a
 * tappable button. Awake creates the shop icon. One of the Setup overloads then stores the island
 * data and fills in the name, medal, scale, fireworks and button state through _Setup. Each frame
 * Update resizes the label background to the rendered text. For the player's own island it also
 * follows live name, medal and fireworks changes from PlayerController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendIslandIcon : MonoBehaviour
{
	/// <summary>
	/// Reads info without a null check, so it is valid only after a Setup overload has run.
	/// </summary>
	public FriendListDetailModel DetailInfo
	{
		get { return info.friendDetail; }
	}

	public int userId
	{
		// Returns -1 until a Setup overload stores info; islandName likewise returns an empty
		// string.
		get { return (info != null ? info.friendDetail.userId : -1); }
	}

	public string islandName
	{
		get { return (info != null ? info.friendDetail.name : string.Empty); }
	}

	public bool MyIsland
	{
		get { return myIsland; }
	}

	[SerializeField]
	private GameObject shopIconPrefab;

	[SerializeField]
	private Transform shopIconParent;

	[SerializeField]
	private Transform fireworksParent;

	[SerializeField]
	private GameObject button;

	[SerializeField]
	private Transform graphics;

	[SerializeField]
	private GameObject nameObject;

	[SerializeField]
	private TextMesh nameText;

	[SerializeField]
	private Transform islandScale;

	[SerializeField]
	private exSpriteBorder textBackGround;

	[SerializeField]
	private Transform medalTransform;

	[SerializeField]
	private exSprite medalIcon;

	private ExtendShopIconManager shopIconManager;
	private IslandBox parentIslandBox;
	private FriendListInfoModel info;

	[SerializeField]
	float minWaitTime = 0.5f;

	[SerializeField]
	float maxWaitTime = 1.5f;
	private bool myIsland;
	/// <summary>
	/// Own-island name last written to the label; starting empty means the first non-empty name is
	/// always written.
	/// </summary>
	private string beforeSetName = string.Empty;
	private float beforeSetWidth = -1;

	public void PlayOpenAnimation(bool delay)
	{
		graphics.localScale = new Vector3(0, 0, 1);

		StartCoroutine(_PlayOpenIslandAnimation(delay));
	}

	public void ResetOpenAnimation()
	{
		graphics.localScale = Vector3.one;
	}

	private IEnumerator _PlayOpenIslandAnimation(bool delay)
	{
		if (delay) {
			float time = UnityEngine.Random.Range(minWaitTime, maxWaitTime);
			yield return new WaitForSeconds(time);
		}

		// Needs an Animation component on graphics that holds a clip named OpenIsland.
		graphics.GetComponent<Animation>().Play("OpenIsland");
	}

	public void ShowName(bool show)
	{
		nameObject.SetActive(show);
		medalTransform.gameObject.SetActive(show);
	}

	private void _SetNameText(string name)
	{
		nameText.text = name;
		_UpdateTextBackGround();
	}

	private void _UpdateTextBackGround()
	{
		Bounds bounds = nameText.GetComponent<Renderer>().bounds;
		Vector3 vec = bounds.size;

		// Dividing by the world x-scale gives the width in local units: text 50 world units wide
		// under a lossy scale of 0.5 gives w = 100.
		float w =  vec.x / transform.lossyScale.x;
		// Changes under 0.001 are ignored, so the per-frame call from Update only writes when the
		// text width changes.
		if (Mathf.Abs(this.beforeSetWidth - w) < 0.001f) {
			return;
		}
		this.beforeSetWidth = w;
		// With w = 100 the background becomes 100 * 1.8 + 30 = 210 wide and the medal moves to x =
		// -122.
		textBackGround.width = w * 1.8f + 30.0f;
		medalTransform.localPosition = new Vector3(-w - 22.0f, -5.0f, -2.0f);
	}

	private void Update()
	{
		if (myIsland) {
			_UpdateMyIsland();
		}
		_UpdateTextBackGround();
	}

	private void _UpdateMyIsland()
	{
		if (PlayerController.sInstance == null) {
			return;
		}

		FriendListInfoModel infoModel = PlayerController.sInstance.m_MyIslandInfo;
		if (infoModel != null && infoModel.friendDetail != null) {
			string name = infoModel.friendDetail.name;
			// The medal is recomputed only alongside a name change.
			if (beforeSetName != name) {
				this._SetNameText(name);
				beforeSetName = name;

				SaveDataModel_2 mySave = FriendIslandController.GetMyIslandData();
				// Medal rule: the medal is shown when FriendIslandController.In() holds and the
				// own save data exists with MISSION unlocked in its functionNote. Otherwise it is
				// hidden if FunctionController reports MISSION locked, and shown in every other
				// case.
				if (FriendIslandController.In() && mySave != null &&
					FunctionController.I.IsFunctionUnlocked(mySave.m_commonData.functionNote, FunctionType.MISSION)) {
					medalIcon.gameObject.GetComponent<Renderer>().enabled = true;
					// The sprite name appends titleLevel as text, so level 3 gives
					// mission_medal_03.
					SpriteUtility.SetSpriteFromName(medalIcon, "mission_medal_0" + infoModel.friendDetail.titleLevel.ToString(), ItemMaterialType.Default);
				} else if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION)) {
					medalIcon.gameObject.GetComponent<Renderer>().enabled = false;
				} else {
					medalIcon.gameObject.GetComponent<Renderer>().enabled = true;
					SpriteUtility.SetSpriteFromName(medalIcon, "mission_medal_0" + infoModel.friendDetail.titleLevel.ToString(), ItemMaterialType.Default);
				}
			}
		}

		FireworksInfoModel info = FriendIslandController.GetMyIslandFireworks();
		// Acts only when the wanted on state differs from whether fireworksParent has any child,
		// so a matching state does nothing per frame.
		if (info != null && info.on != _IsEnabledFireworks()) {
			if (info.on) {
				_SetFireworks(info);
			} else {
				_StopFireworks();
			}
		}
	}

	public void DisableFireworksTrail()
	{
		foreach (Transform t in fireworksParent) {
			Fireworks fireworks = t.GetComponent<Fireworks>();
			if (fireworks != null) {
				fireworks.DisableTrail();
			}
		}
	}

	public void SetFireworks(FireworksInfoModel info)
	{
		_SetFireworks(info);
	}

	private bool _IsEnabledFireworks()
	{
		return fireworksParent.childCount > 0;
	}

	private void _StopFireworks()
	{
		foreach (Transform t in fireworksParent) {
			Fireworks fireworks = t.GetComponent<Fireworks>();
			if (fireworks != null) {
				fireworks.Stop();
			}
		}
	}

	private void _DestroyFireworks()
	{
		foreach (Transform t in fireworksParent) {
			Destroy(t.gameObject);
		}
	}

	private void _SetFireworks(FireworksInfoModel info)
	{
		// Clearing first means a null or off info leaves no fireworks, which is how _Setup turns
		// them off.
		_DestroyFireworks();

		if (info == null || !info.on) {
			return;
		}

		GameObject[] fireworks = FriendIslandController.GetFireworkPrefabs();
		int i = info.typeId;
		// typeId indexes the prefab array; values below 0 or at least its length show nothing,
		// after the clear above.
		if (i < 0 || fireworks.Length <= i) {
			return;
		}

		GameObject go = Instantiate(fireworks[i]);
		Transform t = go.transform;
		go.GetComponent<Fireworks>().SetExtraShootingInterval(1.0f);
		// Parenting first and then resetting local position, rotation and scale places the effect
		// at fireworksParent's origin regardless of the prefab's own transform.
		t.parent = fireworksParent;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	/// <summary>
	/// アイコンを押して、友達の島に行くか自分の島に行くかを決める
	/// </summary>
	private void PushIsland()
	{
		if (MoveFriendIslandDialog.IsOpeningDialog) {
			return;
		}

		// The own island opens DialogMyIslandMenu; any other asks its IslandBox to visit it and
		// logs the friend's user id with the fireworks type id.
		if (myIsland) {
			UIController.OpenDialog("DialogMyIslandMenu", null);
		} else {
			// parentIslandBox is null after SetupIconOnly, which also disables the button
			// collider.
			this.parentIslandBox.Visit(this);

			WebRequest.sInstance.sendViewFriendIslandActionLog(this.info.friendDetail.userId, this.info.fireworks.typeId);
		}
	}

	public void SetupIconOnly(FriendListInfoModel info, bool myisland)
	{
		_Setup(null, info, myisland, Vector2.one, false, false, true);
	}

	public void Setup(IslandBox islandBox, FriendListInfoModel info, bool myIsland, Vector2 scale, bool disableButton = false)
	{
		_Setup(islandBox, info, myIsland, scale, true, true, disableButton);
	}

	public void Setup(IslandBox islandBox, FriendListInfoModel info, bool myIsland, Vector2 scale, bool enableName, bool enableFirework, bool disableButton = false)
	{
		_Setup(islandBox, info, myIsland, scale, enableName, enableFirework, disableButton);
	}

	private void _Setup(IslandBox islandBox, FriendListInfoModel info, bool myIsland, Vector2 scale, bool enableName, bool enableFirework, bool disableButton)
	{
		parentIslandBox = islandBox;
		this.info = info;
		this.myIsland = myIsland;

		if (enableName) {
			// With names enabled, info.friendDetail must be non-null; the medal follows the same
			// rule as in _UpdateMyIsland.
			_SetNameText(info.friendDetail.name);

			SaveDataModel_2 mySave = FriendIslandController.GetMyIslandData();
			if (FriendIslandController.In() && mySave != null &&
				FunctionController.I.IsFunctionUnlocked(mySave.m_commonData.functionNote, FunctionType.MISSION)) {
				medalIcon.gameObject.GetComponent<Renderer>().enabled = true;
				SpriteUtility.SetSpriteFromName(medalIcon, "mission_medal_0" + info.friendDetail.titleLevel.ToString(), ItemMaterialType.Default);
			} else if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION)) {
				medalIcon.gameObject.GetComponent<Renderer>().enabled = false;
			} else {
				medalIcon.gameObject.GetComponent<Renderer>().enabled = true;
				SpriteUtility.SetSpriteFromName(medalIcon, "mission_medal_0" + info.friendDetail.titleLevel.ToString(), ItemMaterialType.Default);
			}
		}
		ShowName(enableName);
		islandScale.transform.localScale = new Vector3(scale.x, scale.y, 1.0f);
		if (enableFirework) {
			_SetFireworks(info.fireworks);
		} else {
			_SetFireworks(null);
		}

		// shopIconManager comes from Awake, so any Setup call must follow Awake on this object.
		shopIconManager.SetIcon(info.friendDetail.shopLv);
		button.GetComponent<BoxCollider>().enabled = !disableButton;
	}

	private void _SetShopIcon()
	{
		GameObject icon = Instantiate(shopIconPrefab);
		shopIconManager = icon.GetComponent<ExtendShopIconManager>();
		shopIconManager.DissableButton();
		icon.transform.parent = shopIconParent;
		icon.transform.localPosition = Vector3.zero;
		icon.transform.localScale = Vector3.one;
	}

	private void Awake()
	{
		_SetShopIcon();
	}
}
