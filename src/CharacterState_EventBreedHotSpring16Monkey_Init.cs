/*
 * Entry state for the hot-spring event. Each frame it places the character at the event's entry
 * point and requests the work state, passing the same parameter on.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedHotSpring16Monkey_Init : CharacterStateBase
{
	private HotSpring16MonkeyEvent m_Decoparts;
	private EventBreedManager m_EventBreed;

	public CharacterState_EventBreedHotSpring16Monkey_Init(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedHotSpring16Monkey_Init, CharacterStateType.Work)
	{
		// param must be a GameObject, or the cast throws. The event component is looked up only
		// when an EventBreedManager is found.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if (m_EventBreed != null)
		{
			m_Decoparts = m_EventBreed.GetComponent<HotSpring16MonkeyEvent>();
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			SetPosition(m_Decoparts.GetEntryPoint());
			ChangeState(CharacterState.EventBreedHotSpring16Monkey_Work, param);
			yield return null;
		}
	}
}
