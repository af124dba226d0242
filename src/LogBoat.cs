using UnityEngine;
using DynamicAtlas;

public class LogBoat : MonoBehaviour
{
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

	public void Release()
	{
		sitCount = 0;
	}

	public bool Full
	{
		get
		{
			// sitCount only reaches 1 through Assign, which refuses once Full, so each boat seats
			// one cat.
			return sitCount == 1;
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
		if (coaster == null)
		{
			coaster = base.transform.parent.GetComponent<WaterCoaster>();
		}
		logSprites = base.transform.GetComponentsInChildren<exSprite>(true);
		logAnimations = base.transform.GetComponentsInChildren<exSpriteAnimation>(true);
		currentIndexes = new int[logSprites.Length];
		for (int i = 0; i < currentIndexes.Length; i++)
		{
			// int.MinValue never matches a real atlas index, so the first _SetSprite call always
			// applies a sprite.
			currentIndexes[i] = int.MinValue;
		}
	}

	private void _SetSprite(WaterCoaster.Route route)
	{
		Vector2 scale = logSprites[0].scale;
		// Each true flag flips the facing, and two flips cancel out.
		bool flag = route.isRight ^ coaster.IsTurned() ^ route.isTurn;
		scale.x = (flag ? (0f - Mathf.Abs(scale.x)) : Mathf.Abs(scale.x));
		exAtlas atlas = logSprites[0].atlas;
		for (int i = 0; i < logSprites.Length; i++)
		{
			exSprite exSprite2 = logSprites[i];
			string name = spritePrefix + ((!m_isSplitSprite) ? string.Empty : exSprite2.name) + "_" + route.spriteIndex;
			// A negative index means no sprite by that name, and the renderer is then hidden
			// below.
			int num = atlas.GetIndexByName(name);
			if (exSprite2.name == "safetybar")
			{
				if (route.isBarEnable)
				{
					name = spritePrefix + exSprite2.name + "_" + route.barSpriteIndex;
					num = exSprite2.atlas.GetIndexByName(name);
					scale = exSprite2.scale;
					scale.x = (flag ? (0f - Mathf.Abs(scale.x)) : Mathf.Abs(scale.x));
					// Sprite index 4 needs the safety bar mirrored again, on top of the facing
					// flip.
					if (route.spriteIndex == 4)
					{
						scale.x = 0f - scale.x;
					}
					exSprite2.scale = scale;
					exSprite2.GetComponent<Renderer>().enabled = true;
				}
				else
				{
					exSprite2.GetComponent<Renderer>().enabled = false;
					continue;
				}
			}
			// A sprite is reloaded only when its atlas index changes. Repeated route points keep
			// the loaded sprite.
			if (currentIndexes[i] != num)
			{
				currentIndexes[i] = num;
				if (num < 0)
				{
					exSprite2.GetComponent<Renderer>().enabled = false;
					continue;
				}
				exSprite2.GetComponent<Renderer>().enabled = true;
				exSprite2.scale = scale;
				exSprite2.CancelLoad();
				SpriteUtility.SetSpriteFromName(exSprite2, name, ItemMaterialType.Default);
				exSprite2.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
				DynamicSpriteManager.NotifyBlitComplete(exSprite2);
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
		exSpriteAnimation[] array = logAnimations;
		foreach (exSpriteAnimation exSpriteAnimation2 in array)
		{
			exSpriteAnimation2.Play(exSpriteAnimation2.defaultAnimation.name);
		}
	}

	public void ResetBoatParams()
	{
		exSprite[] array = logSprites;
		foreach (exSprite exSprite2 in array)
		{
			// The default sprite name always includes the sprite name, even when m_isSplitSprite
			// is false.
			string name = spritePrefix + exSprite2.name + "_" + coaster.defaultSpriteNum;
			exSprite2.CancelLoad();
			SpriteUtility.SetSpriteFromName(exSprite2, name, ItemMaterialType.Default);
			exSprite2.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
			DynamicSpriteManager.NotifyBlitComplete(exSprite2);
		}
	}
}
