/*
 * Moves a ball along a Bezier2 path as t advances. When the path completes, it shows a hit effect
 * if enabled, waits half a second and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class SnowBall : MonoBehaviour {
	
	public Bezier2 _BallPath;
	public float _Time;
	
	[SerializeField]
	private GameObject _HitParticle;
	[SerializeField]
	private bool emitParticleEnable = true;

	public void SetBezier(Bezier2 bezier) {
		_BallPath = bezier;
	}

	private void OnUpdatePosition(float t)
	{
		transform.localPosition = _BallPath.GetPointAtTime(t);

		_Time = t;
	}

	private void OnCompleteUpdatePosition()
	{
		StartCoroutine(DeleteSelf());
	}

	private IEnumerator DeleteSelf()
	{
		if(emitParticleEnable){
			// The effect is parented to the ball, so a zero offset places it at the ball's own
			// origin.
			EmitHitParticle(Vector3.zero);
		}
		yield return new WaitForSeconds(0.5f);

		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	private void EmitHitParticle(Vector3 pos)
	{
		var particleObj = Instantiate(_HitParticle);
		particleObj.transform.parent = transform;
		particleObj.transform.localPosition = pos;

		var oneShot = particleObj.GetComponent<OneShot>();
		if(oneShot != null){
			oneShot.SetOneShot(0.2f);
		}
	}
}
