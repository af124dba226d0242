/*
 * A single-user decoration. IsUsable admits one character within ENTRY_DISTANCE_LIMIT_SQR of any
 * entry point and sets use, which makes every busy query true until Finish clears it. The
 * character receives all entry points plus the jump position in a RoutineParam. Jumping is a
 * public flag reported as the playing animation, and Finish clears it too. PlayActionSound plays a
 * random sound only while the renderer is visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trampoline : DecopartsManager
{
    #region メンバ
    [SerializeField]
    public float param1 = 0.0f;
    [SerializeField]
    public float param2 = 0.0f;
    [SerializeField]
    public float param3 = 0.0f;
    [SerializeField]
    public float param4 = 0.0f;
    [SerializeField]
    public float param5 = 0.0f;
    [SerializeField]
    public float param6 = 0.0f;
    [SerializeField]
    private Vector3[] entryPoint = new Vector3[4]{
        new Vector3( 1.0f,  0.5f,  0.5f ),
        new Vector3( 1.0f, -0.5f, -0.5f ),
        new Vector3(-1.0f,  0.5f,  0.5f ),
        new Vector3(-1.0f, -0.5f, -0.5f ),
    };
    [SerializeField]
    private Vector3 jumpPosition = new Vector3(0.0f, 2.0f, -0.1f );
    
    /// <summary>
    /// Fetched lazily on the first sound request.
    /// </summary>
    private Renderer m_Renderer = null;
    //用途
    private bool use = false;
    #endregion

    #region プロパティ
    //アニメーション中か
    public bool Jumping;

    [SerializeField]
    public List<SoundManager.SE> m_ActionSE = new List<SoundManager.SE>();
    #endregion

    #region メソッド
    public void Finish()
    {
        use = false;
        Jumping = false;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( entryPoint );
    }

    /// <summary>
    /// 誰か使用中か
    /// </summary>
    public override bool IsBusy()
    {
        return use;
    }
    /// <summary>
    /// 誰か使用中か
    /// </summary>
    public override bool IsAllBusy()
    {
        return use;
    }

    /// <summary>
    /// エントリー済み、アニメーション中は使用不可
    /// </summary>
    public override bool IsBusyByEntryPoint( int entryPointIndex )
    {
        // The index is ignored; while one character uses the trampoline, every point is busy.
        return IsAllBusy();
    }

    protected override void Awake()
    {
        base.Awake();

        use = false;
    }


    public override bool IsPlayingAnimation()
    {
        return Jumping;
    }

    public void PlayActionSound()
    {
		if( 0 < m_ActionSE.Count )
		{
			if( m_Renderer == null )
			{
				m_Renderer = this.transform.GetComponent<Renderer>();
			}
			if( m_Renderer != null && m_Renderer.isVisible == true )
			{
				var snd = EL_Singleton<SoundManager>.GetInstance();
				// The integer Random.Range excludes its maximum, so with three sounds the index is
				// 0, 1 or 2.
				snd.Play( m_ActionSE [Random.Range( 0, m_ActionSE.Count )] );
			}
		}
    }
    protected override DecopartsManager.Param IsUsable( Character chara )
    {	// 使われていたら使えない

        if ( use )
        	return null;

        Vector3 pos = chara.transform.localPosition - transform.localPosition;
        
        //距離をとる
        foreach ( Vector3 e_p in entryPoint )
        {
            // Tests the un-turned entry points with a full 3D distance, unlike GetEntryPoints,
            // which returns turned ones.
            if ( ( e_p - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
            {
           	    continue;
            }
            use = true;
            RoutineParam prm = new RoutineParam();
            {
	            // Hands over the whole entry point array, not just the matched point.
	            prm.entryPoint = entryPoint;
	            prm.jumpPosition = jumpPosition;
			}
            return CreateParam
                (
                    CharacterState.Decoparts_Trampoline,
                    prm
                );

            

        }
        //使えないので
        return null;
    }

    public class RoutineParam
    {
        public Vector3[] entryPoint;
        public Vector3 jumpPosition;
    }


    #endregion

}
