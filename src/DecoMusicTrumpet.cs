/*
 * Lets a character play a trumpet decoration and tracks who is using it in the bitmask m_useBit,
 * where the single PLAYER action owns bit 1. IsUsable accepts a character within
 * ENTRY_DISTANCE_LIMIT_SQR of a turn-adjusted entry point. It then sets the bit and returns a
 * RoutineParam holding that entry point, the turn-adjusted move points and m_time. Finish or
 * OnFinish clears the bit, and once no bit is left the trumpet goes back to its stand and the BGM
 * stops. RegistTrumpet and UnregistTrumpet switch between the standing trumpet and the held
 * trumpet with its music score.
 */
using UnityEngine;
using System.Collections;

public class DecoMusicTrumpet : DecopartsManager {

	/// <summary>
	/// Data handed to the trumpet character state: the action, the point it enters at, the route it
	/// walks and the play time.
	/// </summary>
	public class RoutineParam
	{
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		public float time;
	}
	/// <summary>
	/// PLAYER and NONE are ordinals, and the BIT_ values are masks built from them: PLAYER = 0
	/// gives BIT_PLAYER = 1 &lt;&lt; 0 = 1, and with one action BIT_ALL equals it.
	/// </summary>
	public enum ActionType{
		PLAYER = 0,
		
		NONE,

		BIT_PLAYER = 1 << PLAYER,
		BIT_ALL    = BIT_PLAYER,
	}
	
	[SerializeField]
	GameObject		m_standTrumpet = null;
	[SerializeField]
	GameObject		m_musicScore   = null;
	[SerializeField]
	Transform 		m_playTrumpet  = null;
	[SerializeField]
	public Vector3[]	m_entryPoints  = null;
	[SerializeField]
	Vector3[]		m_movePoints  = null;
	[SerializeField]
	float			m_time = 0f;
 		
	/// <summary>
	/// Holds bit 1 &lt;&lt; ActionType for each action in use; zero means idle, which IsBusy and
	/// Finish test.
	/// </summary>
	int m_useBit;
	
	// ======================================================
	// Public
	// ======================================================

	// サウンド再生開始
	public void PlaySound()
	{
		this.PlayBGM(true);
	}

	// サウンド再生終了
	public void StopSound()
	{
		this.StopBGM ();
	}

	// トランペットの持つ状態にする
	public void RegistTrumpet()
	{
		this.m_standTrumpet.SetActive (false);
		this.m_musicScore  .SetActive (true);
		this.m_playTrumpet.gameObject.SetActive (true);
	}
	
	// トランペットの置いてある状態にする
	public void UnregistTrumpet()
	{
		this.m_standTrumpet.SetActive (true);
		this.m_musicScore  .SetActive (false);
		this.m_playTrumpet .gameObject.SetActive (false);
	}
	// ======================================================
	// Protected
	// ======================================================
	protected override void Awake ()
	{
		base.Awake ();

		this.m_useBit = 0;
		
		this.InitState ();
	}
	
	void OnEnable()
	{
		this.InitState ();
	}
	
	void InitState()
	{
		// Stopping by name first keeps a second OnUpdate loop from running when both Awake and
		// OnEnable call InitState.
		this.StopCoroutine ("OnUpdate");
		this.StartCoroutine( "OnUpdate" );
	}
	
	public override bool IsBusy()
	{
		return this.m_useBit != 0;
	}
	
	public override bool IsAllBusy ()
	{
		return (this.m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL;
	}
	
	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		// Entry index 0 maps to bit 1, the PLAYER bit; higher indexes test bits that nothing sets,
		// so they read as free.
		int bit = 1 << entryPointIndex;
		return (this.m_useBit & bit) == bit;
	}
	
	public override Vector3[] GetEntryPoints ()
	{
		return this.RevisionTurn( this.m_entryPoints );
	}
	
	public override void OnFinish ()
	{
		this.Finish (ActionType.PLAYER);
	}
	
	// ======================================================
	// Private
	// ======================================================
	public void Finish (ActionType _type)
	{
		// For PLAYER this clears bit 1 << 0 = 1, and reaching zero puts the trumpet back and stops
		// the sound.
		this.m_useBit &= ~(1 << (int)_type);
		if (this.m_useBit == 0) 
		{
			this.ResetAll ();
		}
	}
	void ResetAll ()
	{
		this.UnregistTrumpet ();
		this.StopSound ();
	}

	/// <summary>
	/// ワーク割振り可能か
	/// </summary>
	/// <returns>割振り可能ならtrue</returns>
	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		// Character position relative to this decoration, in the same space as the turn-adjusted
		// entry points.
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		if (this.IsAllBusy ())
		{
			return null;
		}

		// 範囲内判定
		for (int i = 0 ;i < this.m_entryPoints.Length ; i++)
		{
			Vector3 enrtyPoint = this.RevisionTurn(this.m_entryPoints[i]);
			// Decoparts入口とキャラクターの距離
			Vector2 distance = new Vector2(enrtyPoint.x,enrtyPoint.y ) -  new Vector2(charaPos.x,charaPos.y );
			
			// 距離が離れている
			if ( ENTRY_DISTANCE_LIMIT_SQR < distance.sqrMagnitude )
			{
				// Only x and y count toward the distance, so any depth difference is ignored.
				continue;
			}
			
			// 空きアクションを取得
			ActionType actionType = this.GetFreeAction();
			
			// 使用中
			if (actionType == ActionType.NONE)
			{
				break;
			}
			
			// 使うルートの取得
			Vector3[] RoutePoints = GetRoutePoints (actionType);
			
			if (RoutePoints == null)
			{
				break;
			}
			// 対象のビットを立てる
			this.m_useBit |= (1 << (int)actionType);
			
			// データ登録
			RoutineParam routinePram = new RoutineParam ();
			routinePram.type       = actionType;
			routinePram.entryPoint = enrtyPoint;
			// Move points get the same turn adjustment as the entry point, so a turned decoration
			// mirrors the whole route.
			routinePram.movePoints = this.RevisionTurn( RoutePoints );
			routinePram.time       = m_time;

			return this.CreateParam(CharacterState.Decoparts_MusicTrumpet,routinePram);
		}
		return null;
	}
	
	private Vector3[] GetRoutePoints(ActionType _type )
	{
		// The action type is not used; every action shares m_movePoints, and a null array makes
		// IsUsable return null.
		return this.m_movePoints;
	}
	
	
	public ActionType GetFreeAction()
	{
		// NONE has the value 1, the same mask as BIT_PLAYER, so this tests whether the player bit
		// is already set.
		if (!this.IsFreeAction (ActionType.NONE))
		{
			return ActionType.NONE;
		}
		
		return ActionType.PLAYER;
	}
	
	private bool IsFreeAction (ActionType _typeBit)
	{
		return (this.m_useBit & (int)_typeBit) != (int)_typeBit;
	}
	

	/// <summary>
	/// Yields once per frame and does no work; InitState restarts it.
	/// </summary>
	IEnumerator OnUpdate()
	{
		while(true)
		{
			yield return null;
		}
	}
}
