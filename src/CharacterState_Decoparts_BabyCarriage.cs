/*
 * Sends a character into a BabyCarriage part to sleep and back out. It jumps from the entry point
 * to the sit point, is placed at the sleep point while the blind is closed, sleeps for a random
 * time, then jumps back to the entry point. The routine sets the carriage field so OnFinished and
 * OnDecopartsMoving can turn the shadow on and close the blind even after an interruption.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// CharacterState_Decoparts_BabyCarriage の概要説明です
/// </summary>
public class CharacterState_Decoparts_BabyCarriage : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine runs; the cleanup methods touch the blind only when it is set.
	/// </summary>
	private BabyCarriage carriage;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_BabyCarriage( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.Decoparts_BabyCarriage )
	{
	}

	/// <summary>
	/// このステートの動作が終了した時の処理
	/// </summary>
	public override void OnFinished()
	{
		// The shadow is enabled before RestoreShadow, and the blind is closed before
		// base.OnFinished; the part's Finish comes last.
		animeManager.SetActiveShadow( true );
		RestoreShadow();

		if(carriage != null)
		{
			carriage.CloseBlind();
		}

		base.OnFinished();

		if( decoparts != null )
		{
			((BabyCarriage)decoparts).Finish();
		}
	}

	/// <summary>
	/// もし、ステートを抜けたときにアニメーションやインタラクション等の処理が動いている場合は
	/// NotChangeAtMovingNowに書かれたステートに移り、処理が終了してから次のステートに移行する。
	/// movingの処理はreturnで処理を抜ければ完了。
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow( true );
		RestoreShadow();
		if(carriage != null)
		{
			carriage.CloseBlind();
		}

		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// 部品毎のルーチンをオーバーライドして実装します。
	/// </summary>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		BabyCarriage.RoutineParam	routineParam = (BabyCarriage.RoutineParam)param_;

		carriage = (BabyCarriage)decoparts;

		// オフセットポジションは家のオブジェクトのpositionを基準の位置にして、entryPoint,sitPointは基準位置に対して座標を入力。
		Vector3	basePosition = decoparts.transform.localPosition;

		Vector3	fromPosition = basePosition + routineParam.entryPoint;
		Vector3	toPosition = basePosition + routineParam.sitPoint;

		carriage.OpenBlind();


		// ベビーカーの後ろに向かって歩く
		character.Direction = (fromPosition.x < toPosition.x) ? Character.DIRECTION.BACK_RIGHT : Character.DIRECTION.BACK_LEFT;
		// The facing just set is back-right when the sit point lies right of the entry point,
		// otherwise back-left; the walk out uses plain left or right, chosen the opposite way.
		PlayJumpMotionAsync( toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		playing = true;

		carriage.CloseBlind();

		SetDirection();
		// The character is placed directly at the sleep point, not moved there, while the blind is
		// closed.
		SetPosition(basePosition + routineParam.sleepPoint);
		PlayAnimeAsync( CharaAnime.SleepChairBegin, false );
		yield return null;
		// 寝るアニメが終了したら垂直同期まで繰り返す
		this.animeManager.Play( CharaAnime.Sleeping, null, false );
		// The float Random.Range may return any value from minSleepTime to maxSleepTime inclusive.
		float	sleepTime = Random.Range(carriage.minSleepTime , carriage.maxSleepTime);
		WaitForSecondWithRequestingAbort( sleepTime );
		yield return null;

		// 中断要求があるかもなので、すぐに終了するようにする。
		PlayAnimeAsync( CharaAnime.SleepChairEnd, false );
		yield return null;

		playing = false;

		carriage.OpenBlind();

		// 入口に向って歩く
		character.Direction = (fromPosition.x < toPosition.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
		PlayJumpMotionAsync( fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		// 中断の場合でも、ここまで来たら終了処理をきちんと行わないと、
		// 子供キャラクターが画面外に進んで復帰できないケースが発生したので終了処理を行うようにする。
	}
}
