/*
 * Entry state for the Moon16Rabbit event: it places the character at the object's entry point and
 * hands over to EventBreedMoon16Rabbit_Work with the same event GameObject.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedMoon16Rabbit_Init : CharacterStateBase {
    Moon16Rabbit m_Decoparts;

    EventBreedManager m_EventBreed;

    public CharacterState_EventBreedMoon16Rabbit_Init(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.EventBreedMoon16Rabbit_Init, CharacterStateType.Work) {

        // param must be the event GameObject; without an EventBreedManager, m_Decoparts stays
        // null.
        m_EventBreed = (param as GameObject).GetComponent<EventBreedManager>();
        if (m_EventBreed != null) {
            m_Decoparts = m_EventBreed.GetComponent<Moon16Rabbit>();
        }
    }

    public override IEnumerator Routine(object param, bool resumed) {
        while (true) {
            SetPosition(m_Decoparts.GetEntryPoint());

            ChangeState(CharacterState.EventBreedMoon16Rabbit_Work, param);
            yield return null;
        }
    }

}
