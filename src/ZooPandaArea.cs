/*
 * Manages an area where characters take randomly chosen routines and plays idle panda sprite and
 * rope animations. The bitmask m_UseMask records which routine indices are in use. IsUsable picks
 * a RoutineParam and rejects it if its bit is set or the character is more than 2 units away in
 * x/y. Otherwise it claims the bit and passes a turn-adjusted clone to CreateParam, and Finish
 * with the param's useMask frees it. Awake looks up the hand, head and small-panda sprite
 * animations, and Awake, position changes and turn changes stop them and rewind the ropes. Update
 * keeps the ropes swinging while any routine is in use and rolls 1% chances to start idle
 * animations.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class ZooPandaArea : DecopartsManager
{
    ////////////////////////////////////////////////////////////////////////////////
    // define

	[Serializable]
	public class RoutineParam : System.ICloneable
	{
        public ActionType   actionType        = ActionType.SITDOWN_LEFT;
		public Vector3      entryPoint        = new Vector3();
		public List<Vector3 > actionRoute     = null;
		public float        minActionTime     = 0.0f;
		public float        maxActionTime     = 0.0f;
		public Vector3      exitPoint         = new Vector3();

        /// <summary>
        /// IsUsable uses index both as the bit number in m_UseMask and as the position in paramList
        /// to clone. For example, index 3 claims bit value 8 and clones paramList[3].
        /// </summary>
        public int                                  index = 0;
        public int                                  useMask = 0;

        private static Vector3 PosClone(Vector3 pos)
        {
            return new Vector3(pos.x, pos.y, pos.z);
        }

        public object Clone()
        {
            RoutineParam param = (RoutineParam)this.MemberwiseClone();

            param.entryPoint = PosClone(this.entryPoint);
            // The route list is rebuilt so that IsUsable turns the copy's points, not the
            // serialized ones. A null actionRoute makes the List constructor throw
            // ArgumentNullException.
            param.actionRoute = new List<Vector3>(this.actionRoute);
            param.exitPoint = PosClone(this.exitPoint);

            return param;
        }
    };

	public enum ActionType
    {
        SITDOWN_LEFT,
        SITDOWN_RIGHT,
        PANDA_LEFT,
        PANDA_SMALL,
        PANDA_RIGHT,
        GUEST_LEFT_01, // 左への親子
        GUEST_RIGHT_01, // 右への親子
    }


    ////////////////////////////////////////////////////////////////////////////////
    // member

    // AIに設定した配置ポイントパスのクローンを取得する
    [SerializeField]
    private List<Vector3>                    m_EntryPoints = null;

    // AIに設定した遊具
    [SerializeField]
    private GameObject m_PandaBigLeft;
    [SerializeField]
    private GameObject m_PandaBigRight;
    [SerializeField]
    private GameObject m_PandaSmall;
    [SerializeField]
    private Animation[] m_RopeAnim;
    /// <summary>
    /// Filled in Awake from the hand and head children of the big panda objects. They stay null
    /// when the parent object isn't assigned.
    /// </summary>
    private exSpriteAnimation m_PandaBigLeftHeadAnim;
    private exSpriteAnimation m_PandaBigLeftHandAnim;
    private exSpriteAnimation m_PandaBigRightHeadAnim;
    private exSpriteAnimation m_PandaBigRightHandAnim;
    private exSpriteAnimation m_PandaSmallAnim;
    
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
		// Builds a mask with one bit per entry point; for example, 2 entry points give (1<<2)-1 =
		// 3. With no entry points the mask is 0, this returns true and IsUsable always refuses.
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
		// Clears only the given bits, so releasing a routine twice leaves the other routines
		// untouched.
		m_UseMask &= ~useMask;
	}


	//--------------------------------------------------------------

	//@Override
	protected override void Awake()
	{
		base.Awake();

        if (m_PandaBigLeft != null)
        {
            // FindChild searches only the direct children of each big panda.
            m_PandaBigLeftHandAnim = m_PandaBigLeft.transform.FindChild("hand").GetComponent<exSpriteAnimation>();
            m_PandaBigLeftHeadAnim = m_PandaBigLeft.transform.FindChild("head").GetComponent<exSpriteAnimation>();
        }

        if(m_PandaBigRight != null)
        {
            m_PandaBigRightHandAnim = m_PandaBigRight.transform.FindChild("hand").GetComponent<exSpriteAnimation>();
            m_PandaBigRightHeadAnim = m_PandaBigRight.transform.FindChild("head").GetComponent<exSpriteAnimation>();
        }

        if(m_PandaSmall != null)
        {
            // The small panda's sprite animation sits on the object itself, not on a child.
            m_PandaSmallAnim = m_PandaSmall.transform.GetComponent<exSpriteAnimation>();
        }

		m_UseMask = 0;
        // Clear runs after the lookups so that the animations just found are stopped and the ropes
        // are rewound on start.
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

    private void Clear()
    {
        PandaBigLeftClear();
        PandaBigRightClear();
        PandaSmallClear();
        RopeAnimStop();
    }

	//@Override
	protected override Param IsUsable( Character chara )
	{
		if ( IsAllBusy() ) {
			return null;
		}

        // 使用する配置ポイントを決める
        RoutineParam random	= ArrayUtility_.RandomElement( paramList );
		// The routine's own index field selects the bit. If that bit is taken, the call fails
		// instead of trying another routine.
		int          index	 = random.index;
		int          bit 	 = (1 << index);
		if ( (bit & m_UseMask) != 0 ) {
			return null;
		}

		// ローカルに変更
		RoutineParam param = (RoutineParam)paramList[ index ].Clone();

		// The Vector3s convert to Vector2, so z is ignored; an x/y offset of (2, 1) is about 2.24
		// and is rejected. No bit has been claimed yet, so a rejection leaves m_UseMask unchanged.
		if ( Vector2.Distance(chara.transform.localPosition, transform.localPosition) > 2.0f ) {
			return null;
		}

		// 使用中にする
		m_UseMask |= bit;

		// ターンに応じてオフセットを変換
		param.entryPoint = TransformPoint( param.entryPoint );
		param.exitPoint  = TransformPoint( param.exitPoint );
		// Turns each route point in place on the cloned list.
		_NormalizePositions( param.actionRoute );

		param.useMask = bit;
        return CreateParam(CharacterState.Decoparts_ZooPandaArea, param);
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
    
    public void PlayAnimation()
    {
        // Int Random.Range excludes its max, so with N clips only DecoHouse0 to DecoHouse(N-2) can
        // play; for example, 3 clips give 0 or 1.
        int motion = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
        GetComponent<Animation>().Play("DecoHouse" + motion.ToString());
    }
    
    // ルーチンの途中でランダムでレアアニメーション
    protected override void Update()
    {
        // レアアニメ確率
        int RARITY = 1;
        // Range(0, MAX) draws 0..199, and <= RARITY matches 0 or 1, which gives a 1% chance per
        // frame for each roll below.
        int MAX = 200;

        base.Update();

        // While any routine is in use the ropes keep looping. When the area is idle they run to
        // the end of the clip and stay there.
        bool isPlaying = (m_UseMask != 0);
        RopeAnimPlay(isPlaying);

        // Idle ropes get a 1% chance per frame to swing again. The call above has just held them
        // at the end, and RopeAnimPlay(true) sets speed 1 and rewinds them to time 0.
        if (m_UseMask == 0 && UnityEngine.Random.Range(0,MAX) <= RARITY)
        {
            RopeAnimPlay(true);
        }

        // Each of the following rolls is independent, so several idle animations can start in the
        // same frame.
        if (UnityEngine.Random.Range(0, MAX) <= RARITY)
        {
            PandaBigLeftPlay();
        }
        if (UnityEngine.Random.Range(0, MAX) <= RARITY)
        {
            PandaBigRightPlay();
        }
        if (UnityEngine.Random.Range(0, MAX) <= RARITY)
        {
            PandaSmallPlay();
        }

        // Plays the default clip of the big panda's own Animation component, separately from its
        // sprite animations.
        if (UnityEngine.Random.Range(0, MAX) <= RARITY)
        {
            if(m_PandaBigLeft != null)
            m_PandaBigLeft.GetComponent<Animation>().Play();
        }
        if (UnityEngine.Random.Range(0, MAX) <= RARITY)
        {
            if (m_PandaBigRight != null)
                m_PandaBigRight.GetComponent<Animation>().Play();
        }
    }

    public void PandaBigLeftClear()
    {
        if(m_PandaBigLeftHandAnim != null)
        {
            m_PandaBigLeftHandAnim.Stop();
        }
        if (m_PandaBigLeftHeadAnim != null)
        {
            m_PandaBigLeftHeadAnim.Stop();
        }
    }

    public void PandaBigLeftPlay()
    {
        if (m_PandaBigLeftHandAnim != null)
        {
            m_PandaBigLeftHandAnim.Play("ZooPandaAreaPanadaHand");
        }

        if (m_PandaBigLeftHeadAnim != null)
        {
            m_PandaBigLeftHeadAnim.Play("ZooPandaAreaPanadaHead");
        }
    }

    public void PandaBigRightClear()
    {
        if (m_PandaBigRightHandAnim != null)
        {
            m_PandaBigRightHandAnim.Stop();
        }
        if (m_PandaBigRightHeadAnim != null)
        {
            m_PandaBigRightHeadAnim.Stop();
        }
    }

    public void PandaBigRightPlay()
    {
        if (m_PandaBigRightHandAnim != null)
        {
            m_PandaBigRightHandAnim.Play("ZooPandaAreaPanadaHand");
        }

        if (m_PandaBigRightHeadAnim != null)
        {
            m_PandaBigRightHeadAnim.Play("ZooPandaAreaPanadaHead");
        }
    }

    public void PandaSmallClear()
    {
        if (m_PandaSmallAnim != null)
        {
            m_PandaSmallAnim.Stop();
        }
    }

    public void PandaSmallPlay()
    {
        if (m_PandaSmallAnim != null)
        {
            m_PandaSmallAnim.Play("ZooPandaAreaPanadaSmall");
        }
    }

    public void RopeAnimPlay(bool play)
    {
        // A rope that isn't playing is started. A running rope is given speed 1, and once it
        // reaches the end (normalizedTime >= 1) it is either held there with speed 0 when play is
        // false or rewound to the start when play is true.
        for (int i = 0; i < m_RopeAnim.Length; i++)
        {
            if (m_RopeAnim[i] != null)
            {
                if (!m_RopeAnim[i].isPlaying)
                {
                    m_RopeAnim[i].Play();
                }
                else
                {
                    // Setting speed 1 first undoes an earlier hold. A rope held at the end is
                    // frozen again right away when play is false, and rewound when play is true.
                    m_RopeAnim[i]["ZooPandaAreaRope"].speed = 1;
                    if (m_RopeAnim[i]["ZooPandaAreaRope"].normalizedTime >= 1)
                    {
                        if (!play)
                        {
                            m_RopeAnim[i]["ZooPandaAreaRope"].speed = 0;
                        }
                        else
                        {
                            m_RopeAnim[i]["ZooPandaAreaRope"].normalizedTime = 0;
                            m_RopeAnim[i]["ZooPandaAreaRope"].time = 0;
                        }
                    }
                }
            }
        }
    }

    public void RopeAnimStop()
    {
        for (int i = 0; i < m_RopeAnim.Length; i++)
        {
            if (m_RopeAnim[i] != null)
            {
                // Rewinds to the first frame and sets speed 0, leaving the rope posed at its start
                // until RopeAnimPlay sets speed 1 again.
                m_RopeAnim[i]["ZooPandaAreaRope"].normalizedTime = 0;
                m_RopeAnim[i]["ZooPandaAreaRope"].time = 0;
                m_RopeAnim[i]["ZooPandaAreaRope"].speed = 0;
            }
        }
    }
}
