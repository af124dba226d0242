/*
 * Places the character at the Ryugufish reward's entry point and hands over to the Work state with
 * the same param.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_EventBreedRyugufish_Init : CharacterStateBase
{
    /// <summary>
    /// param must be a non-null GameObject; without an EventBreedManager, m_Decoparts stays null.
    /// </summary>
    public CharacterState_EventBreedRyugufish_Init(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.EventBreedRyugufish_Init, CharacterStateType.Work)
    {
        m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();

        if (null != m_EventBreed)
        {
            m_Decoparts = m_EventBreed.GetComponent<RyugufishEventReward>();
        }
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        while (true)
        {
            SetPosition(m_Decoparts.GetEntryPoint());

            ChangeState(CharacterState.EventBreedRyugufish_Work, param);
            yield return null;
        }
    }

    private RyugufishEventReward m_Decoparts;
    private EventBreedManager m_EventBreed;
}
