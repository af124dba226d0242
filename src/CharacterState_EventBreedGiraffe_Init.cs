/*
 * Opens the giraffe event by taking the GiraffeEventReward from the param GameObject's
 * EventBreedManager, then placing the character at the reward's entry point and switching to
 * EventBreedGiraffe_Work with the same param.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_EventBreedGiraffe_Init : CharacterStateBase
{
    GiraffeEventReward   m_Decoparts;
    EventBreedManager    m_EventBreed;

    public CharacterState_EventBreedGiraffe_Init(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.EventBreedGiraffe_Init, CharacterStateType.Work)
    {
        m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
        if (m_EventBreed != null)
        {
            m_Decoparts = m_EventBreed.GetComponent<GiraffeEventReward>();
        }
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
		// Each time the routine resumes, it places the character at the entry point and requests
		// the state change again.
		while( true )
		{
			SetPosition( m_Decoparts.GetEntryPoint() );
			ChangeState(CharacterState.EventBreedGiraffe_Work, param );
			yield return null;
		}
	}
}
