/*
 * Sets up a one-column parade and gives every seat of every car a running number, with no
 * character assigned yet.
 */
using UnityEngine;

public class StarShooting : ParadeBase
{
	void Start()
	{
		// 1列
		SetGridSize(1);

		// 歩く速さを決める
		SetAnimeTime(1f);

		SetCharacterState( CharacterState.Decoparts_StarShooting );

		int charaNumber = 0;
		for(int i = 0;i < paradeCars.Length;i++)
		{
			for(int j = 0;j < paradeCars[i].drarivanPos.Length;j++)
			{
				paradeCars[i].SetRideCharaList(null,charaNumber,j);
				charaNumber++;
			}
		}
	}

	// 字固有のcarPos補正処理
	protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos)
	{
		if(parade.IsHTurn())
		{
			// Mirrors the car position horizontally when the car reports a horizontal turn.
			pos.x = -pos.x;
		}
		
		return pos;
	}
}
