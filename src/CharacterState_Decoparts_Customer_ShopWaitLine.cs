/*
 * State for a customer in a shop wait line whose routine only yields one frame and ends, adding no
 * movement or animation.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Customer_ShopWaitLine : CharacterState_DecopartsBase
{
	// 取得直後に呼ばれます。
	public CharacterState_Decoparts_Customer_ShopWaitLine( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
	: base ( chara, anime, CharacterState.Decoparts_Customer_ShopWaitLine )
	{
	}
	
	protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed )
	{
		yield return null;
	}
}
