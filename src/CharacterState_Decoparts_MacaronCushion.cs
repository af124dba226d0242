/*
 * Walks a character toward a cushion and, depending on the action type, eases it into a sitting
 * pose, jumps it onto the cushion or dives along a curve. It then sits for a random time, stands
 * up toward a middle point and walks back to the entry point. Positions are offsets from the
 * cushion's local position, and the middle point lies between entry and seat. After a dive, the
 * stand-up target moves to a landing offset from the entry point. OnFinished restores the shadow
 * and passes the routine's flag to Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_MacaronCushion : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_MacaronCushion(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_MacaronCushion)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // Runs after the base cleanup, so the shadow comes back even when the visit stops partway
        // through.
        RestoreShadow();
        if (decoparts != null && routineParam != null)
        {
            ((MacaronCushion)decoparts).Finish(routineParam.useFlag);
        }
    }
    
    /// <summary>
    /// Set at the start of DecopartsRoutine. OnFinished only calls Finish when it is set.
    /// </summary>
    MacaronCushion.RoutineParam routineParam;

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (MacaronCushion.RoutineParam)param_;
        var basePosition = decoparts.transform.localPosition;
        // Can be null. The only place it is used is the dive branch, which checks it first.
        MacaronCushion macaron = decoparts.GetComponent<MacaronCushion>();

        // 入ってくる位置
        var fromPosition = basePosition + routineParam.entryPoint;

        // 座る位置
        var toPosition = basePosition + routineParam.actionPoint;

        // 空中で座る時の動線の中間地点
        var middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
        

        //中間位置まで歩く
        KeepGotoNoNormalize(middlePosition);

        yield return null;

        //====吹っ飛ぶアクション====//

        if (routineParam.actionType == MacaronCushion.ActionType.Sit)
        {
            // Coming in from the left (entry x below seat x) makes the character face Left for the
            // sit. The jump branch below uses the opposite mapping.
            Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right; // 入ってくる方向により向きをセーブ
            character.Direction = sitDirection;

            // 座る
            animeManager.Play(CharaAnime.Sitdown);

            // 座っているように見せるためにちょっとずつ移動して、だんだんと座る様に見せる
            //座る処理。経過した時間に応じて現在地計算し、接地位置に向かって移動
            {
                var t = 0.0f;
                var time = routineParam.actionTime;
                while (t < time)
                {
                    t += Time.deltaTime;
                    SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
                    yield return null;
                }
            }
            // If actionTime is zero or less, the loop is skipped, and the SetPosition after the
            // branches snaps the character onto the seat.
            animeManager.PlayLoop(CharaAnime.Sit);
        }
        else if (routineParam.actionType == MacaronCushion.ActionType.Jump)
        {
            //ジャンプモーションを入れる
            //キャラクターをジャンプさせる
            PlayJumpMotionAsync(basePosition + routineParam.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
            yield return null;

            //今入ってきたオブジェクトの向きからジャンプする位置でのキャラクターの向きを調整する
            //offset埋め込むのめんどくさいのでtrueで固定
            SetDirection(true);

            //座る
            Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left; // 入ってくる方向により向きをセーブ
            character.Direction = sitDirection;
            // The seat position here is the same as toPosition.
            PlayAnimeAndMoveAsync(CharaAnime.Sitdown, basePosition + routineParam.actionPoint, -1.0f);
            yield return null;
        }
        else if  (routineParam.actionType == MacaronCushion.ActionType.Dive)
        { 
	        //急な方向転換を回避
	        SetLookDirection(toPosition);

            //最高到達点についたら着地モーションに入っておく
	        Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + (Character.JumpVector * routineParam.diveJumpHeight), toPosition);

            //最高到達点(山なり)までキャラクターを移動
            //ジャンプ開始モーションを入れる
            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;
            animeManager.Play(CharaAnime.Jump2);

            {
	            var t = 0.0f;
	            var time = routineParam.actionTime;
	            var switchAnime = false;
	            while (t < time)
	            {
		            t += Time.deltaTime;
		            // The curve parameter is clamped to 0..1, so the final frame cannot overshoot
		            // the seat.
		            var a = Mathf.Clamp01(t / time);

		            // The Dive animation starts once, the first frame the progress goes past
		            // action2StartTiming.
		            if (!switchAnime && a > routineParam.action2StartTiming)
		            {
			            //ダイブモーションに変更
			            animeManager.Play(CharaAnime.Dive);
			            switchAnime = true;
		            }
		            SetPosition(bezier.GetPointAtTime(a));
		            yield return null;
	            }
            }

	        //最高到達点にキャラクターが残飛んでいるように見えるときと乗った位置に差異があるのを埋める(たまに座った位置から離れすぎてしまう)
	        if (macaron != null)
	        {
		        macaron.EmmitDustParticle();
	        }
            // After a dive, the stand-up eases toward this landing point instead of the original
            // middle point.
            middlePosition = fromPosition + routineParam.diveLandingOffset;
        }

        // Every branch ends exactly on the seat. With an action type matching none of the
        // branches, the character just snaps here from the middle point.
        SetPosition(toPosition);

        // 待ち
        WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));

        yield return null;

        SetLookDirectionLR(fromPosition); // 入ってきた方向に切り替え

        //立つ
        animeManager.Play(CharaAnime.Situp);

        // ちょっとずつ着地点に行くように見せる
        //立つ処理。経過した時間に応じて現在地計算し、接地位置に向かって移動
        {
            var t = 0.0f;
            // Standing up has its own duration, situpTime, separate from the sit-down time.
            var time = routineParam.situpTime;
            while (t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
                yield return null;
            }
        }
        SetPosition(middlePosition);


        // After standing, the character walks from the middle or landing point back to the entry
        // point.
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
