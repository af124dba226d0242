using UnityEngine;

/// <summary>
/// Base of every tutorial (TutorialBase2&lt;T&gt; holds the step machine). A tutorial runs on its own
/// object under its TutorialLine (line), which starts it with Setup(saved step) and is told when it
/// ends. The game's events reach the running tutorials through TutorialController's static On*
/// methods, which call the hooks below; each hook does nothing here.
/// Name is the tutorial's key (the class name without "Tutorial_"), as TutorialController.IsTutorialEnd
/// and the save know it.
/// </summary>
public abstract class TutorialBase : MonoBehaviour
{
	public enum State
	{
		NONE,
		RUNNING,
	}

	/// <summary>Camera size for a close look at one object.</summary>
	public const float NEAR_CAMERA_SIZE = 6.0f;

	/// <summary>A tutorial's arrow stands on the cat shop (only one at a time).</summary>
	public static bool activeArrowOnCatShop = false;
	/// <summary>How many tutorials wait on the shop button (the first one places the arrow).</summary>
	public static int arrowCountOnShopButton = 0;

	/// <summary>
	/// From this step on the shop button stays enabled; -1: the tutorial leaves it as it is.
	/// </summary>
	public int AkindoShopOpen = -1;

	/// <summary>The line that runs this tutorial.</summary>
	[System.NonSerialized]
	public TutorialLine line;

	/// <summary>
	/// The tutorial that holds the screen for its speech or dialog; the others wait for it
	/// (TutorialBase2._WaitCloseDialog). It is let go when that tutorial changes step or ends.
	/// </summary>
	private static TutorialBase s_LockOwner = null;

	private State m_CurrentState = State.NONE;

	public State CurrentState
	{
		get { return m_CurrentState; }
		protected set { m_CurrentState = value; }
	}

	public string Name
	{
		get
		{
			string name = GetType().Name;
			return name.StartsWith("Tutorial_") ? name.Substring("Tutorial_".Length) : name;
		}
	}

	public static void ResetStaticValues()
	{
		activeArrowOnCatShop = false;
		arrowCountOnShopButton = 0;
		s_LockOwner = null;
	}

	/// <summary>Another tutorial holds the screen.</summary>
	protected bool _IsLocked()
	{
		return s_LockOwner != null && s_LockOwner != this;
	}

	protected void _Lock()
	{
		s_LockOwner = this;
	}

	/// <summary>Lets the screen go if this tutorial holds it.</summary>
	protected void _IfUnlock()
	{
		if (s_LockOwner == this)
		{
			s_LockOwner = null;
		}
	}

	/// <summary>Starts the tutorial at the saved step (0 or less: from the beginning).</summary>
	public abstract void Setup(int progress);

	/// <summary>The tutorial ends early when this turns true.</summary>
	public virtual bool IsAbort()
	{
		return false;
	}

	public virtual void OnTutorialStart() { }
	public virtual void OnTutorialResume(int progress) { }
	public virtual void OnTutorialQuit() { }
	public virtual void OnTutorialSkipFromServer() { }

	public virtual void OnStartEffect() { }
	public virtual void OnStopEffect() { }
	public virtual void OnFinishBGOpen() { }
	public virtual void OnCloseButtonOnPanel() { }
	public virtual void OnFinishOpenDialog(string name) { }

	public virtual void OnOpenShopDialog() { }
	public virtual void OnCloseShopDialog() { }
	public virtual void OnShopButtonReleased(string buttonName, string name, bool purchase) { }
	public virtual void OnShopTabButtonReleased(string name) { }

	public virtual void OnPopUpOpen(Tutorial.PopupType type, string name) { }
	public virtual void OnPopUpClose(Tutorial.PopupType type) { }
	public virtual void OnTapPopupItem(string itemName) { }
	public virtual void OnTapButton(Tutorial.ButtonType type) { }
	public virtual void OnBuildCompletion(Tutorial.BuildingType type) { }

	public virtual void OnTapOrderChara() { }
	public virtual void OnOrderShopFinishOpen(OrderIsland1CharaManager cat) { }
	public virtual void OnClearOrder(OrderIsland1CharaManager cat) { }
	public virtual void OnCancelOrder(OrderIsland1CharaManager cat) { }
	public virtual void OnCloseShopOrderDialog() { }

	public virtual void OnGetItem(ItemList type, int count) { }
	public virtual void OnPurchaseObject(ObjectManager obj) { }
	public virtual void OnPurchaseNewCat(Character chara) { }
	public virtual void OnOpenObjectMoveAssist(GameObject obj) { }
	public virtual void OnMoveTargetObject(ObjectManager obj) { }
	public virtual void OnAssistButtonDecide(ObjectManager target) { }
	public virtual void OnAssistButtonCancel(ObjectManager target) { }
	public virtual void OnTapExtendField(ExtendFieldManager extends) { }

	public virtual void OnTreeGrowStart(TreeManager tree) { }
	public virtual void OnGrowth(TreeManager tree) { }
	public virtual void OnFruitCut(ItemList item) { }
	public virtual void OnCompletionItem(ItemList item) { }
	public virtual void OnFeed(AnimalManager animal) { }
	public virtual void OnGoCat(string type) { }
}
