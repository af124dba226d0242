/*
 * Crawls a character through a toy air tunnel along a path of points and then to the end point.
 * The front flag picks the forward or backward crawl animation for every leg. Each leg lasts its
 * distance divided by crawl speed. On finish, the tunnel is told it is done and the shadow is
 * restored.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_ToyAirTunnel : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_ToyAirTunnel(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ToyAirTunnel)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null)
        {
            ((ToyAirTunnel)decoparts).Finish();
        }
        RestoreShadow();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        var routineParam = ((ToyAirTunnel.RoutineParam)param_);
        var crawlPath = routineParam.crawlPath;

        SetLookDirection(routineParam.endPoint);
        // Each leg's duration is its 3D distance divided by CrawlSpeed; a 2-unit leg at speed 0.5
        // takes 4 seconds.
        for (int crawlPointIndex = 0; crawlPointIndex < crawlPath.Length; crawlPointIndex++)
        {
            Debug.Log("@@@Crawl Now");
            var length = (GetPosition() - crawlPath[crawlPointIndex]).magnitude;
            PlayLoopAnimeAndTransformAsync(routineParam.front ? CharaAnime.CrawlFront : CharaAnime.CrawlBack, crawlPath[crawlPointIndex], length / character.CrawlSpeed);
            yield return null;
        }

        // The final leg measures only the 2D distance, so a difference in z does not lengthen it.
        Debug.Log("@@@Finish Now");
        ///どのアニメーションを選んでもこの速度になるように調整する必要がある。CharaAnime.CrawlBackLandingだと遅すぎて手足の影とチェックポイントが乖離する。
        PlayLoopAnimeAndTransformAsync(routineParam.front ? CharaAnime.CrawlFront : CharaAnime.CrawlBack, routineParam.endPoint, ((Vector2)(routineParam.endPoint - GetPosition())).magnitude / character.CrawlSpeed);
        yield return null;

        // Set to 3 only after the final crawl leg has finished.
        character.ForceTryUseDcopartsFrame = 3;
    }
}
