/*
 * Plays a recommendation pose on a shop screen. It waits 2 seconds, plays SigPoseReserve, loops
 * SigPose for about 2 seconds, plays SigPoseReserve again, and waits 2 more seconds. After that it
 * loops forever: a random pick from m_Anime, then looping Wait for a random pause.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterState_UIShopRecommend : CharacterStateBase
{
    private CharaAnime[] m_Anime = new CharaAnime[]
    {
        CharaAnime.Wait,
        CharaAnime.GladMute,
        CharaAnime.FarmCare
    };

    public CharacterState_UIShopRecommend(Character chara, CharacterAnimeManager anime, object param, bool resume) :
            base(chara, anime, CharacterState.UIShopRecommend, CharacterStateType.Play)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.Menu | Character.ROUTINE_TRAITS.MapView | Character.ROUTINE_TRAITS.VisiterMode;
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        PlayLoop(CharaAnime.Wait);
        yield return new WaitForSeconds(2f);

        PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve);
        yield return null;

        animeManager.PlayLoop(CharaAnime.SigPose);
        yield return null;
        yield return new WaitForSeconds(2f);
        PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve);
        yield return null;

        PlayLoop(CharaAnime.Wait);
        yield return new WaitForSeconds(2f);

        while (true)
        {
            // Count() on the array equals its length of 3, so the index is 0, 1 or 2.
            PlayAnimeAsync(m_Anime[Random.Range(0,m_Anime.Count())]);
            yield return null;
            float now = 0f;
            // With int arguments the upper bound is excluded, so the pause is a whole 5 to 9
            // seconds.
            float limit = UnityEngine.Random.Range(5, 10);
            PlayLoop(CharaAnime.Wait);
            while (now < limit)
            {
                // The pause counts frame time, so it ends on the first frame at or past the limit.
                now += Time.deltaTime;
                yield return null;
            }
        }
    }
}
