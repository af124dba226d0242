/*
 * Shows a character on a shop screen. Routine loops the ShopStop animation and never finishes.
 * Update runs each frame to get the character's accessories on screen: once loading is complete it
 * requests visibility. While loading is still running it raises the load priority to ALWAYS, and
 * shows the accessories early if cached content exists. The traits flag the routine for Menu,
 * MapView and VisiterMode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_UIShopCharacter : CharacterStateBase
{
    private const float ANIMATION_RESET_TIME_SEC = 5f;

    [SerializeField]
    private float                               m_AnimationTimeSec;

    private List<SoundManager.SE>               m_RandomSounds = new List<SoundManager.SE> 
                                                    { 
                                                        SoundManager.SE.CatVoice1
                                                        ,SoundManager.SE.CatVoice2
                                                        ,SoundManager.SE.CatVoice3
                                                        ,SoundManager.SE.CatVoice4
                                                        ,SoundManager.SE.CatVoice5
                                                    };

    private int m_CachedPushCount = -1;

    public CharacterState_UIShopCharacter(Character chara, CharacterAnimeManager anime, object param, bool resume) :
            base(chara, anime, CharacterState.UIShopCharacter, CharacterStateType.Play)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.Menu | Character.ROUTINE_TRAITS.MapView | Character.ROUTINE_TRAITS.VisiterMode;
    }

    /// <summary>
    /// Five pairs of an animation and a facing direction.
    /// </summary>
    private static Motion[] m_TargetAnimes = new Motion[]
    {
        new Motion(CharaAnime.Wait, Character.DIRECTION.Left),
        new Motion(CharaAnime.Walk, Character.DIRECTION.Left),
        new Motion(CharaAnime.Walk, Character.DIRECTION.Back),
        new Motion(CharaAnime.Run, Character.DIRECTION.Left),
        new Motion(CharaAnime.Run, Character.DIRECTION.Back)
    };

    public override void Update()
    {
        if (character != null && character.m_AccessoryManager != null)
        {
            // Filled through the out parameter by IsLoadComplete. It is only read when loading is
            // not yet complete.
            bool hasCaching = false;
            if (character.m_AccessoryManager.IsLoadComplete(out hasCaching, AccessoryPart.NONE))
            {
                character.m_AccessoryManager.ReqVisible();
                // ここでリソースを解放してしまうと、見えるようになるときにキャッシュ先の設定が反映されない可能性あり、解放は行わない
            }
            else
            {
                character.m_AccessoryManager.SetPriority(DynamicAtlas.ResourceLoader.PRIORITY.ALWAYS);
                if (hasCaching)
                {
                    character.m_AccessoryManager.ReqVisible();
                }
            }
        }
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        PlayLoop(CharaAnime.ShopStop);
        while (true)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Pairs one animation with the direction the character faces while it plays.
    /// </summary>
    class Motion
    {
        public CharaAnime anime;
        public Character.DIRECTION direction;

        public Motion(CharaAnime anime, Character.DIRECTION direction)
        {
            this.anime = anime;
            this.direction = direction;
        }
    }
}
