/*
 * Runs a character's visit to a frog pond decoration. The watching, exit and look points are
 * offsets from the pond's local position. The character runs to the watching point, turns to the
 * look point and watches for watchTime. It either sits on the ground or stands and now and then
 * shows joy. It then walks to the exit point. The pond is released with the parameter's useFlag
 * when the state finishes, and also when the pond is moved.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// フロッグポンドを利用するキャラクターのステートです
/// </summary>
public class CharacterState_Decoparts_FrogPond : CharacterState_DecopartsBase
{
    /* property ----------------------*/

    /* public, protected -------------*/

    /* private ----------------------*/
    FrogPond.RoutineParam routineParam = null;
    /// <summary>
    /// Holds the character's position as it was when the routine started.
    /// </summary>
    Vector3 defaultPosition = Vector3.zero;


    /* method ------------------------*/

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_FrogPond( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_FrogPond)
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
            ((FrogPond)decoparts).Finish( routineParam.useFlag);
        }
    }

    /// <summary>
    /// Besides the base handling, moving the pond restores the shadow, clears playing and releases
    /// the pond when the routine's parameter was stored.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null);
        RestoreShadow();

        playing = false;

        if(decoparts != null
        && routineParam != null)
        {
            ((FrogPond)decoparts).Finish( routineParam.useFlag);
        }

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
        routineParam = (FrogPond.RoutineParam)param_;

        defaultPosition = GetPosition();
        Vector3 watchingPoint = decoparts.transform.localPosition + routineParam.watchingPoint;
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
        Vector3 lookPosition = decoparts.transform.localPosition + routineParam.lookPoint;

        FrogPond.ActionType actionType = routineParam.actionType;
        float watchTime = routineParam.watchTime;

        // 指定した観察位置に移動する
        GotoRunningLinerNoNormalize( watchingPoint);
        yield return null;
        animeManager.Play( CharaAnime.Wait);

        // 視線を見るポイントに移動する
        SetLookDirection( lookPosition);
        yield return null;

        // Sit is the only action type with its own branch; every other value just watches
        // standing.
        switch(actionType)
        {
            // 地べたに座って物を見るモード
            case FrogPond.ActionType.Sit:
                {
                    // 直前で移動しているので少しポーズが必要
                    WaitForSecond( 0.5f);
                    yield return null;

                    // 影を消す
                    HideShadow();

                    // The seated position is half a unit down in y. The sit-down motion aims first
                    // at the halfway point, Lerp 0.5, for example watchingPoint.y 2.0 to 1.75, and
                    // then at the full offset, 1.5.
                    Vector3 sitOffset = new Vector3( 0.0f, -0.5f, 0.0f);
                    // モーション
                    PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, Vector3.Lerp( watchingPoint, watchingPoint + sitOffset, 0.5f), 0.3f);
                    yield return null;
                    // させる位置にスッと移動する最低保証時間
                    PlayAnimeAndMoveAsync( CharaAnime.Sit2, watchingPoint + sitOffset, 0.3f);
                    yield return null;
                    // 座るモーションを流しっぱにする
                    PlayLoop( CharaAnime.Sit2);

                    // 指定した時間だけ見る
                    float diffTime = 0.0f;
                    // The watch time counts only frames spent in this loop, in seconds of
                    // Time.deltaTime. A watchTime of zero or less skips it.
                    while(diffTime < watchTime)
                    {
                        diffTime += Time.deltaTime;
                        yield return null;
                    }

                    // モーション
                    PlayAnimeAndMoveAsync( CharaAnime.Situp2, Vector3.Lerp( watchingPoint, watchingPoint+ sitOffset, 0.3f), 0.4f);
                    yield return null;
                    PlayAnimeAndMoveAsync( CharaAnime.Wait, watchingPoint, 0.2f);
                    yield return null;

                    // 影を戻す
                    RestoreShadow();

                    // 移動した直後なので少しポーズが必要
                    WaitForSecond( 0.5f);
                    yield return null;
                }
                break;
            // 眺めるだけモード
            default:
                {
                    // 移動した直後なので少しポーズが必要
                    WaitForSecond( 0.5f);
                    PlayLoop( CharaAnime.Wait);
                    yield return null;

                    // 指定した時間だけ見る
                    float diffTime = 0.0f;
                    float gladTime = Random.Range( 1.5f, 3.0f);
                    float gladDiffTime = 0.0f;
                    while(diffTime < watchTime)
                    {
                        // A joy animation plays each time a random 1.5 to 3 second gap has passed,
                        // then the Wait loop resumes and a new gap is drawn.
                        if(gladDiffTime >= gladTime)
                        {
                            PlayAnimeAsync( CharaAnime.GladMute2, false);
                            yield return null;
                            PlayLoop( CharaAnime.Wait);
                            gladTime = Random.Range( 1.5f, 3.0f);
                            gladDiffTime = 0.0f;
                        }

                        gladDiffTime += Time.deltaTime;
                        diffTime += Time.deltaTime;
                        yield return null;
                    }

                    // 終了したので止める
                    WaitForSecond( 0.5f);
                    yield return null;
                }
                break;
        }

        // The walk to the exit point is started before playing is set.
        GotoWalkLinerNoNormalize( exitPosition);
        playing = true;
        yield return null;
    }
}
