/*
 * Animates a clock-tower decoration. Every fifth frame it points each clock's hands at the server
 * time, and when the hour turns it chimes once per hour (twelve at 0 and 12) and then flashes the
 * lights. A tap restarts the tap animations and flashes the lights.
 */
using UnityEngine;
using System.Collections;

public class ClockTower : DecopartsManager {

	[System.Serializable]
	private class Clock {
		public exSprite minuteHand;
		public exSprite hourHand;

	};

	[SerializeField] SoundManager.SE timeSignalSE;
	[SerializeField] float timeSignalInterval;

	[SerializeField] Animation[] tapAnimations;
	[SerializeField] exSprite[] illuminameLightLists;
	[SerializeField] Clock[] clocks;

	[SerializeField] float fadeTimer = 4f;

	/// <summary>
	/// Starts at -1 so the first update never counts as an hour change.
	/// </summary>
	int	beforeMinute = -1;

	private Quaternion	eyeRotateLeft;
	private Quaternion	eyeRotateRight;

	private void Start() {
		eyeRotateLeft = Quaternion.Euler( 30.0f, 0.0f,   0.0f) * Quaternion.Euler( 0.0f, -45.0f, 0.0f);
		eyeRotateRight = Quaternion.Euler( 30.0f, 0.0f,   0.0f) * Quaternion.Euler( 0.0f,  45.0f, 0.0f);
	}

	public override void TapAction() {
		base.TapAction();
		if (tapAnimations != null && tapAnimations.Length > 0) {
			foreach(var a in tapAnimations) {
				if (a.isPlaying) {
					a.Stop();
				}
				a.Play();
			}
		}
		if (illuminameLightLists != null && illuminameLightLists.Length > 0) {
			StartCoroutine(_LightsUp(true, fadeTimer));
		}
	}

	/// <summary>
	/// Fades the lights between clear and white over time seconds. On fade-in the sprites are
	/// enabled at once; on fade-out they are disabled only once elapsed passes time / 1.2. A
	/// fade-in always chains a fade-out lasting fadeTimer.
	/// </summary>
	IEnumerator _LightsUp(bool lightUp, float time) {
		var clear = new Color(1f, 1f, 1f, 0f);
		var from = lightUp ? clear : Color.white;
		var to = lightUp ? Color.white : clear;

		for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime) {
			foreach (var light in illuminameLightLists) {
				light.color = Color.Lerp(from, to, elapsed / time);
				if (lightUp || elapsed > time / 1.2f) {
					light.enabled = lightUp;
				}
			}
			yield return null;
		}

		if (lightUp) {
			yield return StartCoroutine(_LightsUp(false, fadeTimer));
		} else {
			yield return null;
		}
	}

	Quaternion _CalculateHandRotate(float angle, bool left) {
		return (left ? eyeRotateLeft : eyeRotateRight) * Quaternion.AngleAxis(angle, new Vector3(0.0f, 0.0f, 1.0f));
	}

	void _UpdateClock(float hAngle, float mAngle, Clock clock) {

		// Clocks whose parent has a negative local x use the left-facing rotation.
		var left = clock.hourHand.transform.parent.localPosition.x < 0f;

		clock.hourHand.transform.localPosition = Vector3.zero;
		clock.hourHand.transform.localRotation = _CalculateHandRotate(-hAngle, left);

		clock.minuteHand.transform.localPosition = Vector3.zero;
		clock.minuteHand.transform.localRotation = _CalculateHandRotate(-mAngle, left);
	}

	IEnumerator _PlaySE (int count) {
		if (count == 0) {
			count = 12;
		}
		for (int a = 0; a < count; a++) {
			EL_Singleton<SoundManager>.GetInstance().Play(timeSignalSE, 0.8f, Time.frameCount);
			yield return new WaitForSeconds(timeSignalInterval);
		}
		if (illuminameLightLists != null && illuminameLightLists.Length > 0) {
			StartCoroutine(_LightsUp(true, timeSignalInterval));
		}
	}

	void _UpdateClock() {
		System.DateTimeOffset time = ServerStatusController.GetCurrentServerTime();
		var hour = time.Hour;
		var minute = time.Minute;
		var second = time.Second;
		// Integer division gives half a degree per minute of the day: 15:30 gives 930 / 2 = 465,
		// the same as 105 degrees. The minute hand turns 6 degrees per minute plus 0.1 per second:
		// 30 min 20 s gives 182.
		float hAngle = ((hour * 60) + minute) / 2;
		float mAngle = (minute * 6.0f) + (second / 10.0f);

		// Fires when the minute goes from 59 to 0 between samples, e.g. 14:59 then 15:00 gives 15
		// % 12 = 3 chimes.
		if (beforeMinute == 59 && minute == 0) {
			StartCoroutine(_PlaySE(hour % 12));
		}
		beforeMinute = minute;
		foreach (var clock in clocks) {
			_UpdateClock(hAngle, mAngle, clock);
		}
	}

    protected override void Update() {
        base.Update();

		if ((Time.frameCount % 5) == 0) {
			_UpdateClock();
		}
    }
}
