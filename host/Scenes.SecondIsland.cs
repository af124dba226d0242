// The second island's parts the scene holds: its extension areas and their keeper, the map change dialog's question, and
// the buy dialog's picture of the cruise ship's extension, as the dialogs' prefabs hold them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The second island's extension areas (ExtendAreaManager's children, ids in this order): three bands of two rows
		/// across the island's back (rows 26-27, 28-29, 30-31, all 32 columns), so at first only the first borders open
		/// cells and each next one only the one before. Their coins and seconds are the first island's first three fields'
		/// (ExtendFieldManager's front side: 1,000 for a minute, 10,000 for ten, 50,000 for an hour).
		/// </summary>
		private static readonly int[] AREA_ROWS = { 26, 28, 30 };
		private static readonly Vector2Int AREA_SIZE = new Vector2Int(MapControllerConstant.SECOND_COLUMNS, 2);
		private static readonly int[] AREA_PRICES = { 1000, 10000, 50000 };
		private static readonly long[] AREA_TIMES = { 60, 600, 3600 };

		/// <summary>
		/// The keeper of the second island's extension areas (ExtendAreaManager, found in the scene), which the celeb's
		/// tutorial and the missions ask, and its areas: each a block of 2 x 2 cells after another, a blank picture
		/// (its renderer, dark, lit or blinking by the area's three materials) with a box on its middle that takes a tap;
		/// the burst over an extended area's cells a blank one-shot.
		/// </summary>
		private static void AddExtendAreaManager(Dictionary<Type, Component> scene)
		{
			GameObject root = new GameObject("ExtendAreaManager");
			Vector2Int[] positions = new Vector2Int[AREA_ROWS.Length];
			Material[] materials = { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
			for (int id = 0; id < AREA_ROWS.Length; id++)
			{
				positions[id] = new Vector2Int(AREA_SIZE.x - 1, AREA_ROWS[id]);
				GameObject area = Child(root, "ExtendArea" + id, Vector3.zero);
				area.transform.position = SecondCell((AREA_SIZE.x - 1) / 2f, AREA_ROWS[id] + 0.5f);
				for (int x = 0; x < AREA_SIZE.x; x += 2)
				{
					GameObject block = Child(area, "Area" + id + "Block" + x / 2, Vector3.zero);
					block.transform.position = SecondCell(x + 0.5f, AREA_ROWS[id] + 0.5f);
					block.AddComponent<MeshRenderer>();
					block.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 1f);
				}
				ExtendAreaObject extend = area.AddComponent<ExtendAreaObject>();
				Set(extend, "m_size", AREA_SIZE);
				Set(extend, "m_darkMaterial", materials[0]);
				Set(extend, "m_lightMaterial", materials[1]);
				Set(extend, "m_blinkMaterial", materials[2]);
			}
			GameObject prefabBox = Child(root, "Prefabs", Vector3.zero);
			prefabBox.SetActive(false);
			GameObject particle = Child(prefabBox, "ExtendParticle", Vector3.zero);
			particle.AddComponent<OneShot>();
			ExtendAreaManager manager = root.AddComponent<ExtendAreaManager>();
			Set(manager, "m_ParticlePrefab", particle);
			Set(manager, "m_AreaGridPos", positions);
			Set(manager, "m_AreaExtendTime", AREA_TIMES);
			Set(manager, "m_AreaPrice", AREA_PRICES);
			scene[typeof(ExtendAreaManager)] = manager;
		}

		/// <summary>Where a cell of the second island stands (z by its depth, as the island's parts).</summary>
		private static Vector3 SecondCell(float x, float y)
		{
			Vector2 cell = MapControllerConstant.SECOND_ORIGIN + MapControllerConstant.STEP_X * x + MapControllerConstant.STEP_Y * y;
			return new Vector3(cell.x, cell.y, cell.y);
		}

		/// <summary>
		/// The map change dialog's prefab (Resources/Dialog/DialogMapChange), which asks before the tram or an order
		/// card takes the player to the other island: its question (m_titleText), which the prefab holds.
		/// </summary>
		private static void AddMapChangeDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogMapChange", Vector3.zero);
			MapChangeDialog dialog = template.AddComponent<MapChangeDialog>();
			TextMeshHelper title = AddPopupText(template, "titleText");
			title.SetText("Go to the other island?");
			Set(dialog, "m_titleText", title);
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogMapChange", template);
		}

		/// <summary>
		/// The buy dialog's cruise ship icon (ShopAkindoDialog.m_ExtendCruiseShipIcon), which the cruise ship's extension
		/// shows: its sprite on a blank atlas, as the shop item's own icon.
		/// </summary>
		private static void AddAkindoCruiseShipIcon(ShopAkindoDialog dialog)
		{
			GameObject icon = AddSprite(Child(dialog.gameObject, "ExtendCruiseShipIcon", new Vector3(-120f, -20f, -1f)));
			icon.GetComponent<exSprite>().SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1, false);
			dialog.m_ExtendCruiseShipIcon = icon.AddComponent<ExtendCruiseShipIconManager>();
			dialog.m_ExtendCruiseShipIcon.m_ExtendCruiseShipIcon = icon.GetComponent<exSprite>();
		}
	}
}
