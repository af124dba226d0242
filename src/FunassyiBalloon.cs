/*
 * Lets characters ride a balloon from one of several entry points. IsUsable claims a free, nearby
 * entry by setting its bit in used and returns a RoutineParam whose characterIndex is that entry's
 * index. Each character state registers itself with Assign, can look up the other rider through
 * GetPartner, and leaves through Release or Finish. Only Finish clears the bit in used.
 * LidSetDefault puts the balloon animation, balloon position and shadow scale back to their
 * starting values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class FunassyiBalloon : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 ridePoint;
		public float charaOffset;
		public int characterIndex;
		public Animation balloonAnimation;
		public Transform balloonObjects;
	};

	[SerializeField] private Vector3[] m_EntryPoints;
	[SerializeField] private Vector3[] m_JumpPoints;
	[SerializeField] private Vector3[] m_RidePoints;
	[SerializeField] public float maxWaitTime = 10f;
	[SerializeField] public float waitActionInterval = 0.5f;
	[SerializeField] public float charaOffset = 2.0f;

	/// <summary>
	/// One slot per entry point, created in Awake. A slot holds the state occupying that entry, or
	/// null.
	/// </summary>
	private CharacterState_Decoparts_FunassyiBalloon[] charas;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_FunassyiBalloon;

	private int used;
	[SerializeField] private UnityEngine.Animation m_BalloonAnimation;
	[SerializeField] private UnityEngine.Transform m_BalloonObjects;
	[SerializeField] private exSprite m_Shadow;
	private Vector3 BalloonDefaultLocalPosition = new Vector3(0.0f, 0.0f, 0.0f);
	private Vector2 ShadowDefaultScale = new Vector2(0.03f,0.03f);

	[SerializeField] protected List<SoundManager.SE>	tapSE;		// タップしたときのSE
	[SerializeField] protected List<SoundManager.SE>	actionSE;		// アクション中のSE
	[SerializeField] private Renderer objectRenderer;  // SE再生用のRenderer


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Shift binds tighter than &, so this tests bit entryPointIndex of used.
		return (1 << entryPointIndex & used) != 0;
	}
	
	public override bool IsPlayingAnimation()
	{
		// IsAllBusy is not overridden here, so the base class decides this.
		return IsAllBusy();
	}

	public void Finish(RoutineParam param)
	{
		int index = param.characterIndex;
		// This clears both the entry's bit and its slot. For example, characterIndex 1 clears bit
		// value 2.
		used &= ~(1 << (index & 31));
		charas[index] = null;
	}
	
	protected override void Awake()
	{
		base.Awake();
		charas = new CharacterState_Decoparts_FunassyiBalloon[m_EntryPoints.Length];
		used = 0;
	}
	

	public override void TapAction()
	{
		int index = UnityEngine.Random.Range(0, tapSE.Count);
		EL_Singleton<SoundManager>.GetInstance().Play(tapSE[index], -1);
	}
	
	// SE再生用メソッド
	public void PlaySE()
	{
		int index = UnityEngine.Random.Range(0, actionSE.Count);
		if (objectRenderer.isVisible)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(actionSE[index], -1);
		}
	}
	
	public void Assign(CharacterState_Decoparts_FunassyiBalloon chara, RoutineParam param)
	{
		charas[param.characterIndex] = chara;
	}

	public void Release(CharacterState_Decoparts_FunassyiBalloon chara, RoutineParam param)
	{
		Debug.Log( "index:" + param.characterIndex);
		int index = param.characterIndex;
		// The slot is cleared only if this chara still owns it, so a stale Release cannot evict a
		// newer occupant. The used bit is left as it is.
		if (charas[index] == chara)
			charas[index] = null;
	}

	public CharacterState_Decoparts_FunassyiBalloon GetPartner(RoutineParam param)
	{
		int index = param.characterIndex;
		// Pairs slot 0 with slot 1 and slot 1 with slot 0. The result may be null while the other
		// entry is empty.
		return charas[1 - index];
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Here RevisionTurn is applied to the character's offset, and the raw m_EntryPoints are
		// compared with it.
		Vector3 charaPosition = RevisionTurn(chara.transform.localPosition -  transform.localPosition);
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			int useFlag = 1 << i;
			if( (useFlag & used) != 0 ) continue;

			// エントリーポイントの距離制限 
			if( (m_EntryPoints[i] - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;
			
			// The bit is claimed here and released only by Finish.
			used |= useFlag;

			RoutineParam param		= new RoutineParam();
			param.entryPoint		= TransformPoint(m_EntryPoints[i]);
			param.jumpPoint			= TransformPoint(m_JumpPoints[i]);
			param.ridePoint			= TransformPoint(m_RidePoints[i]);
			param.balloonAnimation  = m_BalloonAnimation;
			param.balloonObjects    = m_BalloonObjects;
			param.characterIndex	= i; 
			param.charaOffset		= charaOffset;
			return CreateParam( changeState, param );
		}
		return null;
	}
	public bool IsAnimating()
	{
		// This reads the Animation on this GameObject, not m_BalloonAnimation.
		Animation anim = this.transform.GetComponent<Animation>();
		return anim.isPlaying;
	}
	public void LidSetDefault()
	{
		m_BalloonAnimation.Stop();
		m_BalloonObjects.localPosition = BalloonDefaultLocalPosition;
		m_Shadow.scale = ShadowDefaultScale;
		// The sprite offset is reset only when this object carries an exSprite.
		exSprite exSpri = this.transform.GetComponent<exSprite>();
		if(exSpri!=null)
		{
			exSpri.offset = new Vector2(0f,1f);
		}
	}
}
