using UnityEngine;

/// <summary>
/// The fish book (opened by name "DialogFishDictionary"): when it opens, a copy of m_PhotoObject for each fish of the
/// fish table, in rows under m_ScrollObj, its "Fish" dark until the player has caught it (FishingController.GetFishRecord).
/// A copy is the fish's button, named by its item, which opens its page.
/// </summary>
public class FishDictionaryDialog : DialogBase
{
	private const int COLUMN_COUNT = 4;
	private const float PHOTO_WIDTH = 150f;
	private const float PHOTO_HEIGHT = 170f;
	private const int VISIBLE_ROWS = 3;

	public GameObject m_PhotoObject;

	/// <summary>The scale a fish's icon is drawn at (its item's icon scale).</summary>
	public static Vector2 GetFishSize(ItemList fish)
	{
		ItemListParam.InnerClass param = GameController.GetItemParam(fish);
		return new Vector2(param.IconScaleX, param.IconScaleY);
	}

	protected override void StartOpen()
	{
		foreach (Transform cached in m_ScrollObj.transform)
		{
			Destroy(cached.gameObject);
		}
		m_PhotoObject.SetActive(false);

		FishListParam.InnerClass[] fishes = FishingController.sInstance.fishParams.Param;
		for (int i = 0; i < fishes.Length; i++)
		{
			ItemList fish = fishes[i].Name;
			GameObject photo = Instantiate(m_PhotoObject);
			photo.name = fish.ToString();
			photo.transform.parent = m_ScrollObj.transform;
			photo.transform.localPosition = new Vector3(PHOTO_WIDTH * (i % COLUMN_COUNT - (COLUMN_COUNT - 1) * 0.5f), -PHOTO_HEIGHT * (i / COLUMN_COUNT), 0f);
			photo.transform.localScale = Vector3.one;
			photo.SetActive(true);

			exSprite sprite = photo.transform.Find("Fish").GetComponent<exSprite>();
			SpriteUtility.SetItemDynamicSprite(sprite, fish);
			sprite.scale = GetFishSize(fish);
			sprite.color = (FishingController.GetFishRecord(fish) != null) ? Color.white : Color.black;
		}

		int rows = (fishes.Length + COLUMN_COUNT - 1) / COLUMN_COUNT;
		SetLimit(PHOTO_HEIGHT * Mathf.Max(0, rows - VISIBLE_ROWS));
	}

	protected override void Opened()
	{
		CheckTouch();
		UpdateReverb();
		OverLimitCheck();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		default:
			ItemList fish;
			if (System.Enum.TryParse(iButton.name, out fish))
			{
				UIController.OpenDialogFishDictionaryDetail(fish);
			}
			break;
		}
	}
}
