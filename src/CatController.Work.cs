using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rest of CatController: sending cats to decorations and work, speech balloons and accessories.
/// </summary>
public partial class CatController : MonoBehaviour
{
	/// <summary>The accessory managers of the island's cats (includeInactive: the hidden ones too).</summary>
	public static List<CharacterAccessoryManager> GetCharacterAccessory(bool includeInactive)
	{
		List<CharacterAccessoryManager> list = new List<CharacterAccessoryManager>();
		foreach (Character chara in Character.GetCharaList())
		{
			if (chara.SubParam != null || chara.m_AccessoryManager == null)
			{
				continue;
			}
			if (!includeInactive && !chara.gameObject.activeInHierarchy)
			{
				continue;
			}
			list.Add(chara.m_AccessoryManager);
		}
		return list;
	}

	//===================================================================
	// SENDING CATS
	//===================================================================
	/// <summary>
	/// Sends the nearest free cats to the decoration of objManager: count of them, or as many as the
	/// decoration calls (attractsWhenCall).
	/// </summary>
	public static void GotoFreeCatToDecoparts(ObjectManager objManager, bool far, int? count = null)
	{
		GotoFreeCatToDecoparts(objManager, far, count, null);
	}

	public static void GotoFreeCatToDecoparts(ObjectManager objManager, bool far, int? count, Character caller)
	{
		if (objManager == null)
		{
			return;
		}
		DecopartsManager decoparts = objManager.GetComponent<DecopartsManager>();
		if (decoparts == null)
		{
			return;
		}
		int attractCount = count.HasValue ? count.Value : decoparts.attractsWhenCall;
		Character[] exclude = caller != null ? new Character[] { caller } : null;
		foreach (Character chara in GetNearFreeCat(objManager.transform.localPosition, attractCount, exclude, far))
		{
			chara.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager));
		}
	}

	/// <summary>The nearest free cat waters the growing trees of item.</summary>
	public static void TreeGrow(Vector3 position, ItemList item)
	{
		_SendNearFreeCat(position, CharacterState.TreeGrow, (int)item, false);
	}

	/// <summary>After a load: a free cat goes on watering the growing trees of item.</summary>
	public static void ResumeTreeGrow(ItemList item)
	{
		_SendNearFreeCat(Vector3.zero, CharacterState.TreeGrow, (int)item, true);
	}

	/// <summary>The nearest free cat works on the upgrade of a building.</summary>
	public static void UpgradeStart(UpgradeEventManager upgrade)
	{
		_SendNearFreeCat(upgrade.transform.localPosition, CharacterState.UpgradeEvent_Work, upgrade, false);
	}

	public static void ResumeUpgradeEvent(UpgradeEventManager upgrade)
	{
		_SendNearFreeCat(upgrade.transform.localPosition, CharacterState.UpgradeEvent_Work, upgrade, true);
	}

	/// <summary>The free cat nearest the harbour takes a seat of the fishery boat (route: its way and seat).</summary>
	public static Character Fishery(FisheryBoat.CompleteRouteParam route)
	{
		return _SendNearFreeCat(_GetHarbourPosition(), CharacterState.Fishery, route, false);
	}

	/// <summary>After a load: a free cat is back in its seat of the boat on its trip.</summary>
	public static Character ResumeFishery(FisheryBoat.CompleteRouteParam route)
	{
		return _SendNearFreeCat(_GetHarbourPosition(), CharacterState.Fishery, route, true);
	}

	/// <summary>The free cat nearest the harbour goes to repair the broken boat in use.</summary>
	public static void BoatRepair(FisheryManager manager)
	{
		_SendNearFreeCat(_GetHarbourPosition(), CharacterState.BoatRepair, manager, false);
	}

	/// <summary>After a load: a free cat goes on repairing the boat in use.</summary>
	public static void ResumeBoatRepair(FisheryManager manager)
	{
		_SendNearFreeCat(_GetHarbourPosition(), CharacterState.BoatRepair, manager, true);
	}

	private static Vector3 _GetHarbourPosition()
	{
		return MapController.sInstance.GetPositionByCoord(FisheryManager.sInstance.m_EntryCoord);
	}

	private static Character _SendNearFreeCat(Vector3 position, CharacterState state, object param, bool resume)
	{
		Character[] cats = GetNearFreeCat(position, 1);
		if (cats.Length == 0)
		{
			return null;
		}
		cats[0].ChangeState(state, param, resume);
		return cats[0];
	}

	//===================================================================
	// SPEECH
	//===================================================================
	/// <summary>
	/// Shows text in a balloon over the cat, with no name label, for time seconds (0: until a tap);
	/// then onFinish gets the balloon's object.
	/// </summary>
	public SpeechManager SpeechNoLabel(Character chara, Action<GameObject> onFinish, float time, string text)
	{
		GameObject obj = Instantiate(m_SpeechPrefab);
		obj.transform.parent = chara.transform;
		obj.transform.localPosition = Vector3.zero;
		SpeechManager speech = obj.GetComponent<SpeechManager>();
		speech.SetParam(s =>
		{
			if (onFinish != null)
			{
				onFinish(s.gameObject);
			}
			Destroy(s.gameObject);
		}, string.Empty, GameCamera.Get(), time, string.Empty, string.Empty, string.Empty);
		speech.SetText(text);
		return speech;
	}
}
