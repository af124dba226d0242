/*
 * Puts the character at the Halloween table's entry point and changes to the table's Work state,
 * forwarding the same param.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedHalloween16Table_Init : CharacterStateBase
{
	private Halloween16Table m_Decoparts;
	private EventBreedManager m_EventBreed;

	public CharacterState_EventBreedHalloween16Table_Init(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedHalloween16Table_Init, CharacterStateType.Work)
	{
		// param must be a GameObject; the Work state casts the forwarded param the same way.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();

		if (m_EventBreed != null)
		{
			m_Decoparts = m_EventBreed.GetComponent<Halloween16Table>();
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while( true )
		{
			// 座標を調整
			SetPosition( m_Decoparts.GetEntryPoint() );
			ChangeState( CharacterState.EventBreedHalloween16Table_Work, param );
			yield return null;
		}
	}
}
