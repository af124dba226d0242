/*
 * Toggles a glass tower pour on taps. One tap plays the pour clip with its sound effect; the next
 * plays the reset clip and clears the pouring flag.
 */
using UnityEngine;

using CharacterSystem;

public class WeddingGlassTower : DecopartsManager
{
  	[SerializeField]
    private Animation m_Animation;

    private bool m_IsPouring;
    
	protected override void Awake()
	{
		base.Awake();
        
        this.SoundDelayLoad( SEClips.SE188 );
    }

    public override void TapAction()
    {
        // 返しのアニメを再生させてアクションを終える
        if ( m_IsPouring ) {
            m_IsPouring = false;
            m_Animation.Stop();
            m_Animation.Play("GlassTowerReset");
            return;
        }
        
        m_IsPouring = true;
        m_Animation.Play("GlassTower");
		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.WEDDINGGLASSTOWER, -1 );
	}

    protected override void Update()
    {
        base.Update();

        // While objManager.IsFixed() is false, the reset clip is stopped and restarted every frame
        // and the pouring flag is cleared, so the next tap starts a pour.
        if ( this.objManager.IsFixed() ) {
        }
        else {
            // 返しのアニメを再生させてアクションを終える
            m_IsPouring = false;
            m_Animation.Stop();
            m_Animation.Play("GlassTowerReset");
        }
    }
};
