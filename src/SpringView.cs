/*
 * Sets the spring body's local rotation to the given angle around z, in edit mode as well as in
 * play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpringView : MonoBehaviour {
	[SerializeField]
	public GameObject			body;

	public void SetSpringBodyRotate(float angle) {
		body.transform.localEulerAngles = new Vector3(0, 0, angle);
	}
}
