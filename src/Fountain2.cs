/*
 * Manages a fountain where several characters can run routines at once. Each free entry point i
 * within reach is claimed as bit i in useBit, and the routine starts at movePoints index
 * firstMovePoint[i]. movePoints and actions are public data for the characters' routines. Finish
 * releases the mask stored in the routine parameter. The ripple methods spawn an effect under the
 * fountain at a character's position and play the ripple sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Fountain2 : DecopartsManager
{
	[Serializable]
	public class MovePoint
	{
		public MoveMethod method;

		public Vector3 point;

		public bool exit;

		public List<int> moveRatio;

		public List<int> actionRatios;
	}

	public enum MoveMethod
	{
		Walk = 0,
		Run = 1,
		Jump = 2
	}

	public enum ActionType
	{
		Touch = 0,
		Sit = 1,
		Glad = 2
	}

	[Serializable]
	public class Action
	{
		public Character.DIRECTION direction;

		public ActionType type;

		public float floatParam1;

		public float floatParam2;

		public Vector3 vectorParam1;
	}

	[Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public int useMask;

		public int movePointIndex;
	}

	[SerializeField]
	public Vector3[] entryPoints;

	[SerializeField]
	public int[] firstMovePoint;

	[SerializeField]
	private GameObject frolicRipple;

	[SerializeField]
	private Vector3 frolicRippleOffset;

	[SerializeField]
	private GameObject touchRipple;

	[SerializeField]
	private Vector3 touchRippleOffset;

	[SerializeField]
	public MovePoint[] movePoints;

	[SerializeField]
	public Action[] actions;

	private int useBit;

	/// <summary>
	/// Mask with one bit per entry point, set in Awake. Every entry is in use when useBit equals
	/// it.
	/// </summary>
	private int allUseBit;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return useBit != 0;
	}

	public override bool IsAllBusy()
	{
		return useBit == allUseBit;
	}

	public override bool IsPlayingAnimation()
	{
		return useBit == allUseBit;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (((1 << entryPointIndex) & useBit) != 0) ? true : false;
	}

	public override bool IsAnimationEnable()
	{
		// Animation is allowed only while nobody uses the fountain.
		return useBit == 0;
	}

	public void CreateFrolicRipple(Character chara)
	{
		GameObject ripple = UnityEngine.Object.Instantiate(frolicRipple);
		ripple.transform.parent = base.transform;
		ripple.transform.position = chara.transform.position + frolicRippleOffset;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
	}

	public void CreateTouchRipple(Character chara)
	{
		GameObject ripple = UnityEngine.Object.Instantiate(touchRipple);
		ripple.transform.parent = base.transform;
		Vector3 ripplePosition = chara.transform.position;
		Vector3 localPosition = chara.transform.localPosition;
		// A character left of the fountain gets the offset as set. Otherwise the offset's x is
		// mirrored, so for example (0.5, 0, 0) becomes (-0.5, 0, 0).
		if (localPosition.x < base.transform.localPosition.x)
		{
			ripplePosition += touchRippleOffset;
		}
		else
		{
			ripplePosition += Vector3.Scale(new Vector3(-1f, 1f, 1f), touchRippleOffset);
		}
		ripple.transform.position = ripplePosition;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
	}

	protected override void Awake()
	{
		base.Awake();
		// Example: three entry points give 0b111. This is computed once, so IsAllBusy relies on
		// the entry count it had in Awake.
		allUseBit = (1 << entryPoints.Length) - 1;
	}

	public void Finish(RoutineParam param)
	{
		useBit &= ~param.useMask;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		// Here the character offset is turned and compared with the raw entry points.
		Vector3 charaOffset = RevisionTurn(chara.transform.localPosition - base.transform.localPosition);
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = entryPoints[i];
			int entryBit = 1 << i;
			if ((useBit & entryBit) == 0 && !((entryPoint - charaOffset).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR))
			{
				RoutineParam routineParam = new RoutineParam();
				routineParam.entryPoint = TransformPoint(entryPoint);
				routineParam.useMask = entryBit;
				// firstMovePoint needs an element for each entry point.
				routineParam.movePointIndex = firstMovePoint[i];
				// This sets the same bit as entryBit for indices below 32.
				useBit |= 1 << (i & 0x1F);
				return CreateParam(CharacterState.Decoparts_Fountain2, routineParam);
			}
		}
		return null;
	}
}
