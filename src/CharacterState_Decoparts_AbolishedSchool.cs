/*
 * Drives a character through the school decoration: in through the door, up to a window to perform
 * an action while the building plays window and ghost animations, then back out and away. All
 * route points come from the RoutineParam as offsets from the decoration's local position.
 * routineParam is kept in a field so that OnFinished can finish the building's point.
 * OnDecopartsMoving uses it to place an interrupted character at the entry point.
 */
using System;
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_AbolishedSchool : CharacterState_DecopartsBase
{
	AbolishedSchool.RoutineParam routineParam = null;
	Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_AbolishedSchool(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AbolishedSchool)
	{
		
	}
	
	public override void OnFinished()
	{
		base.OnFinished();

		// Only a routine that got as far as reading its parameter finishes its point; the base
		// call has already stamped the next-use time.
		if(decoparts != null && routineParam != null)
		{
			((AbolishedSchool)decoparts).Finish(routineParam.pointIndex);
		}

		RestoreShadow();
	}

	override protected IEnumerator OnDecopartsMoving()
	{
		// The object moved, so the character is put back at the entry point relative to the
		// object's new position.
		if(decoparts != null && routineParam != null)
		{
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}

		if(decoparts != null)
		{
			// Scale and rotation are reset before Finish; the base handler then normalizes
			// position and quits.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

			((AbolishedSchool)decoparts).Finish();
		}

		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	override protected IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (AbolishedSchool.RoutineParam)param_;
		AbolishedSchool AbolishedSchool = (AbolishedSchool)decoparts;

		defaultPosition = GetPosition();
		
		// Offsets become positions once, from the local position at the start.
		System.Collections.Generic.List<Vector3> inPositions = new System.Collections.Generic.List<Vector3>();
		foreach(Vector3 pos in routineParam.inPoints)
		{
			inPositions.Add( decoparts.transform.localPosition + pos );
		}

		System.Collections.Generic.List<Vector3> outPositions = new System.Collections.Generic.List<Vector3>();
		foreach(Vector3 pos in routineParam.outPoints)
		{
			outPositions.Add( decoparts.transform.localPosition + pos );
		}

		Vector3 actionWaitPosition = decoparts.transform.localPosition + routineParam.actionWaitPoint;
		Vector3 actionPosition = decoparts.transform.localPosition + routineParam.actionPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

		AbolishedSchool.OpenDoor();
		
		foreach(Vector3 position in inPositions)
		{
			GotoRunningLinerNoNormalize(position, false, 1f, false);
			yield return null;
		}

		AbolishedSchool.CloseDoor();
		yield return null;
		
		PlayLoop(CharaAnime.Wait);
		
		float t_time = 0f;
		while( t_time < 1f )
		{
			t_time += Time.deltaTime;
			yield return null;
		}

		// The character jumps straight to the wait point instead of walking there.
		SetPosition(actionWaitPosition);
		SetLookDirection(actionPosition);
		
		t_time = 0f;
		while( t_time < 0.5f )
		{
			t_time += Time.deltaTime;
			yield return null;
		}

		GotoRunningLinerNoNormalize(actionPosition, false, 1f, false);
		AbolishedSchool.OpenWindow();
		yield return null;

		AbolishedSchool.PlayWindowAnimation(routineParam.pointIndex);
		PlayLoop(routineParam.anime);
	
		yield return new WaitForSeconds(1.0f);
		
		AbolishedSchool.PlayGhostAnimation(routineParam.pointIndex);

		SetDirection(false);
		character.SetFront();
		
		// Turn branch: 3 s of Wait, the Turn anime 4 to 7 times (the integer Range excludes 8),
		// then 3 s of Wait again.
		if(routineParam.anime.Equals(CharaAnime.Turn))
		{
			float actionTime = 3.0f;
			
			PlayLoop(CharaAnime.Wait);
			float t_wait = 0f;
			while( actionTime > t_wait )
			{
				t_wait += Time.deltaTime;
				yield return null;
			}
			
			int loop = UnityEngine.Random.Range(4, 8);
			PlayAnimeAsync(routineParam.anime, loop);
			yield return null;

			actionTime = 3.0f;
			
			PlayLoop(CharaAnime.Wait);
			t_wait = 0f;
			while( actionTime > t_wait )
			{
				t_wait += Time.deltaTime;
				yield return null;
			}

			yield return null;
		}
		else
		{
			// Other animes run for a random time between the parameter's minimum and maximum while
			// the character looks around.
			float actionTime = UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
			PlayLoop(routineParam.anime);
			yield return null;
			
			LookAround(actionTime);
			yield return null;
		}

		SetLookDirection(actionWaitPosition);
		
		GotoRunningLinerNoNormalize(actionWaitPosition, false, 1f, false);
		yield return null;
		
		AbolishedSchool.CloseWindow();
		yield return null;
				
		AbolishedSchool.OpenDoor();
		yield return null;
		
		PlayLoop(CharaAnime.Wait);
		// Needs at least one out point: the first is a jump target, and the rest are run to in
		// order.
		SetPosition(outPositions[0]);

		t_time = 0f;
		while( t_time < 1f )
		{
			t_time += Time.deltaTime;
			yield return null;
		}
		
		for(int i=1; i<outPositions.Count; i++)
		{
			SetLookDirection(outPositions[i]);
			GotoRunningLinerNoNormalize(outPositions[i], false, 1f, false);
			yield return null;
		}

		AbolishedSchool.CloseDoor();
		yield return null;

		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition, false, 1f, false);
		yield return null;

		// Values 0 and 1 (half the time) play FarmCare, 2 plays Tumble then Surprise, and 3 plays
		// nothing.
		switch(UnityEngine.Random.Range(0, 4)){
		case 0:
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
			break;
		}

		// The routine ends by escaping away from the object's center.
		Escape(decoparts.GetCenter(), 3);
		yield return null;
	}
}
