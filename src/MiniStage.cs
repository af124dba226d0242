/*
 * Manages a small stage where characters take numbered slots, one per entry point. Occupancy is a
 * bitmask in used: IsUsable claims the lowest free slot with no distance check, and Finish frees
 * it. Character states register themselves through Assign and Release, so GetPartner can find the
 * performer in the other slot. Sound helpers play funny or straight sound effects by index.
 */
using UnityEngine;

public class MiniStage : DecopartsManager
{
	public enum ActionType
	{
		Funny,
		Straight,
	}

	public class RoutineParam
	{
		public int characterIndex;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType type;
	}

	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] actionPoints;

	[SerializeField]
	private ActionType[] types;

	[SerializeField]
	private SoundManager.SE[] funnySEList;
	[SerializeField]
	private SoundManager.SE[] straightSEList;


	/// <summary>
	/// Character state per slot, filled by Assign and cleared by Release or Finish.
	/// </summary>
	private CharacterState_Decoparts_MiniStage[] charas;
	private int used;

	[SerializeField]
	private bool simultaneousUse = true;

	//  演している時間待っていいなよ
	[SerializeField]
	public float waitActionInterval = 0.5f;
	//  最大限、待っていい秒数
	[SerializeField]
	public float maxWaitTime = 10f;
	//  最大ジャンプ数に加点する最小値
	[SerializeField]
	public int minActionCount = 20;
	//  最大ジャンプ数に加点する最大値
	[SerializeField]
	public int maxActionCount = 30;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	/// <summary>
	/// True when the lowest bits for all entry points are set; with two entry points that means
	/// used == 3.
	/// </summary>
	public override bool IsAllBusy()
	{
		return used == ((1 << entryPoints.Length)-1);
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ((1 << entryPointIndex) & used) != 0;
	}

	/// <summary>
	/// The index is masked to 0–31 before shifting, so the shift stays within an int's bits.
	/// </summary>
	public void Finish( RoutineParam param )
	{
		int i = param.characterIndex;
		used &= ~(1<<(i&31));
		charas[i] = null;
	}

	protected override void Awake()
	{
		base.Awake();
		charas = new CharacterState_Decoparts_MiniStage[entryPoints.Length];
		used = 0;
	}

	public void Assign(CharacterState_Decoparts_MiniStage chara, RoutineParam param)
	{
		charas[param.characterIndex] = chara;
	}

	/// <summary>
	/// Clears the slot only if it still belongs to this character, so a late release cannot remove
	/// a newer occupant.
	/// </summary>
	public void Release(CharacterState_Decoparts_MiniStage chara, RoutineParam param)
	{
		int i = param.characterIndex;
		if (charas[i] == chara)
		{
			charas[i] = null;
		}
	}

	/// <summary>
	/// Pairs slot 0 with slot 1 and slot 1 with slot 0; it returns null when the partner slot is
	/// empty.
	/// </summary>
	public CharacterState_Decoparts_MiniStage GetPartner(RoutineParam param)
	{
		int i = param.characterIndex;
		return charas[1 - i];
	}

	/// <summary>
	/// An index at or past the end of the list plays nothing.
	/// </summary>
	public void PlayFunnySE( int index )
	{
		if( funnySEList.Length <= index )
		{
			return;
		}

		EL_Singleton<SoundManager>.GetInstance().Play(funnySEList[index], -1);
	}

	private void _PlayStraightSE( int index )
	{
		if( straightSEList.Length <= index )
		{
			return;
		}

		EL_Singleton<SoundManager>.GetInstance().Play(straightSEList[index], -1);
	}

	/// <summary>
	/// Picks uniformly among all straight sounds; a null or empty list plays nothing.
	/// </summary>
	public void PlayRandomStraightSE()
	{
		if (straightSEList != null && straightSEList.Length > 0)
		{
			int seIndex = UnityEngine.Random.Range(0, straightSEList.Length);
			_PlayStraightSE(seIndex);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		for( int i = 0; i < entryPoints.Length; ++i )
		{
			int useBit = 1 << i;
			if( (useBit & used) != 0 )
			{
				continue;
			}
			used |= useBit;
			var routineParam = new RoutineParam();
			routineParam.entryPoint = TransformPoint(entryPoints[i]);
			routineParam.actionPoint = TransformPoint(actionPoints[i]);
			routineParam.characterIndex = i;
			// entryPoints, actionPoints and types are read at the same index, so they must be the
			// same length.
			routineParam.type = types[i];
			return CreateParam(CharacterState.Decoparts_MiniStage, routineParam);
		}
		return null;
	}
}
