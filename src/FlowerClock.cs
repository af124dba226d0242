/*
 * Drives the hands of one or more flower clocks from the server time, sampled every fifth frame.
 * Each sample turns both hands and scales them by their position on the face. When the minute
 * changes from 59 to 0, it starts a coroutine that plays the time signal once per hour on a
 * 12-hour face.
 */
using System;
using System.Collections;
using UnityEngine;

public class FlowerClock : DecopartsManager
{
	[Serializable]
	private class Clock
	{
		public exSprite minuteHand;

		public exSprite hourHand;
	}

	[SerializeField]
	private SoundManager.SE timeSignalSE;

	[SerializeField]
	private float timeSignalInterval;

	[SerializeField]
	private Clock[] clocks;

	[SerializeField]
	private float m_MaxScale;

	[SerializeField]
	private float m_MinScale;

	private Quaternion eyeRotateLeft;

	private Quaternion eyeRotateRight;

	/// <summary>
	/// Holds the minute from the previous sample. The starting value of -1 means no sample yet, so
	/// the first sample never rings.
	/// </summary>
	private int beforeMinute = -1;

	private void Start()
	{
		eyeRotateLeft = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, 0f, 0f);
		eyeRotateRight = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, 0f, 0f);
	}

	private Quaternion _CalculateHandRotate(float angle, bool left)
	{
		// The z-axis turn is composed with a fixed base tilt of 30 degrees about x.
		return ((!left) ? eyeRotateRight : eyeRotateLeft) * Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f));
	}

	private void _UpdateClockAngle(float hAngle, float mAngle, Clock clock)
	{
		bool left = true;
		// Each hand is recentred on the clock before its rotation is set, and the angles are
		// negated before the z turn.
		clock.hourHand.transform.localPosition = Vector3.zero;
		clock.hourHand.transform.localRotation = _CalculateHandRotate(0f - hAngle, left);
		clock.minuteHand.transform.localPosition = Vector3.zero;
		clock.minuteHand.transform.localRotation = _CalculateHandRotate(0f - mAngle, left);
	}

	private void _UpdateClockScale(int hour, int minute, Clock clock)
	{
		// The hour hand is smallest at 0:00, largest at 6:00, and shrinks again toward 12:00. Past
		// 12:00, the same cycle repeats.
		int faceMinute = hour % 12 * 60 + minute;
		if (faceMinute == 0)
		{
			clock.hourHand.scale = new Vector2(m_MinScale, m_MinScale);
		}
		else if (faceMinute == 360)
		{
			clock.hourHand.scale = new Vector2(m_MaxScale, m_MaxScale);
		}
		else if (faceMinute < 360)
		{
			// Example: 3:00 gives faceMinute 180 and t = 0.5. 9:00 gives 540 and the same t, so
			// both times get the same hour-hand scale.
			float t = (360f - (float)faceMinute) / 360f;
			float handScale = Mathf.Lerp(m_MaxScale, m_MinScale, t);
			clock.hourHand.scale = new Vector2(handScale, handScale);
		}
		else
		{
			float t = ((float)faceMinute - 360f) / 360f;
			float handScale = Mathf.Lerp(m_MaxScale, m_MinScale, t);
			clock.hourHand.scale = new Vector2(handScale, handScale);
		}
		// The minute hand follows the same pattern over one hour: smallest at :00 and largest at
		// :30. Example: at :15, t = 0.5, which is halfway between the two scales.
		if (minute == 0)
		{
			clock.minuteHand.scale = new Vector2(m_MinScale, m_MinScale);
		}
		else if (minute == 30)
		{
			clock.minuteHand.scale = new Vector2(m_MaxScale, m_MaxScale);
		}
		else if (minute < 30)
		{
			float t = (30f - (float)minute) / 30f;
			float handScale = Mathf.Lerp(m_MaxScale, m_MinScale, t);
			clock.minuteHand.scale = new Vector2(handScale, handScale);
		}
		else
		{
			float t = ((float)minute - 30f) / 30f;
			float handScale = Mathf.Lerp(m_MaxScale, m_MinScale, t);
			clock.minuteHand.scale = new Vector2(handScale, handScale);
		}
	}

	private IEnumerator _PlaySE(int count)
	{
		// hour % 12 is 0 at midnight and noon, which rings 12 times.
		if (count == 0)
		{
			count = 12;
		}
		for (int i = 0; i < count; i++)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(timeSignalSE, 0.8f, Time.frameCount);
			// Each chime waits timeSignalInterval seconds before the next one.
			yield return new WaitForSeconds(timeSignalInterval);
		}
	}

	private void _UpdateClock()
	{
		DateTimeOffset currentServerTime = ServerStatusController.GetCurrentServerTime();
		int hour = currentServerTime.Hour;
		int minute = currentServerTime.Minute;
		int second = currentServerTime.Second;
		// Half a degree per minute of the day, with integer division before the float conversion.
		// Example: 3:30 gives 210 / 2 = 105 degrees.
		float hAngle = (hour * 60 + minute) / 2;
		// Six degrees per minute plus a tenth of a degree per second. Example: 15 min 30 s gives
		// 90 + 3 = 93 degrees.
		float mAngle = (float)(minute * 6) + (float)second / 10f;
		if (beforeMinute == 59 && minute == 0)
		{
			// Example: at 15:00 the hour is 15, which gives 3 chimes.
			StartCoroutine(_PlaySE(hour % 12));
		}
		beforeMinute = minute;
		foreach (Clock clock in clocks)
		{
			_UpdateClockAngle(hAngle, mAngle, clock);
			_UpdateClockScale(hour, minute, clock);
		}
	}

	protected override void Update()
	{
		base.Update();
		// Even with this spacing, the 59-to-0 change is still caught, because beforeMinute holds
		// the last sampled minute rather than the last frame's.
		if (Time.frameCount % 5 == 0)
		{
			_UpdateClock();
		}
	}
}
