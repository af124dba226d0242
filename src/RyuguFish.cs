/*
 * Makes a fish bob vertically around the position it had at Awake. Each leg lasts a random 1–2
 * seconds and ends at a fresh random height within ±0.25 of that base.
 */
using UnityEngine;

/// <summary>
/// お魚.
/// </summary>
public class RyuguFish : MonoBehaviour
{
	float m_Time;
	float m_TimeMax;
	Vector3 m_BasePosition = Vector3.zero;
	Vector3 m_PrevPosition = Vector3.zero;
	Vector3 m_TargetPosition = Vector3.zero;

	void Awake()
	{
		m_BasePosition = this.transform.localPosition;
		this.m_PrevPosition = m_BasePosition;
		this.m_TargetPosition = this.GetRandomPosition();

		this.m_Time = Random.Range(1.0f, 2.0f);
		this.m_TimeMax = this.m_Time;
	}

	private Vector3 GetRandomPosition()
	{
		Vector3 pos = Vector3.zero;
		pos.x = this.m_BasePosition.x;
		pos.y = this.m_BasePosition.y + Random.Range(-0.25f, 0.25f);
		pos.z = this.m_BasePosition.z;

		return pos;
	}

	// Update is called once per frame
	void Update () 
	{
		this.m_Time -= Time.deltaTime;
		if(this.m_Time <= 0.0f) {
			this.m_Time = 0.0f;
		}
		// t is the remaining fraction, running from 1 to 0, so the fish moves from the previous
		// point to the target; with 0.75 s left of 1.5 s, it is halfway.
		this.transform.localPosition = Vector3.Lerp(this.m_TargetPosition, this.m_PrevPosition, this.m_Time / this.m_TimeMax);
		if(this.m_Time <= 0.0f) {
			m_PrevPosition = m_TargetPosition;
			this.m_TargetPosition = this.GetRandomPosition();
			this.m_Time = Random.Range(1.0f, 2.0f);
			this.m_TimeMax = this.m_Time;
		}
	}
}
