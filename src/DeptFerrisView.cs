/*
 * Draws the Ferris wheel. SetRotate, called by DeptFerris each frame, tilts and spins the ring
 * mesh, places each gondola on a circle around it and writes the gondola's Angle. Awake collects
 * the DeptFerrisGondola components, which DeptFerris reads in Start; ExecuteInEditMode makes this
 * run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DeptFerrisView : MonoBehaviour {
	[SerializeField]float ringRadius = 5f;
	[SerializeField]int ringParition = 12;
	[SerializeField]exAtlas ringSpriteAtlas;
	[SerializeField]string ringSpriteName;
	[SerializeField]GameObject ringMeshObject;
	[SerializeField]GameObject[] gondolas;
	[SerializeField]float[] gondolaPositionAngle;
	[SerializeField]float gondolaRotateRadius = 4.5f;
	[SerializeField]float firstGondolaZ = -0.5f;
	[SerializeField]float secondGondolaZ = -0.45f;
	[SerializeField]float thirdGondolaZ = -0.4f;
	[SerializeField]float fourthGondolaZ = -0.4f;
	[SerializeField]float defaultGondolaZ = -0.3f;
	[SerializeField]Vector2 gondolaScale = new Vector2(0.033f, 0.033f);
	[SerializeField]Vector3 gondolaOffset;
	DeptFerrisGondola[] deptFerrisGondola;
	Quaternion eyeRotate;
	DeptFerris deptFerris;
	public DeptFerrisGondola[] GetGondolas() {
		return deptFerrisGondola;
	}
	
	void _Initialize () {
		deptFerris = GetComponent<DeptFerris> ();
		deptFerrisGondola = new DeptFerrisGondola[gondolas.Length];
		for (int i = 0; i < gondolas.Length; ++i) {
			deptFerrisGondola [i] = gondolas [i].GetComponent<DeptFerrisGondola> ();
			deptFerrisGondola [i].SetSpriteScale (gondolaScale);
		}
	}
	public void SetRotate(float angle) {
		bool turned = deptFerris.IsTurned ();
		// A fixed 30 degree tilt is combined with a yaw of -45 or 45 degrees chosen by the turned
		// state. When turned, the spin axis and the gondola x coordinate are also mirrored.
		eyeRotate = Quaternion.Euler (30f, 0f, 0f) * (turned == false ? Quaternion.Euler (0f, -45f,0) : Quaternion.Euler (0f, 45f, 0)); 
		Quaternion q = eyeRotate * Quaternion.AngleAxis (angle, turned == false ? new Vector3 (0, 0f, 1f) : new Vector3 (0, 0f, -1f));
		ringMeshObject.transform.localRotation = q;
		Vector3 offset = deptFerris.RevisionTurn (gondolaOffset) + ringMeshObject.transform.localPosition;
		// Only gondola positions are set here, so gondolas keep their own rotation while the ring
		// turns. Both gondola arrays must be at least as long as gondolaPositionAngle.
		for (int i=0; i<gondolaPositionAngle.Length; i++) {
			deptFerrisGondola [i].Angle = angle + gondolaPositionAngle [i];

			float ang = gondolaPositionAngle [i] * Mathf.Deg2Rad;
			float px = Mathf.Cos (ang) * (turned == false ? gondolaRotateRadius : -gondolaRotateRadius);
			float py = Mathf.Sin (ang) * (gondolaRotateRadius);
			Vector3 p = q * new Vector3(px, py, 0f) + offset;
			// The rotated depth is replaced by a z from the gondola's angle band: Angle 160 takes
			// secondGondolaZ, and negative angles fall through to defaultGondolaZ.
			if (deptFerrisGondola [i].Angle >= 0 && deptFerrisGondola [i].Angle < 150) {
				p.z = firstGondolaZ;
			} else if (deptFerrisGondola [i].Angle >= 150 && deptFerrisGondola [i].Angle < 170) {
				p.z = secondGondolaZ;
			} else if (deptFerrisGondola [i].Angle >= 170 && deptFerrisGondola [i].Angle < 340) {
				p.z = thirdGondolaZ;
			} else if (deptFerrisGondola [i].Angle >= 340 && deptFerrisGondola [i].Angle < 360) {
				p.z = fourthGondolaZ;
			} else {
				p.z = defaultGondolaZ;
			}
			gondolas[i].transform.localPosition = p;
		}
	}


	private void Awake() {
		_Initialize ();
	}
}
