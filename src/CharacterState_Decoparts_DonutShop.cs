/*
 * Moves a character to a point just short of a DonutShop seat, sits it down, and keeps it seated
 * while the shop's facility is cooking and has waiting items. It then stands the character up and
 * walks it back to the entry. OnFinished calls Finish on the shop with the routine's mask after
 * the base cleanup.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キャラ状態：デコレーション用 DonutShop
/// </summary>
public class CharacterState_Decoparts_DonutShop : CharacterState_DecopartsBase
{
	private DonutShop.RoutineParam routineParam = null;
	private DonutShop donutShop = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_DonutShop (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.Decoparts_DonutShop)
	{
	}

	/// <summary>
	/// 終了した時に呼ばれる
	/// </summary>
	public override void OnFinished ()
	{
		base.OnFinished ();

		// routineParam is set only once DecopartsRoutine has run; before that, Finish is skipped.
		if (decoparts != null && routineParam != null) {
			((DonutShop)decoparts).Finish (routineParam.useMask);
		}
	}

	/// <summary>
	/// DecopartsRoutine
	/// </summary>
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		routineParam = (DonutShop.RoutineParam)param_;
		donutShop = (DonutShop)decoparts;

		// ---------------------------------------
		Vector3 basePosition = decoparts.transform.localPosition;

		Vector3 fromPosition = basePosition + routineParam.entryPoint;		// 開始座標
		Vector3 toPosition = basePosition + routineParam.sitPoint;			// いすに移動する先の座標
		// sitStartTiming is the fraction of the entry-to-seat segment where sitting begins; 0.5
		// gives the midpoint, and Vector3.Lerp clamps values outside 0 to 1.
		Vector3 middlePosition = Vector3.Lerp (fromPosition, toPosition, routineParam.sitStartTiming);		// いすの手前の座標


		// 座標を移動
		KeepGotoNoNormalize (middlePosition);
		yield return null;

		// 開始座標の方向を向く
		SetLookDirection (fromPosition);

		// 椅子に座る
		PlayAnimeAndMoveAsync (CharaAnime.Sitdown2, toPosition, routineParam.sitTime);
		yield return null;
		// Places the character exactly on the seat after the animated move step.
		SetPosition (toPosition);

		// ドーナツショップの方向を見つめる
		SetLookDirection (decoparts.GetCenter ());
		animeManager.PlayLoop (CharaAnime.Sit2);

		// 座ってる間待つ
		float t = Random.Range (routineParam.minActionTime, routineParam.maxActionTime);
		float sittingTime = 0f;
		// The character leaves as soon as an abort is requested, the cooking start time is not
		// positive, the wait list is empty, or the random time t has passed; an empty wait list
		// ends the wait on the first check.
		while (! RequestingAbort () && (routineParam.facility.m_CookingStartTime > 0 && 0 < routineParam.facility.GetWaitItemList ().Count && sittingTime < t)) {
			sittingTime += Time.deltaTime;
			yield return null;
		}

		// 開始座標の方向を向く
		SetLookDirection (fromPosition);

		// 椅子から立ち上がる
		PlayAnimeAndMoveAsync (CharaAnime.Situp2, middlePosition, routineParam.sitTime);
		yield return null;
		SetPosition (middlePosition);

		// 座標を移動
		GotoWalkLinerNoNormalize (fromPosition);
		yield return null;
	}
}
