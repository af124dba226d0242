/*
 * Drives the sprites of one log boat on the water coaster. It counts the riders sitting in the
 * boat and, as the rider moves along a route, swaps each child sprite to the atlas frame that
 * route names, mirrored to match the route's direction. WaterCoaster picks a boat with Assign,
 * passes it each route step through UpdateTransform, and calls Release and ResetBoatParams when
 * the ride ends. Awake must run before any sprite call, because it gathers the child sprites and
 * seeds the per-sprite frame cache.
 */
using UnityEngine;
using DynamicAtlas;

public class LogBoat : MonoBehaviour
{
	/// <summary>
	/// With one seat, Full turns true after a single Assign. Full compares with ==, so sitCount is
	/// expected to stop at this value.
	/// </summary>
	private const int sitLimitCount = 1;

	[SerializeField]
	private WaterCoaster m_parent;

	[SerializeField]
	private bool m_isSplitSprite = true;

	[SerializeField]
	private string spritePrefix = string.Empty;

	private WaterCoaster coaster;

	private Transform anchor;

	private exSprite[] logSprites;

	private exSpriteAnimation[] logAnimations;

	private int[] currentIndexes;

	private int sitCount;

	private CharaAnime charaAnime;

	private CharaTransform charaTransform = new CharaTransform();

	/// <summary>
	/// Returns false and leaves param untouched when the boat is full. Otherwise it writes itself
	/// into param.boat and takes a seat.
	/// </summary>
	public bool Assign(WaterCoaster.RoutineParam param)
	{
		if (Full)
		{
			return false;
		}
		param.boat = this;
		sitCount++;
		return true;
	}

	/// <summary>
	/// Clears every seat at once instead of freeing one.
	/// </summary>
	public void Release()
	{
		sitCount = 0;
	}

	public bool Full
	{
		get
		{
			return sitCount == sitLimitCount;
		}
	}

	public bool Empty
	{
		get
		{
			return sitCount == 0;
		}
	}

	private void Awake()
	{
		coaster = m_parent;
		// When no parent is set in the inspector, falls back to the WaterCoaster on the parent
		// transform.
		if (coaster == null)
		{
			coaster = base.transform.parent.GetComponent<WaterCoaster>();
		}
		logSprites = base.transform.GetComponentsInChildren<exSprite>(true);
		logAnimations = base.transform.GetComponentsInChildren<exSpriteAnimation>(true);
		currentIndexes = new int[logSprites.Length];
		for (int i = 0; i < currentIndexes.Length; i++)
		{
			// int.MinValue never equals an atlas index, so the first _SetSprite call loads every
			// sprite. That includes sprites whose lookup returns a negative index.
			currentIndexes[i] = int.MinValue;
		}
	}

	private void _SetSprite(WaterCoaster.Route route)
	{
		Vector2 scale = logSprites[0].scale;
		// Each true flag flips the mirror once, so pairs cancel out. isRight true with the coaster
		// turned gives unflipped; all three true gives flipped.
		bool isFlipped = route.isRight ^ coaster.IsTurned() ^ route.isTurn;
		scale.x = (isFlipped ? (0f - Mathf.Abs(scale.x)) : Mathf.Abs(scale.x));
		exAtlas atlas = logSprites[0].atlas;
		for (int i = 0; i < logSprites.Length; i++)
		{
			exSprite logSprite = logSprites[i];
			// With m_isSplitSprite false, every sprite asks for the same name, prefix + "_3" for
			// spriteIndex 3. Otherwise the child's name is inserted before the underscore.
			string spriteName = spritePrefix + ((!m_isSplitSprite) ? string.Empty : logSprite.name) + "_" + route.spriteIndex;
			int atlasIndex = atlas.GetIndexByName(spriteName);
			// The safety bar takes its frame from barSpriteIndex and its scale from its own
			// sprite, and spriteIndex 4 mirrors it once more. When the bar is off it is hidden and
			// skipped, and its cache entry is left unchanged.
			if (logSprite.name == "safetybar")
			{
				if (route.isBarEnable)
				{
					spriteName = spritePrefix + logSprite.name + "_" + route.barSpriteIndex;
					atlasIndex = logSprite.atlas.GetIndexByName(spriteName);
					scale = logSprite.scale;
					scale.x = (isFlipped ? (0f - Mathf.Abs(scale.x)) : Mathf.Abs(scale.x));
					if (route.spriteIndex == 4)
					{
						scale.x = 0f - scale.x;
					}
					logSprite.scale = scale;
					logSprite.GetComponent<Renderer>().enabled = true;
				}
				else
				{
					logSprite.GetComponent<Renderer>().enabled = false;
					continue;
				}
			}
			// Loads only when the frame index changed, so repeated calls with the same route do no
			// loading. A negative index, meaning the name is not in the atlas, hides the sprite
			// and is cached as well.
			if (currentIndexes[i] != atlasIndex)
			{
				currentIndexes[i] = atlasIndex;
				if (atlasIndex < 0)
				{
					logSprite.GetComponent<Renderer>().enabled = false;
					continue;
				}
				logSprite.GetComponent<Renderer>().enabled = true;
				logSprite.scale = scale;
				// Any pending load is cancelled before the new frame name is set and loaded at low
				// priority.
				logSprite.CancelLoad();
				SpriteUtility.SetSpriteFromName(logSprite, spriteName, ItemMaterialType.Default);
				logSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
				DynamicSpriteManager.NotifyBlitComplete(logSprite);
			}
		}
	}

	public CharaTransform GetCharaTransform()
	{
		return charaTransform;
	}

	public CharaAnime GetCharaAnime()
	{
		return charaAnime;
	}

	public void UpdateTransform(WaterCoaster.Route route)
	{
		_SetSprite(route);
	}

	public void PlayLogAnimations()
	{
		foreach (exSpriteAnimation logAnimation in logAnimations)
		{
			logAnimation.Play(logAnimation.defaultAnimation.name);
		}
	}

	public void ResetBoatParams()
	{
		// Puts every sprite back on the coaster's default frame. The frame cache and renderer
		// visibility are left as they were, so the next _SetSprite still compares against the last
		// route frame.
		foreach (exSprite logSprite in logSprites)
		{
			string spriteName = spritePrefix + logSprite.name + "_" + coaster.defaultSpriteNum;
			logSprite.CancelLoad();
			SpriteUtility.SetSpriteFromName(logSprite, spriteName, ItemMaterialType.Default);
			logSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
			DynamicSpriteManager.NotifyBlitComplete(logSprite);
		}
	}
}
