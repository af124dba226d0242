/*
 * Fades a hierarchy of exSprite and exSpriteBorder components: Initialize records each one's
 * alpha, and SetAlpha then sets every alpha to its recorded value times a factor, so Initialize
 * must run first.
 */
using UnityEngine;

public class AlphaSetter
{
	private exSprite[] sprites;
	private exSpriteBorder[] border;
	private float[] spritesBeginAlpha;
	private float[] borderBeginAlphas;

	public void Initialize(GameObject rootObject)
	{
		sprites = rootObject.GetComponentsInChildren<exSprite>();
		border = rootObject.GetComponentsInChildren<exSpriteBorder>();
		spritesBeginAlpha = System.Array.ConvertAll<exSprite, float>(sprites, s => s.color.a);
		borderBeginAlphas = System.Array.ConvertAll<exSpriteBorder, float>(border, b => b.color.a);
	}

	public void SetAlpha(float a)
	{
		for (int i = 0; i < sprites.Length; ++i) {
			if (sprites[i] == null) {
				continue;
			}

			Color c = sprites[i].color;
			// For example, a recorded 0.8 with factor 0.5 gives 0.4, and repeated calls never
			// compound.
			c.a = spritesBeginAlpha[i] * a;
			sprites[i].color = c;
		}

		for (int i = 0; i < border.Length; ++i) {
			if (border[i] == null) {
				continue;
			}
			Color c = border[i].color;
			c.a = borderBeginAlphas[i] * a;
			border[i].color = c;
		}
	}
}
