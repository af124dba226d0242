using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rest of CharacterStateBase: moves over the map grid (MapController), placed objects and
/// decorations, and the use-time of decorations (GameController's clock).
/// </summary>
public abstract partial class CharacterStateBase
{
	/// <summary>How many grid cells a path search looks at before it gives up.</summary>
	private const int PATH_SEARCH_LIMIT = 4096;
	/// <summary>How far (in grid steps) JumpToSpaceRoutine looks for a free cell.</summary>
	private const int SPACE_SEARCH_RANGE = 10;

	private ObjectManager m_MoveTarget;
	private bool m_HasMoveTarget;

	/// <summary>Where a character stands on the grid cell (normalized).</summary>
	public static Vector3 GetPositionByCoord(Vector2Int coord)
	{
		return NormalizePosition(MapController.sInstance.GetPositionByCoord(coord));
	}

	/// <summary>True when the cell under the point can be walked on.</summary>
	public static bool IsMovable(Vector3 position)
	{
		return _IsFreeCoord(MapController.sInstance.Position2NearCoord(position));
	}

	static bool _IsFreeCoord(Vector2Int coord)
	{
		return MapController.sInstance.Inside(coord) && MapController.sInstance.IsThroughObject(MapController.sInstance.GetMapGrid(coord));
	}

	/// <summary>True when something now stands on the character's cell.</summary>
	protected bool IsNotMovable()
	{
		return !IsMovable(GetPosition());
	}

	/// <summary>IsNotMovable, looked at only every few frames (for interrupts checked each frame).</summary>
	protected bool IsNotMovableLight()
	{
		if (Time.frameCount - m_LightCheckFrame >= LIGHT_CHECK_INTERVAL)
		{
			m_LightCheckFrame = Time.frameCount;
			m_LightCheckResult = IsNotMovable();
		}
		return m_LightCheckResult;
	}

	/// <summary>Jumps to the nearest free cell.</summary>
	protected IEnumerator JumpToSpaceRoutine()
	{
		Vector2Int start = MapController.sInstance.Position2NearCoord(GetPosition());
		List<Vector2Int> open = new List<Vector2Int>();
		HashSet<Vector2Int> seen = new HashSet<Vector2Int>();
		open.Add(start);
		seen.Add(start);
		for (int i = 0; i < open.Count; i++)
		{
			Vector2Int coord = open[i];
			if (coord != start && _IsFreeCoord(coord))
			{
				Jump(GetPositionByCoord(coord), true);
				yield return null;
				yield break;
			}
			foreach (Vector2Int offset in DirectionGridOffset4)
			{
				Vector2Int next = coord + offset;
				if (!seen.Contains(next) && Mathf.Abs(next.x - start.x) + Mathf.Abs(next.y - start.y) <= SPACE_SEARCH_RANGE && MapController.sInstance.Inside(next))
				{
					seen.Add(next);
					open.Add(next);
				}
			}
		}
	}

	/// <summary>True when the character may lie down where it is.</summary>
	protected bool DoesPossiableSleep()
	{
		return !IsNotMovable();
	}

	/// <summary>True when the character may stop for an accessory pose where it is.</summary>
	protected bool DoesPossiableAccessoryPose()
	{
		return !IsNotMovable();
	}

	//===================================================================
	// GRID MOVES
	//===================================================================
	/// <summary>
	/// The cells from start to goal, by a breadth-first search over moves the map allows (through
	/// also crosses blocked cells); each with whether it is reached by a jump. Null when there is no
	/// way.
	/// </summary>
	static List<KeyValuePair<Vector2Int, bool>> _FindPath(Vector2Int start, Vector2Int goal, bool through)
	{
		Dictionary<Vector2Int, Vector2Int> from = new Dictionary<Vector2Int, Vector2Int>();
		Dictionary<Vector2Int, bool> jumps = new Dictionary<Vector2Int, bool>();
		List<Vector2Int> open = new List<Vector2Int>();
		open.Add(start);
		from[start] = start;
		for (int i = 0; i < open.Count && i < PATH_SEARCH_LIMIT; i++)
		{
			Vector2Int coord = open[i];
			if (coord == goal)
			{
				List<KeyValuePair<Vector2Int, bool>> path = new List<KeyValuePair<Vector2Int, bool>>();
				while (coord != start)
				{
					path.Insert(0, new KeyValuePair<Vector2Int, bool>(coord, jumps[coord]));
					coord = from[coord];
				}
				return path;
			}
			foreach (Vector2Int offset in DirectionGridOffset4)
			{
				Vector2Int next = coord + offset;
				if (from.ContainsKey(next))
				{
					continue;
				}
				bool isJump, isBlocked;
				if (!MapController.sInstance.IsMovable(coord, next, out isJump, out isBlocked) || (isBlocked && !through))
				{
					continue;
				}
				from[next] = coord;
				jumps[next] = isJump;
				open.Add(next);
			}
		}
		return null;
	}

	/// <summary>
	/// Goes over the grid to the target cell and then straight to the target point, walking or
	/// running; without a way over the grid it goes straight.
	/// </summary>
	IEnumerator _GotoByGrid(Vector3 target, bool run, bool through)
	{
		Vector2Int start = MapController.sInstance.Position2NearCoord(GetPosition());
		Vector2Int goal = MapController.sInstance.Position2NearCoord(target);
		List<KeyValuePair<Vector2Int, bool>> path = _FindPath(start, goal, through);
		float speed = run ? _RunSpeed(1f) : _WalkSpeed(1f);
		if (path != null)
		{
			for (int i = 0; i < path.Count - 1; i++)
			{
				Vector3 position = GetPositionByCoord(path[i].Key);
				if (path[i].Value)
				{
					yield return _Jump(position, true);
				}
				else
				{
					yield return _MoveLiner(_One(position), speed, _GetMoveAnime(speed), false, true, false);
				}
			}
			if (path.Count > 0 && path[path.Count - 1].Value)
			{
				yield return _Jump(target, true);
				yield break;
			}
		}
		yield return _MoveLiner(_One(target), speed, _GetMoveAnime(speed), false, true, false);
	}

	/// <summary>Runs over the grid to the cell (plus offset, when given).</summary>
	protected void GotoRunning(Vector2Int coord, bool through = false, Vector3? offset = null)
	{
		Vector3 target = GetPositionByCoord(coord) + (offset.HasValue ? offset.Value : Vector3.zero);
		_RunMove(_GotoByGrid(target, true, through), null);
	}

	/// <summary>Runs over the grid to the placed object's point offset from it.</summary>
	protected void GotoRunning(ObjectManager obj, Vector3 offset, bool through = false)
	{
		_RunMove(_GotoByGrid(obj.transform.localPosition + offset, true, through), null);
	}

	/// <summary>Runs over the grid to the nearest of the cells offset from the object's cell.</summary>
	protected void GotoRunning(ObjectManager obj, Vector2Int[] offsets)
	{
		_RunMove(_GotoByGrid(_NearestPoint(_CellPoints(obj, offsets)), true, false), null);
	}

	/// <summary>Runs over the grid to the nearest of the points offset from the object.</summary>
	protected void GotoRunning(ObjectManager obj, Vector3[] offsets)
	{
		_RunMove(_GotoByGrid(_NearestPoint(_OffsetPoints(obj, offsets)), true, false), null);
	}

	/// <summary>Walks over the grid to the nearest of the cells offset from the object's cell.</summary>
	protected void GotoWalk(ObjectManager obj, Vector2Int[] offsets)
	{
		_RunMove(_GotoByGrid(_NearestPoint(_CellPoints(obj, offsets)), false, false), null);
	}

	/// <summary>Walks over the grid to the nearest of the points offset from the object.</summary>
	protected void GotoWalk(ObjectManager obj, Vector3[] offsets)
	{
		_RunMove(_GotoByGrid(_NearestPoint(_OffsetPoints(obj, offsets)), false, false), null);
	}

	static Vector3[] _CellPoints(ObjectManager obj, Vector2Int[] offsets)
	{
		Vector3[] points = new Vector3[offsets.Length];
		for (int i = 0; i < offsets.Length; i++)
		{
			points[i] = GetPositionByCoord(obj.m_Coord + offsets[i]);
		}
		return points;
	}

	static Vector3[] _OffsetPoints(ObjectManager obj, Vector3[] offsets)
	{
		Vector3[] points = new Vector3[offsets.Length];
		for (int i = 0; i < offsets.Length; i++)
		{
			points[i] = NormalizePosition(obj.transform.localPosition + offsets[i]);
		}
		return points;
	}

	Vector3 _NearestPoint(Vector3[] points)
	{
		Vector3 position = GetPosition();
		Vector3 near = points[0];
		for (int i = 1; i < points.Length; i++)
		{
			if ((points[i] - position).sqrMagnitude < (near - position).sqrMagnitude)
			{
				near = points[i];
			}
		}
		return near;
	}

	/// <summary>Runs over the grid to the cell; while it runs, taps are answered only when tapEnable.</summary>
	protected void GotoCustomerRunning(Vector2Int coord, bool tapEnable, bool through = false)
	{
		_RunMove(_GotoByGrid(GetPositionByCoord(coord), true, through), _CustomerTap(tapEnable));
	}

	/// <summary>The object the character is on its way to; IsObjectDestroyed watches it.</summary>
	protected void RegisterMoveTarget(ObjectManager obj)
	{
		m_MoveTarget = obj;
		m_HasMoveTarget = true;
	}

	protected void UnregisterMoveTarget()
	{
		m_MoveTarget = null;
		m_HasMoveTarget = false;
	}

	protected bool IsObjectDestroyed()
	{
		return m_HasMoveTarget && m_MoveTarget == null;
	}

	/// <summary>Runs count grid steps away from the point, choosing each step that leads furthest.</summary>
	protected void Escape(Vector3 from, int count)
	{
		character.Escaping = true;
		_RunMove(_Escape(from, count), null);
	}

	/// <summary>Runs away from the point, count grid steps.</summary>
	protected void BackToHomeOrEscape(Vector3 from, int count)
	{
		Escape(from, count);
	}

	IEnumerator _Escape(Vector3 from, int count)
	{
		Vector2Int coord = MapController.sInstance.Position2NearCoord(GetPosition());
		List<Vector3> path = new List<Vector3>();
		for (int i = 0; i < count; i++)
		{
			bool found = false;
			Vector2Int best = coord;
			float bestDistance = 0f;
			foreach (Vector2Int offset in DirectionGridOffset4)
			{
				Vector2Int next = coord + offset;
				bool isJump, isBlocked;
				if (!MapController.sInstance.IsMovable(coord, next, out isJump, out isBlocked) || isBlocked || isJump)
				{
					continue;
				}
				Vector3 d = GetPositionByCoord(next) - from;
				float distance = d.x * d.x + d.y * d.y;
				if (!found || distance > bestDistance)
				{
					found = true;
					best = next;
					bestDistance = distance;
				}
			}
			if (!found)
			{
				break;
			}
			coord = best;
			path.Add(GetPositionByCoord(coord));
		}
		float speed = _RunSpeed(1f);
		yield return _MoveLiner(path, speed, _GetMoveAnime(speed), false, true, false);
	}

	//===================================================================
	// DECORATIONS
	//===================================================================
	/// <summary>
	/// Uses a decoration whose entry point the character stands on, when its wait since the last
	/// use is over: the character changes to the decoration's state.
	/// </summary>
	protected bool TryUseDecoparts()
	{
		if (GameController.GetDiffTime(character.LastUseDecopartsTime) < 0)
		{
			return false;
		}
		foreach (DecopartsManager decoparts in Object.FindObjectsOfType<DecopartsManager>())
		{
			DecopartsManager.Param param = decoparts.TryUse(character);
			if (param != null)
			{
				ChangeState(param.state, param);
				return true;
			}
		}
		return false;
	}

	/// <summary>Ends the wait before the next decoration use.</summary>
	protected void ResetUseDecoparsTime()
	{
		character.LastUseDecopartsTime = GameController.GetNowTime();
	}
}
