/*
 * Sets up a tuk-tuk ride on ParadeBase and builds the per-character data for boarding it. Start
 * clears every seat of every car, numbering seats consecutively. IsUsable then claims a free entry
 * point for a nearby character and packs the entry, action, move and jump points for that index
 * into a TukTukParam.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleTukTuk : ParadeBase
{
	public class TukTukParam : RoutineParam
	{
		public Vector3 movePoint;

		public Vector3 jumpStartPos;

		public Vector3 jumpEndPos;

		public float jumpHeight;
	}

	[SerializeField]
	private List<Vector3> m_jumpStartPos;

	[SerializeField]
	private List<Vector3> m_jumpEndPos;

	[SerializeField]
	private List<Vector3> m_movePos;

	[SerializeField]
	private float m_jumpHeight = 1.2f;

	private void Start()
	{
		SetGridSize(2);
		SetAnimeTime(1f);
		SetCharacterState(CharacterState.Decoparts_VehicleTukTuk);
		int seatIndex = 0;
		// Seat numbers run across cars. Two cars with two positions each give seats 0 and 1 to the
		// first car and 2 and 3 to the second.
		for (int i = 0; i < paradeCars.Length; i++)
		{
			for (int j = 0; j < paradeCars[i].drarivanPos.Length; j++)
			{
				paradeCars[i].SetRideCharaList(null, seatIndex, j);
				seatIndex++;
			}
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (lockFlag)
		{
			return null;
		}
		if (state != State.READY)
		{
			return null;
		}
		Vector3 offset = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			// Each entry point owns one bit of used, so entry 2 is bit value 4. A set bit keeps
			// that entry from being offered again until the bit is cleared.
			int bit = 1 << i;
			if ((bit & used) != 0)
			{
				continue;
			}
			float sqrDistance = new Vector2((entryPoint - offset).x, (entryPoint - offset).y).sqrMagnitude;
			// 0.05 is a squared distance, about 0.22 units on the x/y plane; z is ignored.
			if (sqrDistance > 0.05f)
			{
				continue;
			}
			used |= bit;
			TukTukParam tukTukParam = new TukTukParam();
			tukTukParam.catObj = chara.gameObject;
			tukTukParam.index = i;
			tukTukParam.useFlag = bit;
			// Entry and action points go through TransformPoint, while move and jump points are
			// only passed through RevisionTurn.
			tukTukParam.entryPoint = TransformPoint(entryPoints[i]);
			tukTukParam.actionPoint = TransformPoint(actionPoints[i]);
			tukTukParam.movePoint = RevisionTurn(m_movePos[i]);
			tukTukParam.jumpStartPos = RevisionTurn(m_jumpStartPos[i]);
			tukTukParam.jumpEndPos = RevisionTurn(m_jumpEndPos[i]);
			tukTukParam.jumpHeight = m_jumpHeight;
			return CreateParam(base.characterState, tukTukParam);
		}
		return null;
	}

	protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos)
	{
		// Negates x when the car's IsHTurn reports true; otherwise the position is returned as
		// given.
		if (parade.IsHTurn())
		{
			pos.x = 0f - pos.x;
		}
		return pos;
	}
}
