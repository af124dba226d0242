using System.Collections;
using UnityEngine;

/// <summary>
/// The rest of the event fish book: its pages are built when it opens (CreateDictionary), one photo
/// of m_PhotoObject a fish of the fishing point, in rows under m_ScrollObj. A photo is named after its
/// fish (ButtonReleased reads the name from its "Photo" button's parent) and shows what its art holds:
/// the fish ("Fish", dark until caught in this event), the NEW mark ("Photo/New"), the three goals
/// ("Achieve1".."Achieve3", lit once reached) and the background ("Background", gold once all three
/// are reached).
/// </summary>
public partial class EventFishDictionaryDialog
{
	private const int COLUMN_COUNT = 4;
	private const float PHOTO_WIDTH = 150f;
	private const float PHOTO_HEIGHT = 170f;
	private const int VISIBLE_ROWS = 3;

	private IEnumerator CreateDictionary()
	{
		foreach (GameObject cached in m_ChachedPhotoList)
		{
			Destroy(cached);
		}
		m_ChachedPhotoList.Clear();
		m_PhotoObject.SetActive(false);

		FishListParam.InnerClass[] fishes = FishingController.sInstance.fishParams.Param;
		for (int i = 0; i < fishes.Length; i++)
		{
			ItemList fish = fishes[i].Name;
			FishingModel.FishRecord record = EventFishDictionaryController.I.GetFishRecord(fish);

			GameObject photo = Instantiate(m_PhotoObject);
			photo.name = fish.ToString();
			photo.transform.parent = m_ScrollObj.transform;
			photo.transform.localPosition = new Vector3(PHOTO_WIDTH * (i % COLUMN_COUNT - (COLUMN_COUNT - 1) * 0.5f), -PHOTO_HEIGHT * (i / COLUMN_COUNT), 0f);
			photo.transform.localScale = Vector3.one;
			photo.SetActive(true);
			m_ChachedPhotoList.Add(photo);

			Transform newMark = photo.transform.Find("Photo/New");
			if (newMark != null)
			{
				newMark.gameObject.SetActive(record != null && record.isNew);
			}
			Transform fishPart = photo.transform.Find("Fish");
			if (fishPart != null)
			{
				exSprite sprite = fishPart.GetComponent<exSprite>();
				SpriteUtility.SetItemDynamicSprite(sprite, fish);
				sprite.scale = GetFishSize(fish);
				sprite.color = (record != null) ? Color.white : Color.black;
			}
			int[] states = (record != null) ? new int[] { record.achieve1_state, record.achieve2_state, record.achieve3_state } : new int[3];
			bool isComplete = true;
			for (int j = 0; j < states.Length; j++)
			{
				isComplete &= states[j] != 0;
				Transform achieve = photo.transform.Find("Achieve" + (j + 1));
				if (achieve != null)
				{
					SetAchieveView(achieve, states[j] != 0);
				}
			}
			Transform background = photo.transform.Find("Background");
			if (background != null)
			{
				background.GetComponent<exSprite>().color = isComplete ? PHOTO_BG_COMPLEATE : PHOTO_BG_NORMAL;
			}
			yield return null;
		}

		int rows = (fishes.Length + COLUMN_COUNT - 1) / COLUMN_COUNT;
		SetLimit(PHOTO_HEIGHT * Mathf.Max(0, rows - VISIBLE_ROWS));
	}
}
