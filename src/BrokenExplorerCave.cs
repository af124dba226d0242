/*
 * Handles a tap on the broken explorer house. It runs the tutorial hook, then stops with a field
 * caution if the player's level is below the house's unlock level or the first map's bridge is
 * still closed. Otherwise it shows the grow meter while an extension is running, or opens the
 * explorer extension dialog.
 */
using UnityEngine;

/// <summary>
/// 壊れてるエクスプローラーの家
/// </summary>
public class BrokenExplorerCave : MonoBehaviour
{
    public void OnTap()
    {
        Tutorial_LetsExplorer.OnTapBrokenExplorerCave();

        // The level check comes before the bridge check, so a low-level player sees the level
        // caution even on the first map.
        if (PlayerController.sInstance.m_Level < GameController.sInstance.m_ItemList.Param[(int)ItemList.EXPLORER_HOUME].UnLockLevel)
        {
            TouchController.sInstance.CreateFieldCaution(transform,
                string.Format(GameString.GetString("FIELDCAUTION0"), GameController.sInstance.m_ItemList.Param[(int)ItemList.EXPLORER_HOUME].UnLockLevel), Color.black);
            return;
        }

        if (PlayerController.sInstance.GetMapType() == MapType.FIRST && !MapController.sInstance.GetFirstMapManager().GetBrokenBridge().HasOpenedBridge())
        {
            TouchController.sInstance.CreateFieldCaution(transform, GameString.GetString("HINT17"), Color.black);
            return;
        }

        var ext = GetComponent<ExtendBuildingObject>();
        if (ext != null)
        {
            if (ext.IsExtending())
            {
                // Moves the building's position from game-camera screen space into UI-camera world
                // space, then offsets it by (-100, -20) with z fixed at -50 for the meter.
                var p = GameCamera.Get().WorldToScreenPoint(transform.position);
                var pp = UICamera.Get().ScreenToWorldPoint(p);
                Vector3 pos = new Vector3(pp.x - 100, pp.y - 20, -50);
                UIController.GrowMeterActiveOn(ext, pos);
            }
            else
            {
                UIController.OpenExplorerExtendDialog(ext);
            }
        }
    }
}
