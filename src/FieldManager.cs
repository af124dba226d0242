using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A field on the island. A crop sown in it (SetGrowStart) grows for the crop's WaitTime, while
/// cats water the growing fields of that crop (CharacterState_Farming, through GetGrowingField),
/// and is then ready to harvest (Harvest: one of the crop and its experience to the player).
///
/// Seam with the island's touch handling (TouchController), which sows and reaps by dragging over
/// the fields: it calls SetGrowStart / Harvest and sends a free cat to CharacterState.Farming with
/// the crop.
/// </summary>
public class FieldManager : MonoBehaviour
{
	public enum FieldState
	{
		NONE,
		Grow,
		Finish,
	}

	private static Dictionary<ItemList, HashSet<FieldManager>> s_GrowingFields = new Dictionary<ItemList, HashSet<FieldManager>>();

	public FieldState m_State = FieldState.NONE;
	public int m_FieldId;
	public ItemList m_GrowItem = ItemList.NONE;
	/// <summary>When the crop was sown (GameController.GetNowTime).</summary>
	public long m_PlantTime;

	[SerializeField]
	private exSprite m_CropSprite;

	public static void ResetStaticValues()
	{
		s_GrowingFields.Clear();
	}

	/// <summary>
	/// The fields where the crop grows now; a field leaves the set when its crop is ripe.
	/// </summary>
	public static HashSet<FieldManager> GetGrowingField(ItemList item)
	{
		HashSet<FieldManager> fields;
		if (!s_GrowingFields.TryGetValue(item, out fields))
		{
			fields = new HashSet<FieldManager>();
			s_GrowingFields.Add(item, fields);
		}
		return fields;
	}

	void Start()
	{
		// A crop sown before a load (GameController.ApplyGrowData) grows on.
		if (m_State == FieldState.Grow)
		{
			GetGrowingField(m_GrowItem).Add(this);
		}
		UpdateLooks();
	}

	void Update()
	{
		if (m_State == FieldState.Grow && GetRemainingTime() <= 0)
		{
			m_State = FieldState.Finish;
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
	/// Sows the crop in an empty field.
	/// </summary>
	public bool SetGrowStart(ItemList item)
	{
		if (m_State != FieldState.NONE)
		{
			return false;
		}
		m_GrowItem = item;
		m_PlantTime = GameController.GetNowTime();
		m_State = FieldState.Grow;
		GetGrowingField(item).Add(this);
		UpdateLooks();
		return true;
	}

	/// <summary>
	/// Seconds until the crop is ripe (0 when not growing).
	/// </summary>
	public int GetRemainingTime()
	{
		if (m_State != FieldState.Grow)
		{
			return 0;
		}
		float growTime = GameController.sInstance.m_ItemList.Param[(int)m_GrowItem].WaitTime;
		return Mathf.Max(0, Mathf.CeilToInt(growTime - GameController.GetDiffTime(m_PlantTime)));
	}

	/// <summary>
	/// Reaps a ripe crop: the player gets one of it and its experience, the harvest missions count
	/// it, and the field is empty again. NONE when nothing was reaped.
	/// </summary>
	public ItemList Harvest()
	{
		if (m_State != FieldState.Finish || !PlayerController.AddItemCount(m_GrowItem, 1))
		{
			return ItemList.NONE;
		}
		ItemList item = m_GrowItem;
		PlayerController.AddExperience(GameController.sInstance.m_ItemList.Param[(int)item].ExperiencePoint);
		// Its star flies to the gauge and adds the shown experience (the level-up dialog comes from that).
		GameController.CreateExpStar(gameObject, item);
		MissionController.I.AddCount(MissionType.HARVEST, 1, item);
		m_State = FieldState.NONE;
		m_GrowItem = ItemList.NONE;
		m_PlantTime = 0;
		UpdateLooks();
		return item;
	}

	private void UpdateLooks()
	{
		if (m_CropSprite == null)
		{
			return;
		}
		m_CropSprite.gameObject.SetActive(m_State != FieldState.NONE);
		if (m_State != FieldState.NONE)
		{
			SpriteUtility.SetItemSprite3(m_CropSprite, m_GrowItem, ItemMaterialType.Default);
		}
	}
}
