using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A gate cat (gatenyan) of an extension field: the same job as CharacterState_ExtendCat2 (run out,
/// work the field until it is extended, run back and go), started by ExtendFieldManager with its
/// own parameter, which is turned into ExtendCat2's.
/// </summary>
public class CharacterState_ExtendCat : CharacterState_ExtendCat2
{
	public class h
	{
		public ExtendFieldManager extendFieldManager;
		public int fieldId;
		public int signboardId;
		public int extendCharacterId;
		/// <summary>The field's column of cells; each cat works the cell at twice its id.</summary>
		public List<Vector2Int> walkPointList;
		/// <summary>The turning point the cats run by on their way out and back.</summary>
		public Vector3 turnPoint;
	}

	public CharacterState_ExtendCat(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, param, resume)
	{
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		h param = (h)param_;
		Param extendParam = new Param();
		extendParam.isEnd = () => param.extendFieldManager != null && param.extendFieldManager.HasExtended(param.fieldId);
		extendParam.runPosList = new List<Vector3> { param.turnPoint };
		extendParam.extendCharacterId = param.extendCharacterId;

		// ExtendCat2 walks by the first two cells (one unit below them) onto the third: here the
		// column's first cell, the work cell, then onto the work cell. A field without a column
		// keeps the cat where it starts.
		List<Vector2Int> column = param.walkPointList;
		Vector2Int work;
		Vector2Int first;
		if (column != null && column.Count > 0)
		{
			work = column[Mathf.Min(param.extendCharacterId * 2, column.Count - 1)];
			first = column[0];
		}
		else
		{
			work = MapController.sInstance.Position2NearCoord(GetPosition());
			first = work;
		}
		extendParam.walkPointList = new List<Vector2Int> { first, work, work };
		return base.Routine(extendParam, resumed);
	}
}
