/*
 * Runs a character along a clock-tower decoration's route points. For a top spot it jumps up to an
 * action point, performs a random pose and jumps down to a landing point. For any other spot it
 * waits behind an opened door for a while and runs the route back. The routine stores its
 * parameter in a field so OnFinished and OnDecopartsMoving can pass its useFlag to Finish.
 * OnFinished also puts the door objects back to closed for non-top spots. Both skip this when the
 * parameter has not been stored yet.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CinderellaClockTower : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine runs.
	/// </summary>
	private CinderellaClockTower.RoutineParam routineParam;

	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_CinderellaClockTower(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_CinderellaClockTower)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((CinderellaClockTower)decoparts).Finish(routineParam.useFlag);
			if (!routineParam.isTop)
			{
				routineParam.doorClose.SetActive(true);
				routineParam.doorOpen.SetActive(false);
			}
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		playing = false;
		if (decoparts != null && routineParam != null)
		{
			((CinderellaClockTower)decoparts).Finish(routineParam.useFlag);
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (CinderellaClockTower.RoutineParam)param_;
		defaultPosition = GetPosition();
		// Route offsets become positions relative to the tower. The array must hold at least one
		// point, since both branches read its last entry.
		Vector3[] routes = new Vector3[routineParam.routes.Length];
		for (int i = 0; i < routineParam.routes.Length; i++)
		{
			routes[i] = decoparts.transform.localPosition + routineParam.routes[i];
		}
		Vector3 actionPosition = decoparts.transform.localPosition + routineParam.actionPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		Vector3 landingPosition = decoparts.transform.localPosition + routineParam.landingPoint;
		foreach (Vector3 route in routes)
		{
			GotoRunningLinerNoNormalize(route, false, 1f, false);
			yield return null;
		}
		if (routineParam.isTop)
		{
			// The jump starts from the last route point and arcs to the action point, 3 units
			// along Character.JumpVector above their midpoint.
			Vector3 jumpStartPoint = routes[routes.Length - 1];
			Bezier2 bezier = new Bezier2(jumpStartPoint, (jumpStartPoint + actionPosition) * 0.5f + Character.JumpVector * 3f, actionPosition);
			SetDirection(true);
			character.SetBack();
			animeManager.Play(CharaAnime.Jump1, null, false);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			SetDirection(true);
			character.SetBack();
			animeManager.SetActiveShadow(false);
			animeManager.Play(CharaAnime.Jump2, null, false);
			// While the clip plays, position follows the curve by elapsed time over the Jump2 clip
			// length. Clamping holds it at the end if the clip runs longer, and the SetPosition
			// after the loop lands it exactly.
			float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			float t = 0f;
			while (animeManager.IsPlaying())
			{
				float a = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(a));
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1f));
			SetDirection(true);
			character.SetBack();
			animeManager.Play(CharaAnime.Jump3, null, false);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			SetDirection(true);
			character.SetFront();
			// The int range gives 0..3: 0 wait, 1 turn and 2 sing each loop for actionTime. Case 3
			// falls to default, which holds SigPose for a third of actionTime between two
			// SigPoseReserve plays. Example: actionTime 6 holds the pose for 2 seconds.
			int animNum = Random.Range(0, 4);
			float actionTime = Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
			switch (animNum)
			{
			case 0:
				animeManager.PlayLoop(CharaAnime.Wait, false);
				WaitForSecondWithRequestingAbort(actionTime);
				yield return null;
				break;
			case 1:
				animeManager.PlayLoop(CharaAnime.Turn, false);
				WaitForSecondWithRequestingAbort(actionTime);
				yield return null;
				break;
			case 2:
				animeManager.PlayLoop(CharaAnime.Sing, false);
				WaitForSecondWithRequestingAbort(actionTime);
				yield return null;
				break;
			default:
				PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
				yield return null;
				animeManager.PlayLoop(CharaAnime.SigPose, false);
				WaitForSecondWithRequestingAbort(actionTime / 3f);
				yield return null;
				PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
				yield return null;
				break;
			}
			SetPosition(actionPosition);
			SetPosition(actionPosition);
			// The descent arc rises higher (4 units) and ends at the landing point.
			bezier = new Bezier2(actionPosition, (actionPosition + landingPosition) * 0.5f + Character.JumpVector * 4f, landingPosition);
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump1, null, false);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump2, null, false);
			time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			t = 0f;
			while (animeManager.IsPlaying())
			{
				float a = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(a));
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1f));
			SetDirection(true);
			character.SetFront();
			animeManager.SetActiveShadow(true);
			animeManager.Play(CharaAnime.Jump3, null, false);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
		}
		else
		{
			SetPosition(actionPosition);
			SetDirection(true);
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Wait, null, false);
			// Swapping which door object is active shows the door open while the character waits;
			// OnFinished swaps them back if this is cut short.
			routineParam.doorClose.SetActive(false);
			routineParam.doorOpen.SetActive(true);
			animeManager.SetActiveShadow(false);
			float time_sit = Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
			float t_sit = 0f;
			while (time_sit > t_sit)
			{
				t_sit += Time.deltaTime;
				yield return null;
			}
			routineParam.doorClose.SetActive(true);
			routineParam.doorOpen.SetActive(false);
			animeManager.SetActiveShadow(true);
			// Runs the route in reverse from the last point, then to the exit. With routes A, B, C
			// it goes C, B, A, exit.
			SetPosition(routes[routes.Length - 1]);
			for (int i = routes.Length - 2; i >= 0; i--)
			{
				GotoRunningLinerNoNormalize(routes[i], false, 1f, false);
				yield return null;
			}
			GotoRunningLinerNoNormalize(exitPosition, false, 1f, false);
			yield return null;
		}
		// Both branches end by walking on from the exit point; the top branch walks there from the
		// landing point.
		GotoWalkLinerNoNormalize(exitPosition, null, 1f);
	}
}
