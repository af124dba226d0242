/*
 * Manages a podium deco part whose first three entry points are player places and whose remaining
 * entry points are audience spots. A bit mask records claimed entry points. The charas and
 * getReady arrays, indexed by the same entry index, hold each slot's character state and
 * readiness. Characters claim a slot through IsUsable, register with Assign, report readiness
 * through isGetReady, and leave through Release or Finish. The helpers derive routes, audience
 * counts and a toss position from these arrays.
 */
using UnityEngine;

public class VictoryStand : DecopartsManager
{
	public enum ActionType
	{
		First,
		Second,
		Third,
		Audience
	}

	public class RoutineParam
	{
		public int characterIndex;

		public bool getReady;

		public Vector3 entryPoint;

		public Vector3 actionPoint;

		public Vector3 landingPoint;

		public ActionType type;
	}

	/// <summary>
	/// IsAllGetReadyAction and GetAudience assume at least this many entry points, and audience
	/// slots start at index 3.
	/// </summary>
	private const int MAX_PLAYER_NUMBER = 3;

	[SerializeField]
	private bool simultaneousUse = true;

	[SerializeField]
	public Vector3[] entryPoints;

	[SerializeField]
	public Vector3[] actionPoints;

	[SerializeField]
	public Vector3[] landingPoints;

	[SerializeField]
	private ActionType[] types;

	[SerializeField]
	private Vector3[] EndPositions;

	[SerializeField]
	public float waitActionInterval = 0.5f;

	[SerializeField]
	public float maxWaitTime = 10f;

	[SerializeField]
	public int minActionTime = 5;

	[SerializeField]
	public int maxActionTime = 10;

	[SerializeField]
	public float minSleepTime = 10f;

	[SerializeField]
	public float maxSleepTime = 20f;

	[SerializeField]
	public int ProbabilityGetAngry;

	[SerializeField]
	public int ProbabilityAllSleeping;

	private CharacterState_Decoparts_VictoryStand[] charas;

	private bool[] getReady;

	private int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// True only when every entry's bit is set; with five entry points the mask must equal 31.
		return used == (1 << entryPoints.Length) - 1;
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (1 << entryPointIndex & used) != 0;
	}

	public void Finish(RoutineParam param)
	{
		// Masking with 0x1F matches how C# shifts an int, so the bit cleared is the same one
		// IsUsable set. Clearing it and the chara slot frees the entry for IsUsable.
		used &= ~(1 << (param.characterIndex & 0x1F));
		charas[param.characterIndex] = null;
	}

	protected override void Awake()
	{
		base.Awake();
		charas = new CharacterState_Decoparts_VictoryStand[entryPoints.Length];
		getReady = new bool[entryPoints.Length];
		used = 0;
	}

	public void Assign(CharacterState_Decoparts_VictoryStand chara, RoutineParam param)
	{
		charas[param.characterIndex] = chara;
		getReady[param.characterIndex] = false;
	}

	public void Release(CharacterState_Decoparts_VictoryStand chara, RoutineParam param)
	{
		int characterIndex = param.characterIndex;
		// Clears the slot only if it still holds this character, so a later occupant is kept.
		// Readiness is cleared either way.
		if (charas[characterIndex] == chara)
		{
			charas[characterIndex] = null;
		}
		getReady[param.characterIndex] = false;
	}

	public Vector3[] getRoute(RoutineParam param)
	{
		Vector3[] evenRoute = new Vector3[2]
		{
			new Vector3(1f, 0.5f, -1.51f),
			new Vector3(4f, 2f, -0.01f)
		};
		Vector3[] oddRoute = new Vector3[2]
		{
			new Vector3(-3f, 2.5f, 0.49f),
			new Vector3(0f, 4f, 1.99f)
		};
		// Even entry indices take one fixed two-point route and odd indices the other, converted
		// with TransformPoint. The arrays are built anew on each call, so the conversion never
		// stacks.
		Vector3[] route = ((param.characterIndex % 2 == 0) ? evenRoute : oddRoute);
		for (int i = 0; i < route.Length; i++)
		{
			route[i] = TransformPoint(route[i]);
		}
		return route;
	}

	public void isGetReady(RoutineParam param, bool ready)
	{
		getReady[param.characterIndex] = ready;
	}

	public bool IsAllGetReadyAction()
	{
		bool allReady = true;
		// Only the three player slots are checked; audience readiness does not count.
		for (int i = 0; i < MAX_PLAYER_NUMBER; i++)
		{
			allReady &= getReady[i];
		}
		return allReady;
	}

	public Vector3 getFirstPersonPosition()
	{
		return TransformPoint(landingPoints[0]);
	}

	public int getCurrentAudienceNum()
	{
		CharacterState_Decoparts_VictoryStand[] audience = GetAudience();
		int audienceCount = 0;
		for (int i = 0; i < audience.Length; i++)
		{
			if (charas[MAX_PLAYER_NUMBER + i] != null)
			{
				audienceCount++;
			}
		}
		return audienceCount;
	}

	public bool IsSufficientAudienceNum()
	{
		int audienceSlots = entryPoints.Length - MAX_PLAYER_NUMBER;
		// More than half of the audience spots, rounded up, must be filled. With 5 spots,
		// ceil(2.5) = 3, so 4 audience members are needed.
		if ((float)getCurrentAudienceNum() > Mathf.Ceil((float)audienceSlots / 2f))
		{
			return true;
		}
		return false;
	}

	public CharacterState_Decoparts_VictoryStand[] GetAudience()
	{
		CharacterState_Decoparts_VictoryStand[] audience = new CharacterState_Decoparts_VictoryStand[entryPoints.Length - MAX_PLAYER_NUMBER];
		for (int i = 0; i < audience.Length; i++)
		{
			audience[i] = charas[MAX_PLAYER_NUMBER + i];
		}
		return audience;
	}

	public Vector3 getTossPosition()
	{
		// Averages the action points of occupied audience slots, and z is overwritten afterwards,
		// so only x and y carry over. Occupied points (1,2) and (3,4) give (2,3).
		Vector3 tossPosition = new Vector3(0f, 0f, -0.05f);
		CharacterState_Decoparts_VictoryStand[] audience = GetAudience();
		for (int i = 0; i < audience.Length; i++)
		{
			if (charas[MAX_PLAYER_NUMBER + i] != null)
			{
				tossPosition += actionPoints[MAX_PLAYER_NUMBER + i];
			}
		}
		tossPosition /= (float)getCurrentAudienceNum();
		tossPosition.z = -0.001f;
		return TransformPoint(tossPosition);
	}

	public Vector3 getEndPosition(int index)
	{
		// An out-of-range index falls back to the first end position returned as stored, while
		// valid indices go through TransformPoint.
		if (index >= EndPositions.Length)
		{
			return EndPositions[0];
		}
		return TransformPoint(EndPositions[index]);
	}

	protected override Param IsUsable(Character chara)
	{
		// Here the character's offset is passed through RevisionTurn and compared with the raw
		// entry points, using full 3D distance including z.
		Vector3 pos = RevisionTurn(chara.transform.localPosition - base.transform.localPosition);
		for (int i = 0; i < entryPoints.Length; i++)
		{
			int bit = 1 << i;
			if ((bit & used) != 0 || !((entryPoints[i] - pos).sqrMagnitude <= ENTRY_DISTANCE_LIMIT_SQR))
			{
				continue;
			}
			used |= bit;
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = TransformPoint(entryPoints[i]);
			routineParam.actionPoint = TransformPoint(actionPoints[i]);
			routineParam.landingPoint = TransformPoint(landingPoints[i]);
			routineParam.characterIndex = i;
			routineParam.type = types[i];
			return CreateParam(CharacterState.Decoparts_VictoryStand, routineParam);
		}
		return null;
	}
}
