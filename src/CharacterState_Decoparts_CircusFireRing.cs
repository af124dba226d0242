/*
 * Moves a character through a fire-ring prop along a list of jump points and then to an end point,
 * with its shadow hidden for the flight. Each leg takes distance divided by the parameter speed,
 * and OnFinished releases the ring, clears playing and restores the shadow.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 火の輪くぐりのデコパーツ
/// </summary>
public class CharacterState_Decoparts_CircusFireRing : CharacterState_DecopartsBase
{
    //--constructor
    public CharacterState_Decoparts_CircusFireRing(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_CircusFireRing)
    {
    }

    //--public methods
    /// <summary>
    /// ステートの終了時コールされる
    /// </summary>
    override public void OnFinished()
    {
        base.OnFinished();

        //リングイベントフラグ解除
        if (decoparts != null)
        {
            ((CircusFireRing)decoparts).Finish();
        }
        playing = false;

        // The shadow is switched back on before RestoreShadow, since the routine turned it off at
        // its start.
        animeManager.SetActiveShadow(true);

		RestoreShadow();
    }
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        CircusFireRing.RoutineParam param = (CircusFireRing.RoutineParam)param_;
        
		playing = true;
		
		animeManager.SetActiveShadow(false);
		
		Vector3[] path = param.movePath;
        
		
        //火を避けて飛んでいく
        SetLookDirection( param.endPoint );

        for(int jumpPointIndex = 0 ; jumpPointIndex < path.Length ; jumpPointIndex++)
        {
            // The leg time is distance over speed; 3 units at speed 1.5 take 2 seconds, and speed
            // must be non-zero.
            float length = (GetPosition() - path[jumpPointIndex]).magnitude;
            PlayLoopAnimeAndMoveAsync(param.anime, path[jumpPointIndex], length / param.speed );
            yield return null;
        }

        // The cast to Vector2 leaves depth out of the final leg's distance, unlike the path legs
        // above.
        PlayLoopAnimeAndMoveAsync(param.anime, param.endPoint, ((Vector2)(param.endPoint - GetPosition())).magnitude / param.speed );
        yield return null;
		
        //着地して動かしても大丈夫なことを教える
		character.ForceTryUseDcopartsFrame = 3;
    }
}
