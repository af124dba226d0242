/*
 * Runs a character's use of a frog fountain decoration. Entry, middle, action and sit points are
 * offsets added to the fountain's local position. The character goes to the middle point and then
 * either jumps in to splash or walks to the action point to sing for a random time. Both ways end
 * with a walk back to the entry point. OnFinished releases the fountain with the parameter's
 * useMask, but only once the routine has stored that parameter.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// カエルの噴水を利用するキャラクターのステートです
/// </summary>
public class CharacterState_Decoparts_FrogFountain : CharacterState_DecopartsBase
{
    /* property ----------------------*/

    /* public, protected -------------*/

    /* private ----------------------*/
    FrogFountain.RoutineParam routineParam = null;

    /* method ------------------------*/

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_FrogFountain( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_FrogFountain)
    {
    }

    /// <summary>
    /// ステートが終了するとき（OnFinished は外部から強制終了されても呼ばれます）
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        if(decoparts != null
        && routineParam != null)
        {
            ((FrogFountain)decoparts).Finish( routineParam.useMask);
        }
    }

    /// <summary>
    /// If the fountain is moved during use, its scale, rotation and animation are reset, and the
    /// character's shadow is switched on and restored after the base handling.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        if(decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero);
            ((FrogFountain)decoparts).StopAnimation();
        }
        RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null);
        animeManager.SetActiveShadow( true);
        RestoreShadow();
        yield return null;
    }

    /// <summary>
    /// 起動時に動作するルーチンです
    /// </summary>
    /// <param name="param_">コンストラクタで渡した最後のパラメータです</param>
    /// <param name="resumed">一時中断から復帰したときに true になります（この state は利用しません）</param>
    /// <returns>IEnumerator</returns>
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
    {
        // The parameter is stored before anything else so that OnFinished can release the fountain
        // even if the routine is cut short.
        routineParam = (FrogFountain.RoutineParam)param_;

        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 middlePosition = basePosition + routineParam.middlePoint;
        Vector3 toPosition = basePosition + routineParam.actionPoint;

        FrogFountain fountain = decoparts.GetComponent<FrogFountain>();

        KeepGotoNoNormalize( middlePosition);
        yield return null;

        // 基本的に右向きで取得
        SetDirection( false);

        if(routineParam.splash == true)
        {
            playing = true;
            SetLookDirection( toPosition);
            PlayJumpMotionAsync( toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;

            fountain.PlayWaterAnimation();
            fountain.PlaySplashAnimation();
            // The sitting pose faces BACK when the action point lies at greater x than the entry
            // point, otherwise FRONT, and is always RIGHT.
            Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT) | Character.DIRECTION.RIGHT;
            character.Direction = sitDirection;
            PlayAnimeAndMoveAsync( CharaAnime.Sitdown, basePosition + routineParam.sitPoint, -1.0f);
            yield return null;

            // The character stays seated until the fountain's sprite animation has finished. The
            // fountain is then stopped before the character sits up.
            while(fountain.IsPlaySpriteAnimation())
            {
                yield return null;
            }
            fountain.StopAnimation();

            PlayAnimeAndMoveAsync( CharaAnime.Situp, toPosition, -1.0f);
            yield return null;
            SetPosition( toPosition);

            // Ten even outcomes: 0 to 1 give FarmCare (20%), 2 to 3 give GladMute with a count
            // argument of 3 (20%), and 4 to 9 give Surprise (60%).
            switch(Random.Range( 0, 10))
            {
                case 0:
                case 1:
                    {
                        PlayAnimeAsync( CharaAnime.FarmCare, false);
                        yield return null;
                    }
                    break;
                case 2:
                case 3:
                    {
                        PlayAnimeAsync( CharaAnime.GladMute, 3, false);
                        yield return null;
                    }
                    break;
                default:
                    {
                        PlayAnimeAsync( CharaAnime.Surprise, false);
                        yield return null;
                    }
                    break;
            }

            SetLookDirection( middlePosition);
            PlayJumpMotionAsync( middlePosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;

            playing = false;
        }
        else
        {
            SetLookDirection( toPosition);

            KeepGotoNoNormalize( toPosition);
            yield return null;
            // 歌っているアニメーション
            animeManager.PlayLoop( CharaAnime.Sing, false);
            // Sings for a random time between minActionTime and maxActionTime. The wait variant
            // here also ends on an abort request.
            WaitForSecondWithRequestingAbort( Random.Range( routineParam.minActionTime, routineParam.maxActionTime));
            yield return null;
        }

        // Both branches finish by walking to the entry point, which is the fountain's position
        // plus entryPoint.
        GotoWalkLinerNoNormalize( fromPosition);
        yield return null;
    }
}
