/*
 * Runs a shell decoration with a single entry point that one customer at a time can use, tracked
 * by bit 0 of m_useBit. IsUsable claims that bit when the character is within
 * ENTRY_DISTANCE_LIMIT_SQR of the entry point, and returns a BubbleSeaShell state parameter.
 * Finish releases the bit and shows the closed shell again. PrepareDeco, StartDeco and ReleaseDeco
 * choose which of the three shell models is visible and set the state that a looping coroutine
 * reads each frame. Only PREPARE does work there: it counts the timer down and moves to END, which
 * IsStateEnd reports.
 */
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BubbleSeaShell : DecopartsManager
{
	//***PUBLIC - ENUM - STRUCT - CLASS - DELEGATE - INTERFACE - [EVENT]***

	/// <summary>
	/// 状態.
	/// </summary>
	private enum State
	{
		DEFAULT,
		ACTIVE,
		PREPARE,
		END,
	};
	/// <summary>
	/// 魚状態.
	/// </summary>
	public enum ActionType
	{
		//顧客1
		CUSTOMER_00,
		//ビット式顧客1
		BIT_CUSTOMER_00,

		/// <summary>
		/// BIT_ALL shares the value 1 with BIT_CUSTOMER_00, so the single customer's bit is also
		/// the full-busy mask.
		/// </summary>
		BIT_ALL = BIT_CUSTOMER_00,
		MAX = 2,
	}
	/// <summary>
	/// 魚アニメタイプ.
	/// </summary>
	public enum CharaType
	{
		CROUCH,	// しゃがむ
		SLEEP,	// 寝る
		DANCE,	// 踊る
	}
	/// <summary>
	/// ルーチン用パラメータ.
	/// </summary>
	public class RoutineParam
	{
		//入場場所.
		public Vector3 entryPoint;

		//退場場所;
		public Vector3 targetPoint;

		// タイプ
		public ActionType type;

        public CharaAnime charaAnime;

		//アクティブ状態の時間
		public float activeTime;
	}

    [SerializeField]
    private float m_activeTime = 18f;
	//***PRIVATE - EXPORTER***
	[SerializeField]
	private Transform m_Main;
	[SerializeField]
	private Transform m_DuringShell;
	[SerializeField]
	private Transform m_OpenShell;
	[SerializeField]
	private Transform m_CloseShell;
	[SerializeField]
	private Vector3 m_EntryPoint;
	[SerializeField]
	private Vector3 m_TargetPoint;
    [SerializeField]
    private CharaAnime m_charaAnime;

    //***PRIVATE - VRIABLE***
    private State m_state;
	private int m_useBit;
	private float m_timer;

    //***PRIVATE - FUNCTION***
	protected override void Awake()
	{
		base.Awake();

		m_useBit = 0;

		InitState();
	}

	private void OnEnable()
	{
		InitState(); 
	}

	private void InitState()
	{
		ResetAll();
        // Stopping by name first keeps a single OnUpdate loop, since Awake and then OnEnable both
        // call this.
        StopCoroutine("OnUpdate");
        StartCoroutine("OnUpdate");
	}

	public override bool IsBusy()
	{
		return m_useBit != 0;
	}

	public override bool IsAllBusy()
	{
		return (m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Entry point 0 maps to bit 1, the customer bit, so index 0 reports busy while the shell
		// is in use.
		int entryBit = 1 << entryPointIndex;
		return ((m_useBit & entryBit) == entryBit);
	}

	public void PrepareDeco()
	{
        m_CloseShell.gameObject.SetActive(false);
        m_DuringShell.gameObject.SetActive(true);
        m_OpenShell.gameObject.SetActive(false);

        ResetTimer();
        
        m_state = State.PREPARE;
    }

	public void StartDeco()
	{
        m_DuringShell.gameObject.SetActive(false);
        m_OpenShell.gameObject.SetActive(true);
        m_CloseShell.gameObject.SetActive(false);

        ResetTimer();

        m_state = State.ACTIVE;
	}

	public void ReleaseDeco()
	{
		m_OpenShell.gameObject.SetActive(false);
        m_DuringShell.gameObject.SetActive(false);
        m_CloseShell.gameObject.SetActive(true);

        m_state = State.DEFAULT;
    }

	public bool IsStateEnd()
	{
		return m_state == State.END;
	}

	public Vector3 GetPos()
	{
		return m_Main.localPosition;
	}

	//========================================
	//
	//	    Update
	//
	//========================================
	/// <summary>
	/// 更新.
	/// </summary>
	private IEnumerator OnUpdate()
	{
        while (true)
        {
            // END has no case, so once OnPrepare reaches it the loop idles until another call
            // changes the state.
            switch (m_state)
            {
                case State.DEFAULT:
                    OnDefault();
                    break;
                case State.ACTIVE:
                    OnActive();
                    break;
                case State.PREPARE:
                    OnPrepare();
                    break;
            }
            yield return null;
        }
	}
	/// <summary>
	/// デフォルト状態.
	/// </summary>
	private void OnDefault()
	{
	}
	/// <summary>
	/// アクティブ状態.
	/// </summary>
	private void OnActive()
	{
	}

	/// <summary>
	/// 準備状態.
	/// </summary>
	private void OnPrepare()
	{
		m_timer -= Time.deltaTime;
		if (m_timer < 0f)
		{
			m_state = State.END;
			return;
		}
	}

	//========================================
	//
	//	 Reset
	//
	//========================================
	/// <summary>
	/// リセット
	/// </summary>
	private void ResetAll()
	{
		m_state = State.DEFAULT;

		ResetTimer();
	}

	private void ResetTimer()
	{
		// The countdown length is taken from ENTRY_DISTANCE_LIMIT_SQR and drained by
		// Time.deltaTime in OnPrepare.
		m_timer = ENTRY_DISTANCE_LIMIT_SQR;
	}

	//========================================
	//
	//	 Accessor
	//
	//========================================
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public void Finish(ActionType _type)
	{
		// Masking the type with 31 keeps the shift inside an int; CUSTOMER_00 (0) clears bit 1,
		// the same bit IsUsable set.
		m_useBit &= ~(1 << ((int)_type & 31));
		if (m_useBit == 0)
		{
			ResetAll();
		}
		m_OpenShell.gameObject.SetActive(false);
        m_DuringShell.gameObject.SetActive(false);
        m_CloseShell.gameObject.SetActive(true);
    }

	/// <summary>
	/// [override] 使用可能判定
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		
		Vector3 charaDiff = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		// Full 3D squared distance between the turn-corrected entry point and the character's
		// offset from this object.
		if ((entryPoint - charaDiff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}

		ActionType actionType = GetFreeAction();

        if (actionType == ActionType.MAX) return null;

		m_useBit |= 1 << ((int)actionType & 31);

		var routeParam = new RoutineParam()
		{
			entryPoint		= entryPoint,
			type			= actionType,
			targetPoint		= RevisionTurn(m_TargetPoint),
            charaAnime      = m_charaAnime,
            activeTime      = m_activeTime,
		};

		return CreateParam(CharacterState.Decoparts_BubbleSeaShell, routeParam);
	}

	//アクションのタイプを取得
	public ActionType GetFreeAction()
    {
        // Returns MAX at once when the customer bit is set, and IsUsable treats MAX as unusable.
        if (!IsFreeAction(ActionType.BIT_CUSTOMER_00)) return ActionType.MAX;

        var dic = new Dictionary<ActionType, ActionType>();
        dic.Add(ActionType.BIT_CUSTOMER_00, ActionType.CUSTOMER_00);

        // Sorting on fresh Guids puts the keys in random order; with the single entry this yields
        // it unchanged.
        var keyList = dic.Keys.OrderBy(key => Guid.NewGuid()).ToList();

        foreach (var key in keyList)
        {
            if (IsFreeAction(key)) return dic[key];
        }

        return ActionType.MAX;
    }

    private bool IsFreeAction(ActionType _typeBit)
    {
        // True unless every bit of _typeBit is set in m_useBit.
        return ((m_useBit & (int)_typeBit) != (int)_typeBit);
	}
}
