/*
 * Sets up the bird-area event. The constructor takes the GameObject passed as param, finds its
 * EventBreedManager and the BirdAreaEventReward beside it. Routine places the character at the
 * reward's entry point and changes to EventBreedBirdArea_Work with the same param.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_EventBreedBirdArea_Init : CharacterStateBase
{
	/*========================================================================================*/
	/*===                                   メンバー変数                                  ===*/
	/*======================================0==================================================*/
	
	BirdAreaEventReward						m_Decoparts;
	EventBreedManager						m_EventBreed;
	
	/*========================================================================================*/
	/*===                                   メンバー関数                                  ===*/
	/*========================================================================================*/
	
	/*==========================================*/
	//生成・初期化
	/*==========================================*/
	
	/** コンストラクタ */
	public CharacterState_EventBreedBirdArea_Init( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.EventBreedBirdArea_Init, CharacterStateType.Work )
	{
		// param must be a GameObject; when it has no EventBreedManager, m_Decoparts stays null.
		m_EventBreed									= ((GameObject)param).GetComponent<EventBreedManager>();
		if (m_EventBreed != null) {
			m_Decoparts									= m_EventBreed.GetComponent<BirdAreaEventReward>();
		}
	}

	
	/*==========================================*/
	//更新
	/*==========================================*/
	
	/** 画面遷移直後の挙動は? */
	public override IEnumerator Routine(object param, bool resumed) // param : GameObject
	{
		// On each frame the loop runs, it sets the position to the entry point before requesting
		// the Work state.
		while (true) {
			SetPosition(m_Decoparts.GetEntryPoint());
			ChangeState(CharacterState.EventBreedBirdArea_Work, param);
			yield return null;
		}
	}
}
