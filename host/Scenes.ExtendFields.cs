// The first island's extension spots (ExtendFieldManager), as the island scene holds them: the signboards of the bush
// areas on the three lands, and the broken bridge, staircase and sandy beach.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The bush areas' signboards (ExtendFieldManager.SIGNBOARD_ID, five field ids a board) and their lands: AREA1 the first, AREA2 the second, AREA3 the third.</summary>
		private static readonly int[] KANBAN_IDS = { 0, 1, 2, 3, 5, 6 };
		private static readonly int[] KANBAN_LANDS = { 0, 0, 1, 1, 2, 2 };

		/// <summary>The broken bridge and staircase (signboard EXTEND1: field ids 20 and 21) and the sandy beach (EXTEND2: 35), named as ExtendFieldManager tells them apart, the bridge and staircase where their building particles rise, the beach on its sand in front of the first land.</summary>
		private static readonly string[] SPOT_NAMES = { "BrokenBridgeBase", "BrokenStaircaseBase", "BrokenSandyBeachBase" };
		private static readonly int[] SPOT_SIGNBOARDS = { 4, 4, 7 };
		private static readonly Vector2[] SPOT_CELLS = { new Vector2(14.5f, 13f), new Vector2(14f, 30f), new Vector2(20f, -2f) };

		/// <summary>
		/// The first island's extension spots: a signboard for each bush area, on its land's edge beside the first field
		/// it opens (the even boards beside column 9, their fields opening to the front, the odd ones beside column 20,
		/// to the back), which takes the taps itself, so it moves on with each line extended and hides with it; the
		/// broken bridge, staircase and beach on their own spots, the finished bridge and staircase in their places.
		/// Their gate cats, who work the land until it is extended, are the island's cats.
		/// </summary>
		private static void AddExtendFields(Dictionary<Type, Component> scene)
		{
			FirstMapManager firstMap = GetComponent<MapController>(scene).GetFirstMapManager();
			ExtendFieldManager[] kanbans = new ExtendFieldManager[KANBAN_IDS.Length];
			for (int i = 0; i < kanbans.Length; i++)
			{
				GameObject kanban = Child(firstMap.gameObject, "Kanban" + KANBAN_IDS[i], Vector3.zero);
				kanban.transform.position = FirstCell(KANBAN_IDS[i] % 2 == 0 ? 9f : 20f, MapControllerConstant.FIRST_LAND_ROW_MIN[KANBAN_LANDS[i]] + 3f);
				kanban.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
				kanbans[i] = kanban.AddComponent<ExtendFieldManager>();
				kanbans[i].m_SignboardId = KANBAN_IDS[i];
				kanbans[i].m_TurnPoint = kanban.transform;
				UIController.MakePlaceholder(kanbans[i]);
			}
			Set(firstMap, "m_KanbanList", kanbans);
			ExtendFieldManager[] spots = { firstMap.GetBrokenBridge(), firstMap.GetBrokenStaircase(), firstMap.GetBrokenSandyBeach() };
			GameObject[] finished = { firstMap.GetBridgeObj(), firstMap.GetStaircaseObj(), null };
			for (int i = 0; i < spots.Length; i++)
			{
				spots[i].name = SPOT_NAMES[i];
				spots[i].m_SignboardId = SPOT_SIGNBOARDS[i];
				spots[i].transform.position = FirstCell(SPOT_CELLS[i].x, SPOT_CELLS[i].y);
				spots[i].gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 1f);
				if (finished[i] != null)
				{
					finished[i].transform.position = spots[i].transform.position;
				}
			}
			// The beach's broken sand is a picture, hidden while it is extended.
			firstMap.GetBrokenSandyBeach().gameObject.AddComponent<exSprite>();
			foreach (ExtendFieldManager spot in firstMap.GetComponentsInChildren<ExtendFieldManager>(true))
			{
				spot.m_ExtendCharacter = GetComponent<CatController>(scene).characterPrefab;
			}
		}

		/// <summary>Where a cell of the first island stands (z by its depth, as the island's parts).</summary>
		private static Vector3 FirstCell(float x, float y)
		{
			Vector2 cell = MapControllerConstant.FIRST_ORIGIN + MapControllerConstant.STEP_X * x + MapControllerConstant.STEP_Y * y;
			return new Vector3(cell.x, cell.y, cell.y);
		}
	}
}
