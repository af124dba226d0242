using System.Collections;
using UnityEngine;

/// <summary>
/// The shop's cat while the shop is still in its present box: it waits beside the box. When the
/// shop opens, Character.GoShopCounter hands it the counter's position (SetStateParam): it runs
/// there and stands facing the customers.
/// </summary>
public class CharacterState_ShopCat : CharacterStateBase
{
	private Vector3? m_Counter;

	public CharacterState_ShopCat(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.ShopCat, CharacterStateType.Free)
	{
		if (param is Vector3)
		{
			m_Counter = (Vector3)param;
		}
	}

	public override void SetStateParam(object param)
	{
		if (param is Vector3)
		{
			m_Counter = (Vector3)param;
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		PlayLoop(CharaAnime.Wait);
		while (true)
		{
			if (m_Counter.HasValue)
			{
				Vector3 counter = m_Counter.Value;
				m_Counter = null;
				GotoRunningLiner(counter, false);
				yield return null;
				character.SetFront();
				PlayLoop(CharaAnime.Wait);
			}
			yield return null;
		}
	}
}
