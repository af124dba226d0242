/*
 * Puts a character to sleep in a BabyCradle part and rocks it. A per-frame loop integrates a swing
 * angle and speed, turns the character and cradle by the same angle, and shifts the character as
 * if it hung from a point above. Once the sleep time has passed or an abort is requested, the
 * swing is damped to rest, the saved position and rotation are restored, and the character jumps
 * out. _ResetCradle zeroes both rotations on finish or move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// CharacterState_Decoparts_BabyCradle の概要説明です
/// </summary>
public class CharacterState_Decoparts_BabyCradle : CharacterState_DecopartsBase
{
	private BabyCradle cradle;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_BabyCradle( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.Decoparts_BabyCradle )
	{
	}

	/// <summary>
	/// このステートの動作が終了した時の処理
	/// </summary>
	public override void OnFinished()
	{
		animeManager.SetActiveShadow( true );
		RestoreShadow();

		_ResetCradle();

		base.OnFinished();

		if( decoparts != null )
		{
			((BabyCradle)decoparts).Finish();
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

		_ResetCradle();

		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Does nothing until DecopartsRoutine has set cradle.
	/// </summary>
	void _ResetCradle() 
	{
		if(cradle != null)
		{
			SetRotate( 0.0f );
			cradle.SetCradleRotate( 0.0f );
		}
	}

	/// <summary>
	/// 部品毎のルーチンをオーバーライドして実装します。
	/// </summary>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		BabyCradle.RoutineParam	routineParam = (BabyCradle.RoutineParam)param_;

		cradle = (BabyCradle)decoparts;

		// オフセットポジションは家のオブジェクトのpositionを基準の位置にして、entryPoint,sitPointは基準位置に対して座標を入力。
		Vector3	basePosition = decoparts.transform.localPosition;

		Vector3	fromPosition = basePosition + routineParam.entryPoint;
		Vector3	toPosition = basePosition + routineParam.sitPoint;

		// 赤ちゃんゆりかごの向きにそって待機
		character.Direction = (fromPosition.x < toPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;
		PlayJumpMotionAsync( toPosition, DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT );
		yield return null;

		// 方向合わせして、
		SetDirection();
		playing = true;

		// 入ってくる向きを合わせて
		SetDirection();

		SetPosition(basePosition + routineParam.sleepPoint);

		// 寝る
		PlayAnimeAsync( CharaAnime.SleepChairBegin, false );
		yield return null;
		// 寝るアニメが終了したら垂直同期まで繰り返す
		// 寝た状態は回転を加えるので補正がかかる。
		this.animeManager.Play( CharaAnime.Sleeping, null, false );
		// 揺れる
		float	sleepTime = Random.Range( cradle.minSleepTime, cradle.maxSleepTime );


		// 揺れの処理
		Quaternion eyeRotate = Quaternion.Euler( 30, 0, 0 ) * Quaternion.Euler( 0, -45, 0 );
		Vector3 rotateAxis = new Vector3( 1, 0, 0 );

		// The rest pose is taken after placing the character at the sleep point; each frame's
		// offset is applied to it, and it is written back after the loop.
		Vector3 charaOffsetPositionBase = GetPosition();
		float charaOffsetRotateBase = GetRotate();

		float t = 0;
		float angle = 0;
		// The swing starts at angle 0 with non-zero speed, so it moves on the first frame.
		float swingSpeed = cradle.firstSwingSpeed;

		for(; ; ) {
			Vector3 swingOffset = new Vector3( 0, -cradle.swingOffset, 0);
			Vector3 swingOffsetBase = eyeRotate * swingOffset;

			float swingAccele = cradle.swingAccele;
			float cofficient = cradle.swingCofficient;
			float dt = Time.deltaTime;
			// The acceleration always points back toward 0; at exactly 0 it is positive.
			float f =  angle > 0 ? -swingAccele : swingAccele;
			// While asleep, the coefficient scales the force when it acts with the motion; after
			// the sleep time or an abort, it scales the force when it acts against the motion.
			if(t < sleepTime && !RequestingAbort()) {
				// かけるかどうかを判定して、減速時に係数をかける。
				if(f * swingSpeed > 0 ) {
					f *= cofficient;
				}
			}
			else {
				// かけるかどうかを判定して、加速時に係数をかける。
				if(f * swingSpeed < 0 ) {
					f *= cofficient;
				}

				// The loop can only end in the wind-down phase. For example, with accel 20,
				// coefficient 0.5, first speed 30 and dt 0.02, f is 20 and has the speed's sign,
				// so it becomes 10; speed becomes 30.2 and angle 0.604.
				if(Mathf.Abs(swingSpeed) < 1.0f && Mathf.Abs(angle) < 1.0f) {
					break;
				}
			}

			// 速さから補正された移動量を算出
			swingSpeed += f * dt;
			// The speed is updated first, and the new speed moves the angle.
			angle += swingSpeed * dt;

			// 角度と速さのclamp
			angle = Mathf.Clamp( angle, -cradle.maxSwingAngle, cradle.maxSwingAngle );
			swingSpeed = Mathf.Clamp( swingSpeed, -cradle.maxSwingSpeed, cradle.maxSwingSpeed );

			// キャラの位置補正。
			Vector3 offset = eyeRotate * Quaternion.AngleAxis( angle, rotateAxis ) * swingOffset - swingOffsetBase;
			// The offset rotates the downward arm by angle, views it through eyeRotate and
			// subtracts the unrotated arm, so it is zero at angle 0.
			offset.z = 0;// z軸には補正をかけない。
			offset = decoparts.RevisionTurn( offset );

			// 回転角度を適用
			SetRotate( angle );

			// 位置補正を適用
			if( decoparts.IsTurned() ) {
				// Whether the shift is added or subtracted depends on whether the part is turned.
				SetPosition(charaOffsetPositionBase + offset);
			}
			else {
				SetPosition(charaOffsetPositionBase - offset);
			}

			cradle.SetCradleRotate( angle );
			t += dt;

			yield return null;
		}

		// 補正を元に戻す
		SetPosition(charaOffsetPositionBase);
		SetRotate( charaOffsetRotateBase );

		// 中断要求があるかもなので、すぐに終了するようにする。
		PlayAnimeAsync( CharaAnime.SleepChairEnd, false );
		yield return null;

		playing = false;

		// 歩く方向をゆりかごから出てくる向きに
		SetDirection();
		// The exit facing is LEFT or BACK_RIGHT, chosen by the same x comparison as on entry.
		character.Direction = (fromPosition.x < toPosition.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.BACK_RIGHT;
		PlayJumpMotionAsync( fromPosition, DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT );
		yield return null;

		// 中断の場合でも、ここまで来たら終了処理をきちんと行わないと、
		// 子供キャラクターが画面外に進んで復帰できないケースが発生したので終了処理を行うようにする。
	}
}
