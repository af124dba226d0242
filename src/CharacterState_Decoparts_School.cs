/*
 * Takes a character into a school building and out again. It runs through the inPoints, waits,
 * steps to the action point at the opened window and plays the routine's animation. It then leaves
 * through the outPoints and the exit point, opening and closing the door and window on the way.
 * All points are offsets from the school's local position. OnFinished returns pointIndex to the
 * school, and OnDecopartsMoving puts the character back at the entry point and resets the school
 * before the base moving routine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_School : CharacterState_DecopartsBase
{
	private School.RoutineParam routineParam;

	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_School(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_School)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((School)decoparts).Finish(routineParam.pointIndex);
		}
		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null && routineParam != null)
		{
			// Puts the character back at the entry point rather than leaving it at an inner point
			// when the school is moved.
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			// Resets the school's scale and rotation and calls the parameterless Finish before the
			// base moving routine is started.
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((School)decoparts).Finish();
		}
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (School.RoutineParam)param_;
		School school = (School)decoparts;
		defaultPosition = GetPosition();
		List<Vector3> inPositions = new List<Vector3>();
		foreach (Vector3 pos in routineParam.inPoints)
		{
			inPositions.Add(decoparts.transform.localPosition + pos);
		}
		List<Vector3> outPositions = new List<Vector3>();
		foreach (Vector3 pos2 in routineParam.outPoints)
		{
			outPositions.Add(decoparts.transform.localPosition + pos2);
		}
		Vector3 actionWaitPosition = decoparts.transform.localPosition + routineParam.actionWaitPoint;
		Vector3 actionPosition = decoparts.transform.localPosition + routineParam.actionPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		school.OpenDoor();
		// Each leg is started and followed by a yield before the next one.
		foreach (Vector3 position in inPositions)
		{
			GotoRunningLinerNoNormalize(position);
			yield return null;
		}
		school.CloseDoor();
		yield return null;
		PlayLoop(CharaAnime.Wait);
		float t_time2 = 0f;
		while (t_time2 < 1f)
		{
			t_time2 += Time.deltaTime;
			yield return null;
		}
		// After a one-second wait the character is placed at the wait point, turned toward the
		// action point, and held for half a second.
		SetPosition(actionWaitPosition);
		SetLookDirection(actionPosition);
		t_time2 = 0f;
		while (t_time2 < 0.5f)
		{
			t_time2 += Time.deltaTime;
			yield return null;
		}
		GotoRunningLinerNoNormalize(actionPosition);
		school.OpenWindow();
		yield return null;
		SetDirection(false);
		character.SetFront();
		// For Turn, the character waits 3 seconds, plays Turn 4 to 7 times (Range(4,8) excludes 8)
		// and waits 3 seconds more. Any other animation loops for a random time between
		// minActionTime and maxActionTime, followed by a one-second wait.
		if (routineParam.anime.Equals(CharaAnime.Turn))
		{
			float actionTime3 = 3f;
			PlayLoop(CharaAnime.Wait);
			float t_wait2 = 0f;
			while (actionTime3 > t_wait2)
			{
				t_wait2 += Time.deltaTime;
				yield return null;
			}
			int loop = UnityEngine.Random.Range(4, 8);
			PlayAnimeAsync(routineParam.anime, loop);
			yield return null;
			actionTime3 = 3f;
			PlayLoop(CharaAnime.Wait);
			t_wait2 = 0f;
			while (actionTime3 > t_wait2)
			{
				t_wait2 += Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
		else
		{
			float actionTime = UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
			PlayLoop(routineParam.anime);
			float t_wait = 0f;
			while (actionTime > t_wait)
			{
				t_wait += Time.deltaTime;
				yield return null;
			}
			PlayLoop(CharaAnime.Wait);
			t_wait = 0f;
			while (1f > t_wait)
			{
				t_wait += Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
		SetLookDirection(actionWaitPosition);
		GotoRunningLinerNoNormalize(actionWaitPosition);
		yield return null;
		school.CloseWindow();
		yield return null;
		school.OpenDoor();
		yield return null;
		PlayLoop(CharaAnime.Wait);
		// Teleports to the first out point, so outPoints must hold at least one entry; walking
		// resumes from index 1.
		SetPosition(outPositions[0]);
		float t_time = 0f;
		while (t_time < 1f)
		{
			t_time += Time.deltaTime;
			yield return null;
		}
		for (int i = 1; i < outPositions.Count; i++)
		{
			SetLookDirection(outPositions[i]);
			GotoRunningLinerNoNormalize(outPositions[i]);
			yield return null;
		}
		school.CloseDoor();
		yield return null;
		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition);
		yield return null;
	}
}
