/*
 * Runs the timers and actions of a visiting traveler character. Initialize binds the character and
 * the TravelerCharaModel and prepares the speech lines. UpdateParam advances on Time.deltaTime and
 * does nothing in friend-island mode, after departure has begun, or for the player's own traveler.
 * Once the stay reaches the model's leaveTime, it sends the character home through
 * TravelerReturnIsland. Before that, every 5 idle seconds it tries the help actions, and a
 * successful one blocks further tries for 300 seconds. SetSpeechState and EndSpeech bracket a
 * conversation through a polled completion flag.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class TravelerParam : OtherParamBase
{
	private TravelerCharaModel m_param;
	private Character m_chara;

	//! 作業系のアップデート時間
	private float m_timer = 0;
	private float m_updateTime = 5.0f;
	private float m_actionTimer;
	/// <summary>
	/// Cooldown in seconds, loaded into m_actionTimer each time a help action starts.
	/// </summary>
	private readonly float WORK_INTERVAL = 300.0f;

	//! 滞在時間
	private float m_leaveTime = 0;
	//! 帰宅フラグ
	private bool m_isLeave = false;

	//! いいねフラグ
	private bool m_isLike = false;

	//! 会話が終了したかどうか
	private bool m_isEndSpeech = false;

	//! 会話テキストのリスト
	private List<string> m_speechText = new List<string>();

	//! 作業場系のキャッシュ
	static int s_cacheNumber = -1;
	/// <summary>
	/// Static, so all travelers share one tree list, which is refetched at most once per frame
	/// through s_cacheNumber.
	/// </summary>
	static TreeManager[] s_treeCache;

	public UnityEngine.GameObject Parachute { get; set; }

	/// <summary>
	/// Clears canLike on the model, so CanLike returns false afterwards.
	/// </summary>
	public void SetLike()
	{
		m_param.canLike = false;
	}

	public bool CanLike()
	{
		return m_param.canLike;
	}

	public override void Initialize(Character _parent, object _param)
	{
		m_chara = _parent;

		m_type = OtherParamBase.Type.TRAVELER;

		//! 初期モデルをパラメータに入れ込む
		m_param = (TravelerCharaModel)_param;
		
		//! セリフ再生準備
		m_speechText.Clear();
		// Null or empty talk text still adds one empty entry, so the list always holds exactly one
		// line after Initialize; each "¥n" becomes a real newline.
		if (!string.IsNullOrEmpty(m_param.talkText))
		{
			m_speechText.Add(m_param.talkText.Replace("¥n",Environment.NewLine));
		}
		else
		{
			m_speechText.Add(string.Empty);
		}
	}

	public override object GetParam()
	{
		return m_param;
	}

	public List<string> GetSpeechText()
	{
		return m_speechText;
	}

	public void SetSpeechState(Transform _target, float _time)
	{
		// Reset first so an EndSpeech from an earlier conversation cannot end the new GotoUI state
		// at once; that state polls isComplete until EndSpeech sets the flag.
		m_isEndSpeech = false;
		m_chara.ForceChangeState(CharacterState.GotoUI, new CharacterState_GotoUI.Parameter()
		{
			isComplete = () =>
			{
				return m_isEndSpeech;
			},
			time = _time,
			target = _target,
		});
	}

	public void EndSpeech()
	{
		m_isEndSpeech = true;
	}

	public void SetColor(Color _col)
	{
		// Written to both the model and the live character so the two stay in step.
		m_param.bodyColor = _col;
		m_chara.charaColor = _col;
	}

	public override void UpdateParam()
	{
		//! 放浪娘以外はスキップ
		if (FriendIslandController.In()) { return; }
		if (m_isLeave || m_chara.IsMyTraveler()) { return; }

		m_leaveTime += Time.deltaTime;

		// 滞在時間が超えたら退去
		if (m_leaveTime >= m_param.leaveTime)
		{
			// Departure waits until the character is neither working nor about to work; m_isLeave
			// stays false meanwhile, so this check repeats on every call.
			if (m_chara.IsWorking() == false && m_chara.IsNextStateWorking() == false)
			{
				CharacterState_TravelerReturnIsland.au param = new CharacterState_TravelerReturnIsland.au();
				// The return target depends on the map: grid (0, 18) with the first map's base
				// position, otherwise grid (0, 9) with the second map's.
				if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
				{
					param.nearGrid = new Vector2Int(0, 18);
					param.returnPos = TravelerController.FIRST_MAP_BASE_POS;
				}
				else
				{
					param.nearGrid = new Vector2Int(0, 9);
					param.returnPos = TravelerController.SECOND_MAP_BASE_POS;
				}

				//! 基点オブジェクトの空きキューナンバーをもらう ナンバーは一意
				var travelerObject = EL_Singleton<TravelerController>.GetInstance().GetBasePoint();
				param.no = travelerObject.GetNewQueueNo();

				m_chara.ChangeState(CharacterState.TravelerReturnIsland, param);
				// Set only after the state change, so the departure is issued once.
				m_isLeave = true;
			}
		}
		// 作業系
		else
		{
			if (m_chara.IsWorking() == false && m_chara.IsNextStateWorking() == false)
			{
				// Both timers advance only while the character is idle. Example: a successful help
				// loads 300 s; once that drains, m_timer starts counting and the next attempt
				// comes 5 s later.
				if (m_actionTimer > 0)
				{
					m_actionTimer -= Time.deltaTime;
				}
				else
				{
					m_timer += Time.deltaTime;
					if (m_timer >= m_updateTime)
					{
						if (SetHelpState()) { m_actionTimer = WORK_INTERVAL; }
						// Reset whether or not a help was chosen, so failed attempts repeat every
						// 5 idle seconds.
						m_timer = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Tries tree, scoop, lure, rod and then boat; each has its own 10% roll, so a later kind is
	/// reached only when every earlier one returns null.
	/// </summary>
	private bool SetHelpState()
	{
		object param = null;
		param = SetHelpTree();
		if (param != null) { m_chara.ChangeState(CharacterState.TravelerRecoverFruit, param); return true; }
		param = SetHelpScoop();
		if (param != null) { m_chara.ChangeState(CharacterState.TravelerCheerShovel, param); return true; }
		param = SetHelpLure();
		if (param != null) { m_chara.ChangeState(CharacterState.TravelerCheerLure, param); return true; }
		param = SetHelpRod();
		if (param != null) { m_chara.ChangeState(CharacterState.TravelerCheerRod, param); return true; }
		param = SetHelpBoat();
		if (param != null) { m_chara.ChangeState(CharacterState.TravelerCheerBoat, param); return true; }

		return false;
	}

	private object SetHelpTree()
	{
		object p = null;
		//! キャッシュ
		if (s_cacheNumber != Time.frameCount)
		{
			s_cacheNumber = Time.frameCount;
			s_treeCache = GameController.sInstance.m_ValuableTreeBox.GetComponentsInChildren<TreeManager>();
		}
		var ripeTrees = new List<TreeManager>();
		foreach (var d in s_treeCache)
		{
			//! 実った状態で再生成していない
			if (d.m_isSign && d.m_isRegrow == false && d.IsRegistRegrow() == false)
			{
				ripeTrees.Add(d);
			}
		}

		//! 10%で果物再生成 エフェクト準備
		if (ripeTrees.Count > 0 && UnityEngine.Random.Range(0, 100) < 10)
		{
			var param = new CharacterState_TravelerRecoverFruit.Parameter();
			param.target = ripeTrees[UnityEngine.Random.Range(0, ripeTrees.Count)];
			p = param;

			// The chosen tree is marked at selection time, before the state runs; the filter above
			// skips trees with m_isRegrow set or IsRegistRegrow true.
			param.target.SetRegrow();
		}

		return p;
	}

	private object SetHelpScoop()
	{
		object p = null;
		Transform pickAxe = ExplorerController.GetScoopFactory();
		if (pickAxe != null)
		{
			ProcessingFacilityManager processingFacilityManager = pickAxe.GetComponent<ProcessingFacilityManager>();
			if (processingFacilityManager.IsCreating == true)
			{
				int helpableCount = 0;
				List<FacilityWaitItem> waitItems = processingFacilityManager.GetWaitItemList();
				//! 先頭アイテムが有効でスコップ作成が高速化されていない
				if (waitItems != null && waitItems.Count > 0 && waitItems[0].item != ItemList.NONE && waitItems[0].timeCoefficient < 2)
				{
					helpableCount++;
				}
				// helpableCount is at most 1: it records only whether the first queued item is
				// valid and has a timeCoefficient under 2.
				if (helpableCount > 0 && UnityEngine.Random.Range(0, 100) < 10)
				{
					var param = new CharacterState_TravelerCheerShovel.Parameter();
					param.shovelFactory = pickAxe.GetComponent<ObjectManager>();
					p = param;
				}
			}
		}

		return p;
	}
	
	private object SetHelpLure()
	{
		object p = null;
		Transform lureWorkbench = FishingController.GetBaitFactory();
		// Unity's bool conversion is false both for null and for a destroyed object.
		if ((bool)lureWorkbench)
		{
			ProcessingFacilityManager processingFacilityManager = lureWorkbench.GetComponent<ProcessingFacilityManager>();
			if (processingFacilityManager.IsCreating == true)
			{
				int helpableCount = 0;
				List<FacilityWaitItem> waitItems = processingFacilityManager.GetWaitItemList();
				//! 先頭アイテムが有効でルアー作成が高速化されていない
				if (waitItems != null && waitItems.Count > 0 && waitItems[0].item != ItemList.NONE && waitItems[0].timeCoefficient < 2)
				{
					helpableCount++;
				}
				if (helpableCount > 0 && UnityEngine.Random.Range(0, 100) < 10)
				{
					var param = new CharacterState_TravelerCheerLure.Parameter();
					param.factory = lureWorkbench.GetComponent<ObjectManager>();
					p = param;
				}
			}
		}

		return p;
	}
	
	private object SetHelpRod()
	{
		object p = null;
		// Needs a rod under repair with IsRepairRodScale false, plus a 10% roll; the parameter
		// carries no factory.
		if (FishingController.IsRepairingRodExist() == true && FishingController.IsRepairRodScale() == false && UnityEngine.Random.Range(0, 100) < 10)
		{
			var param = new CharacterState_TravelerCheerRod.Parameter();
			param.factory = null;
			p = param;
		}

		return p;
	}

	//! ボートの修理を手伝う。
	private object SetHelpBoat()
	{
		object p = null;
		// Offered only while the boat repair time scale is below 2; the state receives 2.0 as its
		// time scale.
		if (FisheryManager.IsUsingBoatRepairing() == true && FisheryManager.sInstance.RepairTimeScale < 2f && UnityEngine.Random.Range(0, 100) < 10)
		{
			var param = new CharacterState_TravelerCheerBoat.Parameter();
			param.timeScale = 2.0f;
			p = param;
		}

		return p;
	}
}
