/*
 * Component on a facility that links it to an upgrade event. It finds its event by decoId, which
 * is the GameObject name parsed as an ItemList value. It keeps the model and its event data and
 * runs an UpgradeEventState through a StateManager, forwarding each frame's Update and each tap to
 * the current state. Initialize and SetServerParam choose upgrading, waiting or ended from the
 * model. States switch through Enter<T>, which hands each new state this manager and the model,
 * and they call back into the query and display methods below.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Drarivan;



    /// <summary>
    /// 弊社施設を管理/操作するクラスです。
    /// 施設にコンポーネントとして追加してください。
    /// </summary>
public class UpgradeEventManager : MonoBehaviour
{
    public bool lowFacility;

    /// <summary> アップグレード対象のItemEnumのID </summary>
    protected int? m_itemId;

	#region インスペクタ設定
    /// <summary> アップグレードに必要な素材のオブジェクトが揃った時に再生するパーティクルをアタッチして下さい </summary>
    [SerializeField]
    protected GameObject m_enoughItemEffect;
 	#endregion

	#region モデル/データ/ステート
	
    /// <summary>サーバーから取得したアップグレードのデータ </summary>
    protected UpgradeEventModel m_model;
    public UpgradeEventModel model { get { return m_model; } }
	
    /// <summary> 弊社施設を扱う/管理するクラス </summary>
    protected UpgradeEventData m_data;
    public UpgradeEventData data { get { return m_data; } }

	/// <summary> このアップグレードを管理するクラス </summary>
	protected StateManager m_manager = new StateManager();
	public StateManager manager { get { return m_manager; } }
	/// <summary>
	/// Null when no state has been entered or when the current state is not an UpgradeEventState.
	/// </summary>
	public UpgradeEventState currentState { get { return manager == null ? null : manager.currentState as UpgradeEventState; } }
	#endregion

    protected List<exSpriteBase> thisSprites;


	public CharacterState workingState = CharacterState.UpgradeEvent_Work;
	/// <summary>
	/// Having a model is what marks the facility as set up; Initialize(null) leaves this false.
	/// </summary>
	public bool initialized { get { return model != null; } } 

	/// <summary> このオブジェクトのGameObjectの name を int に変換した値を返します </summary>
	public int decoId
	{
		get
		{
			// The parsed value is cached, and Initialize clears the cache.
			if (m_itemId == null) {
				// Names that are not ItemList members give 0 and are not cached, so they are
				// checked again on every read. Example: a GameObject named WHEAT yields
				// (int)ItemList.WHEAT.
				if (!Enum.IsDefined (typeof(ItemList), name)) {
					return 0;
				}
				try {
					m_itemId = (int)(ItemList)Enum.Parse (typeof(ItemList), name);
				} catch{
				}
			}
			return m_itemId.Value;
		}
	}

	#region MonoBehaviour

    /// <summary> 初期化処理</summary>
	private void Start()
	{
		// Skipped when ResumeUpgrade or SetServerParam has already initialized the facility.
		if (!initialized) {
			var model = EventController.sInstance.upgradeEvent.GetTargetEvent (decoId);
			if(model != null){
				Initialize (model);
			}
		}
	}
    /// <summary>毎フレームの処理</summary>
    private void Update()
    {
		if (currentState != null) {
			currentState.Update ();
		}
    }
	#endregion
    


    /// <summary>
    /// 弊社施設のパラメータをサーバーから受け取った値に上書きします
    /// </summary>
    /// <param name="models">Models.</param>
    public void SetServerParam(List<UpgradeEventModel> models)
    {
		// Picks the first active event that lists this facility as a target, or null.
		var model = models.GetTargetEvent (decoId);

		if (!initialized) {
			Initialize (model);
		} else {
			//イベントデータを上書き
			if (model != null) {
				// Refreshes the event data of the existing model while keeping its upgrade
				// progress.
				SetEventData (model);
				//Endならば今の施設として扱う
				if (manager.currentState.GetType () == typeof(UpgradeEventEndState)) {
					// An ended facility whose event has returned goes back to waiting.
					manager.Enter<UpgradeEventWaitingUpgradeState> (
						x => {
							x.SetUp (m_model, this);
						}
					);
				}
			} else {
				// 施設開放が削除された場合
				if (manager.currentState.GetType () == typeof(UpgradeEventWaitingUpgradeState)) {
					// The event was removed while the facility was waiting, so the facility ends;
					// a facility in the upgrading state is left as it is.
					Enter<UpgradeEventEndState> ();
				}
			}
		}
    }


    /// <summary>
    /// 渡されたモデル/マネージャーを元に、現在のアップグレードのデータを管理していきます。
    /// </summary>
    /// <param name="m">Model.</param>
    public void Initialize(UpgradeEventModel m)
    {
        // Clears the cached id, model and data so the facility is evaluated from m alone.
        m_itemId = null;
        m_model = null;
		m_data = null;

        //イベントデータがあった場合のみアップグレードの処理ステートを引き継ぐ
        if (m != null)
		{
			SetEventData (m);
            // A saved upgrade in progress resumes in the upgrading state; otherwise the facility
            // waits for one to start.
            if (m.IsUpgrading()) { 
                manager.Enter<UpgradeEventUpgradingState>(x=> {
                    x.SetUp(this.m_model, this);
                });
            }
            else
            {
				manager.Enter<UpgradeEventWaitingUpgradeState>(x=> {
                    x.SetUp(this.m_model, this);
                });
            }
        }
        else
        {
            // With no event for this facility, it sits in the end state.
            Enter<UpgradeEventEndState>();
        }
    }

	public void SetEventData(UpgradeEventModel m){
		
		// An existing model keeps its timer fields and only takes the new event data; the first
		// model is adopted as it is.
		if (m_model != null) {
			m_model.SetEventData (m.eventData);
		} else {
			m_model = m;
		}
		m_data = m == null ? null : m.eventData;

		if (m_data != null) {
			// Shows the first required item of this facility's target in the event UI.
			UpgradeEventUIManager.SetItem (GetCurrentItems()[0]);
		}
	}

    public List<UpgradeEventItemData> GetCurrentItems()
    {
		// Null when there is no data or when the data has no target matching decoId.
		return data == null ? null : data.GetItemsByTarget (decoId);
    }

    /// <summary> 施設をタッチした際の処理を行います </summary>
    /// <param name="hitObj"></param>
    public void OnTouch(GameObject hitObj,Vector3 popUpPos,Vector3 growMeterPos)
    {
        if (!initialized) //長押し中など、時短中に、再開催した場合
        {
			// A tap before initialization still gets the end state's tap handling, but without the
			// tap sound.
			Enter<UpgradeEventEndState>();
			currentState.OnTap (hitObj, popUpPos, growMeterPos);
        }
        else
        {
			currentState.OnTap (hitObj, popUpPos, growMeterPos);

			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
        }
    }

    /// <summary>
    /// 現在の開発情報を登録します
    /// </summary>
    public void StartUpgrade(DateTime time)
    {
        // Sprites are collected first because entering the upgrading state can show the building
        // cover, which hides them.
        SetThisRendereres();
        // Fills the model's timer and deducts the required items before the state switch reads the
        // model.
        model.StartUpgrade(decoId, time);
		Enter<UpgradeEventUpgradingState>();
		CatController.UpgradeStart (this);
    }

    /// <summary>
    /// 現在の開発情報から、アップグレードを再開します。
    /// </summary>
    /// <param name="model">Model.</param>
    public void ResumeUpgrade(UpgradeEventModel model = null)
    {
		// Collects sprites here as well, for the cover that can appear when the upgrade resumes.
		this.SetThisRendereres ();
        if (model != null)
        {
            Initialize (model);
        }

        // Uses the same event lookup as Start when no model was given and none exists yet.
        if (!initialized)
        {
			Start();
        }

        // Only an upgrade that is still counting down sends the cat back to work.
        if (!IsUpgradable() && IsUpgrading())
        {
		    CatController.ResumeUpgradeEvent(this);
		}
    }

    public void OnUpgrade(ObjectManager oldObj , ObjectManager newOnj)
    {
        var collisionOut = GetComponent<ObjectManager>();
        GameController.sInstance.UpgradeObject(oldObj, newOnj, this);
    }

    /// <summary>
    /// 渡された施設のステートに完了処理及びステート切り替えを行います
    /// </summary>
    public T Enter<T> ()where T : UpgradeEventState, new()
    {
		return manager.Enter<T>(
	        x=>{
		        // Every state entered through here shares this manager's model.
		        x.SetUp(this.m_model, this);
	    	}
	    );
    }

    /// <summary>
    /// 開発時間の合計時間を返します
    /// 64bitの値なので、キャストして使用してください。
    /// </summary>
    /// <returns>合計プレイ時間</returns>
    public long GetUpgradeTotalTime()
    {
		if (model == null) {
			return 0;
		}
        // Example: a 60 second upgrade gives 600,000,000 ticks.
        return model.needTime.Ticks;
    }

	public void SetBuildingCover (bool visible)
    {
		BuildingCoverManager buildingCoverManager = GetComponent<BuildingCoverManager>();

        if (buildingCoverManager != null)
        {
			// The cover is built for the upgrade's next object id.
			buildingCoverManager.SetBuildingCoverDynamic (visible, (ItemList)model.nextId);
            
            // Own sprites are hidden while the cover shows and shown again when it is removed;
            // thisSprites must already be filled by SetThisRendereres.
            foreach (var x in thisSprites)
            {
                x.enabled = !visible;
            }
        }
        else //カバー自体がついていない場合、エラー
        {
            Debug.LogError("プレハブにBuildingCoverがセットされていないです");
        }
    }

    /// <summary>
    /// 現在開発中の開発経過時間を返します
    /// 64bitの値なので、キャストして使用してください。
    /// </summary>
    /// <returns>開発時間</returns>
    public long GetUpgradeElapsedTime()
    {
        // Needs a model; GetUpgradeRemainigTime calls it only while an upgrade is in progress.
        return GameController.GetNowTime() - model.startAt.Ticks;
    }

    /// <summary>
    /// 現在開発中の開発残り時間を返します
    /// ※64bitの値なので、キャストして使用してください。
    /// </summary>
    /// <returns>開発残り時間</returns>
    public long GetUpgradeRemainigTime()
    {
        if(!IsUpgrading())
        {
            return 0;
        }

        var time = GetUpgradeTotalTime () - GetUpgradeElapsedTime ();
		// Clamped at zero. For example, a total of 600 s with 700 s elapsed gives -100 s, which is
		// returned as 0.
		return time >= 0 ? time : 0;
    }

    public bool IsUpgradable()
    {
        if (!initialized)
        {
            return false;
        }
        
		// True once the timer of an upgrade in progress has run out.
		return model.IsUpgradable (decoId);
    }

    public bool IsEnoughUpgradeItem()
    {
        if (!initialized)
        {
            return false;
        }

		if (data == null)
		{
			return false;
		}

        // Each required item must be held in at least its count. One item short returns false, and
        // a target with no items returns true.
        foreach(var x in GetCurrentItems())
        {
            ItemList item = (ItemList)x.itemId;
            if(PlayerController.GetItemCount(item) < x.itemCount)
            {
                return false;
            }
        }
        return true;

    }

    public bool IsUpgrading()
    {
		// Returns false before initialization instead of reading a missing model.
		return initialized ? model.IsUpgrading() : false;
    }

	/// <summary>
	/// 開催中もしくは、弊社施設であるかどうかを判断します。
	/// </summary>
	/// <returns><c>true</c>, if active event was ised, <c>false</c> otherwise.</returns>
	public bool IsActiveEvent()
	{
        // Returns false before initialization instead of reading a missing model.
        return initialized ? model.IsActiveEvent () : false;
	}
    /// <summary>
    /// アップグレードに必要なアイテムが揃った時の効果の有効を切り替えます
    /// </summary>
    /// <param name="visible"></param>
    public void SetEnoughItemEffect(bool visible)
    {
        // Does nothing when no effect is assigned in the inspector.
        if(m_enoughItemEffect != null)
        {
            m_enoughItemEffect.SetActive(visible);
        }
    }

    public void SkipTime()
    {
        // Moves the start back by the full duration so the end time equals the old start. Example:
        // an upgrade started at T needing 1 h gets a start of T−1 h and an end of T, which has
        // already passed, so IsUpgradable turns true.
        model.BoostItemRemainingTime(model.startAt - model.needTime);
    }

    public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
    {
    }

    private void SetThisRendereres()
    {
        // Rebuilt from scratch on each call, so repeated calls do not add duplicate entries.
        thisSprites = new List<exSpriteBase>();
        exSpriteBase thisSp = GetComponent<exSpriteBase>();
        BuildingCoverManager cover = GetComponent<BuildingCoverManager>();
        if(thisSp != null)
        {
            thisSprites.Add(thisSp);
        }
        foreach(Transform child in transform)
        {
            // The cover's own child is skipped so SetBuildingCover never hides the cover itself.
            if(child.gameObject != cover.buildingCover)
            {
                foreach (exSpriteBase sp in child.gameObject.GetComponentsInChildren<exSpriteBase>())
                {
                    thisSprites.Add(sp);
                }
            }
        }
    }
}
