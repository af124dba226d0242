using System;
using UnityEngine;

/// <summary>
/// One line of tutorials (TutorialController makes one per row of its line table): the tutorials
/// run one after another, each on its own object under the line. The line starts the first one not
/// yet finished (TutorialSaveManager) once the player's level reaches the one the table gives it,
/// at the step saved for the line, and goes on to the next when it is told the tutorial ended
/// (CompleteTutorial). No tutorial starts while StopTutorial or StopTutorialByNews holds (the
/// login bonus and news come first).
/// The line also holds the arrows and the highlight box its tutorials point with.
/// </summary>
public class TutorialLine : MonoBehaviour
{
	/// <summary>The login flow has not let the tutorials start yet.</summary>
	public static bool StopTutorial = false;
	/// <summary>The news or login bonus is being shown.</summary>
	public static bool StopTutorialByNews = false;

	private const char LEVEL_MARK = '@';

	[SerializeField]
	private string m_LineName = string.Empty;
	/// <summary>The tutorials in order: "Name", or "Name@level" to wait for that player level.</summary>
	[SerializeField]
	private string[] m_Tutorials = new string[0];

	private TutorialController m_Controller;
	private TutorialBase m_Current;
	private TutorialArrow m_UIArrow;
	private TutorialArrow m_GameArrow;
	private GameObject m_UIBox;

	public TutorialController Controller
	{
		get { return m_Controller; }
	}

	/// <summary>The tutorial the line runs now (null between two).</summary>
	public TutorialBase Current
	{
		get { return m_Current; }
	}

	public static void ResetStaticValues()
	{
		StopTutorial = false;
		StopTutorialByNews = false;
		TutorialArrowObject.Show = true;
	}

	public void Setup(TutorialController controller, string lineName, string[] tutorials)
	{
		m_Controller = controller;
		m_LineName = lineName;
		m_Tutorials = tutorials;
	}

	public string GetLineName()
	{
		return m_LineName;
	}

	private void Update()
	{
		CheckStart();
	}

	/// <summary>Starts the line's next tutorial when nothing holds it back.</summary>
	public void CheckStart()
	{
		if (m_Current != null || StopTutorial || StopTutorialByNews)
		{
			return;
		}
		foreach (string entry in m_Tutorials)
		{
			string name = entry;
			int level = 0;
			int mark = entry.IndexOf(LEVEL_MARK);
			if (mark >= 0)
			{
				name = entry.Substring(0, mark);
				level = int.Parse(entry.Substring(mark + 1));
			}
			if (TutorialSaveManager.IsTutorialEnd(name))
			{
				continue;
			}
			if (PlayerController.GetLevel() >= level)
			{
				_Start(name);
			}
			return;
		}
	}

	private void _Start(string name)
	{
		Type type = Type.GetType("Tutorial_" + name);
		GameObject obj = new GameObject(type.Name);
		obj.transform.parent = transform;
		TutorialBase tutorial = (TutorialBase)obj.AddComponent(type);
		tutorial.line = this;
		m_Current = tutorial;
		tutorial.Setup(TutorialSaveManager.GetCurrentTutorialSubState(m_LineName));
	}

	/// <summary>The tutorial has ended (run to its end, aborted or skipped): the line goes on.</summary>
	public void CompleteTutorial(TutorialBase tutorial)
	{
		TutorialSaveManager.SetTutorialEnd(tutorial.Name);
		TutorialSaveManager.SetCurrentTutorialSubState(m_LineName, 0);
		if (m_Current == tutorial)
		{
			m_Current = null;
		}
	}

	//===================================================================
	// ARROWS

	public TutorialArrow GetUIArrow()
	{
		if (m_UIArrow == null || m_UIArrow.arrow == null)
		{
			m_UIArrow = InstantiateUIArrow(transform);
		}
		return m_UIArrow;
	}

	public TutorialArrow GetGameArrow()
	{
		if (m_GameArrow == null || m_GameArrow.arrow == null)
		{
			GameObject arrow = Instantiate(m_Controller.m_GameArrow);
			arrow.transform.parent = transform;
			m_GameArrow = new TutorialArrow(arrow, transform);
		}
		return m_GameArrow;
	}

	/// <summary>A new UI arrow of the caller's own (hidden until Active; the caller destroys it).</summary>
	public TutorialArrow InstantiateUIArrow(Transform parent)
	{
		GameObject arrow = Instantiate(m_Controller.m_UIArrow);
		arrow.transform.parent = parent;
		return new TutorialArrow(arrow, transform);
	}

	public GameObject ActiveUIArrow(Vector3 position, Transform parent)
	{
		return ActiveUIArrow(position, Quaternion.identity, parent);
	}

	public GameObject ActiveUIArrow(Vector3 position, Quaternion rotate, Transform parent)
	{
		TutorialArrow arrow = GetUIArrow();
		arrow.Active(position, rotate, parent);
		return arrow.arrow;
	}

	public void DeactiveUIArrow()
	{
		GetUIArrow().Deactive();
	}

	public void ActiveGameArrow(Vector3 position, Transform parent)
	{
		ActiveGameArrow(position, Quaternion.identity, parent);
	}

	public void ActiveGameArrow(Vector3 position, Quaternion rotate, Transform parent)
	{
		GetGameArrow().Active(position, rotate, parent);
	}

	public void DeactiveGameArrow()
	{
		GetGameArrow().Deactive();
	}

	/// <summary>The game arrow over an object on the island, offset from it.</summary>
	public void ActiveArrowOnField(Transform target, Vector3 offset)
	{
		ActiveGameArrow(offset, target);
	}

	/// <summary>The UI arrow on the shop button; gives the button.</summary>
	public Transform ActiveArrowOnShopButton()
	{
		Transform button = UIController.sInstance.m_ShopIcon.transform;
		ActiveUIArrow(new Vector3(0, 100, -5), button);
		return button;
	}

	/// <summary>The UI arrow on an item of the open popup; gives the item (null when not shown).</summary>
	public Transform ActiveArrowOnPopupItem(Tutorial.PopupType type, string itemName)
	{
		Transform item = _FindActiveUI(itemName);
		if (item != null)
		{
			ActiveUIArrow(new Vector3(0, 100, -5), item);
		}
		return item;
	}

	public void ActiveArrowOnFacilityPopupCookButton()
	{
		Transform button = _FindActiveUI("CookButton");
		if (button != null)
		{
			ActiveUIArrow(new Vector3(0, 100, -5), button);
		}
	}

	public void ActiveArrowOnAssistButtonDecide()
	{
		ActiveUIArrow(new Vector3(0, 100, -5), ObjectMoveAssistButtons.sInstance.GetDecideTransform());
	}

	private Transform _FindActiveUI(string name)
	{
		Transform found = TutorialUtility.FindChild(UIController.sInstance.transform, name);
		return (found != null && found.gameObject.activeInHierarchy) ? found : null;
	}

	/// <summary>A box of size (UI units) and color around a part of a dialog.</summary>
	public void ActiveUIBox(Vector3 position, Quaternion rotate, Vector2 size, Color32 color, Transform parent)
	{
		if (m_UIBox == null)
		{
			m_UIBox = Instantiate(m_Controller.m_UIBox);
		}
		m_UIBox.transform.parent = parent;
		m_UIBox.transform.localPosition = position;
		m_UIBox.transform.localRotation = rotate;
		m_UIBox.transform.localScale = new Vector3(size.x, size.y, 1.0f);
		m_UIBox.SetActive(true);
	}

	public void DeactiveUIBox()
	{
		if (m_UIBox != null)
		{
			m_UIBox.SetActive(false);
			m_UIBox.transform.parent = transform;
		}
	}
}
