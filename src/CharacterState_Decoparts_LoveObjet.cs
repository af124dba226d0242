/*
 * Makes a character jump onto a decoration, ease down into a seat, sit for a random time, then
 * ease up and jump back out to the entry point. Every target is an offset from the decoration's
 * local position. The jump and seat targets get an extra offset when the object manager reports it
 * has turned. The shadow is switched off for the whole visit and turned back on at the end, and
 * OnDecopartsMoving calls RestoreShadow when the visit is cut short. The routine parameter is kept
 * in a field so that Finish can get its mask.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_LoveObjet : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_LoveObjet(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_LoveObjet)
    {
	}

    public override void OnFinished()
    {
        // The base cleanup runs before Finish here, which is the opposite order to some sibling
        // states.
        base.OnFinished();

        if (decoparts != null && routineParam != null)
        {
            ((LoveObjet)decoparts).Finish(routineParam.useMask);
        }
    }
    
    LoveObjet.RoutineParam routineParam;

    protected override IEnumerator OnDecopartsMoving()
    {
        if (decoparts != null && routineParam != null)
        {
            ((LoveObjet)decoparts).Finish(routineParam.useMask);
        }
        RestoreShadow();
        return base.OnDecopartsMoving();
    }
    
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (LoveObjet.RoutineParam)param_;
        // Reads the decoration's local position once, so if the decoration moves during the visit
        // these targets don't follow it.
        var basePosition = decoparts.transform.localPosition;

        // 入ってくる位置
        var fromPosition = basePosition + routineParam.entryPoint;

        // ジャンプする位置
        var jumpPosition = basePosition + routineParam.jumpPoint;

        // 座る位置
        var toPosition = basePosition + routineParam.sitPoint;

        // 向きが変わったときのオフセット
        var offset = routineParam.offsetPoint;

        //反転しているなら反転すべき
        if (objManager.HasTurned)
        {
            // Only the jump and seat points move when turned. The entry point stays where it is.
            jumpPosition += offset;
            toPosition += offset;
        }

        //影は消している
        animeManager.SetActiveShadow(false);
        //目的地視線設定
        SetLookDirection(jumpPosition);
        PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);

        yield return null;

        //方向的にhasTurnedならleftで飛んだのになっているはずだから
        if (objManager.HasTurned)
        {
            // Sets the facing after the jump, so the character faces the way it jumped in for the
            // sit animation.
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        //座る
        animeManager.Play(CharaAnime.Sitdown);

        // 座っているように見せるためにちょっとずつ移動して、だんだんと座る様に見せる
        //座る処理。経過した時間に応じて現在地計算し、接地位置に向かって移動
        {
            // If sitTime is zero or less, the loop is skipped and the SetPosition after it snaps
            // straight to the seat.
            var t = 0.0f;
            var time = routineParam.sitTime;
            while (t < time)
            {
                t += Time.deltaTime;
                // On the last frame t / time can go past 1. Vector3.Lerp clamps it, and the
                // SetPosition below lands exactly on the target.
                SetPosition(Vector3.Lerp(jumpPosition, toPosition, t / time));
                yield return null;
            }
        }
        SetPosition(toPosition);
        // The looping sit pose starts only after the character is exactly on the seat.
        animeManager.PlayLoop(CharaAnime.Sit);

        // 座る
        WaitForSecondWithRequestingAbort(Random.Range(routineParam.minActionTime, routineParam.maxActionTime));

        yield return null;

        //立つ
        animeManager.Play(CharaAnime.Situp);

        // ちょっとずつ着地点に行くように見せる
        //立つ処理。経過した時間に応じて現在地計算し、接地位置に向かって移動
        {
            var t = 0.0f;
            var time = routineParam.sitTime;
            while (t < time)
            {
                t += Time.deltaTime;
                // Runs the sit path in reverse over the same sitTime, going from the seat back to
                // the jump point.
                SetPosition(Vector3.Lerp(toPosition, jumpPosition, t / time));
                yield return null;
            }
        }
        SetPosition(jumpPosition);

        //目的地視線設定(入口)
        SetLookDirection(fromPosition);

        PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
        // The shadow comes back only after the jump out. If the visit stops earlier,
        // OnDecopartsMoving or other cleanup has to restore it.
        animeManager.SetActiveShadow(true);
    }
}
