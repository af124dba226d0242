/*
 * Runs a balloon ride with several entry slots, each with its own entry, jump and ride point.
 * IsUsable gives an approaching character the first free slot within reach, marks it in the used
 * bit mask, and passes that slot's points along with the shared balloon animation and objects to
 * the character state. Characters register through Assign, find the other rider through
 * GetPartner, and free their slot through Release or Finish. LidSetDefault returns the balloon to
 * its resting pose.
 */
using UnityEngine;

/**
 * 風船
 *
 */
public class Balloon : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3    entryPoint;
		public Vector3    jumpPoint;
		public Vector3    ridePoint;
		public float      charaOffset;
		public int        characterIndex;
		public Animation  balloonAnimation;
		public Transform  balloonObjects;
	}

	[ SerializeField ]
	private Vector3[] m_EntryPoints;
		
	[ SerializeField ]
	private Vector3[] m_JumpPoints;

	[ SerializeField ]
	private Vector3[] m_RidePoints;

	/// <summary>
	/// One element per entry point, indexed like the bits of used, where bit i set means slot i is
	/// taken; this limits the slots to the 32 bits of an int.
	/// </summary>
	private CharacterState_Decoparts_Balloon[] charas;
	private int used;
    
    [ SerializeField ]
    private Animation m_BalloonAnimation;
	[ SerializeField ]
	private Transform m_BalloonObjects;
	[ SerializeField ]
	private exSprite  m_Shadow;
	[ SerializeField ]
	public  float maxWaitTime = 10;
	[ SerializeField ]
	public  float waitActionInterval = 0.5f;
	[ SerializeField ]
	public  float charaOffset = 2;	
    [ SerializeField ]
    private CharacterState changeState = CharacterState.Decoparts_Balloon;


	Vector3 BalloonDefaultLocalPosition = new Vector3(0,0,0);
	Vector2 ShadowDefaultScale = new Vector2(0.03f, 0.03f);

    /*-------------------------------------------------------------------
	 * Overrides
	 */
	#region Overrides

	/**
	 * エントリーポイント
	 */
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( this.m_EntryPoints );
	}

	/**
	 * わかんちゃん、エントリー状態をチェック
	 */
	public override bool IsBusy()
	{
		return this.used != 0 ;
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// The << operator binds tighter than &, so this tests bit entryPointIndex of used.
		return ( 1 << entryPointIndex & used ) != 0;
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(RoutineParam param)
	{
		int characterIndex = param.characterIndex;
		// Clears the slot's bit and its character unconditionally, whereas Release empties the
		// slot only if it still holds the given character.
		this.used &= ~( 1 << ( characterIndex & 31 ) );
		this.charas[characterIndex] = null;
	}

	protected override void Awake()
	{
		base.Awake();
		this.charas = new CharacterState_Decoparts_Balloon[ this.m_EntryPoints.Length ];
		this.used = 0;
	}

	public void Assign(CharacterState_Decoparts_Balloon chara, RoutineParam param)
	{
		this.charas[ param.characterIndex ] = chara;
	}

	public void Release(CharacterState_Decoparts_Balloon chara, RoutineParam param)
	{
		Debug.Log("index:"+param.characterIndex);
		int characterIndex = param.characterIndex;
		if (this.charas[characterIndex] == chara )
		{
			this.charas[characterIndex] = null;
		}
	}
	
	public CharacterState_Decoparts_Balloon GetPartner( RoutineParam param )
	{
		int characterIndex = param.characterIndex;
		// Slots pair as 0 and 1: slot 0's partner is charas[1] and slot 1's is charas[0], and the
		// result is null while the other slot is empty.
		return this.charas[ 1 - characterIndex ];
	}

	/**
	 * ここからValidate処理
	 */
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// The character's offset is turned before comparing, so the raw entry points are used
		// directly; the first free slot within the limit wins.
		Vector3 distance = this.RevisionTurn( chara.transform.localPosition - this.transform.localPosition );
		for ( int i = 0; i < this.m_EntryPoints.Length; i++ )
		{
			int entryBit = 1 << i;
			
			if ( ( entryBit & this.used ) != 0 )
			{
				continue;
			}
			if ( ( this.m_EntryPoints[ i ] - distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			// The bit is set before the param is built; the jump and ride arrays must be at least
			// as long as the entry points.
			this.used |= entryBit;

			RoutineParam param = new RoutineParam();
			param.entryPoint     = this.TransformPoint( this.m_EntryPoints[ i ] );
			param.jumpPoint      = this.TransformPoint( this.m_JumpPoints[ i ] );
			param.ridePoint      = this.TransformPoint( this.m_RidePoints[ i ] );
			param.balloonAnimation = this.m_BalloonAnimation;
			param.balloonObjects   = this.m_BalloonObjects;
			param.characterIndex = i;
			param.charaOffset    = this.charaOffset;
            return this.CreateParam( this.changeState, param );
		}
		return null;
	}
	#endregion
	public bool IsAnimating()
	{
		return this.GetComponent<Animation>().isPlaying;
	}

	public void LidSetDefault(){
		this.m_BalloonAnimation.Stop();

		this.m_BalloonObjects.localPosition = BalloonDefaultLocalPosition;
		this.m_Shadow.scale = ShadowDefaultScale;

		exSprite sprite = GetComponent<exSprite>();
		if (sprite != null){
			sprite.offset = new Vector2(0,1);
		}
	}

}
