/*
 * Drives a building extension that costs money and completes after a set build time. StartExtend
 * charges the price, logs the spend, records the start time and spawns worker cats in a coroutine.
 * Update then compares the elapsed time with m_BuildTime each frame, skipping the check while on a
 * friend's island, and calls FinishExtend once the time is exceeded. SetSaveData restores the
 * timer and completion flag, and a non-zero start time means work is in progress. FinishExtend
 * clears the timer, marks completion, plays particles, unlocks the matching feature and then runs
 * the completion callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ExtendBuildingObject : MonoBehaviour {

    [SerializeField]
    GameObject m_GateNyan_Prefab;
    [SerializeField]
    GameObject m_ExtendParticle_Prefab;

    [SerializeField]
    Vector3 m_GateNyanCreatePoint = new Vector3(-67f, -3f, -3f);
    [SerializeField]
    Vector3 m_GateNyanDestroyPoint = new Vector3(5f, -40f, -40f);

    [SerializeField]
    int m_GateNyanCount = 4;

    [SerializeField]
    Vector3[] m_ToCheckPoints;
    [SerializeField]
    Vector3[] m_WorkPoints;
    [SerializeField]
    Vector3[] m_BackCheckPoints;
	[SerializeField]
	bool m_isNormalize = true;
	Color[] m_CatColor= new Color[]{
		new Color(1f, 0.91f, 0f, 1),
		new Color(1f, 0.54f, 0.99f, 1),
		new Color(0f, 0.78f, 1f, 1),
		new Color(0.62f, 0.53f, 0.3f, 1),
		new Color(0.9f, 0.82f, 0.24f, 1),
		new Color(0.96f, 0.83f, 0.47f, 1),
		new Color(1f, 0.51f, 0.73f, 1),
		new Color(1f, 0.68f, 0.09f, 1),
		new Color(0.84f, 1f, 0f, 1),
		new Color(0.73f, 0.91f, 1f, 1),
		new Color(0.69f, 0.63f, 0.95f, 1),
		new Color(1f, 0.68f, 0.8f, 1),
		new Color(0.95f, 1f, 0.09f, 1),
		new Color(0.99f, 0.76f, 0.87f, 1),
		new Color(0.71f, 0.93f, 1f, 1),
		new Color(0.66f, 0.46f, 0.94f, 1),
		new Color(1f, 0.92f, 0f, 1)
	};

    [SerializeField]
    private string m_UseRubyTextKey;
    public string UseRubyTextKey { get { return this.m_UseRubyTextKey; } }

    [SerializeField]
    private int m_Price;
    public int Price { get { return this.m_Price; } }

    [SerializeField]
    private int m_BuildTime;
    public int BuildTime { get { return this.m_BuildTime; } }

    [SerializeField]
    private ExtendBuildingType m_BuildingType;
    public ExtendBuildingType BuildingType {
        get {
            return m_BuildingType;
        }
    }

	[SerializeField]
	private ExtendType m_extendType;

	/// <summary>
	/// A value of 0 means no extension is running; Start, SetSaveData and FinishExtend all treat 0
	/// as idle.
	/// </summary>
	private long m_ExtendStartTime = 0;
	private bool m_IsExtending = false;
	private bool m_HasExtended = false;
	private Action m_onComplete;
	
	public void SetExtendComplete(Action _onComplete) {
		m_onComplete = _onComplete;
	}

	public GameObject GetExtendPrefab() {
		return m_ExtendParticle_Prefab;
	}

	void Start() {
		// Picks up a start time that was set before Start ran, for example by SetSaveData.
		if (m_ExtendStartTime != 0) {
			m_IsExtending = true;
		}
	}
	
	void Update() {

        if (FriendIslandController.In())
        {
            return;
        }

	    // The test is strict. With m_BuildTime 60, a diff of 61 finishes the work on this frame,
	    // while a diff of exactly 60 waits for a later frame.
	    if (m_IsExtending && GameController.GetDiffTime(m_ExtendStartTime) > GetExtendTime())
		{
			FinishExtend();
        }
	}
	
	void OnEnable() {
		// Re-enabling the object during an extension spawns the cats again in resume mode. The
		// activeSelf check matters because coroutines cannot start on an inactive object.
		if (m_IsExtending && gameObject.activeSelf) {
	        CreateCatRoutine(true);
		}
	}

	public bool StartExtend() {

		// お金は今減らした方がいい！
		PlayerController.AddMoney(-m_Price, false, "ExtendBuilding");
		PlayerController.AddDummyMoney(-m_Price, true);
		// お金が減った時に送った方がいい！
		SendLog(m_Price);
		
		// 時を記録
        m_ExtendStartTime = GameController.GetNowTime();
		// m_HasExtended is reset, so the building counts as not extended until this run finishes.
		m_IsExtending = true;
		m_HasExtended = false;

		// Passing false marks a fresh start, so the cats appear one at a time rather than all at
		// once.
		CreateCatRoutine(false);

		return true;
	}

	public void SetSaveData(long startTime, bool hasExtended, bool isSummon = true) {

		m_ExtendStartTime = startTime;
		m_HasExtended = hasExtended;

		// For example, a startTime of 0 restores an idle object, and any other value restores an
		// extension in progress.
		if (startTime == 0) {
			m_IsExtending = false;
		} else {
			m_IsExtending = true;
		}

		if (m_IsExtending && gameObject.activeSelf == true) {
			 // Passing false for isSummon restores the timer without spawning cats.
			 if (isSummon) {
				 CreateCatRoutine(true);
			 }
		}
	}
	
    /// <summary>
    /// ログを送る
    /// </summary>
    private void SendLog(long price) {
        // The price is narrowed to int for the money log.
        WebRequest.sInstance.sendUseMoneyActionLog((int)price, "ExtendField");
        Native.TrackPageView("/USECOIN/ExtendField");
    }

    private void CreateCatRoutine(bool resume)
    {
        int catCount = m_GateNyanCount;

        if (gameObject.activeSelf)
        {
            StartCoroutine(_CreateCatRoutine(catCount, m_ToCheckPoints, m_WorkPoints, m_BackCheckPoints, resume));
        }
    }

    private IEnumerator _CreateCatRoutine(int catCount, Vector3[] toCheckPoints, Vector3[] workPoints, Vector3[] backCheckPoints, bool resume)
    {
        // On a fresh start each cat waits 1 second, so with m_GateNyanCount 4 the cats appear at
        // 1, 2, 3 and 4 seconds. On resume all of them spawn at once.
        for (int charaId = 0; charaId < catCount; ++charaId)
        {
            if (!resume)
            {
                yield return new WaitForSeconds(1.0f);
            }

            CharacterState_GateNyan.WorkParam param = new CharacterState_GateNyan.WorkParam();
            param.extendCharacterId = charaId;
            param.extendBuildingObject = this;
            param.toCheckPoints = toCheckPoints;
            param.workPoints = workPoints;
            // Even ids face right and odd ids face left, so the workers alternate: 0 right, 1
            // left, 2 right, 3 left.
            param.lookDirection = charaId % 2 == 0 ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;
            param.backCheckPoints = backCheckPoints;
            param.charaAnime = CharaAnime.Hammer;
			param.isNormalize = m_isNormalize;

            GameObject obj = Instantiate(m_GateNyan_Prefab);
            Character chara = obj.GetComponent<Character>();
            
			// A prefab without a Character component is still instantiated, but it keeps its
			// default parent and position and gets no state.
			if (chara != null) {
				chara.transform.parent = GameController.sInstance.m_Game.transform;
				chara.RandomMoveSpped = false;
				chara.transform.localPosition = m_GateNyanCreatePoint;
				chara.charaColor = ExtendFieldManager.GatenyanColor;
                if (!resume)
                {
                    chara.SetStartState(CharacterState.GateNyan, param);
                }
                else
                {
                    // Resume hands the same work parameters to the character through Resume rather
                    // than SetStartState.
                    chara.Resume(CharacterState.GateNyan, param);
                }
			}
        }
    }

    public bool IsExtending()
    {
        return m_IsExtending;
    }

    public bool HasExtended()
    {
        return m_HasExtended;
    }

	public int GetExtendTime() {
		return m_BuildTime;
	}
	
	public long GetExtendStartTime() {
		return m_ExtendStartTime;
	}

	public int GetExtendLimit() {

		// A start time in the future, shown by a negative diff, is reset to now, which restarts
		// the countdown at the full build time. Otherwise, with a build time of 60 and a diff of
		// 20, this returns 40.
		if (GameController.GetDiffTime(m_ExtendStartTime) < 0) {
			m_ExtendStartTime = GameController.GetNowTime();
		}

		return (int)(GetExtendTime() - GameController.GetDiffTime(m_ExtendStartTime));
	}

	public int GetDiffTime() {
		// Unlike GetExtendLimit, this returns -1 when idle and leaves a future start time as it
		// is.
		if (m_IsExtending)
		{
			return (int)(GetExtendTime() - GameController.GetDiffTime(m_ExtendStartTime));
		}
		return -1;

	}

	public void SkipTime()
	{
		// Completes the work at once, whatever time has elapsed.
		FinishExtend();
	}

	private void FinishExtend()
	{
        m_ExtendStartTime = 0;
        m_IsExtending = false;
        m_HasExtended = true;
		// TRAM only plays particles, and DEFAULT chooses its unlock by GameObject name. NONE only
		// updates the state and runs the callback.
		if (m_extendType == ExtendType.TRAM) {
			FinishExtendTram();
		} else if (m_extendType == ExtendType.DEFAULT) {
			// Objects named BrokenCave or BrokenFisheryHarbor get their own unlock, and any other
			// DEFAULT object unlocks fishing.
			switch (transform.name) {
			case "BrokenCave":
				FinishExtendExplorerCave ();
				break;
			case "BrokenFisheryHarbor":
				FinishExtendFisheryHarbor ();
				break;
			default:
				FinishExtendFishing ();
				break;
			}
		}
        // The callback runs after the state is cleared and the feature is unlocked.
        if (m_onComplete != null)
        {
            m_onComplete();
        }
    }

    public void FinishExtendFishing()
    {

        // エフェクトはここ
        Vector2Int[] coords = {
            new Vector2Int(0,9),new Vector2Int(1,9),new Vector2Int(2,9),new Vector2Int(0,10),new Vector2Int(1,10),new Vector2Int(2,10)
        };

        // Six particles are placed on the 3x2 block of map coordinates x 0 to 2 and y 9 to 10,
        // each moved by this offset.
        Vector3 Leveloffset = new Vector3(-7, 5, 6);


        for (int i = 0; i < coords.Length; ++i)
        {
            GameObject particle = Instantiate(m_ExtendParticle_Prefab);
            particle.transform.position = MapController.sInstance.GetPositionByCoord(coords[i]) + Leveloffset;

            OneShot oneshot = particle.GetComponent<OneShot>();
            if (oneshot != null)
            {
                oneshot.SetOneShot(1.8f);
            }
        }

        // Fishing is unlocked after all the particles are spawned.
        FishingController.sInstance.UnlockFishing();
    }

	public void FinishExtendExplorerCave()
	{
		// エフェクトはここ
		Vector2Int[] coords = {
			new Vector2Int(10,29),new Vector2Int(11,29),new Vector2Int(12,29),new Vector2Int(10,30),new Vector2Int(11,30),new Vector2Int(12,30)
		};
		
		// The cave particles sit exactly on their map coordinates, with no offset.
		Vector3 Leveloffset = new Vector3(0, 0, 0);
		
		
		for (int i = 0; i < coords.Length; ++i)
		{
			GameObject particle = Instantiate(m_ExtendParticle_Prefab);
			particle.transform.position = MapController.sInstance.GetPositionByCoord(coords[i]) + Leveloffset;
			
			OneShot oneshot = particle.GetComponent<OneShot>();
			if (oneshot != null)
			{
				oneshot.SetOneShot(1.8f);
			}
		}
		
		ExplorerController.sInstance.UnlockExploring();
	}

	public void FinishExtendFisheryHarbor()
	{
		// エフェクトはここ
		Vector2Int[] coords = {
			new Vector2Int(0,9),new Vector2Int(1,9),new Vector2Int(2,9),new Vector2Int(0,10),new Vector2Int(1,10),new Vector2Int(2,10)
		};
		
		Vector3 Leveloffset = new Vector3(-12, 8.5f, 6);
		
		
		for (int i = 0; i < coords.Length; ++i)
		{
			GameObject particle = Instantiate(m_ExtendParticle_Prefab);
			particle.transform.position = MapController.sInstance.GetPositionByCoord(coords[i]) + Leveloffset;
			
			OneShot oneshot = particle.GetComponent<OneShot>();
			if (oneshot != null)
			{
				oneshot.SetOneShot(1.8f);
			}
		}
		
		// Uses the same six coordinates as fishing but a different offset, and passes true to the
		// fishery unlock.
		FisheryController.sInstance.UnlockFishing(true);
	}

	public void FinishExtendTram()
	{
		// エフェクトはここ
		List<Vector3> locationOffsets = new List<Vector3>(){
			new Vector3(-1, 0, -5),
			new Vector3(0, 1, -5),
			new Vector3(0, 1, -5),
			new Vector3(0, -1, -5)
		};
		
		// The four particles are placed relative to this object's own position; the second and
		// third use the same offset, so they overlap.
		for (int i = 0; i < locationOffsets.Count; ++i)
		{
			GameObject particle = Instantiate(m_ExtendParticle_Prefab);
			particle.transform.position = transform.position + locationOffsets[i];
			
			OneShot oneshot = particle.GetComponent<OneShot>();
			if (oneshot != null)
			{
				oneshot.SetOneShot(1.8f);
			}
		}
	}

	public enum ExtendBuildingType {
		NORMAL,
		FISHERY,
		TRAM,
		TRAVELER,
	};

	public enum ExtendType {
		DEFAULT,
		TRAM,
		NONE,
	};
}
