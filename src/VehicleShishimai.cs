/*
 * Parade vehicle whose riders go to a seat on the first car. Start configures the base with a
 * three-second animation time and clears all seat slots. IsUsable gives a nearby character the
 * first free entry point plus the turned seat position.
 */
using UnityEngine;


public class VehicleShishimai : ParadeBase
{
	public Vector3[] pathArray;
	
	public class AnimalParam : RoutineParam
	{
		public Vector3 point;
	}
	
	private void Start()
	{
		SetGridSize(1);
		SetAnimeTime(3f);
		SetCharacterState(CharacterState.Decoparts_VehicleShishimai);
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
	
	/// <summary>
	/// Sum of the vehicle's and the first car's local positions, so at least one car must exist.
	/// </summary>
	public Vector3 GetPosition()
	{
		return transform.localPosition + paradeCars[0].transform.localPosition;
	}
	
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if(lockFlag)
			return null;
		if( state != State.READY )
		{
			return null;
		}
		
		Vector3 catPos = chara.transform.localPosition - transform.localPosition;

		for( int i = 0; i < entryPoints.Length; i ++ )
		{
			Vector3 tPos = RevisionTurn( entryPoints[ i ] );
			
			int useFlag = 1 << i;
			if( ( useFlag & used ) != 0 )
			{
				continue;
			}
			
			Vector2 tp = new Vector2( tPos.x , tPos.y );
			Vector2 cp = new Vector2( catPos.x , catPos.y );
			
			// The squared threshold of 0.05 on x and y only is about 0.22 units.
			if( ( tp - cp).sqrMagnitude > 0.05f )
			{
				continue;
			}
			
			// The seat for entry i is car 0's drarivanPos at index i, so drarivanPos must be at least
			// as long as entryPoints.
			used |= useFlag;
			
			// point is a turned offset relative to the vehicle, unlike entryPoint, which is
			// transformed.
			AnimalParam param = new AnimalParam()
			{
				catObj = chara.gameObject ,
				index = i,
				useFlag = useFlag,
				entryPoint = TransformPoint( entryPoints[ i ] ) ,
				point = RevisionTurn( paradeCars[0].drarivanPos[i] )
			};
			return CreateParam( this.characterState , param );
		}
		return null;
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
