using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorials of the island in the scene (one object, sInstance). On Start it makes a
/// TutorialLine for each row of its line table (Resources/Tutorial/TutorialLine: line name, island,
/// tutorials) that belongs to the island the save stands on; the lines start the tutorials.
/// The game tells it what happens through the static On* methods, which it hands to every running
/// tutorial. It holds what the tutorials show: the speakers (prefabs named Speech*), the dark screen
/// and the paper of tutorial dialogs (closed by a tap once the close button is up), the arrows,
/// the ghost hand, and the settings of the arrows' pulse.
/// Whether a tutorial has ended is the save's (TutorialSaveManager).
/// </summary>
public class TutorialController : MonoBehaviour
{
	public delegate void SpeechCallBack(GameObject obj);

	[Serializable]
	public class CatPrefab
	{
		/// <summary>A cat (Character) for the cats tutorials bring in.</summary>
		public GameObject m_Normal;
	}

	private const string LINE_TABLE = "Tutorial/TutorialLine";

	public static TutorialController sInstance;

	/// <summary>Whether the order line button is locked (the second island's opening tutorials unlock it).</summary>
	public static bool IsOrderLineButtonLock = false;

	public CatPrefab m_CatPrefab;
	public GameObject m_OrderLineButton;

	public TutorialBg m_BgBlack;
	public TutorialBg m_BgPaper;
	public TextMeshHelper m_DialogTitle;
	public TextMeshHelper m_DialogText;
	public GameObject m_CloseButton;
	public GameObject m_GhostHand;

	public GameObject m_UIArrow;
	public GameObject m_GameArrow;
	public GameObject m_UIBox;

	public GameObject m_SpeechCat;
	public GameObject m_SpeechNoBgCat;
	public GameObject m_SpeechAkindoCat;
	public GameObject m_SpeechVisitorCat;
	public GameObject m_SpeechSailorCat;
	public GameObject m_SpeechSailorCatNoImg;
	public GameObject m_SpeechFunassyi;
	public GameObject m_SpeechTailor;
	public GameObject m_SpeechGachapin;
	public GameObject m_SpeechMukku;
	public GameObject m_SpeechCustomerPattern006;
	public GameObject m_SpeechRedEpronCat;
	public GameObject m_SpeechWorker;
	public GameObject m_SpeechGatenyan;
	public GameObject m_SpeechTraveler;
	public GameObject m_SpeechNameko;

	/// <summary>The shop scrolls to the item a tutorial points at up to this player level.</summary>
	public int m_ShopScrollLvMax = 10;
	/// <summary>From this player level on, the tutorials' targets no longer pulse.</summary>
	public int m_AdvertiseLimitLevel = 10;
	/// <summary>
	/// The pulse enlarges a target's largest side by this many pixels: a fifth of one, as the pictures here are
	/// blank placeholders one unit wide (on art of 100 pixels, 20), so a target swells to 1.2 times, not 21.
	/// </summary>
	public float m_AdvertiseZoomPixel = 0.2f;
	/// <summary>Seconds at rest between two pulses.</summary>
	public float m_AdvertiseZoomInterval = 2.0f;
	/// <summary>Seconds a pulse lasts.</summary>
	public float m_AdvertiseZoomTime = 1.0f;

	private List<TutorialLine> m_Lines = new List<TutorialLine>();

	private void Awake()
	{
		sInstance = this;
		UIController.MakePlaceholder(this);
		// Prefabs and panels wait hidden until they are used.
		foreach (GameObject obj in new GameObject[] { m_CatPrefab.m_Normal, m_CloseButton, m_GhostHand, m_UIArrow, m_GameArrow, m_UIBox,
			m_SpeechCat, m_SpeechNoBgCat, m_SpeechAkindoCat, m_SpeechVisitorCat, m_SpeechSailorCat, m_SpeechSailorCatNoImg,
			m_SpeechFunassyi, m_SpeechTailor, m_SpeechGachapin, m_SpeechMukku, m_SpeechCustomerPattern006, m_SpeechRedEpronCat,
			m_SpeechWorker, m_SpeechGatenyan, m_SpeechTraveler, m_SpeechNameko })
		{
			obj.SetActive(false);
		}
		m_BgBlack.gameObject.SetActive(false);
		m_BgPaper.gameObject.SetActive(false);
	}

	private void Start()
	{
		if (UIController.sInstance != null)
		{
			m_OrderLineButton = UIController.sInstance.m_OrderLineButton;
		}
		if (CatController.sInstance != null && CatController.sInstance.characterPrefab != null)
		{
			m_CatPrefab.m_Normal = CatController.sInstance.characterPrefab;
		}
		_CreateLines();
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	/// <summary>
	/// Rows of the table: line name, island (MAP_TYPE), tutorials (TutorialLine's form), split by
	/// tabs; '#' begins a comment.
	/// </summary>
	private void _CreateLines()
	{
		TextAsset table = Resources.Load<TextAsset>(LINE_TABLE);
		string map = TutorialSaveManager.GetMapType().ToString();
		foreach (string row in table.text.Split('\n'))
		{
			string text = row.Trim();
			if (text.Length == 0 || text[0] == '#')
			{
				continue;
			}
			string[] cols = text.Split('\t');
			if (cols[1] != map)
			{
				continue;
			}
			GameObject obj = new GameObject(cols[0]);
			obj.transform.parent = transform;
			TutorialLine line = obj.AddComponent<TutorialLine>();
			line.Setup(this, cols[0], cols[2].Split(','));
			m_Lines.Add(line);
		}
	}

	//===================================================================
	// TUTORIALS

	public static bool IsTutorialEnd(string tutorialName)
	{
		return TutorialSaveManager.IsTutorialEnd(tutorialName);
	}

	/// <summary>The running tutorial of that class, or null.</summary>
	public static T GetTutorial<T>() where T : TutorialBase
	{
		foreach (TutorialBase tutorial in _GetRunningTutorials())
		{
			T found = tutorial as T;
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>An order tutorial runs: the order dialogs stay open until it lets them go.</summary>
	public static bool PlayingOrderTutorial()
	{
		return GetTutorial<Tutorial_Order>() != null || GetTutorial<Tutorial_OrderBase>() != null;
	}

	private static List<TutorialBase> _GetRunningTutorials()
	{
		List<TutorialBase> ret = new List<TutorialBase>();
		if (sInstance == null)
		{
			return ret;
		}
		foreach (TutorialLine line in sInstance.m_Lines)
		{
			TutorialBase tutorial = line.Current;
			if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
			{
				ret.Add(tutorial);
			}
		}
		return ret;
	}

	/// <summary>Hands an event to every running tutorial (a tutorial may end while it is handled).</summary>
	private static void _Notify(Action<TutorialBase> hook)
	{
		foreach (TutorialBase tutorial in _GetRunningTutorials())
		{
			if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
			{
				hook(tutorial);
			}
		}
	}

	/// <summary>A tutorial moves to another step: what the last one loaded may go.</summary>
	public void UpdateResource(string tutorialName)
	{
		Resources.UnloadUnusedAssets();
	}

	//===================================================================
	// EVENTS

	public static void OnLevelUp()
	{
		if (sInstance == null)
		{
			return;
		}
		foreach (TutorialLine line in sInstance.m_Lines)
		{
			line.CheckStart();
		}
	}

	/// <summary>The player has sent an order cat away.</summary>
	public static void CatByebye()
	{
		TutorialSaveManager.SetCatByebye(true);
	}

	public static void OnGetItem(ItemList type, int count)
	{
		_Notify(t => t.OnGetItem(type, count));
	}

	public static void OnTapButton(Tutorial.ButtonType type)
	{
		_Notify(t => t.OnTapButton(type));
	}

	public static void OnShopButtonReleased(string buttonName, string name, bool purchase = false)
	{
		_Notify(t => t.OnShopButtonReleased(buttonName, name, purchase));
	}

	public static void OnAssistButtonCancel(ObjectManager target)
	{
		_Notify(t => t.OnAssistButtonCancel(target));
	}

	public static void OnPopUpOpen(Tutorial.PopupType type, string name)
	{
		_Notify(t => t.OnPopUpOpen(type, name));
	}

	public static void OnPopUpClose(Tutorial.PopupType type)
	{
		_Notify(t => t.OnPopUpClose(type));
	}

	public static void OnTapPopupItem(string itemName)
	{
		_Notify(t => t.OnTapPopupItem(itemName));
	}

	public static void OnBuildCompletion(Tutorial.BuildingType type)
	{
		_Notify(t => t.OnBuildCompletion(type));
	}

	public static void OnOrderShopFinishOpen(OrderIsland1CharaManager cat)
	{
		_Notify(t => t.OnOrderShopFinishOpen(cat));
	}

	public static void OnClearOrder(OrderIsland1CharaManager cat)
	{
		_Notify(t => t.OnClearOrder(cat));
	}

	public static void OnCancelOrder(OrderIsland1CharaManager cat)
	{
		_Notify(t => t.OnCancelOrder(cat));
	}

	public static void OnCloseShopOrderDialog()
	{
		_Notify(t => t.OnCloseShopOrderDialog());
	}

	public static void OnTreeGrowStart(TreeManager tree)
	{
		_Notify(t => t.OnTreeGrowStart(tree));
	}

	public static void OnGrowth(TreeManager tree)
	{
		_Notify(t => t.OnGrowth(tree));
	}

	public static void OnFruitCut(ItemList item)
	{
		_Notify(t => t.OnFruitCut(item));
	}

	public static void OnCompletionItem(ItemList item)
	{
		_Notify(t => t.OnCompletionItem(item));
	}

	public static void OnFeed(AnimalManager animal)
	{
		_Notify(t => t.OnFeed(animal));
	}

	public static void OnGoCat(string type)
	{
		_Notify(t => t.OnGoCat(type));
	}

	// The events below have handlers in the tutorials (TutorialBase2 and its steps wait on them);
	// the screens they come from hand them on here.

	public static void OnOpenShopDialog()
	{
		_Notify(t => t.OnOpenShopDialog());
	}

	public static void OnCloseShopDialog()
	{
		_Notify(t => t.OnCloseShopDialog());
	}

	public static void OnFinishOpenDialog(string name)
	{
		_Notify(t => t.OnFinishOpenDialog(name));
	}

	public static void OnPurchaseObject(ObjectManager obj)
	{
		_Notify(t => t.OnPurchaseObject(obj));
	}

	public static void OnPurchaseNewCat(Character chara)
	{
		_Notify(t => t.OnPurchaseNewCat(chara));
	}

	public static void OnOpenObjectMoveAssist(GameObject obj)
	{
		_Notify(t => t.OnOpenObjectMoveAssist(obj));
	}

	public static void OnAssistButtonDecide(ObjectManager target)
	{
		_Notify(t => t.OnAssistButtonDecide(target));
	}

	public static void OnTapExtendField(ExtendFieldManager extends)
	{
		_Notify(t => t.OnTapExtendField(extends));
	}

	public static void OnTapOrderChara()
	{
		_Notify(t => t.OnTapOrderChara());
	}

	public static void OnStartEffect()
	{
		_Notify(t => t.OnStartEffect());
	}

	public static void OnStopEffect()
	{
		_Notify(t => t.OnStopEffect());
	}

	//===================================================================
	// SPEECH AND DIALOG

	/// <summary>After delay seconds a speaker (a copy of prefab) says key's text; onCompleted gets it when it is done.</summary>
	public void SetSpeech(GameObject prefab, SpeechCallBack onCompleted, string key, float delay)
	{
		StartCoroutine(_Speech(prefab, onCompleted, key, delay));
	}

	private IEnumerator _Speech(GameObject prefab, SpeechCallBack onCompleted, string key, float delay)
	{
		if (delay > 0.0f)
		{
			yield return new WaitForSeconds(delay);
		}
		GameObject obj = Instantiate(prefab);
		obj.transform.parent = transform;
		obj.SetActive(true);
		SpeechManager speech = obj.GetComponent<SpeechManager>();
		if (speech == null)
		{
			speech = obj.AddComponent<SpeechManager>();
		}
		Camera camera = (UIController.sInstance != null) ? UIController.sInstance.m_UICamera : null;
		speech.SetParam(delegate(SpeechManager s) { onCompleted(obj); }, key, camera, 0.0f, string.Empty, string.Empty, string.Empty);
	}

	/// <summary>Opens the tutorial dialog (title and text are GameString keys); the tutorials hear when its paper is open.</summary>
	public void SetDialog(string title, string text)
	{
		m_DialogTitle.SetText(GameString.GetString(title));
		m_DialogText.SetText(GameString.GetString(text));
		m_CloseButton.SetActive(false);
		m_BgBlack.SetOpenAnima();
		m_BgPaper.SetOpenAnima();
		StartCoroutine(_FinishBGOpen());
	}

	private IEnumerator _FinishBGOpen()
	{
		yield return null;
		_Notify(t => t.OnFinishBGOpen());
	}

	public static void ActiveCloseButton()
	{
		sInstance.m_CloseButton.SetActive(true);
	}

	private void Update()
	{
		// Once its close button is up, a tap closes the tutorial dialog.
		if (m_CloseButton.activeSelf && Input.GetMouseButtonUp(0))
		{
			m_CloseButton.SetActive(false);
			m_BgPaper.SetCloseAnima();
			m_BgBlack.SetCloseAnima();
			_Notify(t => t.OnCloseButtonOnPanel());
		}
	}

	public static GameObject GetSpeechCat() { return sInstance.m_SpeechCat; }
	public static GameObject GetSpeechNoBgCat() { return sInstance.m_SpeechNoBgCat; }
	public static GameObject GetSpeechAkindoCat() { return sInstance.m_SpeechAkindoCat; }
	public static GameObject GetSpeechVisitorCat() { return sInstance.m_SpeechVisitorCat; }
	public static GameObject GetSpeechSailorCat() { return sInstance.m_SpeechSailorCat; }
	public static GameObject GetSpeechSailorCatNoImg() { return sInstance.m_SpeechSailorCatNoImg; }
	public static GameObject GetSpeechFunassyi() { return sInstance.m_SpeechFunassyi; }
	public static GameObject GetSpeechTailor() { return sInstance.m_SpeechTailor; }
	public static GameObject GetSpeechGachapin() { return sInstance.m_SpeechGachapin; }
	public static GameObject GetSpeechMukku() { return sInstance.m_SpeechMukku; }
	public static GameObject GetSpeechCustomerPattern006() { return sInstance.m_SpeechCustomerPattern006; }
	public static GameObject GetSpeechRedEpronCat() { return sInstance.m_SpeechRedEpronCat; }
	public static GameObject GetSpeechWorker() { return sInstance.m_SpeechWorker; }
	public static GameObject GetSpeechGatenyan() { return sInstance.m_SpeechGatenyan; }
	public static GameObject GetSpeechTraveler() { return sInstance.m_SpeechTraveler; }
	public static GameObject GetSpeechNameko() { return sInstance.m_SpeechNameko; }

	//===================================================================
	// SCREEN

	public void SetMoveCamera(Vector3 position, float cameraSize)
	{
		GameCamera.Move(position, cameraSize);
	}

	public void ActiveShopButton()
	{
		UIController.sInstance.m_ShopIcon.SetActive(true);
	}

	public void ActiveOrderLineButton()
	{
		IsOrderLineButtonLock = false;
		m_OrderLineButton.SetActive(true);
	}

	public void ActiveGhostHand(Vector3 position, string animationName)
	{
		m_GhostHand.transform.position = position;
		m_GhostHand.SetActive(true);
		Animation anime = m_GhostHand.GetComponent<Animation>();
		if (anime != null)
		{
			anime.Play(animationName);
		}
	}

	public void DeactiveGhostHand()
	{
		m_GhostHand.SetActive(false);
	}

	/// <summary>The island map dialog's "recommended islands" button.</summary>
	public GameObject GetRecommendButton()
	{
		return TutorialUtility.FindChild(UIController._GetDialog("DialogMoveFriendIsland").transform, "RecommendButton").gameObject;
	}

	/// <summary>The island map dialog's "connect with friends" button.</summary>
	public GameObject GetConnectButton()
	{
		return TutorialUtility.FindChild(UIController._GetDialog("DialogMoveFriendIsland").transform, "ConnectButton").gameObject;
	}
}
