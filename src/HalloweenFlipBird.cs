/*
 * Spins this object about the y axis in random gusts. A coroutine started in Start repeatedly
 * picks a wind type, adds a per-frame yaw increment for that type's duration, then rests for a
 * random stretch. GetWindVelocity shapes the increment with a parabola or a sine.
 */
using UnityEngine;
using System.Collections;

public class HalloweenFlipBird : MonoBehaviour
{
	public enum WindVelocity {
		NONE   = 1,
		FLIP   = 2,
		SOFT   = 3,
		TYPHOON= 4,
	};

	[SerializeField] private float DEFAULT_WAIT_TIME = 20.0f;
	[SerializeField] private float SOFT_BREEZE_TIME = 10.0f;
	[SerializeField] private float FLIP_TIME = 8.0f;
	[SerializeField] private float TYPHOON_TIME = 4.0f;
	
	[SerializeField] private float m_dTheta = 0.5f;

	[SerializeField] private float F_flip = 1.0f;
	[SerializeField] private float F_soft = 3.0f;
	[SerializeField] private float F_typhoon = 6.0f;

	private WindVelocity type = WindVelocity.NONE;

	private float freq = 0.0f;

	// Use this for initialization
	void Start () {
		StartCoroutine("RandomRotation");
	}

	private IEnumerator RandomRotation()
	{
		float t = 0.0f;
		while (true)
		{
			type = GetWindType();
			float WAIT_TIME = GetWaitTime(type);

			t = 0.0f;		
			while (t < WAIT_TIME) {
				freq = GetWindVelocity(type, t, Time.deltaTime);
				
				Vector3 rot = new Vector3();
				// Only the y euler angle is kept; the rotation is rebuilt around the y axis alone,
				// dropping any x or z tilt.
				rot = transform.rotation.eulerAngles;
				rot.y += freq;
				transform.rotation = Quaternion.AngleAxis(rot.y, new Vector3(0.0f, 1.0f, 0.0f));
				t += Time.deltaTime;
				yield return null;
			}

			t = 0.0f;
			type = WindVelocity.NONE;
			// The rest loop compares against a random value between half and all of
			// DEFAULT_WAIT_TIME, e.g. 10 to 20 seconds with the default.
			while (t < Random.Range(DEFAULT_WAIT_TIME * 0.5f ,DEFAULT_WAIT_TIME)) {
				t += Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
	}

	private WindVelocity GetWindType() {

		// The int overload excludes 99, giving 0 to 98: SOFT about 50 in 99, FLIP 30 in 99 and
		// TYPHOON 19 in 99.
		int rand = Random.Range(0,99);
		if (rand < 50) {
			return WindVelocity.SOFT;
		} else if (rand < 80) {
			return WindVelocity.FLIP;
		} else {
			return WindVelocity.TYPHOON;
		}
	}
	
	// Include transition time of parameter
	private float GetWaitTime(WindVelocity type) {
		switch (type) {
		case WindVelocity.FLIP: 	return FLIP_TIME; 
		case WindVelocity.SOFT: 	return SOFT_BREEZE_TIME; 
		case WindVelocity.TYPHOON: 	return TYPHOON_TIME; 
		}
		// NONE and any other value fall back to TYPHOON_TIME.
		return TYPHOON_TIME;
	}
	
	private float GetWindVelocity(WindVelocity type, float time, float dt) {
		float freq = 0.0f;
		switch (type) {
		case WindVelocity.NONE:
			return 0.0f;
		case WindVelocity.SOFT:
			// Degrees per frame are 360 * m_dTheta * dt times a shape: SOFT rises from 0 to F_soft
			// at mid-breeze and back, e.g. 540 degrees per second at t = 5 with defaults, while
			// FLIP reverses at F_flip hertz, peaking at 180 per second.
			freq = 360.0f * m_dTheta * dt * calcQuadraticFunction(F_soft, SOFT_BREEZE_TIME / 2.0f, time);
			break;
		case WindVelocity.FLIP:
			freq = 360.0f * m_dTheta * dt * Mathf.Sin(2.0f * Mathf.PI * F_flip * time);
			break;
		case WindVelocity.TYPHOON:
			// TYPHOON's parabola peaks at 10 but is capped at F_typhoon, so with defaults it holds
			// 1080 degrees per second around the middle of the gust.
			freq = freq = 360.0f * m_dTheta * dt * calcQuadraticFunction(10.0f, TYPHOON_TIME / 2.0f, time, true, F_typhoon);
			break;
		default:
			freq = 0.0f;
			break;
		}
		return freq;
	}

	// do not use!
	private float Gaussian(float a, float t, float T, bool Normalize = false) {
		if (a <= 0.0f || t < 0.0f || T <= 0.0f) {
			return 0.0f;
		}
		
		float b = 3.0f;
		
		float c = 1.0f;
		
		if (Normalize) {
			a = a * 3.0f;
		}
		
		float x = ( t / T ) * 6.0f;
		return a / Mathf.Sqrt(2.0f*Mathf.PI*c) + Mathf.Exp(-Mathf.Pow(x-b, 2)/c);
	}

	
	// do not use!
	private float getHalfSin(float a, float t, float T) {
		return a * Mathf.Sin(Mathf.PI * t / T);
	}


	/// <summary>
	/// A downward parabola with vertex (p, q) that is zero at t = 0 and t = 2p; negative values
	/// become 0, and compress caps the result at threshould. E.g. q 3, p 5 and t 2.5 give a = 0.12
	/// and output 3 - 0.75 = 2.25.
	/// </summary>
	private float calcQuadraticFunction(float q, float p, float t, bool compress = false, float threshould = 0.0f) {
		if (p <= 0.0f || q <= 0.0f) {
			return 0.0f ;
		}
		float a = q / Mathf.Pow(p, 2.0f);
		float output = - a * Mathf.Pow(t - p, 2.0f) + q;
		if (compress && threshould < output) {
			return threshould;
		}
		return output < 0.0f ? 0.0f : output;

	}


	private float FM_omega(float Fc, float Fs, float m, float t) {
		return 2 * Mathf.PI * Fc * t + m * Mathf.Cos(2 * Mathf.PI * Fs * t);
	}
	
	/// <summary>
	/// Converts the FM phase from FM_omega, in radians, into degrees.
	/// </summary>
	private float FM_freq(float Fc, float Fs, float m, float t) {
		return FM_omega(Fc, Fs, m, t)*180 / Mathf.PI;
	}

}
