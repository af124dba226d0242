/*
 * Spins this object's yaw in an endless coroutine: it rolls a wind type, rotates for that type's
 * duration with a per-frame step from GetWindVelocity, then stays still for a random pause. The
 * step's shape depends on the type: a sine that swings back and forth for FLIP, a parabola for
 * SOFT, and a capped parabola for TYPHOON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherCock : MonoBehaviour
{
	public enum WindVelocity
	{
		/// <summary>
		/// NONE marks the still pause between episodes and gives zero rotation.
		/// </summary>
		NONE = 1,
		FLIP = 2,
		SOFT = 3,
		TYPHOON = 4
	}

	private WindVelocity type;

	private float freq;

	[SerializeField]
	private float DEFAULT_WAIT_TIME = 20f;

	[SerializeField]
	private float SOFT_BREEZE_TIME = 10f;

	[SerializeField]
	private float FLIP_TIME = 8f;

	[SerializeField]
	private float TYPHOON_TIME = 4f;

	[SerializeField]
	private float m_dTheta = 0.5f;

	[SerializeField]
	private float F_flip = 1f;

	[SerializeField]
	private float F_soft = 3f;

	[SerializeField]
	private float F_typhoon = 6f;

	private void Start()
	{
		StartCoroutine("RandomRotation");
	}

	private IEnumerator RandomRotation()
	{
		float t = 0f;
		while (true)
		{
			type = GetWindType();
			float WAIT_TIME = GetWaitTime(type);
			t = 0f;
			while (t < WAIT_TIME)
			{
				freq = GetWindVelocity(type, t, Time.deltaTime);
				Vector3 rot = base.transform.rotation.eulerAngles;
				rot.y += freq;
				base.transform.rotation = Quaternion.Euler(rot);
				t += Time.deltaTime;
				yield return null;
			}
			t = 0f;
			type = WindVelocity.NONE;
			// The upper bound is drawn again on every check, between half and all of
			// DEFAULT_WAIT_TIME, so the pause length is not fixed in advance.
			while (t < UnityEngine.Random.Range(DEFAULT_WAIT_TIME * 0.5f, DEFAULT_WAIT_TIME))
			{
				t += Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
	}

	private WindVelocity GetWindType()
	{
		// Integer Range gives 0 to 98: 50 of the 99 values give SOFT, 30 give FLIP and the
		// remaining 19 give TYPHOON.
		int roll = UnityEngine.Random.Range(0, 99);
		if (roll < 50)
		{
			return WindVelocity.SOFT;
		}
		if (roll < 80)
		{
			return WindVelocity.FLIP;
		}
		return WindVelocity.TYPHOON;
	}

	private float GetWaitTime(WindVelocity type)
	{
		if (type == WindVelocity.FLIP)
		{
			return FLIP_TIME;
		}
		if (type == WindVelocity.SOFT)
		{
			return SOFT_BREEZE_TIME;
		}
		return TYPHOON_TIME;
	}

	/// <summary>
	/// Each frame's yaw step is 360 * m_dTheta * dt * shape, so the rotation speed does not depend
	/// on frame rate.
	/// </summary>
	private float GetWindVelocity(WindVelocity type, float time, float dt)
	{
		float result = 0f;
		switch (type)
		{
		case WindVelocity.NONE:
			return 0f;
		case WindVelocity.SOFT:
			result = 360f * m_dTheta * dt * calcQuadraticFunction(F_soft, SOFT_BREEZE_TIME / 2f, time);
			break;
		case WindVelocity.FLIP:
			result = 360f * m_dTheta * dt * Mathf.Sin((float)Math.PI * 2f * F_flip * time);
			break;
		case WindVelocity.TYPHOON:
			result = 360f * m_dTheta * dt * calcQuadraticFunction(10f, TYPHOON_TIME / 2f, time, compress: true, F_typhoon);
			break;
		default:
			result = 0f;
			break;
		}
		return result;
	}

	private float Gaussian(float a, float t, float T, bool Normalize = false)
	{
		if (a <= 0f || t < 0f || T <= 0f)
		{
			return 0f;
		}
		float center = 3f;
		float variance = 1f;
		if (Normalize)
		{
			a *= 3f;
		}
		float x = t / T * 6f;
		float coefficient = a / Mathf.Sqrt(2f * (float)Math.PI * variance);
		return coefficient + Mathf.Exp((0f - Mathf.Pow(x - center, 2f)) / variance);
	}

	private float getHalfSin(float a, float t, float T)
	{
		return a * Mathf.Sin((float)Math.PI * t / T);
	}

	/// <summary>
	/// Gives q at t = p and 0 at t = 0 and t = 2p, clamped at 0; compress caps it at threshould.
	/// For typhoon, q = 10 and p = 2, so at t = 1 the value is 7.5, capped to 6.
	/// </summary>
	private float calcQuadraticFunction(float q, float p, float t, bool compress = false, float threshould = 0f)
	{
		if (p <= 0f || q <= 0f)
		{
			return 0f;
		}
		float coefficient = q / Mathf.Pow(p, 2f);
		float value = (0f - coefficient) * Mathf.Pow(t - p, 2f) + q;
		if (compress && threshould < value)
		{
			return threshould;
		}
		return (!(value < 0f)) ? value : 0f;
	}

	private float FM_omega(float Fc, float Fs, float m, float t)
	{
		return (float)Math.PI * 2f * Fc * t + m * Mathf.Cos((float)Math.PI * 2f * Fs * t);
	}

	/// <summary>
	/// Converts the phase from FM_omega from radians to degrees.
	/// </summary>
	private float FM_freq(float Fc, float Fs, float m, float t)
	{
		return FM_omega(Fc, Fs, m, t) * 180f / (float)Math.PI;
	}
}
