/*
 * Finds a route through a graph of TransNode objects with A*. A node's position is its transform x
 * and y plus its offset. A step costs the straight distance between two positions, and the
 * estimate for a node is its straight distance to the end. SearchPath_AStar sets up bookkeeping
 * for each node, and SearchNode_AStar closes one node per recursive call. The parent links are
 * then walked back into a Result.
 */
using UnityEngine;
using System.Collections.Generic;

public class SearchPathUtil
{
	public class Result
	{
		/// <summary>
		/// Sum of step distances along the path, or float.MaxValue when the end cannot be reached.
		/// </summary>
		public float cost;
		public List<TransNode> path = new List<TransNode>();
	}

	enum ASterState
	{
		NONE,
		OPEN,
		CLOSE
	}

	class ASterNode
	{
		public TransNode node;
		public float cost;
		/// <summary>
		/// Straight distance to the end, set once when the node is first opened. Score is cost plus
		/// vcost.
		/// </summary>
		public float vcost;
		public float score;
		public ASterState state;
		public TransNode parent;
	}

	public static Result SearchPath_AStar( List<TransNode> _nodeList , int _startIdx , int _endIdx )
	{
		if( _startIdx == _endIdx )
		{
			Result ret = new Result();
			ret.cost = 0.0f;
			ret.path.Add( _nodeList[_startIdx] );
			return ret;
		}
		// Every linked node must be in _nodeList, because neighbours are looked up here.
		Dictionary<TransNode,ASterNode> nodeMaster = new Dictionary<TransNode, ASterNode>();
		foreach( TransNode tn in _nodeList )
		{
			ASterNode anode = new ASterNode();
			anode.node = tn;
			nodeMaster.Add( tn , anode );
		}
		TransNode end = _nodeList[_endIdx];
		TransNode start = _nodeList[_startIdx];
		ASterNode currentNode = nodeMaster[start];
		Vector2 endPos = new Vector2(end.transform.position.x + end.GetOffset().x , end.transform.position.y + end.GetOffset().y );
		Vector2 startPos = new Vector2( start.transform.position.x + start.GetOffset().x, start.transform.position.y + start.GetOffset().y );
		currentNode.cost = 0f;
		currentNode.vcost = Mathf.Abs( Vector2.Distance( endPos,startPos) );
		currentNode.score = currentNode.cost + currentNode.vcost;
		currentNode.state = ASterState.CLOSE;
		SearchNode_AStar( nodeMaster , start , end );
		// An unreachable end gives an empty path at the highest cost, so callers choosing the
		// cheapest end never pick it.
		if( nodeMaster[end].state != ASterState.CLOSE )
		{
			Result none = new Result();
			none.cost = float.MaxValue;
			return none;
		}
		Result ret_pack = new Result();
		ASterNode item = nodeMaster[end];
		while( item.parent != null )
		{
			ret_pack.path.Add( item.node );
			item = nodeMaster[item.parent];
		}
		// The start is closed with no parent, so the walk stops there. With start A, middle B and
		// end C, the walk collects C and B, adds A, and the reverse gives A, B, C.
		ret_pack.path.Add( currentNode.node );
		ret_pack.path.Reverse();
		// The end's vcost is zero, so its score equals the path length. With A at (0,0), B at
		// (3,4) and C at (3,10), the cost is 5 plus 6, which is 11.
		ret_pack.cost = nodeMaster[end].score;
		return ret_pack;
	}

	static void SearchNode_AStar( Dictionary<TransNode,ASterNode> _master , TransNode _p , TransNode _end )
	{
		// Links are followed one way only, from a node to the entries in its m_connectNode.
		foreach( TransNode item in _p.m_connectNode )
		{
			ASterNode CNode = _master[item];
			if( CNode.state == ASterState.CLOSE )
				continue;
			Vector2 _Pos = new Vector2( _p.transform.position.x + _p.GetOffset().x , _p.transform.position.y + _p.GetOffset().y );
			Vector2 _CPos = new Vector2( item.transform.position.x + item.GetOffset().x , item.transform.position.y + item.GetOffset().y );
			float _cost = _master[_p].cost + Mathf.Abs(Vector2.Distance(_CPos,_Pos));
			if( CNode.state == ASterState.NONE )
			{
				Vector2 _EndPos = new Vector2( _end.transform.position.x + _end.GetOffset().x , _end.transform.position.y + _end.GetOffset().y );
				CNode.cost = _cost;
				CNode.vcost = Mathf.Abs(Vector2.Distance(_CPos,_EndPos));
				CNode.parent = _p;
				CNode.state = ASterState.OPEN;
			}
			else if( _cost <= CNode.cost )
			{
				CNode.cost = _cost;
				CNode.parent = _p;
			}
			CNode.score = CNode.cost + CNode.vcost;
		}
		ASterNode next = null;
		float llcost = 0f;
		foreach( ASterNode item in _master.Values )
		{
			if( item.state != ASterState.OPEN )
				continue;
			if( next != null )
			{
				// Because the comparison is strict, a tie keeps the first open node met in
				// dictionary order.
				if( llcost > item.score )
				{
					llcost = item.score;
					next = item;
				}
			}
			else
			{
				llcost = item.score;
				next = item;
			}
		}
		// If no open node is left, for example when the end is unreachable, next is null and the
		// search stops.
		if( next == null )
			return;
		next.state = ASterState.CLOSE;
		if( next.node == _end )
			return;
		SearchNode_AStar( _master , next.node , _end );
	}
}
