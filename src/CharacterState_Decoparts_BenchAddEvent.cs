/*
 * Runs the same walk, sit-or-dive and stand-up sequence as the bench state, but fires sound events
 * at four points. ON_STATE_CHANGE fires before walking, ON_SIT_START on arrival, ON_SIT once
 * seated and ON_STAND before getting up. ExecuteEvent turns each event into sounds taken from
 * m_param.actionEventList. The seated wait and the stand-up are shared by both action types, and
 * any other type goes straight to ON_SIT at actionPoint.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using nyanya;

/// <summary>
/// ベンチ
/// </summary>
public class CharacterState_Decoparts_BenchAddEvent : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_BenchAddEvent(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BenchAddEvent) { }

	public override void OnFinished()
	{
		base.OnFinished();

		if ( decoparts != null && m_param != null )
			((BenchAddEvent)decoparts).Finish( m_param.useFlag );
	}
	BenchAddEvent.RoutineParam m_param;

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_param = (BenchAddEvent.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		BenchAddEvent bench = decoparts.GetComponent<BenchAddEvent>();
		Vector3 fromPosition = basePosition + m_param.entryPoint;
		Vector3 toPosition = basePosition + m_param.actionPoint;
		// actionStartTiming sets how far along the entry-to-action line the action starts; for
		// example, 0.5 is halfway.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, m_param.actionStartTiming);

		this.ExecuteEvent( BenchAddEvent.ActionEvent.ON_STATE_CHANGE );

		KeepGotoNoNormalize(middlePosition);
		yield return null;

		this.ExecuteEvent( BenchAddEvent.ActionEvent.ON_SIT_START );

		if (m_param.actionType == BenchAddEvent.ActionType.Sit)
		{
			// Facing is LEFT_BACK when actionPoint has the larger x, and RIGHT_BACK otherwise.
			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.LEFT_BACK : Character.DIRECTION.RIGHT_BACK;
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown);

			float t = 0.0f;
			float time = m_param.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}

			animeManager.PlayLoop(CharaAnime.Sit);
		}
		else if (m_param.actionType == BenchAddEvent.ActionType.Dive)
		{
			SetLookDirection(toPosition);
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * m_param.diveJumpHeight, toPosition);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			animeManager.Play(CharaAnime.Jump2);

			float t = 0.0f;
			float time = m_param.actionTime;

			bool switchAnime = false;
			while (t < time)
			{
				t += Time.deltaTime;
				float value = Mathf.Clamp01(t / time);

				//ベンチにぶつかったら
				if (!switchAnime && value > m_param.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}
				SetPosition(bezier.GetPointAtTime(value));
				yield return null;
			}

			if (bench != null)
				bench.EmmitDustParticle();

			// After a dive, the stand-up slide ends at entryPoint plus diveLandingOffset.
			middlePosition = fromPosition + m_param.diveLandingOffset;
		}


		this.ExecuteEvent( BenchAddEvent.ActionEvent.ON_SIT );

		// Snaps to actionPoint, which also covers the last Lerp frame and any action type not
		// handled above.
		SetPosition(toPosition);

		// Stay seated for a random time between minSitTime and maxSitTime, cut short by an abort
		// request.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_param.minSitTime, m_param.maxSitTime));
		yield return null;

		SetLookDirectionLR(fromPosition, false);

		this.ExecuteEvent( BenchAddEvent.ActionEvent.ON_STAND );

		animeManager.Play(CharaAnime.Situp);

		float timer = 0.0f;
		float sit_time = m_param.situpTime;
		while (timer < sit_time)
		{
			timer += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, timer / sit_time));
			yield return null;
		}

		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}

	/// <summary>
	/// イベント発火
	/// </summary>
	void ExecuteEvent( BenchAddEvent.ActionEvent _type )
	{
		// Every entry whose onType matches fires, so several entries for one event each play a
		// sound.
		var eventDatas = m_param.actionEventList.Where( d => d.onType == _type );

		foreach ( var data in eventDatas )
		{
			// Entries with an empty seList are skipped; otherwise Random.Range with int bounds
			// picks an index from 0 to Count - 1.
			if ( 1 > data.seList.Count ) continue;

			int value = UnityEngine.Random.Range( 0, data.seList.Count );

			EL_Singleton<SoundManager>.GetInstance().Play( data.seList[ value ], -1 ); 
		}
	}
}
