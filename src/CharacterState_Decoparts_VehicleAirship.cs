/*
 * Boards a character onto an airship decoration and carries it through the flight. If the ship is
 * already flying, the routine does nothing. Otherwise the character runs to a jump point, jumps
 * aboard, walks to a wait point, and reports ready through SetReady. While the ship flies, the
 * character is pinned to the ship's height. After landing, the character jumps off and runs back
 * to where it entered. OnFinished and OnDecopartsMoving both call back into the airship through
 * the component stored in m_deco.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_VehicleAirship : CharacterState_DecopartsBase
{
	private VehicleAirship m_deco;

	private VehicleAirship.RoutineParam m_param;

	/// <summary>
	/// Copied from the param at the start, and used as the final run target after the flight.
	/// </summary>
	private Vector3 m_entryPos;

	public CharacterState_Decoparts_VehicleAirship(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_VehicleAirship)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		animeManager.SetActiveShadow(true);
		// m_deco is null until DecopartsRoutine starts, so moving the decoration before then skips
		// ResetAll.
		if (m_deco != null)
		{
			m_deco.ResetAll();
		}
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (m_deco != null)
		{
			m_deco.Finish(m_param.no);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<VehicleAirship>();
		m_param = (VehicleAirship.RoutineParam)param_;
		m_entryPos = m_param.entryPoint;
		if (!m_deco.IsFlying())
		{
			GotoRunningLinerNoNormalize(m_param.jumpPoint);
			yield return null;
			PlayJumpMotionAsync(m_param.jumpEndPoint, DEFAULT_JUMP_SPEED, 2f);
			yield return null;
			GotoWalkLinerNoNormalize(m_param.waitPoint, null, 1.5f);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			yield return null;
			m_deco.SetReady(m_param.no);
			// Waits for the ship to take off after SetReady, then follows it until it lands.
			while (!m_deco.IsFlying())
			{
				yield return null;
			}
			while (m_deco.IsFlying())
			{
				// Keeps the wait point's x and z, but takes y from the ship's base height plus
				// offsetY, so the character rises and falls with it.
				SetPosition(new Vector3(m_param.waitPoint.x, m_deco.GetBasePosition().y + m_param.offsetY, m_param.waitPoint.z));
				yield return null;
			}
			GotoWalkLinerNoNormalize(m_param.jumpEndPoint, null, 1.5f);
			yield return null;
			// Picks Left or Right by the ship's turned state before jumping back down to
			// jumpPoint.
			if (m_deco.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			PlayJumpMotionAsync(m_param.jumpPoint, DEFAULT_JUMP_SPEED, 2f);
			yield return null;
			GotoRunningLinerNoNormalize(m_entryPos);
			yield return null;
		}
		else
		{
			yield break;
		}
	}
}
