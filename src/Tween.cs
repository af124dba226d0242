/*
 * Maps iTween.EaseType values to easing functions that move from start to end as value runs from 0
 * to 1. Each Vector3 form eases a scalar from 0 to 1 and then scales end - start by that result,
 * so every axis follows the same curve. Only easeOutElastic clamps value. The other curves
 * extrapolate freely for values outside 0 to 1.
 */
using UnityEngine;

/// <summary>
/// Easing curves: each goes from start (value 0) to end (value 1), for numbers and for points.
/// </summary>
public static class Tween
{
	public delegate float EasingFunction(float start, float end, float value);

	public delegate Vector3 EasingFunctionVector3(Vector3 start, Vector3 end, float value);

	public static EasingFunction GetEasingFunction(iTween.EaseType type)
	{
		switch (type)
		{
		case iTween.EaseType.easeInQuad: return easeInQuad;
		case iTween.EaseType.easeInOutQuad: return easeInOutQuad;
		case iTween.EaseType.easeInCubic: return easeInCubic;
		case iTween.EaseType.easeOutCubic: return easeOutCubic;
		case iTween.EaseType.easeInOutCubic: return easeInOutCubic;
		case iTween.EaseType.easeInQuart: return easeInQuart;
		case iTween.EaseType.easeOutExpo: return easeOutExpo;
		case iTween.EaseType.easeOutElastic: return easeOutElastic;
		// Any ease type without a case here falls back to linear movement.
		default: return linear;
		}
	}

	public static EasingFunctionVector3 GetEasingFunctionVector3(iTween.EaseType type)
	{
		EasingFunction ease = GetEasingFunction(type);
		// The returned lambda captures ease. With easeInQuad and value 0.5, ease gives 0.25, so
		// the point sits a quarter of the way from start to end.
		return (start, end, value) => start + (end - start) * ease(0f, 1f, value);
	}

	public static float linear(float start, float end, float value)
	{
		return start + (end - start) * value;
	}

	public static Vector3 linear(Vector3 start, Vector3 end, float value)
	{
		return start + (end - start) * value;
	}

	public static float easeInQuad(float start, float end, float value)
	{
		return start + (end - start) * value * value;
	}

	public static float easeInOutQuad(float start, float end, float value)
	{
		// The range is split at the midpoint. The first half uses half of a quadratic ease-in, and
		// the second half uses the mirrored ease-out.
		value *= 2f;
		if (value < 1f)
		{
			return start + (end - start) * 0.5f * value * value;
		}
		value -= 1f;
		// For value 0.75: doubled to 1.5, then reduced to 0.5. Then 0.5 * (0.5 - 2) - 1 = -1.75,
		// and -0.5 * -1.75 = 0.875 of the way.
		return start - (end - start) * 0.5f * (value * (value - 2f) - 1f);
	}

	public static Vector3 easeInOutQuad(Vector3 start, Vector3 end, float value)
	{
		return start + (end - start) * easeInOutQuad(0f, 1f, value);
	}

	public static float easeInCubic(float start, float end, float value)
	{
		return start + (end - start) * value * value * value;
	}

	public static float easeOutCubic(float start, float end, float value)
	{
		// Shifting value down by one mirrors the cubic. For value 0.5: -0.5 cubed is -0.125, plus
		// 1 gives 0.875.
		value -= 1f;
		return start + (end - start) * (value * value * value + 1f);
	}

	public static float easeInOutCubic(float start, float end, float value)
	{
		value *= 2f;
		if (value < 1f)
		{
			return start + (end - start) * 0.5f * value * value * value;
		}
		// For value 0.75: doubled to 1.5, then reduced to -0.5. Then (-0.125 + 2) * 0.5 = 0.9375
		// of the way.
		value -= 2f;
		return start + (end - start) * 0.5f * (value * value * value + 2f);
	}

	public static float easeInQuart(float start, float end, float value)
	{
		return start + (end - start) * value * value * value * value;
	}

	public static float easeInOutQuint(float start, float end, float value)
	{
		value *= 2f;
		if (value < 1f)
		{
			return start + (end - start) * 0.5f * value * value * value * value * value;
		}
		value -= 2f;
		return start + (end - start) * 0.5f * (value * value * value * value * value + 2f);
	}

	public static Vector3 easeInOutQuint(Vector3 start, Vector3 end, float value)
	{
		return start + (end - start) * easeInOutQuint(0f, 1f, value);
	}

	public static float easeOutExpo(float start, float end, float value)
	{
		// At value 1 this gives 1 - 2^-10, about 0.999, so the curve ends just short of end rather
		// than exactly on it.
		return start + (end - start) * (1f - Mathf.Pow(2f, -10f * value));
	}

	public static float easeOutElastic(float start, float end, float value)
	{
		// Values at or beyond the ends are pinned exactly to start or end. This also avoids the
		// sine term at the boundaries.
		if (value <= 0f || value >= 1f)
		{
			return value <= 0f ? start : end;
		}
		const float period = 0.3f;
		// The sine swings around 1 with a decay of 2^(-10 * value), overshooting end and settling
		// back. At value 0.075 (period / 4) the sine argument is 0, so the result is exactly end.
		return start + (end - start) * (Mathf.Pow(2f, -10f * value) * Mathf.Sin((value - period / 4f) * (2f * Mathf.PI) / period) + 1f);
	}
}
