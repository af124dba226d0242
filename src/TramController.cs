using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tram to the second island. It is repaired like an extension building (the
/// ExtendBuildingObject beside it); the apron cats that work on the second island ride it and show
/// on it when the tram is summoned. Route and seat points are in map space.
/// </summary>
public class TramController : MonoBehaviour
{
	/// <summary>The car itself; riders are put under it.</summary>
	public GameObject m_tram;
	/// <summary>The way from the beach to the tram.</summary>
	public List<Vector3> m_FromBeachRoute = new List<Vector3>();
	/// <summary>Where each rider lines up before getting on.</summary>
	public List<Vector3> m_TramMatrixPositions = new List<Vector3>();
	/// <summary>Each rider's seat.</summary>
	public List<Vector3> m_TramRidePositions = new List<Vector3>();
	/// <summary>The apron cats shown riding the tram.</summary>
	[SerializeField]
	private GameObject m_ApronCats;

	public bool HasExtended()
	{
		ExtendBuildingObject extend = GetComponent<ExtendBuildingObject>();
		return extend != null && extend.HasExtended();
	}

	/// <summary>
	/// A tap: the tutorials waiting for it hear of it; a tram that has run (repaired, or once the second island is
	/// made) offers the ride to the other island, the map change the order line's second-island card offers too;
	/// one not yet repaired, its repair.
	/// </summary>
	public void OnTap()
	{
		Tutorial_LetsIsland2.OnTappedTram();
		if (Tutorial_Island2_Tram.sInstance != null && Tutorial_Island2_Tram.sInstance.Progress == (int)Tutorial_Island2_Tram.StateList.FOCUS_TRAM)
		{
			Tutorial_Island2_Tram.sInstance.OnTappedTram();
		}
		if (!HasExtended() && !SaveDataManager.GetSaveData().m_commonData.systemData.isCreateSecondMap)
		{
			// Unrepaired: not before the second island's function; its repair under way shows its grow meter,
			// else its repair is offered for its price and time (the explorer cave's way).
			ExtendBuildingObject extend = GetComponent<ExtendBuildingObject>();
			if (!FunctionController.I.IsFunctionUnlocked(FunctionType.SECOND_ISLAND))
			{
				TouchController.sInstance.CreateFieldCaution(transform, string.Format(GameString.GetString("FIELDCAUTION0"), Island2Settings.TRAM_UNLOCK_LEVEL), Color.black);
			}
			else if (extend.IsExtending())
			{
				Vector3 pos = UICamera.Get().ScreenToWorldPoint(GameCamera.Get().WorldToScreenPoint(transform.position));
				UIController.GrowMeterActiveOn(extend, new Vector3(pos.x - 100f, pos.y - 20f, -50f));
			}
			else
			{
				UIController.OpenTramExtendDialog(extend);
			}
			return;
		}
		int otherMap = PlayerController.sInstance.IsFirstMap() ? 1 : 0;
		UIController.OpenMapChangeDialog(delegate(bool isOK)
		{
			if (isOK)
			{
				MapController.I.UpdateLeaveTime();
				GameController.SaveAll();
				SaveDataManager.LoadFinishFlag = false;
				GameController.LoadMapNo = otherMap;
				Application.LoadLevel("SwitchFriendIsland");
			}
		});
	}

	/// <summary>Calls the apron cats onto the tram (once it runs).</summary>
	public void SummonApronTram()
	{
		if (m_ApronCats != null && HasExtended())
		{
			m_ApronCats.SetActive(true);
		}
	}
}
