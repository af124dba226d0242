using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game screen's UI (one object in the scene, sInstance): its camera, the money, level and
/// badge displays, the connecting panel and the dialogs.
/// Dialogs are opened by name ("DialogXxx"): the first time, the dialog's prefab Resources/Dialog/&lt;name&gt;
/// is instantiated under this object; its component is the class the name stands for (XxxDialog,
/// or the class named as the dialog). With no prefab art the prefab is a blank placeholder, so the
/// dialog's component is added to it and the objects its serialized fields refer to are made as
/// blank children (MakePlaceholder).
/// The scene holds DialogManager beside this object (the dialog stack) and BackGroundAnimation.
/// UIController.2.cs holds the rest: each dialog of its own, and the island screen's displays.
/// </summary>
public partial class UIController : MonoBehaviour
{
	public enum BadgeType
	{
		NORMAL,
		FISHING,
	}

	private const string DIALOG_PREFAB_PATH = "Dialog/";
	private const string DIALOG_PREFIX = "Dialog";
	/// <summary>The web pages (on the game's web host) the news dialogs show.</summary>
	private const string NEWS_PATH = "/news";
	private const string EVENT_NEWS_PATH = "/eventnews";

	public static UIController sInstance;

	/// <summary>Dialog names whose class is not &lt;name&gt;Dialog.</summary>
	private static readonly Dictionary<string, string> s_DialogTypes = new Dictionary<string, string>
	{
		{ "DialogLevelUp", "LvUpDialog" },
		{ "DialogIslandName", "UpdateIslandNameDialog" },
		{ "DialogExtendBox_Rascal", "EventOrderExtendBoxDialog" },
		{ "DialogResetOrder_Rascal", "EventOrderResetOrderDialog" },
		{ "FishingRodPopUp", "FishingRodDialog" },
	};

	public Camera m_UICamera;
	public GameObject m_NetworkConnectPanel;
	public exAtlas m_UIAtlas;
	public exAtlas m_Main2Atlas;
	/// <summary>Where items fly to when taken (the shutter button).</summary>
	public Transform m_ShutterIcon;
	public GameObject m_ExperienceGauge;
	public GameObject m_ColorfulStarParticle;
	public GameObject m_ClackerParticle;
	public Animation m_CoinIcon;
	public Animation m_RubyIcon;
	public Animation m_CatCoinIcon;
	public GameObject m_ShopIcon;
	public GameObject m_LikeButton;
	public GameObject m_AlreadyLikeMark;
	public GameObject m_AlreadyFriendMark;
	public GameObject m_OrderLineButton;
	public GameObject m_OrderLineEventIcon;
	public GameObject m_PresentIcon;
	public GameObject m_ShareIcon;
	public GameObject m_ShopBadge;
	public GameObject m_PKidsBadge;
	public GameObject NamePlate;
	public GameObject m_GrowMeter;
	public GameObject m_ObjectMoveAssistButtons;
	/// <summary>The displays of the island screen (money, level, buttons).</summary>
	public GameObject m_DefaultUI;
	public GameObject m_FishingUI;
	public GameObject m_EventCurrencyUI;
	public TextMeshHelper m_MoneyText;
	public TextMeshHelper m_RubyText;
	public TextMeshHelper m_CatCoinText;
	public TextMeshHelper m_LevelText;
	public TextMeshHelper m_ExperienceText;
	public TextMeshHelper m_CatCountText;
	public TextMeshHelper m_EventCurrencyText;
	public TextMeshHelper m_ShopBadgeText;
	public TextMeshHelper m_NamePlateText;

	/// <summary>A dialog that must stay (a screenshot being shown): no other dialog opens meanwhile.</summary>
	public bool IsLockDialog;

	private List<MonoBehaviour> m_Popups = new List<MonoBehaviour>();
	private MonoBehaviour m_GrowMeterTarget;

	private void Awake()
	{
		sInstance = this;
		MakePlaceholder(this);
		// What shows only now and then starts hidden.
		foreach (GameObject obj in new GameObject[] { m_NetworkConnectPanel, m_ColorfulStarParticle, m_ClackerParticle, m_OrderLineEventIcon, m_ShopBadge, m_PKidsBadge, NamePlate, m_GrowMeter, m_ObjectMoveAssistButtons, m_FishingUI, m_LikeButton, m_AlreadyLikeMark, m_AlreadyFriendMark })
		{
			obj.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public static void ResetStaticValues()
	{
		DialogBase.ResetStaticValues();
	}

	#region Dialogs

	/// <summary>The dialog's object (made from its prefab the first time).</summary>
	public static GameObject _GetDialog(string name)
	{
		Transform root = sInstance.transform;
		foreach (DialogBase dialog in root.GetComponentsInChildren<DialogBase>(true))
		{
			if (dialog.name == name)
			{
				return dialog.gameObject;
			}
		}
		GameObject prefab = Resources.Load(DIALOG_PREFAB_PATH + name) as GameObject;
		GameObject obj = (prefab != null) ? (GameObject)Instantiate(prefab) : new GameObject();
		obj.name = name;
		obj.transform.parent = root;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		if (obj.GetComponent<DialogBase>() == null)
		{
			obj.SetActive(false);
			MakePlaceholder(obj.AddComponent(GetDialogType(name)));
		}
		obj.SetActive(false);
		return obj;
	}

	public static T GetDialog<T>(string name) where T : Component
	{
		return _GetDialog(name).GetComponent<T>();
	}

	/// <summary>The dialog class a name stands for: DialogXxx is XxxDialog, else the class of that name.</summary>
	public static Type GetDialogType(string name)
	{
		string className;
		if (s_DialogTypes.TryGetValue(name, out className))
		{
			name = className;
		}
		string baseName = name.StartsWith(DIALOG_PREFIX) ? name.Substring(DIALOG_PREFIX.Length) : name;
		foreach (Type candidate in typeof(DialogBase).Assembly.GetTypes())
		{
			if (!typeof(DialogBase).IsAssignableFrom(candidate) || candidate.IsAbstract)
			{
				continue;
			}
			if (string.Equals(candidate.Name, baseName + "Dialog", StringComparison.OrdinalIgnoreCase) || candidate.Name == name || candidate.Name == baseName)
			{
				return candidate;
			}
		}
		return typeof(DialogBase);
	}

	public static void OpenDialog(string name, Action onOpened = null)
	{
		if (_OpenDialog(name, false) != null && onOpened != null)
		{
			onOpened();
		}
	}

	public static void OpenDialog(string name, bool nonAnimation)
	{
		_OpenDialog(name, nonAnimation);
	}

	/// <summary>Opens the dialog and hands back its object (null while dialogs are locked).</summary>
	public static GameObject OpenDialogEx(string name)
	{
		DialogBase dialog = _OpenDialog(name, false);
		return dialog != null ? dialog.gameObject : null;
	}

	public static bool IsDialogOpened(string name)
	{
		return Singleton<DialogManager>.I.IsDialogShowingForefrontAndStack(name);
	}

	private static DialogBase _OpenDialog(string name, bool nonAnimation)
	{
		if (sInstance.IsLockDialog)
		{
			return null;
		}
		DialogBase dialog = _GetDialog(name).GetComponent<DialogBase>();
		dialog.StartOpenDialog(nonAnimation);
		// The islands' map asks the server for the islands it shows as it opens (its routine runs on the UI).
		MoveFriendIslandDialog islands = dialog as MoveFriendIslandDialog;
		if (islands != null)
		{
			islands.OpenDialog(sInstance, nonAnimation);
		}
		return dialog;
	}

	private static T _OpenDialog<T>(string name) where T : DialogBase
	{
		DialogBase dialog = _OpenDialog(name, false);
		return dialog as T;
	}

	/// <summary>Readies the dialog first (Set... on its component), then opens it.</summary>
	private static T _PrepareDialog<T>(string name) where T : DialogBase
	{
		if (sInstance.IsLockDialog)
		{
			return null;
		}
		return GetDialog<T>(name);
	}

	public static void CloseDialog(string name, Action callback = null)
	{
		_CloseDialog(name, callback, false);
	}

	/// <summary>Closes the dialog with its own close animation (the clip named closeAnimation).</summary>
	public static void CloseDialog(string name, string closeAnimation, Action callback)
	{
		_GetDialog(name).GetComponent<DialogBase>().StartCloseDialog(callback, false, closeAnimation);
	}

	public static void CloseDialog(DialogBase dialog)
	{
		dialog.StartCloseDialog(null, false);
	}

	public static void CloseDialogNonAnimation(string name, Action callback = null)
	{
		_CloseDialog(name, callback, true);
	}

	private static void _CloseDialog(string name, Action callback, bool nonAnimation)
	{
		_GetDialog(name).GetComponent<DialogBase>().StartCloseDialog(callback, nonAnimation);
	}

	#endregion

	#region Common dialogs

	/// <summary>
	/// Shows a message with an OK button once the dialog is free (and parent, if given, has closed);
	/// action runs after it closes. The title is not shown (the dialog has none).
	/// </summary>
	public static IEnumerator OpenOkDialog(string title, string message, Action action = null, DialogBase parent = null, bool autoLineFeed = false, bool blocking = false)
	{
		OkDialog dialog = GetDialog<OkDialog>("DialogOk");
		while (dialog.IsOpening() || (parent != null && parent.IsOpening()) || sInstance.IsLockDialog)
		{
			yield return null;
		}
		dialog.SetMessage(message, autoLineFeed);
		dialog.SetAction(action, blocking);
		_OpenDialog("DialogOk", false);
	}

	public static void OpenOkDialogStartCoroutine(string title, string message, Action action = null, DialogBase parent = null, bool autoLineFeed = false, bool blocking = false)
	{
		sInstance.StartCoroutine(OpenOkDialog(title, message, action, parent, autoLineFeed, blocking));
	}

	public static void OpenYesNoDialog2(string message, string yesText, string noText, Action yes, Action no)
	{
		YesNoDialog dialog = _PrepareDialog<YesNoDialog>("DialogYesNo");
		if (dialog == null)
		{
			return;
		}
		dialog.SetMessage(message);
		dialog.SetButtonText(yesText, noText);
		dialog.SetAction(yes, no);
		_OpenDialog("DialogYesNo", false);
	}

	public static void OpenSailorYesNoDialog(string message, string yesText, string noText, Action yes, Action no)
	{
		SailorYesNoDialog dialog = _PrepareDialog<SailorYesNoDialog>("DialogSailorYesNo");
		if (dialog == null)
		{
			return;
		}
		dialog.SetMessage(message, yesText, noText);
		dialog.SetAction(yes, no);
		_OpenDialog("DialogSailorYesNo", false);
	}

	public static void OpenCommonTextDialog(string text, Action onComplete = null)
	{
		CommonTextDialog dialog = _PrepareDialog<CommonTextDialog>("DialogCommonText");
		if (dialog == null)
		{
			return;
		}
		dialog.Initialize(text, onComplete);
		_OpenDialog("DialogCommonText", false);
	}

	public static void OpenNetworkErrorDialog(List<string> error = null, Action callback = null)
	{
		NetworkErrorDialog dialog = GetDialog<NetworkErrorDialog>("DialogNetworkError");
		dialog.SetErrorText(error);
		dialog.SetCallback(callback);
		_OpenNetworkErrorDialog(dialog);
	}

	public static void OpenErrorDialog(string text, Action callback = null)
	{
		NetworkErrorDialog dialog = GetDialog<NetworkErrorDialog>("DialogNetworkError");
		dialog.SetErrorText(text);
		dialog.SetCallback(callback);
		_OpenNetworkErrorDialog(dialog);
	}

	public static void OpenErrorDialogByNetwork(Drarivan.Error error, Action callback = null)
	{
		NetworkErrorDialog dialog = GetDialog<NetworkErrorDialog>("DialogNetworkError");
		dialog.SetError(error);
		dialog.SetCallback(callback);
		_OpenNetworkErrorDialog(dialog);
	}

	private static void _OpenNetworkErrorDialog(NetworkErrorDialog dialog)
	{
		// An error shows even over a locked dialog; a second error while one shows only changes its text.
		SetNetworkConnectPanel(false);
		if (!dialog.IsOpening())
		{
			dialog.StartOpenDialog(false);
		}
	}

	/// <summary>Shows or hides the "connecting" panel that blocks the screen during a request.</summary>
	public static void SetNetworkConnectPanel(bool isActive)
	{
		if (sInstance != null && sInstance.m_NetworkConnectPanel != null)
		{
			sInstance.m_NetworkConnectPanel.SetActive(isActive);
		}
	}

	#endregion

	#region Placeholders

	/// <summary>
	/// Fills what the serialized fields of component (from its prefab or scene) leave empty with
	/// blank children named after the fields: objects, transforms and components; empty arrays and
	/// lists; new [Serializable] objects, filled the same way.
	/// </summary>
	public static void MakePlaceholder(Component component)
	{
		_FillFields(component, component.transform, 0);
	}

	private static void _FillFields(object target, Transform parent, int depth)
	{
		for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsInitOnly || field.IsNotSerialized || (!field.IsPublic && !Attribute.IsDefined(field, typeof(SerializeField))))
				{
					continue;
				}
				object value = field.GetValue(target);
				if (value != null && !(value is UnityEngine.Object && (UnityEngine.Object)value == null))
				{
					continue;
				}
				object placeholder = _MakeFieldPlaceholder(field, parent, depth);
				if (placeholder != null)
				{
					field.SetValue(target, placeholder);
				}
			}
		}
	}

	private static object _MakeFieldPlaceholder(FieldInfo field, Transform parent, int depth)
	{
		Type type = field.FieldType;
		string name = field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name;
		if (type == typeof(GameObject) || type == typeof(Transform) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent;
			child.transform.localPosition = Vector3.zero;
			if (type == typeof(GameObject))
			{
				return child;
			}
			if (type == typeof(Transform))
			{
				return child.transform;
			}
			return child.AddComponent(type);
		}
		if (type.IsArray)
		{
			return Array.CreateInstance(type.GetElementType(), 0);
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			return Activator.CreateInstance(type);
		}
		if (type == typeof(string))
		{
			return string.Empty;
		}
		if (depth < 2 && type.IsClass && Attribute.IsDefined(type, typeof(SerializableAttribute)) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
		{
			object value = Activator.CreateInstance(type);
			GameObject child = new GameObject(name);
			child.transform.parent = parent;
			child.transform.localPosition = Vector3.zero;
			_FillFields(value, child.transform, depth + 1);
			return value;
		}
		return null;
	}

	#endregion
}
