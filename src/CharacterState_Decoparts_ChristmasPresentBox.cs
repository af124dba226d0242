/*
 * Drives a character through a present-box decoration: it jumps in, then either sleeps inside or
 * hides under the closed lid and is thrown up by it, then jumps out and walks off.
 * DecopartsRoutine stores the start position and the parent Animation in fields so the two
 * interrupt paths can use them. OnFinished stops that animation, walks back to the start and
 * restores the shadow. OnDecopartsMoving does the same clean-up without walking back, and also
 * clears playing and calls Finish on the box. The routine sets playing while the character is
 * inside and clears it before leaving.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ChristmasPresentBox : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set from the routine parameter in DecopartsRoutine and null until then, which is why both
	/// interrupt paths check it before calling Stop.
	/// </summary>
	private Animation parentAnimation;

	/// <summary>
	/// Character position captured when the routine starts; OnFinished walks back here. It stays
	/// Vector3.zero if the routine never ran.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	private void Log()
	{
		Debug.Log("animation:" + parentAnimation.GetComponent<Animation>());
	}

	public CharacterState_Decoparts_ChristmasPresentBox(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ChristmasPresentBox)
	{
	}

	public override void OnFinished()
	{
		if (parentAnimation != null)
		{
			parentAnimation.Stop();
		}
		base.GotoWalkLiner(defaultPosition, null);
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (parentAnimation != null)
		{
			parentAnimation.Stop();
		}
		// The base moving coroutine runs first. The lines after it then reset playing and the
		// shadow, which the jump branch turns off while it runs.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		playing = false;
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null)
		{
			((ChristmasPresentBox)decoparts).Finish();
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		ChristmasPresentBox.RoutineParam routineParam = (ChristmasPresentBox.RoutineParam)param_;
		defaultPosition = GetPosition();
		// Jump, sleep and exit points are offsets from the box's local position, so they follow
		// the box wherever it is placed.
		Vector3 jumpPosition = decoparts.transform.localPosition + routineParam.jumpPoint;
		Vector3 sleepPosition = decoparts.transform.localPosition + routineParam.sleepPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		Animation pumpkinBox_LidAnimation = routineParam.pumpkinBox_LidAnimation;
		parentAnimation = routineParam.parentAnimation;
		Log();
		float sleepMinTime = routineParam.sleepingMinTime;
		float sleepMaxTime = routineParam.sleepingMaxTime;
		float closeMinTime = routineParam.closeMinTime;
		float closeMaxTime = routineParam.closeMaxTime;
		int sleepCloseLibRate = routineParam.sleepLibCloseRate;
		int jumpRate = routineParam.jumpRate;
		playing = true;
		UpdateCharacterDivision(true);
		pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");
		yield return null;
		SetDirection(true);
		character.SetBack();
		PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		// Random.Range with int bounds returns 0..99. With jumpRate 30, values 31..99 (69 of 100)
		// take the sleep branch and values 0..30 (31 of 100) take the jump-out branch.
		int j_rate = Random.Range(0, 100);
		if (j_rate > jumpRate)
		{
			SetPosition(sleepPosition);
			SetDirection(false);
			character.SetFront();
			animeManager.Play(CharaAnime.SleepBegin, null, false);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			float sleep_time = Random.Range(closeMinTime, closeMaxTime);
			float sleep_deltatime = 0f;
			animeManager.PlayLoop(CharaAnime.Sleeping, false);
			// s_rate is 0..99, so a sleepLibCloseRate of 40 closes the lid over the sleeper in 40
			// of 100 runs. A rate of 0 never closes it and 100 always does.
			int s_rate = Random.Range(0, 100);
			if (s_rate < sleepCloseLibRate)
			{
				pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");
				parentAnimation.Play("HalloweenPumpkinBoxAnimation");
				float close_time = Random.Range(sleepMinTime, sleepMaxTime);
				float close_deltatime = 0f;
				while (close_deltatime < close_time)
				{
					close_deltatime += Time.deltaTime;
					yield return null;
				}
				parentAnimation.Stop();
				pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");
				if (pumpkinBox_LidAnimation.isPlaying)
				{
					yield return null;
				}
			}
			// sleep_deltatime only counts up here, after the lid sequence above, so any closed-lid
			// time is added on top of sleep_time rather than included in it.
			while (sleep_deltatime < sleep_time)
			{
				sleep_deltatime += Time.deltaTime;
				yield return null;
			}
			animeManager.Play(CharaAnime.SleepEnd, null, false);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			yield return null;
		}
		else
		{
			// Crouches until the close clip ends, then waits a random 3 to 6 seconds before the
			// lid's jump clip.
			animeManager.PlayLoop(CharaAnime.Crouch, false);
			pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");
			while (pumpkinBox_LidAnimation.IsPlaying(pumpkinBox_LidAnimation.name + "_close"))
			{
				yield return null;
			}
			float mozomozotime = Random.Range(3f, 6f);
			float mozomozodeltatime = 0f;
			while (mozomozodeltatime < mozomozotime)
			{
				mozomozodeltatime += Time.deltaTime;
				yield return null;
			}
			animeManager.SetActiveShadow(false);
			pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_jump");
			SetDirection(false);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump2, null, false);
			Vector3 charaPosition = character.transform.localPosition;
			float nyankodefaultpos = charaPosition.y;
			float time_j = 0f;
			while (pumpkinBox_LidAnimation.IsPlaying(pumpkinBox_LidAnimation.name + "_jump"))
			{
				time_j += Time.deltaTime;
				Vector3 lidPosition = pumpkinBox_LidAnimation.transform.position;
				// Keeps the character 3.5 units below the lid, never lower than its start height
				// and never above the lid. Example: start y 1 with the lid at 6 gives 2.5; with
				// the lid at 4 it gives 0.5, which is clamped to 1.
				float y = lidPosition.y - 3.5f;
				y = Mathf.Clamp(y, nyankodefaultpos, pumpkinBox_LidAnimation.transform.position.y);
				Vector3 currentPosition = character.transform.localPosition;
				Vector3 pos = new Vector3(currentPosition.x, y, character.transform.localPosition.z);
				SetPosition(pos);
				Debug.Log("time_j:" + time_j);
				// At the start the lid is low, so y already equals the start height. The 1-second
				// check stops that from snapping the character back into the box at once; it only
				// snaps once the lid has come back down.
				if (y == nyankodefaultpos && time_j > 1f)
				{
					SetPosition(jumpPosition);
					animeManager.PlayLoop(CharaAnime.Crouch, false);
				}
				yield return null;
			}
			float yointime = Random.Range(2f, 4f);
			float yoindeltatime = 0f;
			while (yoindeltatime < yointime)
			{
				yoindeltatime += Time.deltaTime;
				yield return null;
			}
			// This repeats the snap and crouch for the case where the jump clip ended before the
			// condition above held.
			SetPosition(jumpPosition);
			animeManager.PlayLoop(CharaAnime.Crouch, false);
			pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");
			while (pumpkinBox_LidAnimation.isPlaying)
			{
				yield return null;
			}
			yield return null;
		}
		yield return null;
		SetDirection(false);
		character.SetFront();
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		// The lid closes after the exit jump. Finish is then called on the box, and the character
		// walks on from the exit point.
		pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");
		playing = false;
		if (decoparts != null)
		{
			((ChristmasPresentBox)decoparts).Finish();
		}
		GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;
	}

	/// <summary>
	/// Entering sets back-facing, right when objManager.HasTurned and left otherwise; leaving sets
	/// front-facing with the sides swapped.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
	}
}
