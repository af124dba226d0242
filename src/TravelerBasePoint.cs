using UnityEngine;

/// <summary>
/// The travel base on the first island (TravelerController.FIRST_MAP_BASE_POS), where travelers come and
/// go: it hands itself to TravelerController when it wakes on the player's own island, with the
/// travelers' saved state (TravelerSaveData, kept in the preferences), which comes back through
/// Initialize. Once the base is repaired (its ExtendBuildingObject, when it has one, finishing) the
/// player's own traveler waits by it (CharacterState_MyTraveler); DepartMyTraveler sends it on a trip,
/// and when the trip's time is over it is back with a present (CharacterState_MyTravelerPresent).
/// It shows the new-letter and new-treasure marks and the present box, gives each leaving traveler its
/// place in the queue (GetNewQueueNo), and a tap on it offers its repair, once repaired opens the letters
/// (TravelerMailBoxDialog).
/// </summary>
public class TravelerBasePoint : MonoBehaviour
{
	private const string SAVE_KEY = "TravelerSaveData";
	private const string MAIL_BOX_DIALOG = "DialogTravelerMailBox";
	/// <summary>Where leaving travelers step off the first island (as TravelerController sends them).</summary>
	private static readonly Vector2Int NEAR_GRID = new Vector2Int(0, 18);

	[SerializeField]
	private GameObject m_NewLetterMark;
	[SerializeField]
	private GameObject m_NewDictionaryMark;
	[SerializeField]
	private GameObject m_PresentBox;
	[SerializeField]
	private GameObject m_Dictionary;

	private TravelerSaveData m_SaveData = new TravelerSaveData();
	/// <summary>The controller this base is registered with (none on a friend's island).</summary>
	private TravelerController m_Controller;
	private ExtendBuildingObject m_Repair;
	private Character m_MyTraveler;
	private int m_QueueNo;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
		m_NewLetterMark.SetActive(false);
		m_NewDictionaryMark.SetActive(false);
		m_PresentBox.SetActive(false);
		m_Dictionary.SetActive(false);
	}

	private void Start()
	{
		// A friend's island has no base of the player's.
		if (FriendIslandController.In())
		{
			return;
		}
		m_Repair = GetComponent<ExtendBuildingObject>();
		if (m_Repair != null)
		{
			m_Repair.SetExtendComplete(_OnRepaired);
		}

		string saved = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
		if (!string.IsNullOrEmpty(saved))
		{
			m_SaveData = Drarivan.JSONSerializer.Deserialize<TravelerSaveData>(saved);
		}
		m_Controller = EL_Singleton<TravelerController>.GetInstance();
		m_Controller.SetBasePoint(this);
		m_Controller.LoadSaveData(m_SaveData);
	}

	/// <summary>
	/// What changed since the last save is kept (the controller's data can still be read when its own
	/// object goes first).
	/// </summary>
	private void OnDestroy()
	{
		if (!ReferenceEquals(m_Controller, null))
		{
			_Save();
		}
	}

	/// <summary>Quitting keeps it too (the traveler's looks, chosen in its menu, are kept by nothing else).</summary>
	private void OnApplicationQuit()
	{
		OnDestroy();
	}

	/// <summary>The saved state comes back (TravelerController.LoadSaveData).</summary>
	public void Initialize(TravelerSaveData saveData)
	{
		m_Dictionary.SetActive(saveData.process.isUnlockDictionary);
		// A repair under way goes on for the time it had left (TravelerController keeps it each frame).
		if (m_Repair != null && !saveData.process.isRepair && saveData.process.repairTime > 0)
		{
			m_Repair.SetSaveData(GameController.GetAfterTime(saveData.process.repairTime - m_Repair.GetExtendTime()), false);
		}
		ShowPresentBox(saveData.chara.hasPresent);
		if (saveData.process.isRepair && saveData.process.startTime == 0)
		{
			_CreateMyTraveler();
		}
	}

	private void Update()
	{
		if (ReferenceEquals(m_Controller, null))
		{
			return;
		}
		// The trip is over: the traveler is back with a present.
		if (m_SaveData.process.startTime != 0 && GameController.GetDiffTime(m_SaveData.process.startTime) >= m_SaveData.process.needTime)
		{
			m_Controller.UpdateDepartureTime(0, 0);
			m_Controller.SetPresent(true);
			ShowPresentBox(true);
			_CreateMyTraveler();
			_Save();
		}
	}

	/// <summary>
	/// Sends the player's own traveler on a trip of time seconds: it leaves through the base.
	/// </summary>
	public void DepartMyTraveler(int time)
	{
		m_Controller.UpdateDepartureTime(GameController.GetNowTime(), time);
		if (m_MyTraveler != null)
		{
			CharacterState_TravelerReturnIsland.au param = new CharacterState_TravelerReturnIsland.au();
			param.nearGrid = NEAR_GRID;
			param.returnPos = TravelerController.FIRST_MAP_BASE_POS;
			param.no = GetNewQueueNo();
			m_MyTraveler.ChangeState(CharacterState.TravelerReturnIsland, param);
			m_MyTraveler = null;
		}
		_Save();
	}

	/// <summary>A place in the queue of leaving travelers, a new one each time.</summary>
	public int GetNewQueueNo()
	{
		return m_QueueNo++;
	}

	public void SetNewLetter(bool isNew)
	{
		m_NewLetterMark.SetActive(isNew);
	}

	public void SetNewDictionaryItem(bool isNew)
	{
		m_NewDictionaryMark.SetActive(isNew);
	}

	public void ShowPresentBox(bool isShow)
	{
		m_PresentBox.SetActive(isShow);
	}

	public void UnlockDictionary()
	{
		m_Dictionary.SetActive(true);
	}

	/// <summary>Seconds the base's repair still takes (0 when it is not being repaired).</summary>
	public int GetRepairTime()
	{
		return (m_Repair != null && m_Repair.IsExtending()) ? Mathf.Max(m_Repair.GetDiffTime(), 0) : 0;
	}

	/// <summary>
	/// A tap on the base: until it is repaired, its repair (under way, its grow meter), as the fishing place's;
	/// then the letters the travelers brought.
	/// </summary>
	public void OnTap()
	{
		if (!m_Controller.IsRepair())
		{
			if (m_Repair.IsExtending())
			{
				Vector3 pos = UICamera.Get().ScreenToWorldPoint(GameCamera.Get().WorldToScreenPoint(transform.position));
				UIController.GrowMeterActiveOn(m_Repair, new Vector3(pos.x - 100f, pos.y - 20f, -50f));
			}
			else
			{
				UIController.OpenTravelerExtendDialog(m_Repair);
			}
			return;
		}
		TravelerMailBoxDialog dialog = UIController.GetDialog<TravelerMailBoxDialog>(MAIL_BOX_DIALOG);
		dialog.Initialize(null, m_Controller.GetServerData());
		UIController.OpenDialog(MAIL_BOX_DIALOG);
	}

	private void _OnRepaired()
	{
		m_Controller.OnRepairComplete();
		_CreateMyTraveler();
		_Save();
	}

	private void _CreateMyTraveler()
	{
		if (m_MyTraveler != null)
		{
			return;
		}
		TravelerCharaModel model = new TravelerCharaModel();
		model.islandID = PlayerController.GetUserId();
		model.headID = m_Controller.GetAccessoryHeadID();
		model.bodyID = m_Controller.GetAccessoryBodyID();
		model.bodyColor = m_Controller.GetCharaColor();
		model.likeCount = m_Controller.GetLikeCount();
		m_MyTraveler = CatController.CreateTraveler(TravelerController.FIRST_MAP_BASE_POS, model, true, 0);
		if (m_Controller.HasPresent())
		{
			m_MyTraveler.SetStartState(CharacterState.MyTravelerPresent);
		}
	}

	private void _Save()
	{
		m_Controller.UpdateMasterSaveData(ref m_SaveData);
		PlayerPrefs.SetString(SAVE_KEY, Drarivan.JSONSerializer.Serialize(m_SaveData));
		PlayerPrefs.Save();
	}
}
