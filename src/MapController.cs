using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The island's grid: for each cell, where it is drawn, its floor tile, the item that stands on it
/// and whether the island's extension has opened it (MapGridController). The grid of the island
/// the save is on is built from the save's placed objects (island objects of SaveDataModel_2) the
/// first time it is asked for; GameController.MapSet then creates the objects on it, and
/// ObjectManager.SetOnMap and SetObjectType keep it up to date. GameController.SaveAll writes it
/// back. Layout: MapControllerConstant. A cell holds the item id on the cell an object stands on
/// (its front corner), the negative id on the other cells it covers, -1 when empty.
/// </summary>
public class MapController : MonoBehaviour
{
	public enum AREA
	{
		NONE,
		SEA_SIDE,
		RIVER_SIDE,
		UPPER,
	}

	/// <summary>The four neighbours of a cell.</summary>
	public enum MAP_DIRECTION
	{
		LEFT_UP,
		RIGHT_UP,
		RIGHT_DOWN,
		LEFT_DOWN,
	}

	/// <summary>The grid's bounds: min inclusive, max exclusive.</summary>
	public class MapRect
	{
		public int minColumn;
		public int maxColumn;
		public int minRow;
		public int maxRow;
	}

	public static MapController sInstance = null;
	public static MapController I { get { return sInstance; } }

	private static readonly Vector2Int[] s_NeighborOffsets =
	{
		new Vector2Int(-1, 0),	// LEFT_UP
		new Vector2Int(0, 1),	// RIGHT_UP
		new Vector2Int(1, 0),	// RIGHT_DOWN
		new Vector2Int(0, -1),	// LEFT_DOWN
	};

	[SerializeField]
	private FirstMapManager m_FirstMapManager;
	[SerializeField]
	private GameObject m_BushManager;
	/// <summary>The tram of the second island.</summary>
	public TramController m_tramObject;

	private MAP_TYPE m_MapType = MAP_TYPE.MAX;
	private SaveDataModel_2 m_BuiltFrom;
	private MapRect m_Rect = new MapRect();
	private Dictionary<Vector2Int, MapGridController> m_Grids = new Dictionary<Vector2Int, MapGridController>();
	private List<Vector2Int> m_Coords = new List<Vector2Int>();
	private List<MapGridController> m_GridList = new List<MapGridController>();
	private Dictionary<Vector2Int, ObjectManager> m_Objects = new Dictionary<Vector2Int, ObjectManager>();
	private Dictionary<Vector2Int, ObjectManager> m_TileObjects = new Dictionary<Vector2Int, ObjectManager>();
	private List<Vector2Int> m_TransientPuttableCoords = new List<Vector2Int>();
	private Dictionary<Vector2Int, Component> m_TransientCoords = new Dictionary<Vector2Int, Component>();

	void Awake()
	{
		sInstance = this;
	}

	//===================================================================
	// GRID
	//===================================================================
	/// <summary>
	/// Builds the grid of the island the save is on, from the save's objects, once per loaded save.
	/// </summary>
	private void _Setup()
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		MAP_TYPE map = PlayerController.sInstance != null ? PlayerController.sInstance.GetMapType() : MAP_TYPE.FIRST_MAP;
		if (save != null && save.m_commonData.user.curMap != MAP_TYPE.MAX)
		{
			map = save.m_commonData.user.curMap;
		}
		if (m_Grids.Count > 0 && save == m_BuiltFrom && map == m_MapType)
		{
			return;
		}
		m_BuiltFrom = save;
		m_MapType = map;
		m_Grids.Clear();
		m_Coords.Clear();
		m_GridList.Clear();
		m_Objects.Clear();
		m_TileObjects.Clear();
		m_TransientPuttableCoords.Clear();
		m_TransientCoords.Clear();

		SaveDataModel_2.IslandData island = save != null ? save.GetIslandData(map) : null;
		if (map == MAP_TYPE.FIRST_MAP && island != null)
		{
			ExtendFieldManager.m_ExtendedFieldIds = new List<int>(island.map.extend_area);
		}

		bool first = map != MAP_TYPE.SECOND_MAP;
		// The first island's own parts (signboards, bridge, staircase, beach) are not on the second island.
		if (m_FirstMapManager != null)
		{
			m_FirstMapManager.gameObject.SetActive(first);
		}
		int minRow = first ? -MapControllerConstant.FIRST_SEASIDE_ROWS : 0;
		int columns = first ? MapControllerConstant.FIRST_COLUMNS : MapControllerConstant.SECOND_COLUMNS;
		int rows = first ? MapControllerConstant.FIRST_ROWS : MapControllerConstant.SECOND_ROWS;
		Vector2 origin = first ? MapControllerConstant.FIRST_ORIGIN : MapControllerConstant.SECOND_ORIGIN;
		for (int y = minRow; y < rows; y++)
		{
			for (int x = 0; x < columns; x++)
			{
				MapGridController grid = new MapGridController();
				grid.m_Coord = new Vector2Int(x, y);
				Vector2 p = origin + MapControllerConstant.STEP_X * x + MapControllerConstant.STEP_Y * y;
				grid.m_MapPoint = new Vector3(p.x, p.y, 0f);
				grid.m_TileType = (int)TILE.NONE;
				grid.m_ObjectType = -1;
				m_Grids.Add(grid.m_Coord, grid);
				m_Coords.Add(grid.m_Coord);
				m_GridList.Add(grid);
			}
		}
		_UpdateExtended();

		if (island != null)
		{
			foreach (SaveDataModel_2.ObjectData obj in island.objects)
			{
				MapGridController grid;
				if (!m_Grids.TryGetValue(new Vector2Int(obj.x, obj.y), out grid))
				{
					continue;
				}
				if (_IsTileItem(obj.item))
				{
					grid.m_TileType = obj.item;
				}
				else
				{
					grid.m_ObjectType = obj.item;
					// A turned object is turned again when it is built (GameController.SetObjectManager).
					if (obj.turn && PlayerController.sInstance != null)
					{
						PlayerController.GetTurnObjectMapId().Add(grid.m_Coord);
					}
				}
			}
		}
	}

	private Dictionary<Vector2Int, MapGridController> Grids
	{
		get
		{
			_Setup();
			return m_Grids;
		}
	}

	/// <summary>The cells of the current grid (those GetMapGrid gives).</summary>
	public IEnumerable<Vector2Int> GetAllGridCoords()
	{
		_Setup();
		return m_Coords.FindAll(Inside);
	}

	public IEnumerable<MapGridController> GetAllGrids()
	{
		_Setup();
		return m_GridList;
	}

	/// <summary>The cell, or null outside the current grid.</summary>
	public MapGridController GetMapGrid(Vector2Int coord)
	{
		MapGridController grid;
		if (Grids.TryGetValue(coord, out grid) && Inside(coord))
		{
			return grid;
		}
		return null;
	}

	/// <summary>The cell under a point (in the island's space), or null.</summary>
	public MapGridController GetGrid(Vector3 position)
	{
		return GetMapGrid(Position2NearCoord(position));
	}

	/// <summary>The grid's bounds now (the first island's seaside rows count once the beach is open).</summary>
	public MapRect GetCurMapSize()
	{
		_Setup();
		bool first = m_MapType != MAP_TYPE.SECOND_MAP;
		m_Rect.minColumn = 0;
		m_Rect.maxColumn = first ? MapControllerConstant.FIRST_COLUMNS : MapControllerConstant.SECOND_COLUMNS;
		m_Rect.minRow = first && _IsSeasideOpen() ? -MapControllerConstant.FIRST_SEASIDE_ROWS : 0;
		m_Rect.maxRow = first ? MapControllerConstant.FIRST_ROWS : MapControllerConstant.SECOND_ROWS;
		return m_Rect;
	}

	public bool Inside(Vector2Int coord)
	{
		MapRect rect = GetCurMapSize();
		return rect.minColumn <= coord.x && coord.x < rect.maxColumn && rect.minRow <= coord.y && coord.y < rect.maxRow;
	}

	//===================================================================
	// POSITIONS
	//===================================================================
	/// <summary>The centre of a cell (where characters stand), at z 0.</summary>
	public Vector3 GetPositionByCoord(Vector2Int coord)
	{
		_Setup();
		Vector2 origin = m_MapType == MAP_TYPE.SECOND_MAP ? MapControllerConstant.SECOND_ORIGIN : MapControllerConstant.FIRST_ORIGIN;
		Vector2 p = origin + MapControllerConstant.STEP_X * coord.x + MapControllerConstant.STEP_Y * coord.y;
		return new Vector3(p.x, p.y, 0f);
	}

	public Vector3 GetPositionByCoord(int x, int y)
	{
		return GetPositionByCoord(new Vector2Int(x, y));
	}

	/// <summary>Where a character walks on a cell (its centre, normalized for depth).</summary>
	public Vector3 GetCharaWalkPositionByCoord(Vector2Int coord)
	{
		return CharacterStateBase.NormalizePosition(GetPositionByCoord(coord));
	}

	/// <summary>The cell whose centre is nearest to a point (the point an object stands on gives the cell at x + 1).</summary>
	public Vector2Int Position2NearCoord(Vector3 position)
	{
		return GetNearCoord(position, 0.5f, 0.5f);
	}

	/// <summary>The cell of a point, rounding its grid position by adding the offsets and flooring.</summary>
	public Vector2Int GetNearCoord(Vector3 position, float offsetX = 0.5f, float offsetY = 0.5f)
	{
		_Setup();
		Vector2 origin = m_MapType == MAP_TYPE.SECOND_MAP ? MapControllerConstant.SECOND_ORIGIN : MapControllerConstant.FIRST_ORIGIN;
		// p = x * (2, -1) + y * (2, 1)
		float a = (position.x - origin.x) / 2f;
		float b = position.y - origin.y;
		float x = (a - b) / 2f;
		float y = (a + b) / 2f;
		return new Vector2Int(Mathf.FloorToInt(x + offsetX), Mathf.FloorToInt(y + offsetY));
	}

	/// <summary>The cells of each offset from a point; null for an offset outside the grid or on a cell already given.</summary>
	public IEnumerable<Vector2Int?> GetUniqueCoord(Vector3 position, Vector3[] offsets)
	{
		HashSet<Vector2Int> seen = new HashSet<Vector2Int>();
		foreach (Vector3 offset in offsets)
		{
			Vector2Int coord = Position2NearCoord(position + offset);
			if (!Inside(coord) || !seen.Add(coord))
			{
				yield return null;
				continue;
			}
			yield return coord;
		}
	}

	public AREA GetArea(Vector2Int coord)
	{
		_Setup();
		if (m_MapType == MAP_TYPE.SECOND_MAP)
		{
			return AREA.NONE;
		}
		if (coord.y < MapControllerConstant.FIRST_LAND_ROW_MIN[1])
		{
			return AREA.SEA_SIDE;
		}
		if (coord.y < MapControllerConstant.FIRST_LAND_ROW_MIN[2])
		{
			return AREA.RIVER_SIDE;
		}
		return AREA.UPPER;
	}

	//===================================================================
	// OBJECTS
	//===================================================================
	/// <summary>
	/// Writes an item onto the cells of an object edgeLength wide whose front corner is coord (-1
	/// empties them, DESTROYING_OBJECT marks a removed object until it is gone). Tile items (or
	/// isTile) go to the floor. name and item tell what is written, for the objects not yet built
	/// (GameController.SetTempMapData).
	/// </summary>
	public void SetObjectType(Vector2Int coord, int edgeLength, int objType, ObjectManager obj, string name = "", ItemList item = ItemList.NONE, bool isTile = false)
	{
		int itemId = objType >= 0 ? objType : (obj != null ? obj.m_ObjectType : (int)item);
		bool tile = isTile || _IsTileItem(itemId);
		for (int i = 0; i < edgeLength; i++)
		{
			for (int j = 0; j < edgeLength; j++)
			{
				Vector2Int cell = new Vector2Int(coord.x - i, coord.y + j);
				MapGridController grid;
				if (!Grids.TryGetValue(cell, out grid))
				{
					continue;
				}
				Dictionary<Vector2Int, ObjectManager> holders = tile ? m_TileObjects : m_Objects;
				if (tile)
				{
					grid.m_TileType = objType >= 0 ? objType : (int)TILE.NONE;
				}
				else if (objType >= 0)
				{
					grid.m_ObjectType = (i == 0 && j == 0) ? objType : -objType;
				}
				else
				{
					grid.m_ObjectType = objType;
				}
				grid.m_ObjectId = obj != null ? obj.GetInstanceID() : 0;
				if (objType >= 0 && obj != null)
				{
					holders[cell] = obj;
				}
				else if (objType < 0)
				{
					holders.Remove(cell);
				}
			}
		}
	}

	/// <summary>The object standing on a cell, if it is built.</summary>
	public ObjectManager GetObject(Vector2Int coord)
	{
		ObjectManager obj;
		if (m_Objects.TryGetValue(coord, out obj) && obj != null)
		{
			return obj;
		}
		return null;
	}

	/// <summary>True when every cell of an object edgeLength wide at coord is open and holds nothing but obj itself.</summary>
	public bool IsSpaced(Vector2Int coord, int edgeLength, ObjectManager obj)
	{
		bool tile = obj != null && _IsTileItem(obj.m_ObjectType);
		for (int i = 0; i < edgeLength; i++)
		{
			for (int j = 0; j < edgeLength; j++)
			{
				Vector2Int cell = new Vector2Int(coord.x - i, coord.y + j);
				MapGridController grid = GetMapGrid(cell);
				if (grid == null || !grid.m_IsExtended || m_TransientCoords.ContainsKey(cell))
				{
					return false;
				}
				if (tile)
				{
					ObjectManager holder;
					if (grid.m_TileType >= 0 && !(m_TileObjects.TryGetValue(cell, out holder) && holder == obj))
					{
						return false;
					}
					continue;
				}
				if (grid.m_ObjectType != -1)
				{
					ObjectManager holder;
					if (obj == null || !(m_Objects.TryGetValue(cell, out holder) && holder == obj))
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>True when the item stands on this island.</summary>
	public bool IsSetUp(ItemList item)
	{
		foreach (MapGridController grid in GetAllGrids())
		{
			if (grid.m_ObjectType == (int)item || grid.m_TileType == (int)item)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>True when the item stands on this island or on the other one.</summary>
	public bool IsSetUpAll(ItemList item)
	{
		if (IsSetUp(item))
		{
			return true;
		}
		MAP_TYPE other = m_MapType == MAP_TYPE.SECOND_MAP ? MAP_TYPE.FIRST_MAP : MAP_TYPE.SECOND_MAP;
		Dictionary<Vector2Int, int> objects = SaveDataManager.GetObjectList(other);
		return objects != null && objects.ContainsValue((int)item);
	}

	/// <summary>Fences: cats jump over them.</summary>
	public bool IsFenceObject(int objectType)
	{
		int id = Mathf.Abs(objectType);
		if (objectType == -1 || objectType == MapControllerConstant.DESTROYING_OBJECT || !System.Enum.IsDefined(typeof(ItemList), id))
		{
			return false;
		}
		return ItemNameCache.ToStringCache((ItemList)id).EndsWith("FENCE");
	}

	/// <summary>Roads and rails: connected parts drawn under the others, that cats walk on.</summary>
	public bool IsRoadObject(ItemList item)
	{
		string name = ItemNameCache.ToStringCache(item);
		return name.Contains("ROAD") || name.Contains("TRAINLINE");
	}

	/// <summary>True when a cat can walk onto the cell: open, and empty or holding a road.</summary>
	public bool IsThroughObject(MapGridController grid)
	{
		if (grid == null || !grid.m_IsExtended)
		{
			return false;
		}
		if (grid.m_ObjectType == -1)
		{
			return true;
		}
		if (grid.m_ObjectType == MapControllerConstant.DESTROYING_OBJECT)
		{
			return false;
		}
		return IsRoadObject((ItemList)Mathf.Abs(grid.m_ObjectType));
	}

	/// <summary>
	/// Whether a cat can go from one cell to the next: false outside the open grid; a fence is
	/// jumped over (isJump); any other object blocks the way (isBlocked).
	/// </summary>
	public bool IsMovable(Vector2Int from, Vector2Int to, out bool isJump, out bool isBlocked)
	{
		isJump = false;
		isBlocked = false;
		MapGridController grid = GetMapGrid(to);
		if (grid == null || !grid.m_IsExtended)
		{
			return false;
		}
		if (IsThroughObject(grid))
		{
			return true;
		}
		if (IsFenceObject(grid.m_ObjectType))
		{
			isJump = true;
			return true;
		}
		isBlocked = true;
		return true;
	}

	/// <summary>The neighbours holding the same item, for decorations that join (bits of DIRECTION).</summary>
	public DIRECTION GetSameCoordForDecoparts(Vector2Int coord, int objectType)
	{
		int bits = 0;
		for (int i = 0; i < s_NeighborOffsets.Length; i++)
		{
			MapGridController grid = GetMapGrid(coord + s_NeighborOffsets[i]);
			if (grid != null && grid.m_ObjectType == objectType)
			{
				bits |= 1 << i;
			}
		}
		return (DIRECTION)bits;
	}

	/// <summary>True when the cell right under (in front of) this one holds the same item.</summary>
	public bool IsSameObjectTypeUnder(Vector2Int coord, int objectType)
	{
		MapGridController grid = GetMapGrid(coord + new Vector2Int(1, -1));
		return grid != null && grid.m_ObjectType == objectType;
	}

	private bool _IsFree(bool isTile, Vector2Int coord)
	{
		MapGridController grid = GetMapGrid(coord);
		if (grid == null || !grid.m_IsExtended || m_TransientCoords.ContainsKey(coord))
		{
			return false;
		}
		return isTile ? grid.m_TileType < 0 : grid.m_ObjectType == -1;
	}

	/// <summary>The free neighbours of a cell (the floor's for tiles).</summary>
	public Dictionary<MAP_DIRECTION, Vector2Int> GetNeighborEmptyCoord(bool isTile, Vector2Int coord)
	{
		Dictionary<MAP_DIRECTION, Vector2Int> ret = new Dictionary<MAP_DIRECTION, Vector2Int>();
		for (int i = 0; i < s_NeighborOffsets.Length; i++)
		{
			Vector2Int next = coord + s_NeighborOffsets[i];
			if (_IsFree(isTile, next))
			{
				ret.Add((MAP_DIRECTION)i, next);
			}
		}
		return ret;
	}

	/// <summary>
	/// The next cell of a line of parts bought one after another: straight on from prev through
	/// current, else a free neighbour of current; minValue when there is none.
	/// </summary>
	public Vector2Int GetSuccessionNextCoord(bool isTile, Vector2Int prev, Vector2Int current)
	{
		Vector2Int next = current + (current - prev);
		if (_IsFree(isTile, next))
		{
			return next;
		}
		foreach (Vector2Int coord in GetNeighborEmptyCoord(isTile, current).Values)
		{
			return coord;
		}
		return Vector2Int.minValue;
	}

	/// <summary>True when a cat stands on the cell.</summary>
	public bool CheckDynamicDrarivan(int x, int y)
	{
		Vector2Int coord = new Vector2Int(x, y);
		foreach (Character chara in Character.GetCharaList())
		{
			if (chara != null && chara.isActiveAndEnabled && Position2NearCoord(chara.transform.localPosition) == coord)
			{
				return true;
			}
		}
		return false;
	}

	//===================================================================
	// TRANSIENT (moles, star rocks, hidden objects)
	//===================================================================
	/// <summary>Collects the empty cells where something may appear for a while.</summary>
	public void SetTransientPuttableCoords()
	{
		m_TransientPuttableCoords.Clear();
		foreach (MapGridController grid in GetAllGrids())
		{
			if (grid.m_ObjectType == -1 && Inside(grid.m_Coord))
			{
				m_TransientPuttableCoords.Add(grid.m_Coord);
			}
		}
	}

	/// <summary>The collected cells that are still empty and not taken; with isExtendedOnly only the opened ones.</summary>
	public List<Vector2Int> GetTransientPuttableCoords(bool isExtendedOnly)
	{
		List<Vector2Int> ret = new List<Vector2Int>();
		foreach (Vector2Int coord in m_TransientPuttableCoords)
		{
			MapGridController grid = GetMapGrid(coord);
			if (grid == null || grid.m_ObjectType != -1 || m_TransientCoords.ContainsKey(coord) || (isExtendedOnly && !grid.m_IsExtended))
			{
				continue;
			}
			ret.Add(coord);
		}
		return ret;
	}

	public void RegisterTransientCoords(Vector2Int coord, Component owner)
	{
		m_TransientCoords[coord] = owner;
	}

	public void UnregisterTransientCoords(Vector2Int coord)
	{
		m_TransientCoords.Remove(coord);
	}

	//===================================================================
	// EXTENSION
	//===================================================================
	private bool _IsSeasideOpen()
	{
		return ExtendFieldManager.m_ExtendedFieldIds.Contains(ExtendFieldManager.SANDY_BEACH_INDEX);
	}

	/// <summary>Whether the first island's extension has opened a cell.</summary>
	private bool _IsExtendedCell(Vector2Int coord)
	{
		if (m_MapType == MAP_TYPE.SECOND_MAP)
		{
			// The second island's cells are open but those of its extension areas not yet extended.
			ExtendAreaManager areas = ExtendAreaManager.GetInstance();
			return areas == null || !areas.IsClosedCell(coord);
		}
		if (coord.y < 0)
		{
			return _IsSeasideOpen();
		}
		if (MapControllerConstant.FIRST_OPEN_COLUMN_MIN <= coord.x && coord.x < MapControllerConstant.FIRST_OPEN_COLUMN_MAX)
		{
			// The second land's middle opens with the bridge, the third's with the staircase (ExtendFieldManager: OpenArea4, OpenArea5).
			return coord.y < MapControllerConstant.FIRST_LAND_ROW_MIN[1] || ExtendFieldManager.m_ExtendedFieldIds.Contains(coord.y < MapControllerConstant.FIRST_LAND_ROW_MIN[2] ? MapControllerConstant.FIRST_BRIDGE_ID : MapControllerConstant.FIRST_STAIRCASE_ID);
		}
		foreach (int id in ExtendFieldManager.m_ExtendedFieldIds)
		{
			int land = id < 10 ? 0 : (id < 20 ? 1 : (id >= MapControllerConstant.FIRST_THIRD_LAND_ID ? 2 : -1));
			if (land < 0 || coord.y < MapControllerConstant.FIRST_LAND_ROW_MIN[land] || MapControllerConstant.FIRST_LAND_ROW_MAX[land] <= coord.y)
			{
				continue;
			}
			int k = (land == 2 ? id - MapControllerConstant.FIRST_THIRD_LAND_ID : id % 10);
			int column = k < MapControllerConstant.FIELD_ID_PER_SIDE
				? MapControllerConstant.FIRST_OPEN_COLUMN_MIN - 2 * (k + 1)
				: MapControllerConstant.FIRST_OPEN_COLUMN_MAX + 2 * (k - MapControllerConstant.FIELD_ID_PER_SIDE);
			if (column <= coord.x && coord.x < column + 2)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Opens the cells of the extended fields; the rocks and trees on newly opened cells become touchable.</summary>
	private void _UpdateExtended()
	{
		foreach (MapGridController grid in m_GridList)
		{
			bool extended = _IsExtendedCell(grid.m_Coord);
			if (extended && !grid.m_IsExtended)
			{
				ObjectManager obj = GetObject(grid.m_Coord);
				if (obj != null && obj.GetComponent<MeshCollider>() != null)
				{
					obj.GetComponent<MeshCollider>().enabled = true;
				}
			}
			grid.m_IsExtended = extended;
		}
	}

	public void OpenArea0(int next) { _UpdateExtended(); }
	public void OpenArea1(int next) { _UpdateExtended(); }
	public void OpenArea2(int next) { _UpdateExtended(); }
	public void OpenArea3(int next) { _UpdateExtended(); }
	public void OpenArea4() { _UpdateExtended(); }
	public void OpenArea5() { _UpdateExtended(); }
	public void OpenArea9(int next) { _UpdateExtended(); }
	public void OpenArea10(int next) { _UpdateExtended(); }
	public void OpenSeasideArea() { _UpdateExtended(); }
	/// <summary>A second island's extension area is extended (ExtendAreaManager).</summary>
	public void OpenExtendArea() { _UpdateExtended(); }

	/// <summary>True when the signboard field areaId is extended.</summary>
	public bool HasExtendedArea(int areaId)
	{
		return ExtendFieldManager.m_ExtendedFieldIds.Contains(areaId);
	}

	/// <summary>True when one of the cells is open.</summary>
	public bool HasExtendedGrid(List<Vector2Int> coords)
	{
		foreach (Vector2Int coord in coords)
		{
			MapGridController grid = GetMapGrid(coord);
			if (grid != null && grid.m_IsExtended)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>How far the island was extended (the count of extended fields).</summary>
	public int GetLvOfExtendedField()
	{
		return ExtendFieldManager.m_ExtendedFieldIds.Count;
	}

	//===================================================================
	// ISLAND
	//===================================================================
	public FirstMapManager GetFirstMapManager()
	{
		return m_FirstMapManager;
	}

	public GameObject GetBushManager()
	{
		return m_BushManager;
	}

	public TramController GetTramObject()
	{
		return m_tramObject;
	}

	/// <summary>Notes in the save when the player left this island.</summary>
	public void UpdateLeaveTime()
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		SaveDataModel_2.IslandData island = save != null ? save.GetIslandData(PlayerController.sInstance.GetMapType()) : null;
		if (island != null)
		{
			island.map.leaveTime = GameController.GetNowTime();
		}
	}

	/// <summary>The cruise ship's level in the save, plus offset (1: the next ship to buy, at most MAX).</summary>
	public static CruiseShipInfo.KIND GetCruiseShipLevel(int offset)
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		CruiseShipInfo.KIND level = CruiseShipInfo.KIND.NONE;
		if (save != null && save.m_secondIslandData != null && save.m_secondIslandData.cruiseShipInfo != null)
		{
			level = save.m_secondIslandData.cruiseShipInfo.cruiseShipLevel;
		}
		if (offset == 0)
		{
			return level;
		}
		int next = (int)level + offset;
		return (CruiseShipInfo.KIND)Mathf.Min(next, (int)CruiseShipInfo.KIND.MAX);
	}

	private static bool _IsTileItem(int itemId)
	{
		if (itemId < 0)
		{
			return false;
		}
		ItemListParam.InnerClass param = GameController.GetItemParam((ItemList)itemId);
		return param != null && (param.OptionIconType & ShopOptionIconType.TILE) != ShopOptionIconType.NONE;
	}
}
