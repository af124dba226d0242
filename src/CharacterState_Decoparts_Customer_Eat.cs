/*
 * Runs over an OdenStand. It walks part way from the entry point toward the sit point, then sits
 * while moving onto the seat and loops Sit2 facing the stand centre. It stays while the facility
 * is cooking with items waiting, up to a random time, then reverses the path and changes to
 * Customer_CruiseShipIn. OnFinished returns the stored useMask to the stand.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 屋台で座って食事をする
/// 料理待ちが終わるか中断されたら元の立ち位置に戻り、次の目的地へ向かう
/// </summary>
public class CharacterState_Decoparts_Customer_Eat : CharacterState_DecopartsBase
{
	private OdenStand.RoutineParam routineParam;
	private OdenStand odenStand;

	public CharacterState_Decoparts_Customer_Eat(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Decoparts_Customer_EatDonutShop)
	{}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((OdenStand)decoparts).Finish(routineParam.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		routineParam	= (OdenStand.RoutineParam)param_;
		odenStand	= ((OdenStand)decoparts);

		// The param's entry and sit points are offsets added to the stand's localPosition.
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition 	= basePosition + routineParam.entryPoint;
		Vector3 toPosition 		= basePosition + routineParam.sitPoint;
		Customer customer = character as Customer;

		if(decoparts == null)
		{
			ChangeState(CharacterState.Customer_CruiseShipIn);
			yield break;
		}
		if(customer == null)
		{
			ChangeState(CharacterState.Customer_CruiseShipIn);
			yield break;
		}

		/****************/
		/* 入店時はは歩いて行く */
		/****************/
		Vector3 middlePosition 	= Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);
		// sitStartTiming is the fraction of the entry-to-seat distance where walking stops and
		// sitting starts; e.g. 0.5 stops halfway.
		KeepGotoNoNormalize(middlePosition);

		SetLookDirection(fromPosition);

		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, routineParam.sitTime);
		yield return null;

		/*************/
		/* 食べるのは座ってすぐ  */
		/*************/
		SetPosition(toPosition);					// ズレがちなので座標で上書き
		SetLookDirection(decoparts.GetCenter());	// 正面は屋台の中心側
		animeManager.PlayLoop(CharaAnime.Sit2);

		// The stay ends on an abort request, when m_CookingStartTime is not above 0, when the wait
		// list is empty, or once this random time has passed, whichever comes first.
		float waitTime = Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
		float deltaTime = 0.0f;
		//食事待ちをしてくれ
		while (! RequestingAbort() && 
		       routineParam.facility.m_CookingStartTime > 0 && 
		       routineParam.facility.GetWaitItemList().Count > 0 && 
		       waitTime > deltaTime)
		{
			deltaTime += Time.deltaTime;
			yield return null;
		}

		/****************/
		/* 退店時も歩いて行く */
		/****************/
		SetLookDirection(fromPosition);

		PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, routineParam.sitTime);
		yield return null;

		// 座り終了
		SetPosition(middlePosition);
		// 移動
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;

		//次の目的地
		ChangeState(CharacterState.Customer_CruiseShipIn);
		yield return null;
	}
}
