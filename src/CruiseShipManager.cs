/*
 * Owns the single active cruise ship, exposed through the static sInstance set in Awake. The
 * ship's prefab and its resting position are chosen from the ship level stored in the
 * second-island save data. CreateCruiseShip builds the ship, FirstCruiseShipMove tweens it from
 * its standby spot to the level's end point, and iTween calls back OnCompleteAutoScroll to run the
 * caller's completion action. Door, tap and wave requests are forwarded to the ship, and quietly
 * do nothing when no ship exists. A single new-customer effect can be attached to the ship, which
 * makes the ship show its new-customer flag.
 */
using UnityEngine;
using System;

//=============================================================================
/// <summary>
/// 杜船...
/// </summary>
//=============================================================================
public class CruiseShipManager : MonoBehaviour 
{
	public static CruiseShipManager sInstance = null;

	public string[] cruiseShipPrefab;

	/// <summary>
	/// Level of the most recently built ship, recorded by CreateCruiseShip.
	/// </summary>
	private CruiseShipInfo.KIND m_cruiseShipKind = CruiseShipInfo.KIND.NONE;

	public GameObject CruiseEndPosition;
	/// <summary>
	/// Local standby position used when the cruise ship is not yet unlocked.
	/// </summary>
	private Vector3 StartCruiseShipPosition = new Vector3(-24.0f,14.0f,98.5f);
	/// <summary>
	/// Resting local positions, indexed by (int)cruiseShipLevel. The same table is used for the
	/// ship itself and for CruiseEndPosition.
	/// </summary>
	private Vector3[] CruisePosTable =
	{
		new Vector3(2.38f,2.26f,98.5f),			// LEVEL_01
		new Vector3(2.38f,2.26f,98.5f),			// LEVEL_02
		new Vector3(2.94f,3.96f,98.5f),			// LEVEL_03
		new Vector3(2.89f,4.65f,98.5f),			// LEVEL_04
		new Vector3(2.89f,4.65f,98.5f),			// LEVEL_05
	};

	/// <summary>
	/// True from the start of FirstCruiseShipMove until its tween completes.
	/// </summary>
	public bool CruiseShipMove = false;

	//------------------------------------------------------------
	public static readonly float PORT_IN = 20.0f;
	/// <summary>
	/// Fixed z depths that the port getters write into their Transform positions.
	/// </summary>
	public static readonly float PORT_OUT = 40.0f;
	public static readonly float EVENT = -300.0f;
	//------------------------------------------------------------
	private CruiseShip m_cruiseShip;

	//------------------------------------------------------------
	private Action m_cruiseShipAction = null;

	//------------------------------------------------------------
	public GameObject NewCustomerEffectPrefab1 = null;
	public GameObject NewCustomerEffectPrefab2 = null;
	/// <summary>
	/// The single live effect instance. Non-null blocks further creation until
	/// ReleaseNewCustomerEffect is called.
	/// </summary>
	private GameObject m_NewCustomerEffect = null;

	//------------------------------------------------------------
	public Transform PortOutGo;
	public Transform PortOutBack;
	public Transform PortInGo;
	public Transform PortInBack;
	public Transform PortLine1;
	public Transform PortLine2;
	public static readonly float LINE;

	public CruiseShip CurrentCruiseShip()
	{
		return m_cruiseShip;
	}

	//============================================================
	/// <summary>
	/// 兜掴の伏總 嗚...
	/// </summary>
	//============================================================
	public Vector3 GetPortOutGo()
	{
		// Keeps the Transform's x and y and replaces z with a fixed depth. This pattern is shared
		// by all the port getters below.
		Vector3 pos = PortOutGo.position;
		
		pos.z = PORT_OUT;
		
		return pos;
	}
	
	//============================================================
	/// <summary>
	/// 兜掴の伏間 嗚...
	/// </summary>
	//============================================================
	public Vector3 GetPortInGo()
	{
		Vector3 pos = PortInGo.position;
		
		pos.z = PORT_OUT;
		
		return pos;
	}
	
	//============================================================
	/// <summary>
	/// 兜掴の伏間 嗚...
	/// </summary>
	//============================================================
	public Vector3 GetPortInBack()
	{
		Vector3 pos = PortInBack.position;
		
		pos.z = PORT_IN;
		
		return pos;
	}
	
	//============================================================
	/// <summary>
	/// 兜掴の伏總 嗚...
	/// </summary>
	//============================================================
	public Vector3 GetPortOutBack()
	{
		Vector3 pos = PortOutBack.position;
		
		pos.z = PORT_IN;
		
		return pos;
	}
	
	//============================================================
	/// <summary>
	/// 渡溺 嗚...
	/// </summary>
	//============================================================
	public Vector3 GetPortLine1()
	{
		Vector3 pos = PortLine1.position;
		
		pos.z = LINE;
		
		return pos;
	}
	
	//============================================================
	/// <summary>
	/// 渡溺 嗚...
	/// </summary>
	//============================================================
	public Vector3 GetPortLine2()
	{
		Vector3 pos = PortLine2.position;
		
		pos.z = LINE;
		
		return pos;
	}

	/// <summary> 面孚試 </summary>
	public Vector3 GetCruiseEndPosition()
	{
		// Returns Vector3.zero without an end marker. With no save info it returns the marker's
		// current position. Otherwise it first snaps the marker's local position to the current
		// level's table entry, then returns the world position.
		if (CruiseEndPosition == null)
		{
			return Vector3.zero;
		}

		CruiseShipInfo info = GetCruiseShipInfo();
		if (info == null)
		{
			return CruiseEndPosition.transform.position;
		}
		
		CruiseEndPosition.transform.localPosition = CruisePosTable[(int)info.cruiseShipLevel];

		return CruiseEndPosition.transform.position;
	}

	//============================================================
	/// <summary>
	/// 兜掴を 麼 柴瞬..
	/// </summary>
	//============================================================
	private void Awake()
	{ 
		sInstance = this;
	}

	public CruiseShipInfo GetCruiseShipInfo()
	{

		// Walks the save data chain and returns null as soon as any link is missing, so callers
		// need only one null check.
		var save_data = SaveDataManager.GetSaveData();

		if (save_data == null)
		{
			return null;
		}

		if (save_data.m_secondIslandData == null)
		{
			return null;
		}

		if (save_data.m_secondIslandData.cruiseShipInfo == null)
		{
			return null;
		}
		
		var info = save_data.m_secondIslandData.cruiseShipInfo;
		if (info == null)
		{
			return null;
		}

		return info;
	}

	public void AddCruiseLevel()
	{
		var info = GetCruiseShipInfo();
		if (info == null)
		{
			return;
		}
		
		// Increments the level and caps it at LEVEL_03. For example, LEVEL_03 becomes LEVEL_04 and
		// is clamped back to LEVEL_03. The customer unlock state is refreshed after every call,
		// even when the level did not change.
		++info.cruiseShipLevel;
		if (info.cruiseShipLevel >= CruiseShipInfo.KIND.LEVEL_03)
		{
			info.cruiseShipLevel = CruiseShipInfo.KIND.LEVEL_03;
		}

		// アップグレードされたら
		if(CustomerLotController.sInstance != null)
		{
			CustomerLotController.sInstance.UpdateUnlockNewCustomer();
		}
	}

	//============================================================
	/// <summary>
	/// 兜掴生撹...
	/// </summary>
	//============================================================
	public void CreateCruiseShip()
	{
		CruiseShipInfo info = GetCruiseShipInfo();
		if (info == null)
		{
			return;
		}
		

		// Destroys any existing ship before building the new one, so only one ship stays under
		// this manager.
		if (m_cruiseShip != null)
		{
			Destroy(m_cruiseShip.gameObject);
			m_cruiseShip = null;
		}
				
		if (cruiseShipPrefab != null)
		{
			// The prefab name list is indexed by the same level value as CruisePosTable, so both
			// must have an entry for every level.
			GameObject loadCruiseShip = ((GameObject)Resources.Load(cruiseShipPrefab[(int)info.cruiseShipLevel]));
			GameObject cruiseObj = Instantiate(loadCruiseShip);
			if (cruiseObj != null )
			{
				m_cruiseShip = cruiseObj.GetComponent<CruiseShip>();
				
				cruiseObj.transform.parent = this.transform;
				cruiseObj.transform.localPosition = CruisePosTable[(int)info.cruiseShipLevel];

				// A fresh end-point marker is parented to the manager at the level's resting
				// position. FirstCruiseShipMove later tweens the ship to it.
				CruiseEndPosition = new GameObject();
				CruiseEndPosition.transform.parent = this.transform;
				CruiseEndPosition.transform.localPosition = CruisePosTable[(int)info.cruiseShipLevel];

				// Until the cruise ship is unlocked, the ship is moved from its resting spot to
				// the standby position, ready for the first move.
				if (CustomerManager.sInstance.IsCruiseShipUnlocked == false)
				{
				SetStandbyPosition();
				}
			}

			m_cruiseShipKind = info.cruiseShipLevel;
		}
	}
	
	//============================================================
	/// <summary>
	/// 兜掴の 兜命...
	/// </summary>
	//============================================================
	public void FirstCruiseShipMove(Action complete, float time = 5.0f)
	{
		if (m_cruiseShip == null)
		{
			return;
		}

		m_cruiseShipAction = complete;

		CruiseShipMove = true;

		// Called for its side effect of refreshing the end marker's local position to the current
		// level before it is used as the tween target.
		GetCruiseEndPosition();

		m_cruiseShip.SetParticleObj(true);

		// The tween works in local space and calls OnCompleteAutoScroll by name on this
		// GameObject, so renaming that method breaks the completion callback.
		iTween.MoveTo(m_cruiseShip.gameObject, iTween.Hash("position", CruiseEndPosition.transform.localPosition, "time", time, "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteAutoScroll", "oncompletetarget", this.gameObject,
		                                                   "islocal", true));
	}

	
	//============================================================
	/// <summary>
	/// 兜掴の 兜命...
	/// </summary>
	//============================================================
	public void OnCompleteAutoScroll()
	{
		// Clears the moving flag before running the stored action, so the action sees the move as
		// finished.
		CruiseShipMove = false;

		if (m_cruiseShipAction != null)
		{
			m_cruiseShipAction();
		}
	}
	
	//============================================================
	/// <summary>
	/// ☆壙盪 嗚...
	/// </summary>
	//============================================================
	public Vector3 GetDoorPosition()
	{
		if (m_cruiseShip == null)
		{
			return Vector3.zero;
		}

		return m_cruiseShip.DoorPoint.position;
	}

	//============================================================
	/// <summary>
	/// 湛で侭...
	/// </summary>
	//============================================================
	public bool OpenDoor()
	{
		if (m_cruiseShip == null)
		{
			return false;
		}

		// Goes through the ship's counted open, so every call here needs a matching CloseDoor.
		m_cruiseShip.OpenDoor();

		return true;
	}

	
	//============================================================
	/// <summary>
	/// 湛で侭...
	/// </summary>
	//============================================================
	public bool CloseDoor()
	{
		if (m_cruiseShip == null)
		{
			return false;
		}
		
		m_cruiseShip.CloseDoor();
		
		return true;
	}

	
	//============================================================
	/// <summary>
	/// 湛で侭...
	/// </summary>
	//============================================================
	public bool OnTap()
	{
		if (m_cruiseShip == null)
		{
			return false;
		}
		
		m_cruiseShip.TapAction();
		
		return true;
	}

	//============================================================
	/// <summary>
	/// Set Wave アクション...
	/// </summary>
	//============================================================
	public void SetWaveAct(bool act)
	{
		if (m_cruiseShip == null)
		{
			return;
		}

		m_cruiseShip.SetWaveAct(act);
	}

	//============================================================
	/// <summary>
	/// 兜掴 ☆...
	/// </summary>
	//============================================================
	public void SetStandbyPosition()
	{
		if (m_cruiseShip == null)
		{
			return;
		}

		// Places the ship at the standby position used before its first move.
		m_cruiseShip.transform.localPosition = StartCruiseShipPosition;
	}

	//============================================================
	/// <summary>
	/// 兜掴 ☆...
	/// </summary>
	//============================================================
	public void SetNormalPosition()
	{
		if (m_cruiseShip == null)
		{
			return;
		}

		var info = GetCruiseShipInfo();

		// Returns the ship to its level's resting position.
		m_cruiseShip.transform.localPosition = CruisePosTable[(int)info.cruiseShipLevel];
	}

	/// <sammary>
	/// 杜船エフェクト 幻撹...
	/// </sammary>
	public bool CreateNewCustomerEffect()
	{
		GameObject prefab = null;

		CruiseShipInfo info = GetCruiseShipInfo();
		if (info == null)
		{
			return false;
		}
		
		// Levels 1 and 2 use the first effect prefab, and every other level uses the second.
		if (info.cruiseShipLevel == CruiseShipInfo.KIND.LEVEL_01 || info.cruiseShipLevel == CruiseShipInfo.KIND.LEVEL_02)
		{
			prefab = NewCustomerEffectPrefab1;
		}
		else
		{
			prefab = NewCustomerEffectPrefab2;
		}

		if (prefab == null)
		{
			return false;
		}

		// Returns false without creating anything if an effect already exists or if no ship
		// exists.
		if (m_NewCustomerEffect != null)
		{
			return false;
		}

		if (m_cruiseShip == null)
		{
			return false;
		}

		m_NewCustomerEffect = Instantiate(prefab);
		if (m_NewCustomerEffect == null)
		{
			return false;
		}
		
		// The effect is parented to the ship at its origin. SetEffect then makes the ship switch
		// to its new-customer flag on its next Update.
		m_NewCustomerEffect.transform.parent = m_cruiseShip.transform;
		m_NewCustomerEffect.transform.localPosition = Vector3.zero;

		m_cruiseShip.SetEffect(m_NewCustomerEffect);

		return true;
	}

	/// <sammary>
	/// 杜船エフェクト 姥蛍...
	/// </sammary>
	public bool ReleaseNewCustomerEffect()
	{
		if (m_NewCustomerEffect == null)
		{
			return false;
		}

		// Detaches the effect from the ship first, so its flag goes back to normal, then destroys
		// the effect.
		if (m_cruiseShip != null)
		{
			m_cruiseShip.SetEffect(null);
		}

		Destroy(m_NewCustomerEffect);
		m_NewCustomerEffect = null;

		return true;
	}
}
