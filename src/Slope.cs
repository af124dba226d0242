/*
 * Lets a character walking near either end of a path take it and sends it to the opposite end.
 * Awake turns each path coordinate into a walk position through MapController. SetEntryGrid
 * registers each path cell, taken relative to location, as an entry grid. Busy and animation
 * checks are always false, so only distance and a random roll decide use.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Slope : DecopartsManager {
	public class RoutineParam {
		public Vector3 point;
	}

	[SerializeField]
	public Vector2 location;
	[SerializeField]
	public Vector2[] path;
	[SerializeField]
	public int usePersent = 30;
	private Vector3[] points;

	public override bool IsBusy()
	{
		return false;
	}

	public override bool IsAllBusy()
	{
		return false;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return false;
	}

	public override bool IsAnimationEnable()
	{
		return false;
	}

	static Converter<Vector2, Vector3> enu = (Vector2 p)=>MapController.sInstance.GetCharaWalkPositionByCoord((Vector2Int)p);

	protected override void Awake()
	{
		base.Awake();
		this.points = Array.ConvertAll(this.path, enu);
	}

	protected override Param IsUsable(Character chara)
	{
		if(!this.enabled)
			return null;

		Vector3 pos = chara.transform.localPosition;

		for(int i = 0; i < this.points.Length; ++i)
		{
			Vector3 point = this.points[i];

			if((point - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			// Range(0, 100) gives 0 to 99, so with usePersent 30 the rolls 0 to 30 accept, a
			// 31-in-100 chance; a failed roll sets LastUseDecopartsTime and stops checking points,
			// so null is returned.
			if(UnityEngine.Random.Range(0, 100) > usePersent)
			{
				chara.LastUseDecopartsTime = GameController.GetAfterTime(ENTRY_DISTANCE_LIMIT_SQR);
				break;
			}

			var param = new RoutineParam();
			// For i = 0 this picks points[1] and for i = 1 points[0], the end opposite the one the
			// character is near.
			param.point = this.points[1-i];

			return this.CreateParam(CharacterState.Decoparts_Slope, param);
		}

		return null;
	}

	protected override void SetEntryGrid()
	{
		if(this.entryGrids == null)
		{
			this.entryGrids = new List<EntryGrid>();
		}
		
		for(int i = 0 ; i < this.path.Length; ++i)
		{
			// Offsets are grid cells relative to location.
			Vector2Int v = (Vector2Int)(path[i]-location);

			EntryGrid g = new EntryGrid();
			g.offset = new Vector2Int(v.x, v.y);
			this.entryGrids.Add(g);
		}
	}
}
