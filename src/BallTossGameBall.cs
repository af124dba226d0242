/*
 * Moves a ball along its Bezier2 path for a given time value and, once the path completes,
 * deactivates and destroys the ball one second later.
 */
using UnityEngine;
using System.Collections;

public class BallTossGameBall : MonoBehaviour {

	public Bezier2 m_BallPath;
	public float m_Time;

	public void SetBezier(Bezier2 bezier){
		m_BallPath = bezier;
	}

	void OnUpdateBallPos (float t) {
		transform.localPosition = m_BallPath.GetPointAtTime (t);
		m_Time = t;
	}

	void OnCompleteBallPos () {
		StartCoroutine (DeleteBall());
	}

	IEnumerator DeleteBall () {
		yield return new WaitForSeconds (1.0f);
		gameObject.SetActive (false);
		Destroy (gameObject);
	}
}
