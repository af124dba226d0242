/*
 * Shows, moves and mirrors a set of balloon objects together, skipping null entries. Moving keeps
 * each balloon's own z, and mirroring sets a 180-degree turn about the vertical axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaMuk_FlyBalloon : MonoBehaviour {

	[SerializeField] List<GameObject>		m_balloons;
	
	public void Show(bool isShow) {
		foreach (var balloon in m_balloons) {
			if (balloon != null) balloon.SetActive(isShow);
		}
	}

	public void SetPos(Vector3 pos) {
		foreach (var balloon in m_balloons) {
			if (balloon != null) balloon.transform.position = new Vector3(pos.x, pos.y, balloon.transform.position.z);
		}
	}
	public void SetLR(bool isFlip) {
		foreach (var balloon in m_balloons) {
			if (balloon != null) balloon.transform.localRotation = Quaternion.Euler(0f, (isFlip) ? 180f : 0f, 0f);
		}
	}
}
