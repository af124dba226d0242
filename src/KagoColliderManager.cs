/*
 * Lets other code reach the last instance that ran Awake through a static field, and switches its
 * box collider on or off.
 */
using UnityEngine;

//------カゴのColliderの有効・無効を切り替えるスクリプト
public class KagoColliderManager : MonoBehaviour {
	public static KagoColliderManager sInstance;

	//Collider本体
	public BoxCollider m_KagoCollider;

	void Awake(){
		sInstance = this;
	}

	private void ColliderOn()
	{
		m_KagoCollider.enabled = true;
	}

	private void ColliderOff()
	{
		m_KagoCollider.enabled = false;
	}
}
