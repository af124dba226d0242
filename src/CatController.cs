using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The island's cats as a group: it finds the free ones and sends them to work or to decorations,
/// keeps the count of the working ones (PlayerController's working-cat count) and holds the cat
/// prefab whose children CharacterAnimeManager takes its parts from (and parks them under).
/// A free cat is one of the island's own cats (not a traveler) that walks about with no other state
/// asked for.
/// </summary>
public partial class CatController : MonoBehaviour
{
	public static CatController sInstance;

	/// <summary>The cats may play their sounds.</summary>
	public static bool EnabledSE = true;

	/// <summary>The cat prefab.</summary>
	[SerializeField]
	public GameObject characterPrefab;

	/// <summary>The speech balloon shown over a cat.</summary>
	[SerializeField]
	public GameObject m_SpeechPrefab;

	/// <summary>The island's cats at work, with what they work on (their state's param).</summary>
	private static Dictionary<Character, object> s_WorkingCats = new Dictionary<Character, object>();

	private void Awake()
	{
		sInstance = this;
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public static void ResetStaticValues()
	{
		s_WorkingCats.Clear();
		EnabledSE = true;
	}

	//===================================================================
	// FREE CATS
	//===================================================================
	public static bool IsFree(Character chara)
	{
		return chara != null && chara.SubParam == null && chara.State == CharacterState.Walk && !chara.HasNextState();
	}

	/// <summary>
	/// Up to count free cats, the nearest to position (map space) first, leaving out the excluded
	/// ones. far: also the cats that are out of the screen.
	/// </summary>
	public static Character[] GetNearFreeCat(Vector3 position, int count, Character[] exclude = null, bool far = true)
	{
		List<Character> cats = new List<Character>();
		foreach (Character chara in Character.GetCharaList())
		{
			if (!chara.isActiveAndEnabled || !IsFree(chara) || (exclude != null && Array.IndexOf(exclude, chara) >= 0))
			{
				continue;
			}
			if (!far && GameCamera.OutOfScreen(chara.transform.position, 0f))
			{
				continue;
			}
			cats.Add(chara);
		}
		cats.Sort((a, b) => ((Vector2)(a.transform.localPosition - position)).sqrMagnitude.CompareTo(((Vector2)(b.transform.localPosition - position)).sqrMagnitude));
		if (cats.Count > count)
		{
			cats.RemoveRange(count, cats.Count - count);
		}
		return cats.ToArray();
	}

	//===================================================================
	// WORK
	//===================================================================
	/// <summary>An island cat began a work state (Character calls this).</summary>
	public static void BeginWork(Character chara, CharacterState state, object param, bool resumed)
	{
		if (chara.SubParam != null || s_WorkingCats.ContainsKey(chara))
		{
			return;
		}
		s_WorkingCats.Add(chara, param);
		PlayerController.AddWorkingCatCount(1);
	}

	public static void EndWork(Character chara, CharacterState state)
	{
		if (!s_WorkingCats.Remove(chara))
		{
			return;
		}
		PlayerController.AddWorkingCatCount(-1);
	}

	/// <summary>True when a cat works on target (its work state's param), such as a facility.</summary>
	public static bool IsAlreadyWorking(object target)
	{
		foreach (object param in s_WorkingCats.Values)
		{
			if (param != null && param.Equals(target))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>The island's cats that are away at work (not free for a new job).</summary>
	public int GetMovingCatCount()
	{
		return s_WorkingCats.Count;
	}
}
