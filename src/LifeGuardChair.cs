/*
 * Sends characters along routes onto a lifeguard chair and tracks who is using it in the used
 * bitmask, one bit per entry index. When simultaneousUse is false, any set bit makes the whole
 * chair busy and IsUsable turns everyone away. When it is true, each entry is tracked on its own.
 * IsUsable copies per-entry points and timings, plus shared time ranges, into a RoutineParam, and
 * Finish clears the bits it received. TapAction and PlaySE pick a random sound from their lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class LifeGuardChair : DecopartsManager
{

	[SerializeField]
	Vector3[] entryPoints;
	[SerializeField]
	Vector3[] middlePoints;
	[SerializeField]
	Vector3[] actionPoints;
	[SerializeField]
	float[] sitTimes;
	[SerializeField]
	float[] sitStartTimings;
	[SerializeField]
	bool simultaneousUse;
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_LifeGuardChair;
	[SerializeField]
	Vector3 jumpOffset;
    [SerializeField]
    float diffY;
	[SerializeField]
	protected List<SoundManager.SE> tapSE;
	[SerializeField]
	protected List<SoundManager.SE> actionSE;
	
	[SerializeField]
	Renderer objectRenderer;
	/// <summary>
	/// Bit i set means entry i is in use.
	/// </summary>
	int used;

	[SerializeField]
	float minActionTime = 5.0f;
	[SerializeField]
	float maxActionTime = 10.0f;
	[SerializeField]
	float minPlayTime = 3.0f;
	[SerializeField]
	float maxPlayTime = 10.0f;

	[SerializeField]
	float poseProbability = 0.1f;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public float actionTime;
		public float actionStartTiming;
		public int useFlag;
		public int randomType;
		public float minActionTime;
		public float maxActionTime;
		public float minPlayTime;
		public float maxPlayTime;
		public float poseProbability;
		public Vector3 jumpOffset;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0 ? true : false;
	}

	public override bool IsAllBusy()
	{

		// Example with three entries and simultaneous use: every entry counts as busy only when
		// used == (1<<3)-1 = 7. Without simultaneous use, one set bit is enough.
		return
			(simultaneousUse == false && used != 0) ||
			(simultaneousUse == true && used == (1 << entryPoints.Length) - 1)
			? true : false;
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse == false ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
        if (simultaneousUse)
        {
            return (used & (1 << entryPointIndex)) == 0 ? false : true;
        }
		else
        {
			return used == 0 ? false : true;
        }
	}

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public override void TapAction()
	{
		if (tapSE.Count > 0)
		{
			int rand = UnityEngine.Random.Range(0, tapSE.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(tapSE[rand], -1);
		}
	}

	public void PlaySE()
	{
		if (actionSE.Count > 0)
		{
			int rand = UnityEngine.Random.Range(0, actionSE.Count);
            // The action sound plays only while objectRenderer is visible. An empty list plays
            // nothing.
            if (objectRenderer.isVisible)
            {
                EL_Singleton<SoundManager>.GetInstance().Play(actionSE[rand], -1);
            }
		}
	}

	/// <summary>
	/// Three of the five entries are Left, so a random pick faces Left with probability 3/5.
	/// </summary>
	Character.DIRECTION[] Directions =
	{
		Character.DIRECTION.Left,
		Character.DIRECTION.Left,
		Character.DIRECTION.Right,
		Character.DIRECTION.Left,
		Character.DIRECTION.Right,
	};

	public IEnumerator SetDirection(Character character)
	{
		// The direction is set at once. The three-second wait only delays the end of the
		// coroutine.
		character.Direction = Directions[UnityEngine.Random.Range(0, Directions.Length)];
		yield return new WaitForSeconds(3.0f);
	}


	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		// When simultaneousUse is false, a single occupant blocks every entry.
		if (simultaneousUse == false && used != 0) return null;

		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for (int i=0; i<entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			int useFlag = 1 << i;
			if ((useFlag & used) != 0)
			{
				continue;
			}
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			used |= useFlag;


			var routineParam = new RoutineParam();
			// The stored points go through TransformPoint, while the distance test used the
			// RevisionTurn form. All parallel arrays are read at index i.
			routineParam.entryPoint = TransformPoint(entryPoints[i]);
			routineParam.middlePoint = TransformPoint(middlePoints[i]);
			routineParam.actionPoint = TransformPoint(actionPoints[i]);
			routineParam.actionTime = sitTimes[i];
			routineParam.actionStartTiming = sitStartTimings[i];
			routineParam.useFlag = useFlag;
			routineParam.minActionTime = minActionTime;
			routineParam.maxActionTime = maxActionTime;
			routineParam.minPlayTime = minPlayTime;
			routineParam.maxPlayTime = maxPlayTime;
			routineParam.poseProbability = poseProbability;
			routineParam.jumpOffset = jumpOffset;
            if (routineParam.randomType == 0)
			{
                // When randomType is 0, the action point is lowered by diffY; for example, y 2.0
                // with diffY 0.5 becomes 1.5.
                var corrected = routineParam.actionPoint;
                corrected.y = corrected.y - diffY;
                routineParam.actionPoint = corrected;
            }

			return CreateParam(changeState, routineParam);
		}

		return null;
	}
}
