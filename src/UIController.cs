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
/// blank children (MakePlaceholder); the buttons its code reads are then made (_MakeButtons).
/// The scene holds DialogManager beside this object (the dialog stack) and BackGroundAnimation.
/// UIController.Screens.cs holds the rest: each dialog of its own, and the island screen's displays.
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
		GameObject obj = (prefab != null) ? Instantiate(prefab) : new GameObject();
		obj.name = name;
		obj.transform.parent = root;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		bool placeholder = obj.GetComponent<DialogBase>() == null;
		if (placeholder)
		{
			obj.SetActive(false);
			MakePlaceholder(obj.AddComponent(GetDialogType(name)));
		}
		_MakeButtons(obj.GetComponent<DialogBase>());
		if (placeholder)
		{
			// An instantiated prefab (active) has woken before it is used: so does the placeholder.
			obj.SetActive(true);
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
				if (value is Array)
				{
					_FillElements((Array)value, field, parent, depth);
				}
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

	private static Transform _GetPrefabBox(Transform parent)
	{
		Transform box = parent.Find(PREFAB_BOX);
		if (box == null)
		{
			box = new GameObject(PREFAB_BOX).transform;
			box.parent = parent;
			box.localPosition = Vector3.zero;
			box.gameObject.SetActive(false);
		}
		return box;
	}

	/// <summary>An array the code made at its size (its prefab's entries): each empty entry a blank child.</summary>
	private static void _FillElements(Array array, FieldInfo field, Transform parent, int depth)
	{
		Type type = array.GetType().GetElementType();
		if (type != typeof(GameObject) && type != typeof(Transform) && !(typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
		{
			return;
		}
		for (int i = 0; i < array.Length; i++)
		{
			UnityEngine.Object element = array.GetValue(i) as UnityEngine.Object;
			if (element == null)
			{
				array.SetValue(_MakeFieldPlaceholder(field, parent, depth, type, i.ToString()), i);
			}
		}
	}

	private static object _MakeFieldPlaceholder(FieldInfo field, Transform parent, int depth)
	{
		return _MakeFieldPlaceholder(field, parent, depth, field.FieldType, string.Empty);
	}

	private static object _MakeFieldPlaceholder(FieldInfo field, Transform parent, int depth, Type type, string suffix)
	{
		string name = (field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name) + suffix;
		if (type == typeof(GameObject) || type == typeof(Transform) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
		{
			GameObject child = new GameObject(name);
			if (field.Name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				// A prefab is no part of the screen: it waits in a hidden box, active itself, as its copies start.
				parent = _GetPrefabBox(parent);
			}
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
			if (type == typeof(Renderer))
			{
				// A renderer part is a sprite: the renderer of an ex2D sprite beside it.
				Renderer renderer = child.AddComponent<MeshRenderer>();
				child.AddComponent<exSprite>();
				return renderer;
			}
			Component made = child.AddComponent(type);
			_AddPartComponents(made, depth);
			if (type == typeof(ButtonManager))
			{
				_AddCollider(child);
			}
			else if (type == typeof(Keyboard))
			{
				// A text field: its settings, and the text it shows.
				((Keyboard)made).info = new Keyboard.OpenInfo();
				((Keyboard)made).info.text_length_max = TEXT_FIELD_MAX_LENGTH;
				new GameObject("Text").AddComponent<TextMesh>().transform.parent = child.transform;
			}
			else if (type == typeof(ItemIconSprite))
			{
				// An item icon draws with the sprite beside it (ItemIconSprite.SetupSprite).
				child.AddComponent<exSprite>();
			}
			else if (made is MonoBehaviour && depth < 2 && field.Name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				// A list row's prefab: its own parts and buttons, as the prefab holds them.
				_FillFields(made, child.transform, depth + 1);
				_MakeRowButtons((MonoBehaviour)made);
			}
			return made;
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

	/// <summary>
	/// What a made part's code reads beside it, as its prefab holds it: a text sits on its TextMesh, an icon on its
	/// sprite, and the renderers it names are made.
	/// </summary>
	private static void _AddPartComponents(Component made, int depth)
	{
		if (made is TextMeshHelper && made.GetComponent<TextMesh>() == null)
		{
			made.gameObject.AddComponent<TextMesh>();
		}
		else if (made is ItemIconSprite && made.GetComponent<exSprite>() == null)
		{
			made.gameObject.AddComponent<MeshRenderer>();
			made.gameObject.AddComponent<exSprite>();
		}
		foreach (FieldInfo field in made.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (field.FieldType == typeof(Renderer) && (field.IsPublic || Attribute.IsDefined(field, typeof(SerializeField))) && (Renderer)field.GetValue(made) == null)
			{
				field.SetValue(made, _MakeFieldPlaceholder(field, made.transform, depth + 1));
			}
		}
	}

	#endregion

	#region Placeholder buttons

	private const string PREFAB_BOX = "Prefabs";
	/// <summary>The longest text a placeholder text field keeps (its prefab would say).</summary>
	private const int TEXT_FIELD_MAX_LENGTH = 256;
	/// <summary>A placeholder button's size and the spacing of the spots they are laid out on, in screen pixels.</summary>
	private const float BUTTON_WIDTH = 140f;
	private const float BUTTON_HEIGHT = 44f;
	private const float SPOT_STEP_X = 150f;
	private const float SPOT_STEP_Y = 50f;
	private const int SPOT_COLUMNS = 8;
	private const int SPOT_ROWS = 12;

	/// <summary>
	/// A dialog's buttons, as its prefab would hold them: every name the dialog's button handlers (its methods
	/// taking the ButtonManager) compare the button's name with, and every field named as a button, is an object
	/// with a collider and a ButtonManager calling back the dialog; so is each part under the dialog that takes
	/// the touch of its own button (a handler without names, e.g. an order's item). A part with named buttons (a
	/// list row) gets them beside it. What sits on the dialog's centre goes to a spot of its own, row by row from
	/// the top left of the screen (sides only below the middle, where lists run).
	/// </summary>
	private static void _MakeButtons(Component dialog)
	{
		float unit = _GetUnit();
		int spot = 0;
		List<GameObject> buttons = new List<GameObject>();
		List<string> rowNames = _GetRowButtonNames(dialog.GetType());
		foreach (string name in _GetButtonNames(dialog.GetType()))
		{
			if (!rowNames.Contains(name))
			{
				buttons.Add(_FindOrMakeChild(dialog.transform, name));
			}
		}
		foreach (FieldInfo field in dialog.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if ((field.Name.EndsWith("Button") || field.Name.EndsWith("Btn")) && (field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType)))
			{
				object value = field.GetValue(dialog);
				GameObject obj = value is GameObject ? (GameObject)value : (value is Component ? ((Component)value).gameObject : null);
				if (obj != null && !buttons.Contains(obj))
				{
					buttons.Add(obj);
				}
				if (obj != null && field.FieldType == typeof(Transform) && obj.GetComponent<Animation>() == null)
				{
					// A button kept as a transform is one the dialog moves and animates (its clips are art).
					obj.AddComponent<Animation>();
				}
			}
		}
		foreach (MonoBehaviour part in dialog.GetComponentsInChildren<MonoBehaviour>(true))
		{
			if (part == dialog || part is DialogBase || _GetHandlers(part.GetType()).Count == 0)
			{
				continue;
			}
			List<string> names = _GetButtonNames(part.GetType());
			if (names.Count == 0)
			{
				_AddButton(part.gameObject, part.gameObject, unit);
				buttons.Add(part.gameObject);
				continue;
			}
			_MakeRowButtons(part);
		}
		foreach (GameObject button in buttons)
		{
			if (button.GetComponent<Collider>() == null || button.GetComponent<ButtonManager>() == null)
			{
				_AddButton(button, dialog.gameObject, unit);
			}
			if (button.transform.position != dialog.transform.position)
			{
				continue;
			}
			// The next free spot: the top half whole, the lower half only at the sides.
			int column;
			int row;
			do
			{
				column = spot % SPOT_COLUMNS;
				row = spot / SPOT_COLUMNS;
				spot++;
			}
			while (row >= SPOT_ROWS / 2 && column >= 2 && column < SPOT_COLUMNS - 2);
			float x = (column - (SPOT_COLUMNS - 1) * 0.5f) * SPOT_STEP_X;
			float y = Screen.height * 0.5f - SPOT_STEP_Y * (row + 0.5f);
			button.transform.position = dialog.transform.position + new Vector3(x * unit, y * unit, -unit);
		}
	}

	/// <summary>The buttons a list row's prefab holds as its fields (its rows' buttons, not the dialog's own).</summary>
	private static List<string> _GetRowButtonNames(Type type)
	{
		List<string> names = new List<string>();
		foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (field.Name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) < 0 || !typeof(MonoBehaviour).IsAssignableFrom(field.FieldType))
			{
				continue;
			}
			foreach (FieldInfo part in field.FieldType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (part.FieldType == typeof(ButtonManager))
				{
					names.Add(part.Name.StartsWith("m_") ? part.Name.Substring(2) : part.Name);
				}
			}
		}
		return names;
	}

	/// <summary>The buttons a list row's handlers compare names with, one under another below the row.</summary>
	private static void _MakeRowButtons(MonoBehaviour row)
	{
		float unit = _GetUnit();
		List<string> names = _GetButtonNames(row.GetType());
		for (int i = 0; i < names.Count; i++)
		{
			GameObject button = _FindOrMakeChild(row.transform, names[i]);
			if (button.GetComponent<Collider>() == null && button.transform.localPosition == Vector3.zero)
			{
				button.transform.localPosition = new Vector3(0f, -SPOT_STEP_Y * unit * (i + 1), -unit);
			}
			_AddButton(button, row.gameObject, unit);
		}
	}

	/// <summary>World units of a screen pixel on the UI's camera.</summary>
	private static float _GetUnit()
	{
		if (sInstance != null && sInstance.m_UICamera != null)
		{
			return sInstance.m_UICamera.orthographicSize * 2f / Screen.height;
		}
		return 1f;
	}

	private static void _AddButton(GameObject obj, GameObject callBack, float unit)
	{
		if (obj.GetComponent<Collider>() == null)
		{
			_AddCollider(obj).size = new Vector3(BUTTON_WIDTH * unit, BUTTON_HEIGHT * unit, unit);
		}
		if (obj.GetComponent<ButtonManager>() == null)
		{
			obj.AddComponent<ButtonManager>().CallBackClass = callBack;
		}
	}

	private static BoxCollider _AddCollider(GameObject obj)
	{
		float unit = _GetUnit();
		BoxCollider collider = obj.AddComponent<BoxCollider>();
		collider.size = new Vector3(BUTTON_WIDTH * unit, BUTTON_HEIGHT * unit, unit);
		return collider;
	}

	private static GameObject _FindOrMakeChild(Transform parent, string name)
	{
		foreach (Transform t in parent.GetComponentsInChildren<Transform>(true))
		{
			if (t.name == name && t != parent)
			{
				return t.gameObject;
			}
		}
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		child.transform.localPosition = Vector3.zero;
		return child;
	}

	/// <summary>The methods of type that take the touched button (ButtonManager) from its touch.</summary>
	private static List<MethodInfo> _GetHandlers(Type type)
	{
		List<MethodInfo> handlers = new List<MethodInfo>();
		for (; type != null && type != typeof(DialogBase) && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(ButtonManager))
				{
					handlers.Add(method);
				}
			}
		}
		return handlers;
	}

	private static Dictionary<short, System.Reflection.Emit.OpCode> s_OpCodes;

	/// <summary>The strings the button handlers of type compare with (a string loaded right before a string equality).</summary>
	private static List<string> _GetButtonNames(Type type)
	{
		if (s_OpCodes == null)
		{
			s_OpCodes = new Dictionary<short, System.Reflection.Emit.OpCode>();
			foreach (FieldInfo field in typeof(System.Reflection.Emit.OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				System.Reflection.Emit.OpCode code = (System.Reflection.Emit.OpCode)field.GetValue(null);
				s_OpCodes[code.Value] = code;
			}
		}
		List<string> names = new List<string>();
		foreach (MethodInfo method in _GetHandlers(type))
		{
			MethodBody body = method.GetMethodBody();
			byte[] il = body == null ? null : body.GetILAsByteArray();
			string loaded = null;
			for (int i = 0; il != null && i < il.Length;)
			{
				short value = il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i];
				System.Reflection.Emit.OpCode code = s_OpCodes[value];
				int at = i + code.Size;
				string next = null;
				if (code == System.Reflection.Emit.OpCodes.Ldstr)
				{
					next = method.Module.ResolveString(BitConverter.ToInt32(il, at));
				}
				else if (loaded != null && (code == System.Reflection.Emit.OpCodes.Call || code == System.Reflection.Emit.OpCodes.Callvirt))
				{
					MethodBase called = method.Module.ResolveMethod(BitConverter.ToInt32(il, at));
					if (called.DeclaringType == typeof(string) && (called.Name == "op_Equality" || called.Name == "op_Inequality" || called.Name == "Equals") && !names.Contains(loaded))
					{
						names.Add(loaded);
					}
				}
				loaded = next;
				i = at + _OperandSize(code, il, at);
			}
		}
		return names;
	}

	private static int _OperandSize(System.Reflection.Emit.OpCode code, byte[] il, int at)
	{
		switch (code.OperandType)
		{
		case System.Reflection.Emit.OperandType.InlineNone:
			return 0;
		case System.Reflection.Emit.OperandType.ShortInlineBrTarget:
		case System.Reflection.Emit.OperandType.ShortInlineI:
		case System.Reflection.Emit.OperandType.ShortInlineVar:
			return 1;
		case System.Reflection.Emit.OperandType.InlineVar:
			return 2;
		case System.Reflection.Emit.OperandType.InlineI8:
		case System.Reflection.Emit.OperandType.InlineR:
			return 8;
		case System.Reflection.Emit.OperandType.InlineSwitch:
			return 4 + 4 * BitConverter.ToInt32(il, at);
		default:
			return 4;
		}
	}

	#endregion
}
