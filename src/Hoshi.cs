/*
 * Makes a sprite twinkle by fading its alpha up and down once per period, scaled by the shared
 * ColorA.
 */
using System;
using UnityEngine;

public class Hoshi : MonoBehaviour
{
	public void SetParam(float freq_, float scale_)
	{
		this.freq = freq_;
		exSprite spriteComponent = base.GetComponent<exSprite>();
		spriteComponent.scale = UnityEngine.Vector3.one * scale_;
		this.time = UnityEngine.Random.Range(0f, freq_);
	}

	private void Update()
	{
		this.time = (this.time + Time.deltaTime) % this.freq;
		float phase = this.time / this.freq;
		// Triangle wave: phases 0.25 and 0.75 give 0.5, and phase 0.5 gives the peak of 1;
		// SetParam must set a nonzero freq first, or the modulo yields NaN.
		float alpha = ((phase >= 0.5f) ? (2f - phase - phase) : (phase + phase));
		UnityEngine.Color color = this.sprite.color;
		color.a = alpha * Hoshi.ColorA;
		this.sprite.color = color;
	}

	[SerializeField]
	public exSprite sprite;

	private float freq;

	private float time;

	public static float ColorA = 1f;
}
