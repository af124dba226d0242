/*
 * Animates one shooting star moving in a straight line along its rotated left direction. It stays
 * at full alpha for aliveTime, then fades its sprite over fadeTime. At alpha 0 it stops its trail
 * emitter and turns on destroyEmittor's object for a burst. It destroys itself once faded and
 * invisible to every camera, or when noDestroyTime runs out while invisible. ShootingStarManager
 * calls SetParameter right after instantiating, so those values are in place when Start reads
 * alphas and applies targetCamera.
 */
using System;
using UnityEngine;

public class ShootingStar : MonoBehaviour
{
	[SerializeField]
	private float aliveTime = 2f;

	[SerializeField]
	private float fadeTime = 1f;

	[SerializeField]
	private float particleFadeTiming = 0.3f;

	private float fadeTimeCount;

	[SerializeField]
	private exSprite sprite;

	[SerializeField]
	private ParticleAnimator particleAnimator;

	[SerializeField]
	private ParticleEmitter emitter;

	[SerializeField]
	private ParticleEmitter destroyEmittor;

	private float firstSpriteAlpha;

	private float[] firstAlphaColor;

	private float speed = 100f;

	private float noDestroyTime = 5f;

	private Camera targetCamera;

	public ShootingStar()
	{
	}

	private void _SetAlpha(float a)
	{
		Color color = this.sprite.color;
		color.a = a * this.firstSpriteAlpha;
		this.sprite.color = color;
	}

	public void SetParameter(float aliveTime_, float fadeTime_, float speed_, float angle, float scale, Camera targetCamera)
	{
		this.aliveTime = this.aliveTime / scale;
		this.aliveTime = aliveTime_;
		this.fadeTime = fadeTime_;
		// Small stars slow with the square of scale and large ones linearly: speed 100 gives 25 at
		// scale 0.5 and 200 at scale 2.
		if (scale <= 1f)
		{
			this.speed = speed_ * (scale * scale);
		}
		else
		{
			this.speed = speed_ * scale;
		}
		// The z rotation sets the flight direction used in Update.
		base.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		base.transform.localScale = Vector3.one * scale;
		ShootingStar._SetParticleScale(this.emitter, scale);
		ShootingStar._SetParticleScale(this.destroyEmittor, scale);
		this.targetCamera = targetCamera;
	}

	/// <summary>
	/// Scales size and random velocity in place on the given emitter.
	/// </summary>
	private static void _SetParticleScale(ParticleEmitter emitter, float scale)
	{
		emitter.minSize *= scale;
		emitter.maxSize *= scale;
		emitter.rndVelocity *= scale;
	}

	private void _SetParticleAlpha(float a)
	{
		Color[] colorAnimation = this.particleAnimator.colorAnimation;
		for (int i = 0; i < colorAnimation.Length; i++)
		{
			// Scales each key's alpha from Start by a, so a = 1 restores the original colours.
			colorAnimation[i].a = a * this.firstAlphaColor[i];
		}
		this.particleAnimator.colorAnimation = colorAnimation;
	}

	private void Start()
	{
		this.firstSpriteAlpha = this.sprite.color.a;
		this.firstAlphaColor = Array.ConvertAll<Color, float>(this.particleAnimator.colorAnimation, (Color c) => {
			return c.a;
		});
		this.fadeTimeCount = this.fadeTime;
		this.sprite.renderCamera = this.targetCamera;
		// Replaces the serialized emitter with the first active ParticleEmitter on this object or
		// its children.
		this.emitter = base.GetComponentInChildren<ParticleEmitter>();
	}

	public void Tap()
	{
		// Zeroing both timers makes the next Update reach alpha 0 at once, stopping the trail and
		// showing the burst; the disabled collider keeps later raycasts from hitting it again.
		this.aliveTime = 0f;
		this.fadeTimeCount = 0f;
		this.noDestroyTime = 5f;
		if (base.GetComponent<Collider>() != null)
		{
			base.GetComponent<Collider>().enabled = false;
		}
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		this.noDestroyTime -= deltaTime;
		// After the noDestroyTime grace, a star no camera sees is removed whatever its fade state.
		if (this.noDestroyTime < 0f && !base.GetComponent<Renderer>().isVisible)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		// This is Vector3.left rotated by the z angle: angle 0 moves along -x, and angle 160 moves
		// right and slightly down.
		Vector3 move = base.transform.localRotation * Vector3.left * (Time.deltaTime * this.speed);
		base.transform.localPosition += move;
		this.aliveTime -= deltaTime;
		if (this.aliveTime > 0f)
		{
			return;
		}
		this.fadeTimeCount -= deltaTime;
		// With fadeTime 0.5 and 0.25 s left, alpha is 0.5, scaled by the sprite's starting alpha.
		float alpha = Mathf.Clamp01(this.fadeTimeCount / this.fadeTime);
		this._SetAlpha(alpha);
		if (alpha <= 0f)
		{
			this.sprite.color = new Color(1f, 1f, 1f, 0f);
			if (this.emitter != null)
			{
				this.emitter.emit = false;
			}
			if (this.destroyEmittor != null && this.destroyEmittor.gameObject != null)
			{
				this.destroyEmittor.gameObject.SetActive(true);
			}
		}
		if (this.fadeTimeCount > 0f)
		{
			return;
		}
		// A fully faded star waits until its renderer is off-screen before it is destroyed.
		if (!base.GetComponent<Renderer>().isVisible)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
