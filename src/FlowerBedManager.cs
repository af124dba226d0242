using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A flower bed. A seed sown in it (SetGrowStart takes one of the player's seeds) grows for the
/// seed's WaitTime, while cats water the beds of that seed (CharacterState_FlowerBedGrow, through
/// GetGrowingField); then it blooms with a flower drawn from the seed's table
/// (FlowerBedSettingsUtil.LotFlower). Harvest gives the player the flower and counts it in the
/// flower book (FlowerBedController), which opens the new-flower dialog for a first one.
///
/// Seam with the island's touch handling (TouchController), which sows and picks by dragging over
/// the beds: it calls SetGrowStart / Harvest and sends a free cat to CharacterState.FlowerBedGrow
/// with the seed.
/// </summary>
public class FlowerBedManager : MonoBehaviour
{
	/// <summary>NONE: nothing sown; Empty: a seed grows (no flower yet); Bloom: ready to pick.</summary>
	public enum GrowState
	{
		NONE,
		Empty,
		Bloom,
	}

	private static Dictionary<ItemList, HashSet<FlowerBedManager>> s_GrowingFields = new Dictionary<ItemList, HashSet<FlowerBedManager>>();

	public GrowState m_GrowState = GrowState.NONE;
	public int m_FieldId;
	/// <summary>The seed sown.</summary>
	public ItemList m_GrowItem = ItemList.NONE;
	/// <summary>When the seed was sown (GameController.GetNowTime).</summary>
	public long m_PlantTime;
	/// <summary>The flower in bloom.</summary>
	public ItemList m_Flower = ItemList.NONE;

	[SerializeField]
	private GameObject m_SeedObject;
	[SerializeField]
	private exSprite m_FlowerSprite;

	public static void ResetStaticValues()
	{
		s_GrowingFields.Clear();
	}

	/// <summary>
	/// The beds where the seed grows now; a bed leaves the set when it blooms.
	/// </summary>
	public static HashSet<FlowerBedManager> GetGrowingField(ItemList seed)
	{
		HashSet<FlowerBedManager> fields;
		if (!s_GrowingFields.TryGetValue(seed, out fields))
		{
			fields = new HashSet<FlowerBedManager>();
			s_GrowingFields.Add(seed, fields);
		}
		return fields;
	}

	void Start()
	{
		UpdateLooks();
	}

	void Update()
	{
		if (m_GrowState == GrowState.Empty && GetRemainingTime() <= 0)
		{
			m_Flower = FlowerBedSettingsUtil.I.LotFlower(m_GrowItem);
			m_GrowState = GrowState.Bloom;
			GetGrowingField(m_GrowItem).Remove(this);
			UpdateLooks();
		}
	}

	void OnDestroy()
	{
		if (m_GrowItem != ItemList.NONE)
		{
			GetGrowingField(m_GrowItem).Remove(this);
		}
	}

	/// <summary>
	/// Sows one of the player's seeds in an empty bed; false when the bed is not empty or the player
	/// holds no such seed.
	/// </summary>
	public bool SetGrowStart(ItemList seed)
	{
		if (m_GrowState != GrowState.NONE || PlayerController.GetItemCount(seed) <= 0)
		{
			return false;
		}
		PlayerController.AddItemCount(seed, -1);
		m_GrowItem = seed;
		m_PlantTime = GameController.GetNowTime();
		m_GrowState = GrowState.Empty;
		GetGrowingField(seed).Add(this);
		UpdateLooks();
		return true;
	}

	/// <summary>
	/// Seconds until the bed blooms (0 when nothing grows).
	/// </summary>
	public int GetRemainingTime()
	{
		if (m_GrowState != GrowState.Empty)
		{
			return 0;
		}
		float growTime = GameController.sInstance.m_ItemList.Param[(int)m_GrowItem].WaitTime;
		return Mathf.Max(0, Mathf.CeilToInt(growTime - GameController.GetDiffTime(m_PlantTime)));
	}

	/// <summary>
	/// Picks the flower in bloom: the player gets it, the flower book counts it, and the bed is
	/// empty again. NONE when nothing was picked.
	/// </summary>
	public ItemList Harvest()
	{
		if (m_GrowState != GrowState.Bloom || !PlayerController.AddItemCount(m_Flower, 1))
		{
			return ItemList.NONE;
		}
		ItemList flower = m_Flower;
		bool first = FlowerBedController.I.IsFirstGet(flower);
		FlowerBedController.I.AddTotalCount(flower);
		FlowerBedController.I.AddTotalCountDictionary(flower);
		FlowerBedController.I.CheckAchievement(flower);
		PlayerController.AddExperience(GameController.sInstance.m_ItemList.Param[(int)flower].ExperiencePoint);

		m_GrowState = GrowState.NONE;
		m_GrowItem = ItemList.NONE;
		m_Flower = ItemList.NONE;
		m_PlantTime = 0;
		UpdateLooks();

		if (first)
		{
			NewFlowerDialog dialog = UIController.GetDialog<NewFlowerDialog>("DialogNewFlower");
			if (dialog != null)
			{
				dialog.SetItem(flower);
				UIController.OpenDialog("DialogNewFlower");
			}
		}
		return flower;
	}

	private void UpdateLooks()
	{
		if (m_SeedObject != null)
		{
			m_SeedObject.SetActive(m_GrowState == GrowState.Empty);
		}
		if (m_FlowerSprite != null)
		{
			m_FlowerSprite.gameObject.SetActive(m_GrowState == GrowState.Bloom);
			if (m_GrowState == GrowState.Bloom)
			{
				SpriteUtility.SetItemSprite3(m_FlowerSprite, m_Flower, ItemMaterialType.Default);
			}
		}
	}
}
