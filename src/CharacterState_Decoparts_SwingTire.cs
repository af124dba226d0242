/*
 * Plays a cat's ride on a swing tire. The cat visits the part's landing points, optionally lies
 * down on the tire, then swings it with a per-frame pendulum simulation. The swing is driven for a
 * random time between the part's minimum and maximum swing times, or until an abort is requested.
 * It is then damped until angle and speed both fall under 1, after which the cat climbs off and
 * returns to the entry point. routineParam, set by the routine, is what OnFinished and
 * OnDecopartsMoving use to release the part, and both also zero the cat's and the tire's rotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スイングタイヤのネコステート
/// </summary>
public class CharacterState_Decoparts_SwingTire : CharacterState_DecopartsBase
{
	/// <summary>
	/// パラメータ
	/// </summary>
	SwingTire.RoutineParam	routineParam	= null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara">キャラクター</param>
	/// <param name="anime">キャラクターアニメーション</param>
	/// <param name="param">遊びのパラメータ</param>
	/// <param name="resume">再開？（true = 再開）</param>
	public CharacterState_Decoparts_SwingTire(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SwingTire)
	{
	}

	/// <summary>
	/// 状態終了時に呼ばれる
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		
		//影を戻す
		animeManager.SetActiveShadow(true);
		RestoreShadow();

		_ResetTire();

		//後片付け
		if (decoparts != null && routineParam != null)
		{
			((SwingTire)decoparts).Finish(routineParam.useFlag);
		}
	}

	/// <summary>
	/// 移動中
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{	
		//影を戻す
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		
		_ResetTire();
		
		//後片付け
		if (decoparts != null && routineParam != null)
		{
			((SwingTire)decoparts).Finish(routineParam.useFlag);
		}
		
		// This is not an iterator, so the cleanup above runs at the moment of the call, before the
		// base moving routine's enumerator is returned.
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Resets the tire.
	/// </summary>
	void _ResetTire()
	{
		if (decoparts != null)
		{
			//タイヤポーズを戻す
			SetRotate(0);
			((SwingTire)decoparts).SetTireRotate(0);
		}
	}

	/// <summary>
	/// 遊びのルーチン
	/// </summary>
	/// <param name="param_">スイングタイヤのパラメータ</param>
	/// <param name="resumed">再開したか（true = 再開した）</param>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// The cast throws InvalidCastException when param_ is of another type.
		routineParam = (SwingTire.RoutineParam)param_;

		//基準位置はデコパーツの位置
		Vector3 basePosition = decoparts.transform.localPosition;
		SwingTire swing = decoparts.GetComponent<SwingTire>();

		//ネコの進入点、退場点、着地点
		Vector3 fromPosition   = basePosition + routineParam.entryPoint;
		// Both points are offsets added to the part's local position, not to its world position.
		Vector3 toPosition     = basePosition + routineParam.actionPoint;

		//まず着地点から探す（ついでにターンフラグの調整と進入点のローカルからワールドに戻す）
		RunAsyncAndBlockedResume(_GoLandingPoint());
		yield return null;

		//寝っ転がる
		if(routineParam.actionType == SwingTire.ActionType.Sit)
		{
			//進入点と着地点で左右判定(進入点のXが小さいなら右、それ以外は左)
			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;

			//キャラには寝るの鴨(現状常に横になる）
			character.Direction = sitDirection;
			
			//物語ステートに入ったときには
			SetPosition(routineParam.tireFromPoint);
			yield return null;
			
			//ドアから出たようすをして
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, routineParam.tireThresholdPoint, 0.2f);
			// The cat slides in two 0.2 s legs, tireFromPoint to tireThresholdPoint to
			// tireToPoint. It faces RIGHT when the entry point has the smaller x; for example,
			// entry x 1 and action x 3 give RIGHT.
			yield return null;
			
			//座るところまで進んでいく
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, routineParam.tireToPoint, 0.2f);
			yield return null;

			//見た目上のじい位置を修正
			SetPosition(routineParam.tireToPoint);

			//まったり
			PlayLoop(CharaAnime.Lay);
		}

		playing = true;
		//そして物語は始まる・・・

		//振り子スピードに合わせた引きこもり時間
		float		sleepTime = Random.Range(swing.minSwingTime, swing.maxSwingTime);
		// The pendulum offset is expressed in this frame: 30° about x applied after −45° about y.
		// sleepTime above is how long the swing is driven before it may die down.
		Quaternion	eyeRotate = Quaternion.Euler(30f, 0, 0) * Quaternion.Euler(0, -45f, 0);
		Vector3		rotateAxis = new Vector3(1.0f, 0f, 0);

		//原点オフセット座標保持用
		Vector3		charaOffsetPositionBase = GetPosition();
		float		charaOffsetRotateBase   = GetRotate();
	
		//経過時間
		float		t = 0f;

		//アングル
		float		angle = 0f;

		//スイングスピード
		float		swingSpeed = swing.firstSwingSpeed;

		while(true)
		{
			//オフセット保持用
			Vector3	swingOffset = new Vector3(0f, -swing.swingOffset, 0f);
			Vector3	swingOffsetBase = eyeRotate * swingOffset;

			//加速度
			float	swingAccele = swing.swingAccele;
			float	cofficient = swing.swingCofficient;

			//デルタタイム
			float dt = Time.deltaTime;

			//フォース計算(方向によって逆にする)
			float f = angle > 0f ? -swingAccele : swingAccele;

			//力の向きがスイングを止める向きならダンピング係数を掛ける
			if(t < sleepTime && !RequestingAbort())
			{
				// While driving, the force is scaled by cofficient only when it points the same
				// way as the speed. In the wind-down branch it is scaled only when it opposes the
				// speed.
				if(f * swingSpeed > 0f)
				{
					f *= cofficient;
				}
			}
			else
			{
				//ダンピングフォース
				if(f * swingSpeed < 0f)
				{
					f *= cofficient;
				}

				//角度がゼロに向かってるならおしまい
				if(Mathf.Abs(swingSpeed) < 1f && Mathf.Abs(angle) < 1f)
				{
					// The loop ends only in wind-down, once |speed| and |angle| are both below 1,
					// for example speed 0.6 and angle −0.8.
					break;
				}
			}

			//スイングリレー計算
			swingSpeed += f * dt;
			// Speed is updated first, so the new speed moves the angle in the same frame.
			angle      += swingSpeed * dt;

			//リミット
			angle      = Mathf.Clamp(angle, -swing.maxSwingAngle, swing.maxSwingAngle);
			swingSpeed = Mathf.Clamp(swingSpeed, -swing.maxSwingSpeed, swing.maxSwingSpeed);

			//位置調整値
			Vector3 offset = eyeRotate * Quaternion.AngleAxis(angle, rotateAxis) * swingOffset + swingOffsetBase;
			offset.x += decoparts.IsTurned() ? 0.25f : -0.25f;

			//オフセットを調整
			offset.y += 2;
			offset.z = 0;
			offset = decoparts.RevisionTurn(offset);

			//アングルと座標を設定
			SetRotate(angle);

			if(decoparts.IsTurned())
			{
				SetPosition(charaOffsetPositionBase - offset);
			}
			else
			{
				SetPosition(charaOffsetPositionBase + offset);
			}

			// The tire turns through two-thirds of the cat's angle; for example, 30° of swing
			// gives 20° of tire.
			swing.SetTireRotate(angle / 1.5f);
			
			//経過時間を修正
			t += dt;

			yield return null;
		}

		//オフセット位置とローテーションをもどして
		SetPosition(charaOffsetPositionBase);
		SetRotate(charaOffsetRotateBase);

		//座るポーズで待機
		PlayLoop(CharaAnime.LieProne);
		yield return null;

		//降りる
		PlayAnimeAndMoveAsync(CharaAnime.LieProne, routineParam.tireThresholdPoint, 0.2f);
		yield return null;

		//ポータル側にたどり着く
		PlayAnimeAndMoveAsync(CharaAnime.LieProne, routineParam.tireFromPoint, 0.2f);
		yield return null;

		playing = false;

		//ポータル座標にスム向かピタ
		SetLookDirection(fromPosition);
		// Heads back to the entry point, which is the part's local position plus entryPoint.
		KeepGotoNoNormalize(fromPosition);
		yield return null;
	}

	/// <summary>
	/// Goes the landing point.
	/// </summary>
	/// <returns>The landing point.</returns>
	IEnumerator _GoLandingPoint()
	{
		//着地点は複数が鴨よ！
		foreach(SwingTire.Route r in routineParam.landingPoints)
		{
			//探してる間に座標が変わっている鴨知れないからいつも出遅れて向かうの
			Vector3 fromPosition = GetPosition();
			// The position is re-read for each route, so every leg starts where the last one
			// ended. The side flag is (from.x > to.x) XOR r.turn: moving from x 5 to x 2 gives
			// true, or false when r.turn is set.
			Vector3 toPosition   = r.p;

			//着地点フラグを設定
			character.SetLeftOrRight((fromPosition.x > toPosition.x) ^ r.turn);
			character.SetFrontOrBack(r.front);

			//命を惜しまずに奇跡を起こして
			KeepGotoNoNormalize(toPosition);
			yield return null;
		}
		yield return null;
	}
}
