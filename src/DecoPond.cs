/*
 * Spawns a copy of the Ripple prefab as a child at a randomly indexed RipplePosition entry and
 * plays the ripple sound; it does nothing without a prefab.
 */
using UnityEngine;

public class DecoPond : MonoBehaviour {
	[SerializeField]
	GameObject Ripple;
	[SerializeField]
	Vector3[] RipplePosition;
	public void PlayRipple(){
		if(Ripple == null){
			return;
		}
		GameObject objRipple = (GameObject)Instantiate (Ripple);
		objRipple.transform.parent = transform;
		int n = Random.Range (0, RipplePosition.Length - 1);
		objRipple.transform.localPosition = RipplePosition [n];

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
	}
}
