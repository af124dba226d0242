/*
 * Shows the mission result popup: for an accepted mission it plays a sound, shows the accept panel
 * and lays out one icon per reward; for a network error it only shows the error panel. Reward
 * icons are pooled in rewardIcons and reused across SetUp calls. After SetUp, a per-frame state
 * machine in Update loads every icon's dynamic sprite and waits until all are loaded and blitted.
 * It then refreshes their meshes and only after that enables their renderers. The close button
 * passes m_AfterFunction to UIController.CloseDialog.
 */
using DynamicAtlas;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionAcceptDialog : DialogBase
{
	public enum AcceptType
	{
		Accept,
		NetworkError
	}

	public enum STATE
	{
		WAIT,
		INIT_WAIT,
		LOADING,
		VISIBLE,
		READY,
		NUM
	}

	private TextMeshHelper m_Text;

	private GameObject m_AcceptObject;

	private GameObject m_NetworkErrorObject;

	[SerializeField]
	private UnityEngine.Object m_rewardIconPrefab;

	/// <summary>
	/// Pool of reward sprites indexed by reward slot; entries are kept when the dialog is set up
	/// again, and surplus ones are hidden rather than destroyed.
	/// </summary>
	private List<exSprite> rewardIcons = new List<exSprite>();

	private Action m_AfterFunction;

	/// <summary>
	/// Starts at WAIT, the enum default, which Update ignores, so nothing loads until Init moves it
	/// to INIT_WAIT; from there it steps through LOADING and VISIBLE and stops at READY.
	/// </summary>
	private MissionAcceptDialog.STATE m_SpriteState;

	protected override void Update()
	{
		base.Update();
		switch (this.m_SpriteState)
		{
		case MissionAcceptDialog.STATE.INIT_WAIT:
			this.SpriteLoad();
			this.m_SpriteState = MissionAcceptDialog.STATE.LOADING;
			break;
		case MissionAcceptDialog.STATE.LOADING:
			this.StateLoading();
			break;
		case MissionAcceptDialog.STATE.VISIBLE:
			this.StateVisible();
			break;
		}
	}

	/// <summary>
	/// Each physics step, every icon whose load has finished is reported to DynamicSpriteManager,
	/// independently of the state machine in Update.
	/// </summary>
	private void FixedUpdate()
	{
		foreach (exSprite icon in this.rewardIcons)
		{
			if (icon.IsLoadComplete())
			{
				DynamicSpriteManager.NotifyBlitComplete(icon);
			}
		}
	}

	protected override void StartOpen()
	{
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		this.CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		if (name != null && name == "CloseButton")
		{
			UIController.CloseDialog(base.name, this.m_AfterFunction);
		}
	}

	/// <summary>
	/// Only an Accept with a non-empty reward list builds icons and calls Init; a NetworkError, or
	/// an Accept without rewards, leaves the sprite state where it was.
	/// </summary>
	public void SetUp(MissionAcceptDialog.AcceptType type, MissionModel mission, Action afterAct)
	{
		this.m_AfterFunction = afterAct;
		if (this.m_Text == null)
		{
			this.m_Text = base.transform.FindChild("MessageText").GetComponent<TextMeshHelper>();
		}
		this.m_Text.SetTextByKeyString((type != MissionAcceptDialog.AcceptType.Accept) ? "MISSION_ERROR" : "MISSION_CLEAR", true, string.Empty);
		if (this.m_AcceptObject == null)
		{
			this.m_AcceptObject = base.transform.FindChild("AchieveAccept").gameObject;
		}
		if (this.m_NetworkErrorObject == null)
		{
			this.m_NetworkErrorObject = base.transform.FindChild("AchieveNetworkError").gameObject;
		}
		this.m_AcceptObject.SetActive(type == MissionAcceptDialog.AcceptType.Accept);
		this.m_NetworkErrorObject.SetActive(type == MissionAcceptDialog.AcceptType.NetworkError);
		if (type == MissionAcceptDialog.AcceptType.Accept)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RodGet, -1);
			if (mission != null && mission.rewards != null && mission.rewards.Count > 0)
			{
				int count = mission.rewards.Count;
				// Every pooled icon is cancelled and hidden first, so slots beyond this mission's
				// reward count stay hidden.
				foreach (exSprite pooledIcon in this.rewardIcons)
				{
					pooledIcon.CancelLoad();
					pooledIcon.transform.parent.gameObject.SetActive(false);
				}
				for (int i = 0; i < count; i++)
				{
					ItemList itemList = GameController.GetItemParamByObjectId(mission.rewards[i].id).ObjectName;
					exSprite icon;
					// Reuses the pooled icon for slot i when there is one; otherwise a new holder
					// is instantiated under the accept panel and appended, which keeps pool index
					// equal to slot index.
					if (this.rewardIcons.Count > i)
					{
						Transform parent = this.rewardIcons[i].transform.parent;
						parent.gameObject.SetActive(true);
						// The holder's own renderer stays off; the icon renderers are switched on
						// later by SetVisible.
						parent.gameObject.GetComponent<Renderer>().enabled = false;
						if (count == 1)
						{
							parent.localPosition = new Vector3(0f, 42f, -1f);
						}
						else
						{
							// Slot x is -300 * ((count - 1) / 2) + 300 * i + 50 with integer
							// division inside: for count 3 it gives -250, 50 and 350; for count 2,
							// where (2 - 1) / 2 is 0, it gives 50 and 350.
							parent.localPosition = new Vector3(-300f * (float)((count - 1) / 2) + 300f * (float)i + 50f, 42f, -1f);
						}
						icon = this.rewardIcons[i];
						this.SetRewardIcon(icon, itemList);
						icon.color = Color.white;
						GameController.ColorVariationDeco(itemList, icon);
					}
					else
					{
						GameObject iconHolder = (GameObject)UnityEngine.Object.Instantiate(this.m_rewardIconPrefab);
						iconHolder.transform.parent = this.m_AcceptObject.transform;
						if (count == 1)
						{
							iconHolder.transform.localPosition = new Vector3(0f, 42f, -1f);
						}
						else
						{
							iconHolder.transform.localPosition = new Vector3(-300f * (float)((count - 1) / 2) + 300f * (float)i + 50f, 42f, -1f);
						}
						iconHolder.SetActive(true);
						iconHolder.GetComponent<Renderer>().enabled = false;
						icon = iconHolder.transform.FindChild("item").gameObject.GetComponent<exSprite>();
						this.SetRewardIcon(icon, itemList);
						icon.color = Color.white;
						GameController.ColorVariationDeco(itemList, icon);
						this.rewardIcons.Add(icon);
					}
					// Ruby and coin sprites are scaled so their longer side becomes 145 units, so
					// a 58 by 29 sprite gets 145 / 58 = 2.5; a zero size falls back to a divisor
					// of 1. Every other item uses a fixed 2.2.
					if (itemList == ItemList.RUBY || itemList == ItemList.COIN)
					{
						icon.offset = Vector2.zero;
						icon.useTextureOffset = true;
						float longSide;
						if (icon.width - icon.height < 0f)
						{
							longSide = icon.height;
						}
						else
						{
							longSide = icon.width;
						}
						if (longSide == 0f)
						{
							longSide = 1f;
						}
						float iconScale = 145f / longSide;
						icon.scale = new Vector2(iconScale, iconScale);
					}
					else
					{
						icon.scale = new Vector2(2.2f, 2.2f);
					}
				}
				// Runs after all icons are configured: Init cancels the loads SetRewardIcon
				// started and hides the icons, and the INIT_WAIT step then restarts the loads.
				this.Init();
			}
		}
	}

	/// <summary>
	/// Cancels any pending load before switching the sprite to the item's default-material image
	/// and loading it at medium priority.
	/// </summary>
	private void SetRewardIcon(exSprite sprite, ItemList itemId)
	{
		sprite.CancelLoad();
		SpriteUtility.SetItemSprite3(sprite, GameController.GetItemParam(itemId).ObjectName, ItemMaterialType.Default);
		sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.MEDIUM);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	private void Init()
	{
		this.Clear();
		this.m_SpriteState = MissionAcceptDialog.STATE.INIT_WAIT;
	}

	public void Clear()
	{
		this.CancelLoad();
		this.SetVisible(false);
	}

	private void CancelLoad()
	{
		if (this.rewardIcons != null)
		{
			foreach (exSprite icon in this.rewardIcons)
			{
				icon.CancelLoad();
			}
		}
	}

	/// <summary>
	/// Sets each pooled icon to load asynchronously and turns off automatic dynamic atlas loading.
	/// </summary>
	public void InitSprite()
	{
		if (this.rewardIcons != null)
		{
			foreach (exSprite icon in this.rewardIcons)
			{
				icon.loadAsync = true;
				icon.dynamicAtlasAutoLoad = false;
			}
		}
	}

	private void SpriteLoad()
	{
		if (this.rewardIcons != null)
		{
			foreach (exSprite icon in this.rewardIcons)
			{
				icon.LoadDynamicSprite(ResourceLoader.PRIORITY.MEDIUM);
			}
		}
	}

	private void ApplyBlitComplete()
	{
		if (this.rewardIcons != null)
		{
			foreach (exSprite icon in this.rewardIcons)
			{
				icon.UpdateDynamicAtlasMesh();
			}
		}
	}

	private void SetVisible(bool visible)
	{
		if (this.rewardIcons != null)
		{
			foreach (exSprite icon in this.rewardIcons)
			{
				icon.GetComponent<Renderer>().enabled = visible;
			}
		}
	}

	/// <summary>
	/// Returns true only when every icon reports its load as complete. Each icon still loading is
	/// raised to high priority, and the loop keeps going so all of them are raised. An empty pool
	/// returns true.
	/// </summary>
	private bool IsLoading()
	{
		bool result = true;
		if (this.rewardIcons != null)
		{
			foreach (exSprite icon in this.rewardIcons)
			{
				if (!icon.IsLoadComplete())
				{
					icon.SetDynamicSpritePriority(ResourceLoader.PRIORITY.HIGH);
					result = false;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Stops at the first icon whose blit DynamicSpriteManager does not confirm, so later icons are
	/// not notified in that frame.
	/// </summary>
	private bool CheckBlitComplete()
	{
		if (this.rewardIcons != null)
		{
			foreach (exSprite icon in this.rewardIcons)
			{
				if (!DynamicSpriteManager.NotifyBlitComplete(icon))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Waits until loading and blitting have both finished, rebuilds the icon meshes, and leaves
	/// the reveal to the next frame's VISIBLE step.
	/// </summary>
	private void StateLoading()
	{
		if (!this.IsLoading())
		{
			return;
		}
		if (!this.CheckBlitComplete())
		{
			return;
		}
		this.ApplyBlitComplete();
		this.m_SpriteState = MissionAcceptDialog.STATE.VISIBLE;
	}

	private void StateVisible()
	{
		this.SetVisible(true);
		this.m_SpriteState = MissionAcceptDialog.STATE.READY;
	}
}
