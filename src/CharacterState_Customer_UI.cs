/*
 * Work-type state that starts the looping Wait animation on entry and then yields every frame
 * without ending.
 */
using System.Collections;

public class CharacterState_Customer_UI : CharacterStateBase
{
	public CharacterState_Customer_UI(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_UI, CharacterStateType.Work)
	{
		PlayLoop(CharaAnime.Wait);
	}
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		while (true) {
			yield return null;
		}
	}
}
