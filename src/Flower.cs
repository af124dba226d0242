/*
 * Offers a single-user watering action at a flower decoration. A character near either entry point
 * is accepted with probability wateringParsent, and the flower then stays busy until Finish.
 */
using UnityEngine;

public class Flower : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 wateringPoint;
	}

	private bool used;

	[SerializeField]
	public float wateringParsent = 0.5f;

	[SerializeField]
	public Vector3[] entryPoints = new Vector3[2]
	{
		new Vector3(-2f, 1f, -0.01f),
		new Vector3(2f, 1f, -0.01f)
	};

	[SerializeField]
	public Vector3[] wateringPoints = new Vector3[2]
	{
		new Vector3(-1.6f, 1f, -0.01f),
		new Vector3(1.6f, 1f, -0.01f)
	};

	protected override void Awake()
	{
		base.Awake();
		used = false;
	}

	public override bool IsBusy()
	{
		return used;
	}

	public override bool IsAllBusy()
	{
		return used;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsAllBusy();
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public void Finish()
	{
		used = false;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 charaOffset = chara.transform.localPosition - base.transform.localPosition;
		// A busy flower returns before any random draw.
		if (used)
		{
			return null;
		}
		// Random.value lies between 0 and 1, so with the default 0.5 about half of the requests
		// are turned down. A value of 1 accepts every request.
		if (Random.value > wateringParsent)
		{
			return null;
		}
		// Entry i pairs with wateringPoints[i], and the first entry within the squared limit wins.
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			if (!((entryPoint - charaOffset).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR))
			{
				used = true;
				RoutineParam routineParam = new RoutineParam();
				routineParam.wateringPoint = RevisionTurn(wateringPoints[i]);
				routineParam.entryPoint = entryPoint;
				return CreateParam(CharacterState.Decoparts_Flower, routineParam);
			}
		}
		return null;
	}
}
