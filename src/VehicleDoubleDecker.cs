/*
 * Two-level parade bus. SetDoor swaps which door object is shown, and Start configures the parade
 * base and clears seat slots. IsUsable assigns each arriving character a target node from
 * m_targetList, with all targets sharing entry point 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleDoubleDecker : ParadeBase
{
	[SerializeField]
	private GameObject m_openedDoor;
	
	[SerializeField]
	private GameObject m_closedDoor;
	
	public void SetDoor( bool isOpen )
	{
		// Exactly one of the two door objects is active after each call.
		if( isOpen )
		{
			m_openedDoor.SetActive(true);
			m_closedDoor.SetActive(false);
			
		}
		else
		{
			m_openedDoor.SetActive(false);
			m_closedDoor.SetActive(true);
		}
	}
	
	[SerializeField]
	private List<TransNode> m_node1f;
	
	[SerializeField]
	private List<TransNode> m_node2f;
	
	[SerializeField]
	private List<TransNode> m_targetList;
	
	public class DoubleDeckerParam : RoutineParam
	{
		public TransNode targetNode;
		public List<TransNode> movePoint = new List<TransNode>();
	}
	
	private void Start()
	{
		SetGridSize(3);
		SetAnimeTime(1f);
		SetCharacterState(CharacterState.Decoparts_VehicleDoubleDecker);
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
	
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if(lockFlag)
			return null;
			
		if( state != State.READY )
		{
			return null;
		}
		
		int useFlag = 0;
		Vector3 catPos = chara.transform.localPosition - transform.localPosition;

		// Each target index owns one bit of used, so the number of targets also caps how many
		// characters can board at once.
		for( int i = 0; i < m_targetList.Count; i ++ )
		{
			Vector3 tPos = RevisionTurn( entryPoints[0] );
			
			useFlag = 1 << i;
			if( ( useFlag & used ) != 0 )
			{
				continue;
			}
			
			Vector2 tp = new Vector2( tPos.x , tPos.y );
			Vector2 cp = new Vector2( catPos.x , catPos.y );
			
			if( ( tp - cp).sqrMagnitude > 0.05f )
			{
				continue;
			}
			
			used |= useFlag;
			
			// Any target not in the first-floor list is treated as second-floor.
			List<TransNode> nPoint = m_node1f.Contains( m_targetList[i] ) ? m_node1f : m_node2f;
			
			// Each node on that floor gets the difference between its turned and raw local
			// position, which is zero when the turn leaves it unchanged. These are shared node
			// objects, so the offset applies to every user of them.
			foreach(TransNode tNo in nPoint)
			{
				Vector3 pos1 = RevisionTurn(tNo.transform.localPosition);
				Vector3 pos2 = tNo.transform.localPosition;
				Vector3 pos3 = pos1 - pos2;
				tNo.SetOffset(pos3);
			}

			// movePoint is the floor list itself, not a copy.
			DoubleDeckerParam param = new DoubleDeckerParam()
			{
				catObj = chara.gameObject ,
				index = i,
				useFlag = useFlag,
				entryPoint = TransformPoint( entryPoints[0] ) ,
				actionPoint = TransformPoint( actionPoints[0] ) ,
				movePoint = nPoint,
				targetNode = m_targetList[i]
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
