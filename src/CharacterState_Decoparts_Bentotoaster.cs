/*
 * Drives a character through one use of a Bentotoaster decopart. DecopartsRoutine caches the
 * routine parameters and the entry and sit positions, then jumps the character in with _JumpTo and
 * crouches it at the sit point for a random time. It then fires ReqShot in _JumpFrom to throw the
 * character back to the entry point before walking there. The positions are fields so the jump
 * helpers and OnFinished can read them. The shadow is hidden while playing, and both OnFinished
 * and OnDecopartsMoving restore it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// べんとおとースター
/// </summary>
public class CharacterState_Decoparts_Bentotoaster : CharacterState_DecopartsBase
{
	Bentotoaster cup;

	Bentotoaster.RoutineParam routineParam;

	Vector3 entryPosition;

	Vector3 sitPosition;

	/// <summary>
	/// Stays at Vector3.zero until DecopartsRoutine stores the starting position, so OnFinished
	/// before the routine runs hands the origin to GotoWalkLiner.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_Bentotoaster(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Bentotoaster)
	{ }

	public override void OnFinished()
	{
		GotoWalkLiner(defaultPosition);
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Not an iterator: it runs the base moving sequence, stops play and restores the shadow,
		// calls Finish only if the routine already set routineParam, and returns a fresh base
		// enumerator.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());	//参照先処理を実行

		playing = false;
		animeManager.SetActiveShadow(true);
		RestoreShadow();

		if (decoparts != null && routineParam != null)
		{
			(decoparts as Bentotoaster).Finish(routineParam.useMask);
		}

		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Bentotoaster.RoutineParam)param_;

		cup = decoparts as Bentotoaster;

		defaultPosition = GetPosition();									//現在の位置を保存
		// Both points are offsets from the decopart's local position, so they follow the part
		// wherever it is placed.
		entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;	//エントリーポイントを取得
		sitPosition = decoparts.transform.localPosition + routineParam.sitPoint;		//座る位置を取得

		float sitMinTime = routineParam.actionMinTime;		//最小アクション時間
		float sitMaxTime = routineParam.actionMaxTime;		//最大アクション時間

		playing = true;

		animeManager.SetActiveShadow(false);

		//パンを表示
		cup.ReqVisibleBread();

		//エントリーポイントへジャンプ移動
		RunAsyncAndBlockedResume(_JumpTo());

		yield return null;

		// 弾き出される距離を適用
		cup.ReqInsert(2f);

		yield return null;

		//立ち絵の向きをカップの向きと合わせる
		if (cup.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		//トースターのある位置へ瞬間移動
		SetPosition(sitPosition);

		//アニメーションを半しゃがみモーションに切り替え
		animeManager.PlayLoop(CharaAnime.Crouch);

		yield return null;

		//座っている時間を決める
		float sitTime = UnityEngine.Random.Range((float)sitMinTime, (float)sitMaxTime);

		//座っている時間分だけ待つ
		WaitForSecondWithRequestingAbort(sitTime);

		yield return null;

		//エントリーポイントへジャンプ移動(ダイブ)
		RunAsyncAndBlockedResume(_JumpFrom());

		yield return null;

		playing = false;

		if (decoparts != null)
		{
			(decoparts as Bentotoaster).Finish(routineParam.useMask);
		}

		GotoWalkLinerNoNormalize(entryPosition, null, 1f);					//パラメータのエントリーポイントへ移動する

		yield return null;
	}

	/// <summary>
	/// 飛び出しながらべんとおとースターに入る
	/// </summary>
	/// <returns></returns>

	IEnumerator _JumpTo()
	{
		// 飛び出しの向きを良く見えるように。
		if (cup.IsTurned())
		{
			// A tie in x faces Right here because of <=, while the unturned branch uses < and
			// faces Left on the same tie.
			character.Direction = (entryPosition.x <= sitPosition.x ?
				Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION._TURN_OFF;
		}
		else
		{
			character.Direction = (entryPosition.x < sitPosition.x ?
				Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION._TURN_OFF;
		}

		PlayJumpMotionAsync(
			sitPosition,
			10f,
			DEFAULT_JUMP_HEIGHT);

		yield return null;

		//トースターにしゃがみ込む
		animeManager.PlayLoop(CharaAnime.HalfSitting);

		yield return null;
	}

	/// <summary>
	/// ジャンプでべんとおとースターから出てくる
	/// </summary>
	/// <returns></returns>

	IEnumerator _JumpFrom()
	{
		//体の方向を変えて飛び出す方向に向かせる
		if (cup.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		cup.ReqShot();

		//エントリーポイントまでジャンプ
		PlayJumpMotionAsync(
			entryPosition,
			10f,
			DEFAULT_JUMP_HEIGHT);

		yield return null;

		//アニメーションを普通のジャンプに戻しておく
		animeManager.Play(CharaAnime.Jump3);

		yield return null;
	}
}
