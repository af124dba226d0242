/*
 * Seats a customer at the crepe shop, keeps them seated while the facility is cooking for them,
 * then sends them back to the entry point. Sitting down and standing up happen between the sit
 * point and a point sitStartTiming of the way from entry to sit point.
 */
using UnityEngine;
using System.Collections;

// 座り姿勢状態クラス
public class CharacterState_Decoparts_CrepeShop : CharacterState_DecopartsBase
{
	CrepeShop.RoutineParam			routineParam;
	CrepeShop						crepeShop;

	// 取得直後に呼ばれます。
	public CharacterState_Decoparts_CrepeShop( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
	: base ( chara, anime, CharacterState.Decoparts_CrepeShop )
	{
	}

	// StateDataBufにデータのコピーが行われる直前に呼ばれます。
	public override void OnFinished()
	{
		base.OnFinished();
		if ( decoparts != null && routineParam != null ) {
			((CrepeShop)decoparts).Finish( routineParam.useMask );
		}
	}

	// ルーチン
	protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed )
	{
		routineParam			= (CrepeShop.RoutineParam)param_;
		crepeShop				= (CrepeShop)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.sitPoint;
		// For example, sitStartTiming 0.25 puts the middle point a quarter of the way from the
		// entry point to the sit point.
		Vector3 middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.sitStartTiming );

		// 指定の座標に向かって移動
		KeepGotoNoNormalize( middlePosition );
		yield return null;

		// 座るときのアニメーションのため、向きを変えておく
		SetLookDirection( fromPosition );
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, toPosition, routineParam.sitTime );
		yield return null;

		// アニメーションの終了位置へ補正しておく
		SetPosition( toPosition );

		SetLookDirection( decoparts.GetCenter() );

		animeManager.PlayLoop( CharaAnime.Sit2, false );

		// 引数で指定された時間待機する
		float		t				= UnityEngine.Random.Range( routineParam.minActionTime, routineParam.maxActionTime );
		float		deltaTime		= 0.0f;
		// The seat is kept for a random time between the min and max action time. It ends early on
		// an abort, when the cooking start time is not above zero, or when the wait list is empty.
		while ( RequestingAbort() == false &&
				routineParam.facility.m_CookingStartTime > 0 &&
				routineParam.facility.GetWaitItemList().Count > 0 &&
				t > deltaTime ) {
			deltaTime += Time.deltaTime;
			yield return null;
		}

		// 立ち上がる時のアニメーションのため、向きを変えておく
		SetLookDirection( fromPosition );
		PlayAnimeAndMoveAsync( CharaAnime.Situp2, middlePosition, routineParam.sitTime );
		yield return null;

		// アニメーションの終了位置へ補正しておく
		SetPosition( middlePosition );

		// 入場地点に向かって移動
		GotoWalkLinerNoNormalize( fromPosition );
		yield return null;
	}
}
