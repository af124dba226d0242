/*
 * Moves a cat through an illumination fountain show at the slot given by m_Param.index. The cat
 * walks to its entry point and then its action point, registers with the fountain, and waits while
 * the fountain goes through its states. It may then play a glad reaction before walking back and
 * unregistering. OnFinished also unregisters and calls Finish with usemask, but only once the
 * routine has stored its fields.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_IlluminationFountain : CharacterState_DecopartsBase
{
	private IlluminationFountain m_Decoparts;
	private IlluminationFountain.RoutineParam m_Param;

	public CharacterState_Decoparts_IlluminationFountain(
		Character chara, CharacterAnimeManager anime, object param, bool resume
	)
		: base(chara, anime, CharacterState.Decoparts_IlluminationFountain)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		base.OnFinished();

		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.UnregisterCat(this);
			m_Decoparts.Finish(m_Param.usemask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		// Resets the fountain's scale and rotation before the base handling runs for the move.
		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = decoparts.GetComponent<IlluminationFountain>();
		m_Param = (IlluminationFountain.RoutineParam)param_;

		// playing stays true from the approach until the walk back ends.
		playing = true;

		GotoWalkLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index], null, 1.0f);
		yield return null;

		GotoWalkLinerNoNormalize(m_Decoparts.ActionPointList[m_Param.index], null, 1.0f);
		yield return null;

		// The cat registers only after reaching its action point, so the fountain only knows about
		// cats that are in position.
		m_Decoparts.RegisterCat(this);

		while (m_Decoparts.GetState() == IlluminationFountain.DecoState.BEFORE_OPEN)
		{
			yield return null;
		}

		// The cat waits in 1 s steps through WAIT_CAT, OPENING and ACTION. Any other state
		// releases it.
		while ((m_Decoparts.GetState() == IlluminationFountain.DecoState.WAIT_CAT) ||
				(m_Decoparts.GetState() == IlluminationFountain.DecoState.OPENING) ||
				(m_Decoparts.GetState() == IlluminationFountain.DecoState.ACTION))
		{
			WaitAsync(1.0f, true);
			yield return null;
		}

		SometimeGlad(3);
		yield return null;

		GotoWalkLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index], null, 1.0f);
		yield return null;

		playing = false;

		m_Decoparts.UnregisterCat(this);
	}
}
