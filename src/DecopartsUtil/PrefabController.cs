using UnityEngine;
using DecopartsUtil;
using Character_CharacterState_Decoparts;

namespace DecopartsUtil
{
	/// <summary>
	/// Decoparts Prefab Clone.
	/// </summary>
	public class PrefabController : MonoBehaviour
	{
		/// <summary>
		/// Clone.
		/// </summary>
		/// <returns>Instantiated GameObject.</returns>
		/// <param name="pPrefab">Source prefab.</param>
		/// <param name="pParent">Source object.</param>
		/// <param name="mode">Cloneing mode.</param>
		public static GameObject Clone( GameObject pPrefab, Transform pParent, CloneMode mode = CloneMode.FollowParent )
		{
			Transform t;
			switch( mode )
			{
				// KeepRotate keeps the prefab's own rotation; any other mode takes the parent's.
				// Position always comes from pParent.
				case CloneMode.KeepRotate: t = pPrefab.transform; break;
				default: t = pParent; break;
			}
			return Instantiate( pPrefab, pParent.position, t.rotation ) as GameObject;
		}
		
		/// <summary>
		/// Clone as children.
		/// </summary>
		/// <returns>Instantiated children.</returns>
		/// <param name="prefab">Source prefab.</param>
		/// <param name="parent">Parent.</param>
		/// <param name="mode">Cloneing mode.</param>
		public static GameObject CloneAsChildren( GameObject prefab, Transform parent, CloneMode mode = CloneMode.FollowParent )
		{
			GameObject obj = Clone( prefab, parent, mode );
			// Parenting after instantiation keeps the world position and rotation set by Clone.
			obj.transform.parent = parent;
			return obj;
		}
		
		/// <summary>
		/// Clone as sibling.
		/// </summary>
		/// <returns>Instantiated sibling.</returns>
		/// <param name="prefab">Source prefab.</param>
		/// <param name="sibling">Sibling.</param>
		/// <param name="mode">Cloneing mode.</param>
		public static GameObject CloneAsSibling( GameObject prefab, Transform sibling, CloneMode mode = CloneMode.FollowParent )
		{
			GameObject obj = Clone( prefab, sibling, mode );
			// The clone is put under the sibling's parent but placed at the sibling's own
			// position.
			obj.transform.parent = sibling.parent;
			return obj;
		}
	}
}
