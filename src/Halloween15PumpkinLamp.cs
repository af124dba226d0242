/*
 * Drives a pumpkin lamp decoration. Tapping toggles an eye object, and _UpdateClock sets the hands
 * of every entry in clocks from the server time. The rotation base is picked by which side of its
 * parent each clock sits on.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


public class Halloween15PumpkinLamp : DecopartsManager
{
	[System.Serializable]
	class PumpkinLamp
	{
		public exSprite minuteHand;
		public exSprite hourHand;
	}

	[SerializeField]
	private SoundManager.SE timeSignalSE;

	// シグナル音が鳴る間隔
	[SerializeField]
	private float timeSignalInterval;

	[SerializeField]
	private Animation[]			tapAnimations;

	[SerializeField]
	private Halloween15PumpkinLamp.PumpkinLamp[] clocks;

	private Quaternion eyeRotateLeft;
	private Quaternion eyeRotateRight;
	[SerializeField]
	private GameObject eye;
	private bool isToush;

	private int beforeMinute = -1;

	void Start()
	{
		isToush = false;
	}

	public override void TapAction ()
	{
		base.TapAction();
		// Flips the flag and applies the new value to the eye in one expression.
		eye.SetActive(isToush = !isToush);
	}

	private Quaternion _CalculateHandRotate(float angle, bool left)
	{
		return (!left ? eyeRotateRight : eyeRotateLeft) * Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
	}

	private void _UpdateClock(float hAngle, float mAngle, Halloween15PumpkinLamp.PumpkinLamp clock)
	{
		// A clock whose hand parent sits at negative x uses eyeRotateLeft as its base rotation.
		bool left = clock.hourHand.transform.parent.localPosition.x < 0;

		clock.hourHand.transform.localPosition = Vector3.zero;
		clock.hourHand.transform.localRotation = _CalculateHandRotate(-hAngle, left);

		clock.minuteHand.transform.localPosition = Vector3.zero;
		clock.minuteHand.transform.localRotation = _CalculateHandRotate(-mAngle, left);
	}

	private IEnumerator _PlaySE(int count)
	{
		// A count of 0 rings 12 signals, the way hour 0 reads as twelve o'clock.
		if(count == 0)
		{
			count = 12;
		}

		for (int i = 0; i < count; i++)
		{
			 EL_Singleton<SoundManager>.GetInstance().Play(timeSignalSE, 0.8f, Time.frameCount); 
			yield return new WaitForSeconds(timeSignalInterval);
		}
	}

	private void _UpdateClock()
	{
		var dateTime = ServerStatusController.GetCurrentServerTime();
		int hour = dateTime.Hour;
		int minute = dateTime.Minute;
		int sec = dateTime.Second;
		// Half a degree per minute of the day, with integer division: at 15:31, (900+31)/2 = 465
		// degrees.
		float hAngle = (hour * 60 + minute) / 2;
		// 6 degrees per minute plus 0.1 per second: at 30 min 20 s this gives 182 degrees.
		float mAngle = minute * 6 + sec / 10f;

		beforeMinute = minute;

		foreach (var clock in clocks)
			_UpdateClock(hAngle, mAngle, clock);
	}

	protected override void Update()
	{
		base.Update();
	}
}
