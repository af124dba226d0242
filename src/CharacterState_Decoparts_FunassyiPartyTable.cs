/*
 * Walks the character to a party-table decoration, slides it into a seat, and plays random seated
 * reactions round after round until a continuance roll fails or an abort is requested. It then
 * stands and walks back to the entry point. DecopartsRoutine computes the entry, sit-start and sit
 * positions from the decoration's local position plus RoutineParam offsets and stores them in
 * fields. OnFinished and OnDecopartsMoving both restore the shadow and call Finish on the table
 * with the mask and center flags, but only after the routine has set m_Param.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiPartyTable : CharacterState_DecopartsBase
{
	//-----------------------------------------------------
	/// メンバ変数

	FunassyiPartyTable.RoutineParam	m_Param;

	FunassyiPartyTable	m_Decoparts;

	Vector3	m_BasePosition = Vector3.zero;

	Vector3	m_EntryPosition = Vector3.zero;
	Vector3	m_SitPosition = Vector3.zero;
	Vector3	m_SitStartPosition = Vector3.zero;

	//-----------------------------------------------------
	/// メンバ関数
	public CharacterState_Decoparts_FunassyiPartyTable( Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base( chara, anime, CharacterState.Decoparts_FunassyiPartyTable)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();
		if (this.decoparts != null && this.m_Param != null)
		{
			var funassyiPartyTable = ((FunassyiPartyTable)(this.decoparts));
			funassyiPartyTable.Finish(m_Param.useMask, m_Param.isCenter);
		}
	}

	/// <summary>
	/// The routine hides the shadow while seated, so it is turned back on here before the table is
	/// finished and the base moving routine is returned.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();

		// 片付け始めていい場合
		if (this.decoparts != null && this.m_Param != null)
		{
			var funassyiPartyTable = ((FunassyiPartyTable)(this.decoparts));
			funassyiPartyTable.Finish(m_Param.useMask, m_Param.isCenter);
		}

		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(System.Object _param, bool resumed)
	{
		m_Param = (FunassyiPartyTable.RoutineParam)_param;

		m_BasePosition = decoparts.transform.localPosition;

		m_EntryPosition = m_BasePosition + m_Param.entryPoint;
		m_SitStartPosition = m_BasePosition + m_Param.sitStartPoint;
		m_SitPosition = m_BasePosition + m_Param.sitPoint;

		m_Decoparts = (FunassyiPartyTable)this.decoparts;

		// まずは入口から座るポジションに移動
		GotoWalkLinerNoNormalize(m_SitStartPosition);
		yield return null;

		SetDirection(false);

		// 座る位置までふわっと移動しながら座る
		RunAsyncAndBlockedResume(SitDownAnimation(m_SitStartPosition, m_SitPosition, m_Param.sitSpeedTime));
		yield return null;

		// ここまで来たら完全に座ってるので影を消す
		animeManager.SetActiveShadow(false);

		m_Decoparts.PlaySE();
		// A roll is made before every round. With continuancePercent 75, each further round
		// happens with a 75% chance; 0 never seats-and-reacts, and 100 or more repeats until an
		// abort is requested.
		while (IsContinuance(m_Param.continuancePercent))
		{
			// percent is 0..99: below 30 sits for a random time (30%), 30 to 69 shakes twice
			// (40%), and 70 to 99 shakes four times (30%).
			int percent = Random.Range(0, 100);
			
			if (percent < 30)
			{
				// 待機
				animeManager.PlayLoop(CharaAnime.Sit);
				WaitForSecondWithRequestingAbort(Random.Range(m_Param.minSittingTime, m_Param.maxSittingTime));
				yield return null;
			}
			else if (percent < 70)
			{
				// 驚く
				PlayAnimeAsync(CharaAnime.SitShake, 2);
				yield return null;
			}
			else
			{
				// 喜ぶ
				PlayAnimeAsync(CharaAnime.SitShake, 4);
				yield return null;
			}

			// Every round, whatever the reaction, ends with the sit loop and a 2-second wait that
			// an abort request can cut short.
			animeManager.PlayLoop(CharaAnime.Sit);
			WaitForSecondWithRequestingAbort(2.0f);
			yield return null;
		}

		// 帰りの座る位置にふわっと移動しながら立ち上がる
		RunAsyncAndBlockedResume(SitUpAnimation(m_SitPosition, m_SitStartPosition, m_Param.sitSpeedTime));
		yield return null;

		animeManager.SetActiveShadow(true);

		// まずは入口へ移動
		GotoWalkLinerNoNormalize(m_EntryPosition);
		yield return null;
	}

	private bool IsContinuance(int percent)
	{
		// Random.Range(0, 100) gives 0..99, so the result is true with about percent% chance and
		// only while no abort is requested.
		return (Random.Range(0, 100)<percent && !RequestingAbort());
	}

	/// 座る位置にふわっと移動しながら座る
	private IEnumerator SitDownAnimation(Vector3 fromPos, Vector3 toPos, float limit)
	{
		// Lerps from fromPos to toPos over limit seconds of frame time, then snaps to toPos so the
		// end point is exact even when limit is 0 or less.
		float now = 0.0f;

		animeManager.Play(CharaAnime.Sitdown);
		while ( now < limit)
		{
			now += Time.deltaTime;
			SetPosition( Vector3.Lerp(fromPos, toPos, now / limit));
			yield return null;
		}
		SetPosition(toPos);
	}

	/// 帰りの座る位置にふわっと移動しながら立ち上がる
	private IEnumerator SitUpAnimation(Vector3 fromPos, Vector3 toPos, float limit)
	{
		// Same interpolation as the sit-down, with the stand-up animation.
		float now = 0.0f;

		animeManager.Play(CharaAnime.Situp);
		while ( now < limit)
		{
			now += Time.deltaTime;
			SetPosition( Vector3.Lerp(fromPos, toPos, now / limit));
			yield return null;
		}
		SetPosition(toPos);
	}
}
