/*
 * Puts a character on a vehicle of an Easter16Parade. The character runs to the entry point and
 * then the action point, jumps to its seat, and rides until the parade reaches its FINISH state.
 * Each frame it follows the seat's position and the car's direction and animation. OnFinished
 * calls Finish with the routine's flag; OnDecopartsMoving resets the decoration's scale and
 * rotation before the base moving step.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キャラ状態：デコレーション用 Easter16Parade
/// </summary>
public class CharacterState_Decoparts_Easter16Parade : CharacterState_DecopartsBase
{
	Easter16Parade unique = null;

	private ParadeBase.RoutineParam routineParam = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_Easter16Parade (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.Decoparts_Easter16Parade)
	{
	}

	/// <summary>
	/// 終了した時に呼ばれる
	/// </summary>
	public override void OnFinished ()
	{
		RestoreShadow();
		if (decoparts != null && routineParam != null) {
			((Easter16Parade)decoparts).Finish (routineParam.useFlag);
		}

		base.OnFinished ();
	}
	protected override IEnumerator OnDecopartsMoving ()
	{
		RestoreShadow();
		if (decoparts != null) { 
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler (Vector3.zero);
		}
		RunAsyncAndBlockedResume (base.OnDecopartsMoving ());
		yield return null;
	}
	/// <summary>
	/// DecopartsRoutine
	/// </summary>
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		routineParam = (ParadeBase.RoutineParam)param_;
		unique = decoparts.GetComponent<Easter16Parade> ();
		// Entry and action points are used as given, without adding the decoration's position.
		Vector3 fromPosition = routineParam.entryPoint;
		Vector3 toPosition = routineParam.actionPoint;

		// 入場位置まで移動
		GotoRunningLinerNoNormalize (fromPosition);
		yield return null;

		// バスへ移動
		GotoRunningLinerNoNormalize (toPosition);
		yield return null;

		if (unique.IsTurned ()) {
			// Faces BackRight when the decoration is turned, otherwise Back.
			character.Direction = Character.DIRECTION.BackRight;
		} else {
			character.Direction = Character.DIRECTION.Back;
		}
		// The seat position for this character's index is fetched once as the jump target;
		// afterwards the seat is marked occupied.
		Vector3 pos = unique.UpdatePosition (character.gameObject, routineParam.index);
		PlayJumpMotionAsync (pos);
		yield return null;
		unique.SetSitDown (routineParam.index, true, character);
		PlayLoop (CharaAnime.Wait);
		yield return null;

		// 終わるまで移動し続ける
		while (!unique.IsState (ParadeBase.State.FINISH)) {
			// An abort asks the parade to finish, then leaves the loop.
			if (RequestingAbort()) {
				unique.ReqFinish();
				break;
			}

			// The position follows the seat every frame; direction and loop animation follow the
			// car only when the seat has a ride with a car.
			character.transform.localPosition = unique.UpdatePosition (character.gameObject, routineParam.index);
			var ride = unique.GetRideCar (routineParam.index);
			ParadeCarBase car = null;
			if (ride != null) {
				car = ride.car;
			}
			if (car != null) {
				character.Direction = car.GetNowDirection ();
				PlayLoop (car.GetCharaAnime ());
			}
			yield return null;
		}
		yield return null;
	}
}
