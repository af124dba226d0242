/*
 * Parade vehicle with jump-on seats. Start configures the parade base and clears every seat slot.
 * IsUsable hands a nearby character the first free entry, along with jump start and end positions
 * adjusted for the part's turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleAnimal : ParadeBase
{
	public class AnimalParam : RoutineParam
	{
		public Vector3 jumpStartPos;
		public Vector3 jumpEndPos;
		public float jumpHeight;
	}
	
	[SerializeField]
	private List<Vector3> m_jumpStartPos;
	
	[SerializeField]
	private List<Vector3> m_jumpEndPos;
	
	[SerializeField]
	private float m_jumpHeight = 1.2f;

	private void Start()
	{
		SetGridSize(2);
		SetAnimeTime(1f);
		SetCharacterState(CharacterState.Decoparts_VehicleAnimal);
		// The counter runs across all cars, so cars with 2 and 3 seats get slots 0 to 4.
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
			
			// The squared threshold of 0.05 on x and y only is a radius of about 0.22 units.
			if( ( tp - cp).sqrMagnitude > 0.05f )
			{
				continue;
			}
			
			used |= useFlag;
			
			// Jump positions are turned offsets rather than transformed points. m_jumpStartPos and
			// m_jumpEndPos are indexed by entry, so each needs one element per entry point.
			AnimalParam param = new AnimalParam()
			{
				catObj = chara.gameObject ,
				index = i,
				useFlag = useFlag,
				entryPoint = TransformPoint( entryPoints[ i ] ) ,
				jumpStartPos = RevisionTurn( m_jumpStartPos[ i ] ) ,
				jumpEndPos = RevisionTurn( m_jumpEndPos[ i ] ) ,
				jumpHeight = m_jumpHeight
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
