/*
 * Runs a character through an octopus-slide decoration as a small state machine. DecopartsRoutine
 * runs to entryPoint and then loops on an action type, starting from the parameter's actionType,
 * and each sub-routine writes nextType to choose the next step. CrimeRoutine follows the CRIME
 * route and leads to WAIT. WaitRoutine sinks and tilts at the start of the SLIDE route and leads
 * to SLIDE. SlideRoutine slides along that route, stands, runs to exitPoint and sets NUM to end
 * the loop.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ProdoctOctopusMain : CharacterState_DecopartsBase
{
	private ProdoctOctopusMain m_Decoparts;

	private ProdoctOctopusMain.RoutineParam routineParam;

	private ProdoctOctopusMain.RouteParam routeParam;

	private ProdoctOctopusMain.ActionType nextType = ProdoctOctopusMain.ActionType.NUM;

	/// <summary>
	/// Sink depth for WaitRoutine: 0.2 units down.
	/// </summary>
	private Vector3 offset = Vector3.up * 0.2f;

	/// <summary>
	/// Seconds for each of the two rotate-back moves at the end of SlideRoutine.
	/// </summary>
	private float standUpTime = 3f;

	/// <summary>
	/// Scales every route angle before SetRotate; for example, a route angle of 30 becomes 3.
	/// </summary>
	private float anglePer = 0.1f;

	public CharacterState_Decoparts_ProdoctOctopusMain (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProdoctOctopusMain)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if ((bool)decoparts && routineParam != null)
		{
			((ProdoctOctopusMain)decoparts).Finish(routineParam.useFlag, base.character, routineParam.index);
		}
		// Clears any tilt left by the slide before the base cleanup.
		SetRotate(0f);
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (ProdoctOctopusMain.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<ProdoctOctopusMain>();
		routeParam = routineParam.routeParam;
		GotoRunningLinerNoNormalize(routineParam.entryPoint, false, 1f, false);
		yield return null;
		ProdoctOctopusMain.ActionType type = routineParam.actionType;
		// Trace starting from CRIME: CRIME, WAIT, SLIDE, then NUM, and the loop exits. A value
		// outside the three cases matches no case and picks up nextType, which is still NUM, so
		// the loop ends after one pass.
		while (type != ProdoctOctopusMain.ActionType.NUM)
		{
			switch (type)
			{
			case ProdoctOctopusMain.ActionType.CRIME:
				RunAsyncAndBlockedResume(CrimeRoutine(routineParam, resumed), null, null);
				yield return null;
				break;
			case ProdoctOctopusMain.ActionType.WAIT:
				RunAsyncAndBlockedResume(WaitRoutine(routineParam, resumed), null, null);
				yield return null;
				break;
			case ProdoctOctopusMain.ActionType.SLIDE:
				RunAsyncAndBlockedResume(SlideRoutine(routineParam, resumed), null, null);
				yield return null;
				break;
			}
			type = nextType;
		}
	}

	private IEnumerator CrimeRoutine(ProdoctOctopusMain.RoutineParam param, bool resumed)
	{
		routeParam = m_Decoparts.GetRouteParam(ProdoctOctopusMain.ActionType.CRIME);
		GotoRunningLinerNoNormalize(TransformPoint(routeParam.path), true, 1f, false);
		yield return null;
		nextType = ProdoctOctopusMain.ActionType.WAIT;
	}

	private IEnumerator WaitRoutine(ProdoctOctopusMain.RoutineParam param, bool resumed)
	{
		routeParam = m_Decoparts.GetRouteParam(ProdoctOctopusMain.ActionType.SLIDE);
		float total = 0.5f;
		float totalTime = 0f;
		Vector3 pos = TransformPoint(routeParam.path[0]);
		GotoRunningLinerNoNormalize(pos, true, 1f, false);
		yield return null;
		animeManager.SetActiveShadow(false);
		animeManager.Play(CharaAnime.Sitdown, null, false);
		// Over 0.5 s the position lerps from path[0] down by offset, and the angle grows from 0 to
		// angle[0], negated when the deco is turned. Clamping totalTime makes the last frame land
		// exactly on both end values.
		while (total > totalTime)
		{
			totalTime += Time.deltaTime;
			if (totalTime >= total)
			{
				totalTime = total;
			}
			Vector3 vec = Vector3.Lerp(pos, pos - offset, totalTime / total);
			float angle = 0f;
			angle = ((!decoparts.IsTurned()) ? (routeParam.angle[0] * (totalTime / total)) : ((0f - routeParam.angle[0]) * (totalTime / total)));
			SetPosition(vec);
			SetRotate(angle * anglePer);
			yield return null;
		}
		PlayLoop(CharaAnime.Sit);
		nextType = ProdoctOctopusMain.ActionType.SLIDE;
	}

	private IEnumerator SlideRoutine(ProdoctOctopusMain.RoutineParam param, bool resumed)
	{
		routeParam = m_Decoparts.GetRouteParam(ProdoctOctopusMain.ActionType.SLIDE);
		int index = 1;
		float total = 0.2f;
		float totalTime = 0f;
		// Each segment from path[index-1] to path[index] lasts total seconds, and total shrinks by
		// 0.01 per segment (0.2, 0.19, 0.18, ...), so the slide speeds up. The angle array needs
		// at least as many entries as the path.
		while (routeParam.path.Length > index)
		{
			totalTime += Time.deltaTime;
			if (totalTime >= total)
			{
				totalTime = total;
			}
			// Points are interpolated in route space and only then passed through TransformPoint.
			Vector3 vec = Vector3.Lerp(routeParam.path[index - 1], routeParam.path[index], totalTime / total);
			float currentAngle = 0f;
			// The turned branch is the exact negation of the unturned expression
			// (angle[index]-angle[index-1])*t + angle[index].
			currentAngle = ((!decoparts.IsTurned()) ? ((routeParam.angle[index] - routeParam.angle[index - 1]) * (totalTime / total) + routeParam.angle[index]) : ((0f - routeParam.angle[index] - (0f - routeParam.angle[index - 1])) * (totalTime / total) + 0f - routeParam.angle[index]));
			SetPosition(TransformPoint(vec));
			SetRotate(currentAngle * anglePer);
			yield return null;
			// The segment advances after the frame on which totalTime reached total; for example,
			// with 0.05 s frames the first 0.2 s segment takes four frames.
			if (total <= totalTime)
			{
				total -= 0.01f;
				totalTime = 0f;
				index++;
			}
		}
		// After the loop, index equals path.Length, so path[index-1] is the last point; rotation
		// then returns to 0 over standUpTime.
		PlayLoop(CharaAnime.Sit);
		MoveRotateLinearAsync(TransformPoint(routeParam.path[index - 1]), 0f, standUpTime);
		yield return null;
		PlayLoop(CharaAnime.Situp);
		MoveRotateLinearAsync(TransformPoint(routeParam.path[index - 1]), 0f, standUpTime);
		yield return null;
		SetRotate(0f);
		PlayAnimeAsync(CharaAnime.Glad, false);
		yield return null;
		GotoRunningLinerNoNormalize(param.exitPoint, true, 1f, false);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		// The shadow that was turned off in WaitRoutine is turned back on here.
		animeManager.SetActiveShadow(true);
		nextType = ProdoctOctopusMain.ActionType.NUM;
	}
}
