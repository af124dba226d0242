/*
 * Plays a gramophone visit: the routine picks sleeping, crouching or singing by a roll against the
 * part's rates, walks to that spot, starts the music, holds the pose until a fixed time passes or
 * an abort is requested, then stops the part's animation and walks back to the entry point. The
 * playing flag is set for the visit and cleared on leaving or when the part is moved, and
 * OnFinished passes the part whether an abort is requested.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_GramoPhone : CharacterState_DecopartsBase
{
	private GramoPhone gramoPhone;

	private GramoPhone.RoutineParam routineParam;

	public CharacterState_Decoparts_GramoPhone(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_GramoPhone)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((GramoPhone)decoparts).Finish(routineParam.useFlag, RequestingAbort());
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		yield return new WaitForEndOfFrame();
		playing = false;
		if (decoparts != null && routineParam != null)
		{
			((GramoPhone)decoparts).OnMoving(routineParam.useFlag);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (GramoPhone.RoutineParam)param_;
		gramoPhone = (GramoPhone)decoparts;
		Vector3 entryPoint = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 sleepPoint = decoparts.transform.localPosition + routineParam.sleepPoint;
		Vector3 crouchPoint = decoparts.transform.localPosition + routineParam.crouchPoint;
		Vector3 listenPoint = decoparts.transform.localPosition + routineParam.listenPoint;
		// Fixed listening length handed to GramoPhoneIsPlaying in every branch.
		float soundTime = 40f;
		int rate = UnityEngine.Random.Range(0, 100);
		playing = true;
		// The roll is 0 to 99, e.g. sleepRate 30 and crouchRate 20 give sleep below 30, crouch
		// from 30 to 49, singing otherwise.
		if (rate < routineParam.sleepRate)
		{
			KeepGotoNoNormalize(sleepPoint);
			yield return null;
			animeManager.Play(CharaAnime.SleepBegin, null);
			yield return null;
			ReadyToListenning();
			animeManager.PlayLoop(CharaAnime.Sleeping, false);
			yield return null;
			RunAsyncAndBlockedResume(GramoPhoneIsPlaying(soundTime));
			yield return null;
			gramoPhone.StopGramoPhoneAnimation();
			animeManager.Play(CharaAnime.SleepEnd, null);
			yield return null;
		}
		else if (rate < routineParam.sleepRate + routineParam.crouchRate)
		{
			KeepGotoNoNormalize(crouchPoint);
			yield return null;
			ReadyToListenning();
			animeManager.PlayLoop(CharaAnime.Crouch, false);
			RunAsyncAndBlockedResume(GramoPhoneIsPlaying(soundTime));
			yield return null;
			gramoPhone.StopGramoPhoneAnimation();
		}
		else
		{
			KeepGotoNoNormalize(listenPoint);
			yield return null;
			ReadyToListenning();
			animeManager.PlayLoop(CharaAnime.Sing, false);
			RunAsyncAndBlockedResume(GramoPhoneIsPlaying(soundTime));
			yield return null;
			gramoPhone.StopGramoPhoneAnimation();
		}
		playing = false;
		GotoWalkLinerNoNormalize(entryPoint, null);
		yield return null;
	}

	private void ReadyToListenning()
	{
		// Without local listening the part plays its own BGM; with it, sound effects stop, the
		// seashell effect plays and the current BGM fades out over one second.
		if (!routineParam.localListenning)
		{
			gramoPhone.PlayBGM();
			gramoPhone.PlayGramoPhoneAnimation();
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			gramoPhone.PlayGramoPhoneAnimation();
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SEASHELLGRAMOPHONE, -1);
			EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f, null);
		}
	}

	private IEnumerator GramoPhoneIsPlaying(float soundTime)
	{
		float time = 0f;
		SoundManager man = EL_Singleton<SoundManager>.GetInstance();
		while (!RequestingAbort() && time < soundTime)
		{
			time += Time.deltaTime;
			// Local listening refades any BGM that has started since, with zero duration, on every
			// frame of the wait.
			if (routineParam.localListenning && (bool)man.getCurrentBGM())
			{
				man.FadeoutBGM(0f, null);
			}
			yield return null;
		}
	}
}
