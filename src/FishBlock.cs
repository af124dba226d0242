/*
 * Forwards trigger hits from fish heads to that fish's CollideBlock.
 */
using UnityEngine;

public class FishBlock : MonoBehaviour
{
	void OnTriggerEnter(Collider collider)
	{
		var head					= collider.gameObject.GetComponent<FishHead>();
		
		if (head == null)
		{
			return ;
		}
		
		head.fish.CollideBlock();
	}
}
