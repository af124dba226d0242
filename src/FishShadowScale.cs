/*
 * Flattens the object as it turns: the y scale is minScale when facing up or down and 1 when
 * facing sideways.
 */
using UnityEngine;

//上下スケール
public class FishShadowScale : MonoBehaviour{
	private Transform cache;
	
	//底値
	[SerializeField]
	private float minScale = 0.5f;
	
	void Awake () {
		cache = transform;
	}

	void Update () {
		var w = Mathf.Abs(Vector3.Dot(cache.rotation * Vector3.up, Vector3.left));
		//底値補正
		w = w * (1f - this.minScale) + minScale;
		cache.localScale = new Vector3(1f, w, 1f);
	}
}
