/*
 * Animates one exSprite. Optional blinking and scaling ping-pong its color and scale between two
 * serialized endpoints each frame. Fadein and Fadeout tween alpha and an extra growth factor
 * through iTween, which calls _Set by name. Every effect multiplies baseColor and baseScale, which
 * Awake captures.
 */
using UnityEngine;

public class CircleFadeout : MonoBehaviour
{
	exSprite		sprite;

	Vector2 baseScale;
	Color	baseColor;

	[SerializeField]
	float	fadeoutTime;

	[SerializeField]
	float	fadeoutScale;


	[SerializeField]
	Color	blinkingColorBegin;

	[SerializeField]
	Color	blinkingColorEnd;


	[SerializeField]
	float	movingScaleRateBegin;

	[SerializeField]
	float	movingScaleRateEnd;



	bool	blinking				= false;
	float	blinkingProgress;
	/// <summary>
	/// Holds half the requested cycle; its sign gives the direction, with positive rising toward 1
	/// and negative falling toward 0.
	/// </summary>
	float	blinkingTurnTime;

	bool	scaling					= false;
	float	scalingProgress;
	float	scalingTurnTime;

	void Awake()
	{
		sprite			= GetComponent<exSprite>();

		baseColor		= sprite.color;
		baseScale		= sprite.scale;
	}

	void Update()
	{
		if (blinking)
		{
			_UpdateBlinking();
		}
		
		if (scaling)
		{
			_UpdateScale();
		}
	}

	void _UpdateBlinking()
	{
		blinkingProgress	+= Time.deltaTime / blinkingTurnTime;
		Debug.Log (blinkingProgress);

		if (blinkingTurnTime > 0f)
		{
			// Clamp and reverse: with turnTime 0.5 the half-time is 0.25, so progress climbs from
			// 0 to 1 in 0.25 s and falls back in the next 0.25 s.
			if (blinkingProgress > 1f)
			{
				blinkingProgress	= 1f;

				blinkingTurnTime	= -blinkingTurnTime;
			}
		}
		else
		{
			if (blinkingProgress < 0f)
			{
				blinkingProgress	= 0f;

				blinkingTurnTime	= -blinkingTurnTime;
			}
		}

		sprite.color	= baseColor * _GetBlinkingColor();
	}

	void _UpdateScale()
	{
		scalingProgress		+= Time.deltaTime / scalingTurnTime;
		
		if (scalingTurnTime > 0f)
		{
			if (scalingProgress > 1f)
			{
				scalingProgress	= 1f;
				
				scalingTurnTime	= -scalingTurnTime;
			}
		}
		else
		{
			if (scalingProgress < 0f)
			{
				scalingProgress	= 0f;
				
				scalingTurnTime	= -scalingTurnTime;
			}
		}

		sprite.scale	= baseScale * _GetMovingScaleRate();
	}

	public void SetBlinking(bool on, float turnTime = 0.5f)
	{
		// Repeated calls with the same state do nothing, so a new turnTime takes effect only after
		// switching off and on again.
		if (blinking == on)
		{
			return;
		}

		blinking		= on;
		blinkingTurnTime	= turnTime * 0.5f;

		if (!on)
		{
			// Turning off restores the unmodified color; scaling likewise restores baseScale.
			sprite.color	= baseColor;
		}
	}

	public void SetScaling(bool on, float turnTime = 0.5f)
	{
		if (scaling == on)
		{
			return;
		}

		scaling			= on;
		scalingTurnTime		= turnTime * 0.5f;

		if (!on)
		{
			sprite.scale	= baseScale;
		}
	}

	Color _GetBlinkingColor()
	{
		return Color.Lerp(blinkingColorBegin, blinkingColorEnd, blinkingProgress);
	}

	float _GetMovingScaleRate()
	{
		return Mathf.Lerp (movingScaleRateBegin, movingScaleRateEnd, scalingProgress);
	}

	public void Fadein()
	{
		gameObject.SetActive(true);

		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f,
		                                       "onupdatetarget", gameObject, "onupdate", "_Set",
		                                       "time", fadeoutTime));
	}

	public void Fadeout()
	{
		// Captures the current scale so the growth starts from whatever size the sprite has now;
		// this also changes the base that scaling uses.
		baseScale		= sprite.scale;

		iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f,
		                                       "onupdatetarget", gameObject, "onupdate", "_Set",
		                                       "oncomplete", "_OnCompleted",
		                                       "time", fadeoutTime));
	}

	private void _Set(float a)
	{
		Color color		= baseColor;
		color.a			*= a;
		sprite.color	= color;

		if (blinking)
		{
			color		*= _GetBlinkingColor();
		}
		
		// Extra growth shrinks as a rises: with fadeoutScale 0.5, a = 0 gives 1.5 times baseScale
		// and a = 1 gives 1 times.
		float s			= fadeoutScale * (1f - a) + 1f;
		sprite.scale		= baseScale * s;
	}

	private void _OnCompleted()
	{
		// Deactivates only after the fadeout tween finishes; Fadein reactivates the object first.
		gameObject.SetActive(false);
	}
}
