/*
 * Drives a toy-factory decoration. IsUsable reserves a free entry point near a character as a bit
 * in m_Used and hands over the RouteParam at that index. Finish releases the bit, and when no user
 * is left it stops the music and resets everything. While the lever flag is set, Update takes
 * present boxes from a pool of ten built in Awake, one every ProductionTime seconds up to
 * ProductionCount. GetBeltLinePos maps a 0..1 fraction to a point on the belt path whose length
 * Awake measures. Lights and door are reference-counted so overlapping users don't override each
 * other. Clear forces all visuals and counters back to rest when the factory is moved, turned or
 * not fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ToyFactory : DecopartsManager
{

    /// <summary>
    /// HOUSE has the value 2, which GetHousePostion uses as an index into routeParam.
    /// </summary>
    public enum ActionType
    {
        LEVER,
        PRESENT,
        HOUSE,
        NUM,
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;      // 入口
        public Vector3 actionPoint;
        public ActionType actionType;   // 行動時のタイプ
        public int index;               // 予約位置オフセット
        public int useFlag;             // 予約フラグ
        public RouteParam param;
    }

    /// <summary>
    /// Serialized per entry point. IsUsable reads routeParam at the reserved entry index and passes
    /// the whole object on in RoutineParam.
    /// </summary>
    [Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        public int index;
    }

    /// <summary>
    /// One belt path point. GetBeltLinePos returns, through its out parameter, the point that
    /// starts the segment it lands in.
    /// </summary>
    [Serializable]
    public class BeltLineParam
    {
        public ToyFactory_PresentBox.BOX_STATE state;
        public Vector3 pos;
    }

    public Vector3[] entryPoints;
    public RouteParam[] routeParam;

    public ParticleSystem TopSmoke;
    public ParticleSystem HouseSmoke;
    public exSpriteAnimation BeltAnimation;

    public GameObject[] LightSprite;
    public GameObject DoorOpenSprite;
    public GameObject DoorCloseSprite;
    public GameObject[] LeverSprite;
    public Animation PressBellAnimation;

    public BeltLineParam[] BeltLineData;
    public GameObject ToyFactoryPresent;
    public Transform BaseTrans;

    public int ProductionCount = 0; //レバー１回で生成するプレゼント数
    public float ProductionTime = 0f; //生成間隔

    public float LeverAnimTime = 0f;

    public Vector3[] HouseRestartPoints;

    // 使用確認
    int m_Used;
    int m_PrevUsed;

    float m_WaitTime;
    float m_WaitTimeMax;

    // ベルトライン
    float m_BeltLineDistance;

    // プレゼント定数
    int m_ProductionCount;
    float m_ProductionTime;

    /// <summary>
    /// Set through SetLeverFlag. While true, Update produces boxes, and it clears itself after
    /// ProductionCount boxes.
    /// </summary>
    bool m_LeverFlag;

    // ドア
    int m_DoorRefCount;

    // ライト
    int m_LightRefCount;

    /// <summary>
    /// m_CharaList holds characters with a reservation. The other lists are kept free of duplicates
    /// by their Add and Remove helpers.
    /// </summary>
    List<Character> m_CharaList = new List<Character>();
    List<Character> m_FinishList = new List<Character>();
    List < ToyFactory_PresentBox > m_PresentBoxList = new List<ToyFactory_PresentBox>();
    List<Character> m_HouseCharaList = new List<Character>();

    // ベルリフトアニメーションフラグ
    bool m_PressRequestFlag;

    // レバーアニメーションフラグ
    bool m_LeverAnimFlag;
    int m_LeverAnimIndex;
    float m_LeverAnimTime;

    /// <summary>
    /// Resets all counters and lists and forces lights and door off with force true, ignoring
    /// reference counts. The smoke argument becomes SmokeActive's clear flag: true also wipes
    /// particles already emitted. Finish passes false, so emission stops but existing smoke is
    /// left.
    /// </summary>
    void Clear( bool smoke = true )
    {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0;
        m_WaitTimeMax = 0f;

        m_ProductionCount = 0;
        m_ProductionTime = 0f;
        m_LeverFlag = false;

        m_DoorRefCount = 0;
        m_LightRefCount = 0;

        m_PressRequestFlag = false;

        m_LeverAnimFlag = false;
        m_LeverAnimIndex = 0;
        m_LeverAnimTime = 0f;

        m_CharaList.Clear();
        m_FinishList.Clear();
        m_HouseCharaList.Clear();

        LightActive( false, true );
        DoorActive( false, true );
        SmokeActive( false, smoke );
        BeltActive(false);
        PressBellActive(false);
        // Index 0 shows the first lever sprite, the one the lever animation wraps back to.
        LeverActive( m_LeverAnimIndex );

        // Every pooled box is re-initialised without being shown.
        for ( int i = 0 ; i < m_PresentBoxList.Count ; i++ )
        {
            m_PresentBoxList[ i ].Init( this, false );
        }
    }

	/// <summary>
	/// 終わっているキャラを削除する
	/// </summary>
	public void RemoveFinish(Character chara)
	{

		if (CheckFinish(chara))
		{
			m_FinishList.Remove(chara);
		}

	}

	public void AddFinish(Character chara)
	{
		// Duplicates are skipped, so a single Remove in RemoveFinish takes the character out
		// completely.
		if (!CheckFinish(chara))
		{
			m_FinishList.Add(chara);
		}
	}

	public bool CheckFinish(Character chara)
	{
		if (m_FinishList.Contains(chara))
		{
			return true;
		}
		return false;
	}

    public void PlayBGM()
    {
        PlayBGM(true);
    }

    public bool IsActive( int index )
    {
        // index is an entry number here, not a mask: IsActive(2) tests the bit with value 4.
        if ( ( m_Used & ( 1 << index ) ) != 0 )
        {
            return true;
        }
        return false;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( entryPoints );
    }


    protected override void Awake()
    {
        base.Awake();
        Clear();

        // Belt length is the sum of 2D segment lengths, ignoring z. Example: points (0,0), (3,4),
        // (3,10) give 5 + 6 = 11.
        m_BeltLineDistance = 0f;
        for ( int i = 0 ; i < BeltLineData.Length - 1 ; i++ )
        {
            Vector2 l = new Vector2( BeltLineData[ i ].pos.x, BeltLineData[ i ].pos.y );
            Vector2 r = new Vector2( BeltLineData[ i + 1 ].pos.x, BeltLineData[ i + 1 ].pos.y );
            m_BeltLineDistance += Vector2.Distance( l, r );
        }

        // Builds a fixed pool of ten boxes parented to BaseTrans at its origin. CreatePresentBox
        // only reuses them, so at most ten can be out of READY at once.
        for ( int i = 0 ; i < 10 ; i++ )
        {
            ToyFactory_PresentBox box = null;
            GameObject boxObject = GameObject.Instantiate( ToyFactoryPresent );
            if ( boxObject != null )
            {
                boxObject.transform.parent = BaseTrans;
                boxObject.transform.localPosition = Vector3.zero;
                boxObject.SetActive( true );
                box = boxObject.GetComponent<ToyFactory_PresentBox>();
            }

            // A copy without a ToyFactory_PresentBox component stays in the scene but is not
            // pooled.
            if ( box != null )
            {
                box.Init(this, false);
                m_PresentBoxList.Add( box );
            }
        }
    }

    /// <summary>
    /// Any move or turn resets the whole run, including the pooled boxes.
    /// </summary>
    protected override void OnChangePosition()
    {
        Clear();
    }
    protected override void OnChangeTurn()
    {
        Clear();
    }

    public void Finish( int useFlag, Character chara, int index )
    {
        // useFlag is a mask like RoutineParam.useFlag; index is not read here.
        m_Used &= ~useFlag;
        if ( m_CharaList.Contains( chara ) )
        {
            m_CharaList.Remove( chara );
        }

        // The last user is gone: music stops, and Clear(false) resets state while leaving emitted
        // smoke particles.
        if ( m_Used == 0 )
        {
            StopBGM();
            Clear( false );
        }
    }

    // チェック＆情報生成
    protected override Param IsUsable( Character chara )
    {
        // Unlike the block house, there is no all-busy early exit. Each entry is checked on its
        // own, so several characters can hold different entries at once.
        Vector3 cp = chara.transform.localPosition - transform.localPosition;
        for ( int i = 0 ; i < entryPoints.Length ; ++i )
        {
            int index = i;
            Vector3 entry = this.RevisionTurn( entryPoints[ index ] );
            int bit = 1 << index;
            if ( ( bit & m_Used ) != 0 )
            {
                continue;	// 使用中
            }

            // 距離チェックあり
            Vector3 dist = entry - cp;
            // z is dropped, so only the x/y distance counts.
            Vector2 calc = new Vector2( dist.x, dist.y );
            // Entry points are tried in order and one more than 2 units away (in x and y) is
            // skipped, so later entries are still checked.
            if ( calc.sqrMagnitude > ( 2f * 2f ) )
            {
                continue; // ずれが大きすぎ
            }

            // 予約
            m_Used |= bit;

            // The bit is set before returning, so the slot stays held until Finish clears it.
            RoutineParam param = new RoutineParam();
            param.actionType = routeParam[ index ].type;
            param.index = index;
            param.useFlag = bit;
            param.entryPoint = this.TransformPoint( entryPoints[ index ] ); ;
            param.param = routeParam[ index ];

            // A character is recorded once even if it reserves a second entry.
            if ( !m_CharaList.Contains( chara ) )
            {
                m_CharaList.Add( chara );
            }
            return CreateParam( CharacterState.Decoparts_ToyFactory, param );
        }
        return null;
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    protected override void Update()
    {
        base.Update();

        // While not fixed, Clear runs every frame and nothing below progresses.
        if ( !objManager.IsFixed() )
        {
            Clear();
            return;
        }
     
        if ( m_LeverFlag )
        {
            // If no box is READY when the timer passes ProductionTime, the timer is not reset and
            // the next frame tries again. Example: ProductionCount 3 and ProductionTime 0.5 give
            // boxes at about 0.5, 1.0 and 1.5 seconds, and then the lever flag turns off.
            m_ProductionTime += Time.deltaTime;
            if ( m_ProductionTime >= ProductionTime )
            {
                if ( CreatePresentBox() )
                {
                    m_ProductionTime = 0f;
                    m_ProductionCount++;
                    if ( m_ProductionCount >= ProductionCount )
                    {
                        m_ProductionCount = 0;
                        m_LeverFlag = false;
                    }
                }
            }
        }
        // Hidden boxes get the same Init(this, false) reset that Clear applies.
        for ( int i = 0 ; i < m_PresentBoxList.Count ; i++ )
        {
            if ( m_PresentBoxList[ i ].IsState( ToyFactory_PresentBox.STATE.HIDE ) )
            {
                m_PresentBoxList[ i ].Init( this, false );
            }
        }

        if ( m_LeverAnimFlag )
        {
            // Steps one sprite per LeverAnimTime and wraps. With 3 sprites and 0.1, the index is 1
            // at 0.1, 2 at 0.2 and back to 0 at 0.3, where the flag clears. The current sprite is
            // shown every frame meanwhile.
            m_LeverAnimTime += Time.deltaTime;
            if ( m_LeverAnimTime >= LeverAnimTime )
            {
                m_LeverAnimTime = 0f;
                m_LeverAnimIndex++;
                if ( m_LeverAnimIndex >= LeverSprite.Length )
                {
                    m_LeverAnimIndex = 0;
                    m_LeverAnimFlag = false;
                }
            }
            LeverActive(m_LeverAnimIndex);
        }
    }

    bool CreatePresentBox()
    {
        // Takes the first READY box in pool order. False means none is READY, and Update then
        // retries on the next frame.
        for ( int i = 0 ; i < m_PresentBoxList.Count ; i++ )
        {
            if ( m_PresentBoxList[ i ].IsState( ToyFactory_PresentBox.STATE.READY ) )
            {
                m_PresentBoxList[ i ].Init( this, true );
                m_PresentBoxList[ i ].RequestVisible();
                return true;
            }
        }
        return false;
    }

    public bool IsActivePresentBox()
    {
        // True while any box is in a state other than READY.
        for ( int i = 0 ; i < m_PresentBoxList.Count ; i++ )
        {
            if ( !m_PresentBoxList[ i ].IsState( ToyFactory_PresentBox.STATE.READY ) )
            {
                return true;
            }
        }
        return false;
    }

    public void SetLeverFlag( bool flag )
    {
        m_LeverFlag = flag;
    }

    public bool CheckLeverFlag()
    {
        return m_LeverFlag;
    }

    public void SetPressRequestFlag(bool flag)
    {
        m_PressRequestFlag = flag;
    }

    public bool CheckPressRequest()
    {
        return m_PressRequestFlag;
    }

    public void SetLeverAnim( bool flag )
    {
        m_LeverAnimFlag = flag;
    }

    public void LightActive( bool act, bool force = false )
    {
        // Counts users when force is false. The first true turns the sprites on and later trues
        // only count; each false counts down, and only the one reaching 0 turns them off, with
        // negatives clamped to 0. Two trues then one false leave the count at 1 and the lights on.
        // force skips the counting entirely.
        if ( !force )
        {
            if ( act )
            {
                m_LightRefCount++;
                if ( m_LightRefCount >= 2 )
                {
                    return;
                }
            }
            else
            {
                m_LightRefCount--;
                if ( m_LightRefCount > 0 )
                {
                    return;
                }
                m_LightRefCount = 0;
            }
        }
        for ( int i = 0 ; i < LightSprite.Length ; i++ )
        {
            LightSprite[ i ].SetActive( act );
        }
    }

    public void DoorActive( bool act, bool force = false )
    {
        // Same counting as LightActive (> 1 here matches >= 2 there), but it swaps the open and
        // closed door sprites. Either sprite may be null.
        if ( !force )
        {
            if ( act )
            {
                m_DoorRefCount++;
                if ( m_DoorRefCount > 1 )
                {
                    return;
                }
            }
            else
            {
                m_DoorRefCount--;
                if ( m_DoorRefCount > 0 )
                {
                    return;
                }
                m_DoorRefCount = 0;
            }
        }

        if ( act )
        {
            if ( DoorOpenSprite != null )
            {
                DoorOpenSprite.SetActive( true );
            }
            if ( DoorCloseSprite != null )
            {
                DoorCloseSprite.SetActive( false );
            }
        }
        else
        {
            if ( DoorOpenSprite != null )
            {
                DoorOpenSprite.SetActive( false );
            }
            if ( DoorCloseSprite != null )
            {
                DoorCloseSprite.SetActive( true );
            }
        }
    }

    /// <summary>
    /// Play runs only when act is true, while enableEmission switches emission on or off for both
    /// systems. clear additionally removes live particles.
    /// </summary>
    public void SmokeActive( bool act, bool clear = false )
    {
        if ( TopSmoke != null )
        {
            if ( act )
            {
                TopSmoke.Play();
            }

            TopSmoke.enableEmission = act;

            if ( clear )
            {
                TopSmoke.Clear();
            }
        }
        if ( HouseSmoke != null )
        {
            if ( act )
            {
                HouseSmoke.Play();
            }

            HouseSmoke.enableEmission = act;

            if ( clear )
            {
                HouseSmoke.Clear();
            }
        }
    }

    public void BeltActive( bool act )
    {
        // Both branches stop the belt and rewind it to frame 0 of its clip; only act restarts the
        // default animation.
        if ( BeltAnimation != null )
        {
            if ( act )
            {
                BeltAnimation.Stop();
                BeltAnimation.SetFrame( "TOYFACTORY_Belt", 0 );
                BeltAnimation.PlayDefault();
            }
            else
            {
                BeltAnimation.Stop();
                BeltAnimation.SetFrame( "TOYFACTORY_Belt", 0 );
            }
        }
    }

    public void PressBellActive( bool act)
    {
        // Rewinds the bell press clip to its start; the off branch also zeroes its speed before
        // stopping.
        if ( PressBellAnimation != null )
        {
            if ( act )
            {

                var bell = PressBellAnimation["TOYFACTORY_BellPress"];
                bell.time = 0f;
                bell.normalizedTime = 0f;
                bell.speed = 1f;
                PressBellAnimation.Play( "TOYFACTORY_BellPress" );
            }
            else
            {
                var bell = PressBellAnimation["TOYFACTORY_BellPress"];
                bell.time = 0f;
                bell.normalizedTime = 0f;
                bell.speed = 0f;
                PressBellAnimation.Stop();
            }
        }
    }

    /// <summary>
    /// Hides every lever sprite, then shows one. An index outside the array, such as -1, leaves
    /// them all hidden.
    /// </summary>
    public void LeverActive( int index )
    {
        for ( int i = 0 ; i < LeverSprite.Length ; i++ )
        {
            LeverSprite[ i ].SetActive( false );
        }
        if ( index < 0 || index >= LeverSprite.Length )
        {
            return;
        }
        LeverSprite[ index ].SetActive( true );
    }

    /// <summary>
    /// per is a fraction of m_BeltLineDistance. The walk finds the segment holding the target
    /// distance, and per2 is the fraction into that segment. With the 11-unit belt from Awake and
    /// per 0.5, the target 5.5 passes the first 5-unit segment and lands 0.5 into the second: per2
    /// = 1 - (11 - 5.5) / 6 ≈ 0.083, giving (3, 4.5).
    /// </summary>
    public Vector3 GetBeltLinePos( float per, out BeltLineParam prm )
    {
        // ポイント間の距離
        float sum = 0f;
        float d = 0f;

        // 距離から補間座標を算出
        float targetDistance = m_BeltLineDistance * per;
        prm = null;

        for ( int i = 0 ; i < BeltLineData.Length - 1 ; i++ )
        {
            prm = BeltLineData[ i ];
            Vector2 l = new Vector2( RevisionTurn( BeltLineData[ i ].pos ).x, RevisionTurn( BeltLineData[ i ].pos ).y );
            Vector2 r = new Vector2( RevisionTurn( BeltLineData[ i + 1 ].pos ).x, RevisionTurn( BeltLineData[ i + 1 ].pos ).y );
            d = Vector2.Distance( l, r );
            if ( targetDistance <= sum + d )
            {
                float per2 = 1f - ( ( sum + d - targetDistance ) / d );
                // x and y come from the turned points, while z is interpolated from the stored
                // positions.
                float l_z = ( BeltLineData[ i + 1 ].pos.z - BeltLineData[ i ].pos.z ) * per2 + BeltLineData[ i ].pos.z;
                Vector3 pos_l = Vector2.Lerp( RevisionTurn( BeltLineData[ i ].pos ), RevisionTurn( BeltLineData[ i + 1 ].pos ), per2 );
                pos_l.z = l_z;
                return pos_l;
            }
            sum += d;
        }
        // Past the end, the last point is returned and prm stays at the start of the final
        // segment. With a single point the loop never runs and prm stays null.
        return RevisionTurn( BeltLineData[ BeltLineData.Length - 1 ].pos );
    }

    // ベルトラインにプレゼントボックスが停止しているかをチェック
    public bool CheckStopPresentBox()
    {
        for ( int i = 0 ; i < m_PresentBoxList.Count ; i++ )
        {
            if ( m_PresentBoxList[ i ].CheckStop() )
            {
                return true;
            }
        }

        return false;
    }

    public void PressSound()
    {
        EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Casher, -1 );
    }
    public void AddHouseChara( Character chara )
    {
        if ( !m_HouseCharaList.Contains( chara ) )
        {
            m_HouseCharaList.Add( chara );
        }
    }
    public void RemoveHouseChara( Character chara )
    {
        if ( m_HouseCharaList.Contains( chara ) )
        {
            m_HouseCharaList.Remove( chara  );
        }
    }
    /// <summary>
    /// A random pick that also removes the character, so it is not returned again until
    /// AddHouseChara adds it back. Returns null when the list is empty.
    /// </summary>
    public Character GetHouseChara()
    {
        if ( m_HouseCharaList.Count <= 0 )
        {
            return null;
        }
        int index = UnityEngine.Random.Range( 0, m_HouseCharaList.Count );
        Character chara = m_HouseCharaList[ index ];

        RemoveHouseChara( chara );

        return chara;
    }

	/// <summary>
	/// Reads the fourth path point of routeParam[2] (the HOUSE value) without RevisionTurn.
	/// routeParam needs at least three entries, and that path at least four points.
	/// </summary>
	public Vector3 GetHousePostion()
	{
		return routeParam[(int)ActionType.HOUSE].path[3];
	}
}
