/*
 * Manages an area where characters are placed on randomly chosen routines and plays idle elephant
 * sprite animations. The bitmask m_UseMask records which routine indices are in use. IsUsable
 * picks a RoutineParam and rejects it if its bit is already set or the character is more than 2
 * units away. Otherwise it claims the bit and passes a turn-adjusted clone to CreateParam. The
 * character later hands the param's useMask to Finish to release the routine. Awake, position
 * changes and turn changes stop both elephant animations, and Update rolls random chances each
 * frame to start them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class ZooElephantArea : DecopartsManager
{
    ////////////////////////////////////////////////////////////////////////////////
    // define

	[Serializable]
	public class RoutineParam : System.ICloneable
	{
        public ActionType   actionType        = ActionType.ELEPHANT_LEFT;
		public Vector3      entryPoint        = new Vector3();
		public List<Vector3 > actionRoute     = null;
		public float        minActionTime     = 0.0f;
		public float        maxActionTime     = 0.0f;
		public Vector3      exitPoint         = new Vector3();

        /// <summary>
        /// IsUsable uses index both as the bit number in m_UseMask and as the position in paramList
        /// to clone. For example, index 2 claims bit value 4 and clones paramList[2].
        /// </summary>
        public int                                  index    = 0;
        /// <summary>
        /// Set by IsUsable to the single bit claimed for this routine, and passed back to Finish to
        /// release it.
        /// </summary>
        public int                                  useMask  = 0;

        private static Vector3 PosClone(Vector3 pos)
        {
            return new Vector3(pos.x, pos.y, pos.z);
        }

        public object Clone()
        {
            // MemberwiseClone copies actionType, times and index. The route list is rebuilt below
            // so that turning its points in IsUsable changes only the copy, not the serialized
            // paramList. actionRoute must not be null, because the List constructor throws
            // ArgumentNullException on null.
            RoutineParam param = (RoutineParam)this.MemberwiseClone();

            param.entryPoint = PosClone(this.entryPoint);
            param.actionRoute = new List<Vector3>(this.actionRoute);
            param.exitPoint = PosClone(this.exitPoint);

            return param;
        }
    };

	public enum ActionType
    {
        ELEPHANT_LEFT,
        ELEPHANT_RIGHT,
        GUEST_LEFT_01, // 左への親子
        GUEST_RIGHT_01, // 右への親子
    }


    ////////////////////////////////////////////////////////////////////////////////
    // member

    // AIに設定した配置ポイントパスのクローンを取得する
    [SerializeField]
    private List<Vector3>                    m_EntryPoints = null;

    // AIに設定した象のアニメーション
    [SerializeField]
    private exSpriteAnimation m_ElephantLeftAnim;
    [SerializeField]
    private exSpriteAnimation m_ElephantRightAnim;

    // パラメータ
	[SerializeField]
	private List<RoutineParam>                  paramList = null;

    // 配置ポイントの使用状態：１つちょっとでも使われていれば他のAIは配置できないからint（この施設だけ）
    private int                                 m_UseMask = 0;

	//@Override
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints.ToArray() );
	}
	//@Override
	public override bool IsBusy()
	{
		return (m_UseMask != 0);
	}
	//@Override
	public override bool IsAllBusy()
	{
		// Builds a mask with one bit per entry point. For example, 3 entry points give (1<<3)-1 =
		// 7, so the area is full only when bits 0 to 2 are all set. With no entry points the mask
		// is 0 and this returns true.
		int bit = (1 << m_EntryPoints.Count) - 1;
		return ( (m_UseMask & bit) == bit );
	}
	//@Ovreride
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ( (m_UseMask & (1 << entryPointIndex)) != 0 );
	}
	//@Override
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	//--------------------------------------------------------------

	public void Finish(int useMask)
	{
		// Clears only the given bits, so freeing a routine that is already free leaves the other
		// routines' state unchanged.
		m_UseMask &= ~useMask;
	}


	//--------------------------------------------------------------

	//@Override
	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;
        Clear();
	}

	//@Override
	protected override void OnChangePosition()
	{
        Clear();
	}

    //@Override
    protected override void OnChangeTurn()
    {
        Clear();
    }

    // ゾウのアニメーションをストップ（00フレーム目のSprite表示）
    private void Clear()
    {
        ElephantLeftClear();
        ElephantRightClear();
    }

	//@Override
	protected override Param IsUsable( Character chara )
	{
		if ( IsAllBusy() ) {
			return null;
		}

		// 使用する配置ポイントを決める
		RoutineParam random = ArrayUtility_.RandomElement( paramList );
		// The routine's own index field, not its list position, selects the bit. If that bit is
		// taken, the call fails instead of trying another routine.
		int            index   = random.index;
		int            bit     = (1 << index);
		if ( (bit & m_UseMask) != 0 ) {
			return null;
		}

		// ローカルに変更
		RoutineParam param = (RoutineParam)paramList[ index ].Clone();

		// Vector2.Distance drops z, so only the local x/y distance counts; an offset of (1.5, 1.5)
		// is about 2.12 and is rejected. The bit is claimed only after this check, so a rejected
		// character holds nothing.
		if ( Vector2.Distance(chara.transform.localPosition, transform.localPosition) > 2.0f ) {
			return null;
		}

		// 使用中にする
		m_UseMask |= bit;

		// ターンに応じてオフセットを変換
		param.entryPoint = TransformPoint( param.entryPoint );
		param.exitPoint  = TransformPoint( param.exitPoint );
		// Turns each route point in place on the cloned list, leaving paramList untouched.
		_NormalizePositions( param.actionRoute );

		param.useMask = bit;

		return CreateParam( CharacterState.Decoparts_ZooElephantArea, param );
	}

	void _NormalizePositions( Vector3 pos )
	{
		pos = TransformPoint( pos );
	}
	void _NormalizePositions( List<Vector3> poses )
	{
		for ( int i = 0; i < poses.Count; ++i ) {
			poses[ i ] = TransformPoint( poses[ i ] );
		}
	}

    //@Override
    public override bool IsAnimationEnable()
    {
        return (!IsBusy());
    }


    // オブジェクトタップ時に再生するアニメーション（※エモーションはマネージャが再生）
    public void PlayTapAnimation()
    {
        if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
        {
            GetComponent<Animation>().Play("DecopartsTap");
        }

        if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
        {
            GetComponent<Animation>().Play("DecopartsTap2");
        }
    }

    // ルーチンの途中でランダムでレアアニメーション
    protected override void Update()
    {
        // レアアニメ確率
        int RARITY = 1;
        // Int Random.Range excludes MAX, so it draws 0..199, and <= RARITY matches 0 or 1. That
        // gives a 2 in 200 (1%) chance per frame for each roll.
        int MAX = 200;

        base.Update();

        

        // The right elephant can only start while entry point 2 is free.
        if (IsBusyByEntryPoint(2) == false )
        {
            if(UnityEngine.Random.Range(0, MAX) <= RARITY )
            {
                ElephantRightPlay();
            }
        }

        // In both branches the left elephant gets the same 1% chance per frame, whatever the state
        // of entry points 0 and 1.
        if (IsBusyByEntryPoint(0) == false && IsBusyByEntryPoint(1) == false)
        {
            if (UnityEngine.Random.Range(0, MAX) <= RARITY)
            {
                ElephantLeftPlay();
            }
        }
        else
        {
            if (UnityEngine.Random.Range(0, MAX) <= RARITY)
            {
                ElephantLeftPlay();
            }
        }

    }

    public void ElephantLeftClear()
    {
        if(m_ElephantLeftAnim != null)
        {
            m_ElephantLeftAnim.Stop();
        }
    }
    public void ElephantLeftPlay()
    {
        if (m_ElephantLeftAnim != null)
        {
            // Calling Play only when the clip isn't running keeps a running clip from being
            // started again mid-play.
            if (!m_ElephantLeftAnim.IsPlaying("ZooElephantAreaElephantLeft"))
            {
                m_ElephantLeftAnim.Play("ZooElephantAreaElephantLeft");
            }
        }
    }

    public void ElephantRightClear()
    {
        if (m_ElephantRightAnim != null)
        {
            m_ElephantRightAnim.Stop();
        }
    }

    // 攪乱：アニメで一番上に表示されているSpriteを特定する（0～-1）
    public int ElephantLeftIndex()
    {
        // Returns the left elephant's current frame, or -1 when the component is missing or its
        // clip isn't playing.
        if (m_ElephantLeftAnim != null && m_ElephantLeftAnim.IsPlaying("ZooElephantAreaElephantLeft"))
        {

            return m_ElephantLeftAnim.GetCurFrameIndex();
        }
        return -1;
    }

    public void ElephantRightPlay()
    {
        if (m_ElephantRightAnim != null)
        {
            if(!m_ElephantRightAnim.IsPlaying("ZooElephantAreaElephantRight"))
            {
                m_ElephantRightAnim.Play("ZooElephantAreaElephantRight");
            }
        }
    }
}
