/*
 * Single-grid parade vehicle with a default half-second animation time. Start configures the
 * parade base and character state and clears every seat slot, numbering them across all cars.
 * Turned cars get x mirrored.
 */
using UnityEngine;

public class VehicleRyuguTurtle : ParadeBase
{
	public float AnimeTime = 0.5f;
	
	private void Start()
	{
		SetGridSize(1);
		SetAnimeTime(AnimeTime);
		SetCharacterState(CharacterState.Decoparts_VehicleRyuguTurtle);
		int counter = 0;
		for(int parade = 0 ; parade < paradeCars.Length ; ++parade)
		{
			for(int i = 0 ; i < paradeCars[parade].drarivanPos.Length ; ++i)
			{
				paradeCars[parade].SetRideCharaList(null , counter, i);
				counter++;
			}
		}
	}
	
	protected override Vector3 GetCarsPosition( ParadeCarBase parade , Vector3 pos )
	{
		if( parade.IsHTurn() )
		{
			pos.x = -pos.x;
		}
		return pos;
	}
}
