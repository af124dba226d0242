/*
 * Runs one fruit tree through its life: waiting, three growth stages, a fruit-bearing finish,
 * repeated harvests, and finally death or asphyxia with an optional regrow sign. Start rebuilds
 * the look and the state from the saved fields m_PlantTime, m_HarvestCount and m_RemainingFruits.
 * Update then drives Growth while m_GrowFlag is set, or sparkle effects while the state is FINISH.
 * SetGrowStart begins a cycle and registers the tree in a static per-item set of growing trees;
 * SetFinish marks every fruit ripe and unregisters it. CheckFruit, called after fruit taps, counts
 * harvests and picks the next state, and regrowing needs SetSign, SetRegrow and UpdateRegrow in
 * that order.
 */
using UnityEngine;
using System.Collections.Generic;
public class TreeManager : MonoBehaviour
{
    /// <summary>
    /// Values 0 to 5 index the six-entry shadow tables below and are matched against m_TreeId when
    /// naming the island in the skip log.
    /// </summary>
    public enum ID
	{
		BANANA = 0,
		APPLE,
		CACAO,
		COCONUT,
		PEAR,
		ALMOND,
		MAX = 6
	}
    /// <summary>
    /// 状態
    /// </summary>
    public enum TreeState
    {
        /// <summary>
        /// 無効
        /// </summary>
        NONE = -1,

        /// <summary>
        /// 段階1
        /// </summary>
        Step1,

        /// <summary>
        /// 段階2
        /// </summary>
        Step2,

        /// <summary>
        /// 花
        /// </summary>
        Step3,

        /// <summary>
        /// 成長完了
        /// </summary>
        FINISH,

        /// <summary>
        /// 実待ち
        /// </summary>
        WAIT,

        /// <summary>
        /// 枯れた
        /// </summary>
        DIE,

        /// <summary>
        /// 窒息した
        /// </summary>
        ASPHYXIA,
        /// <summary>
        /// 再生サイン有り
        /// </summary>
        SIGN_REGROW,
    }

    /// <summary>
    /// 状態
    /// </summary>
    public TreeState m_State;

    /// <summary>
    /// 木ID
    /// </summary>
    public int m_TreeId;

    /// <summary>
    /// カウントダウンスタートフラグ
    /// </summary>
    private bool m_CountDownStartFlag;

    /// <summary>
    /// 経過時間
    /// </summary>
    private float m_DeltaTime;

    /// <summary>
    /// 成長時間
    /// </summary>
    private float m_GrowTime;

    /// <summary>
    /// 収穫回数
    /// </summary>
    public int m_HarvestCount;

    /// <summary>
    /// 成長段階
    /// </summary>
	public int m_GrowCount;

    /// <summary>
    /// 成長するのにかかる時間
    /// </summary>
	public float m_DivideGrowTime;

    /// <summary>
    /// 経過時間
    /// </summary>
	public float m_FixedTime;

    /// <summary>
    /// 成長フラグ
    /// </summary>
	private bool m_GrowFlag;

    /// <summary>
    /// 成長するアイテム
    /// </summary>
    [EnumProperty("ItemList")]
    public ItemListProperty m_GrowItem;

    /// <summary>
    /// 果実タッチフラグ
    /// </summary>
    public bool m_FruitTouchFlag;

    /// <summary>
    /// TEXTURE開始インデックス
    /// </summary>
	private int m_StartTextureIndex;

    /// <summary>このコンポーネントをアタッチしたオブジェクトに設定されている exSprite のインスタンス</summary>
	public exSprite m_ThisSprite;

    /// <summary>木の根元のexSpriteのインスタンス</summary>
    public exSprite m_Root;

    /// <summary>木の影のexSpriteのインスタンス</summary>
    public exSprite m_Shadow;

    /// <summary>果実のexSpriteのインスタンスのリスト</summary>
    public exSprite[] m_Fruits = new exSprite[8];
	
    /// <summary>果実が成長完了したときに付けるクラス名</summary>
    public string m_FruitTextureName;

    /// <summary>花が咲く状態のときに付けるクラス名</summary>
    public string m_FlowerTextureName;

    /// <summary>
    /// Sprite name for event fruits; SetGrowStart draws an event fruit count only when this is
    /// non-empty.
    /// </summary>
    public string m_EventFruitTextureName;

    /// <summary>ObjectManager インスタンス</summary>
    public ObjectManager m_ThisObjectManager;

    /// <summary>Rootがない状態の木のクラス名</summary>
    public string m_Texture1Name;

    /// <summary>Rootが付いたあとの木のクラス名</summary>
	public string m_Texture2Name;

    /// <summary>成長する木のクラス名</summary>
    public string m_Texture3Name;

    /// <summary>枯れた木に付けるクラス名</summary>
    public string m_RootDieTextureName;

    /// <summary>キラキラ表現をするパーティクルシステム</summary>
    public ParticleEmitter m_StarEmitter;

    /// <summary>
    /// Tint put on banana and coconut fruit sprites during the flower stage, instead of swapping to
    /// the flower texture; SetTreeFruits resets it to white.
    /// </summary>
    private static Color HALF_RIPENESS_COLOR = new Color(0.5f, 0.91f, 0.45f, 1.0f);

    /// <summary>ParticleEmitter描写可否判定時間</summary>
    private float m_CheckAnimationTime;

    /// <summary>最後にEmitterのエミット判定をした時間</summary>
    private float m_LastAnimatedTime;

    /// <summary>キラキラ表現経過時間</summary>
    private float m_StarAnimationTime;

    /// <summary>Particle出力の確率、値が大きいほど高確率</summary>
    public float m_ParticleRate = 0.5f;

    /// <summary>キラキラ表現をするフラグ</summary>
    private bool m_EmittionFlag;

    /// <summary>植えた時間</summary>
	public long m_PlantTime;

    /// <summary>
    /// One flag per fruit slot, parallel to m_Fruits: 1 while a ripe fruit is still on the tree, 0
    /// otherwise; SetGrowStart allocates 8 entries and Start restores the visible fruits from it.
    /// </summary>
    public int[] m_RemainingFruits;

    /// <summary>
    /// Number of fruit slots, counted from index 0, that SetTreeFruits gives the event texture; it
    /// keeps its previous value unless SetGrowStart draws a new one.
    /// </summary>
    public int m_EventFruitCount;

    public GameObject m_PearFunassyiPrefab;
    /// <summary>
    /// Shared by every tree; each Start takes the next value, so trees commit their sprites on
    /// different frames.
    /// </summary>
    private static int m_OffsetCount = 0;
    private        int m_RandomFrameOffset;

    // Big time のデフォルト
    private float[] m_BigTreeShadowScale = new float[6] { 0.03f, 0.05f, 0.04f, 0.03f, 0.03f, 0.03f };
    // Small time のデフォルト
    private float[] m_SmallTreeShadowScale = new float[6] { 0.02f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f };
    // Big time のデフォルト
    private Vector3[] m_BigTreeShadowPosition = new Vector3[6] {
        new Vector3(0, 0, 0.02f), new Vector3(0, -0.8f, 0.02f), new Vector3(0, -0.4f, 0.02f),
               new Vector3(0,    0, 0.02f), new Vector3(0, 0   , 0.02f), new Vector3(0, 0   , 0.02f),
    };
    // Small time のデフォルト
    private Vector3[] m_SmallTreeShadowPosition = new Vector3[6] {
        new Vector3(0, 0.27f, 0.02f), new Vector3(0, -0.1f, 0.02f), new Vector3(0, 0, 0.02f),
               new Vector3(0,    0.27f, 0.02f), new Vector3(0, 0.27f, 0.02f), new Vector3(0, 0.27f, 0.02f),
    };

	public float GetGrowTime()
	{
		return m_GrowTime;
	}

    //-- Fields ---------------------------------------------
    public bool m_isRegrow;
    //再生サイン表示フラグ
    public bool m_isSign = false;
    //再生サイン
    private GameObject m_regrowSign;
    //再生登録フラグ
    private bool m_isRegistRegrow = false;
    //タッチ操作ロック
    private bool m_lockPopUp = false;
    //popupのロック
    public bool LockedPopUp
    {
        get { return m_lockPopUp; }
        set { m_lockPopUp = value; }
    }
    //End properties -----------------------------------------

    //-- Methods ------------------------------------------
	void Start () 
	{
        // The branch order matters. A positive m_PlantTime means a cycle is still running, and it
        // is resumed whatever the harvest count. The value -1, set by SetFinish, falls through to
        // the last branch, which shows ripe fruits. For example, a first-cycle tree saved after
        // finishing (harvest 0, plant time -1) skips the first branches and ends in FINISH with
        // its unpicked fruits shown.
        ItemListParam itemParam = GameController.sInstance.m_ItemList;
		
		if (0 < m_PlantTime)
		{
            // セーブデータロード時の処理
            m_GrowTime = itemParam.Param[(int)m_GrowItem].WaitTime;

            if (m_HarvestCount == 0)
			{
				SetTreeLooksSmall();
			}
			else
			{
				SetTreeLooksBig();
			}

			// Resumed growth restarts from stage 1, so Growth replays stage changes one per frame
			// until the count matches the elapsed time; m_State is left as loaded.
			m_GrowCount = 1;

			m_GrowFlag = true;
		}
		else if (m_HarvestCount == 0 && m_PlantTime == 0)
		{
			// Never planted: a small tree waiting for SetGrowStart.
			SetTreeLooksSmall();
			m_State = TreeState.WAIT;
		}
		else if (m_HarvestCount == 3 && !m_isRegrow)
		{
			// Third harvest done and not marked for regrow. With the traveler function unlocked
			// the tree becomes ASPHYXIA, and a saved m_isSign re-creates the regrow sign;
			// otherwise it is DIE.
			SetTreeLooksDie();
			if (FunctionController.I.IsFunctionUnlocked(FunctionType.TRAVELER)) 
            {
                m_State = TreeState.ASPHYXIA; 
                if(m_isSign){
                    SetSign();
                }
            }
            else                               { m_State = TreeState.DIE; }
		}
		else if (m_HarvestCount >= 4)
		{
			// From the fourth harvest on, the tree stays dead.
			SetTreeLooksDie();
			m_State = TreeState.DIE;
		}
		else
		{
			// Remaining cases are harvests 1 and 2 between cycles, a regrown tree, or a finished
			// cycle; any fruit saved as ripe turns the state into FINISH.
			SetTreeLooksBig();
			m_State = TreeState.WAIT;

			// 成長完了したけど収穫してないフルーツがあったら、それを回収できる状態にしておく。
			for (int i = 0; i < m_RemainingFruits.Length; i++)
			{
				if (m_RemainingFruits[i] == 1)
				{
					m_Fruits[i].gameObject.SetActive(true);

					m_State = TreeState.FINISH;
				}
			}

			// Sprites are set for all eight slots here, but only the slots flagged in
			// m_RemainingFruits were activated above.
			SetTreeFruits();
		}
        // Example: the third tree to start gets offset 3, so it commits on frames where frameCount
        // + 3 is a multiple of 10.
        m_RandomFrameOffset = m_OffsetCount = m_OffsetCount + 1;
	}

	void Update () 
	{
		// Growth takes priority; sparkles only run after growth has stopped and the tree is in
		// FINISH.
		if (m_GrowFlag)
		{
			Growth();
		}
		else if (m_State == TreeState.FINISH)
		{
			Animate();

			if(m_EmittionFlag)
			{
				EmitterTimer();
			}
		}

		//AtlasからDynamicTextureに変更したときに少し負荷かかったので対策
		if ((Time.frameCount + m_RandomFrameOffset) % 10 == 0)
		{

			if (null != m_Fruits)
			{
				// manager が null == dynamic でない昔のデータの場合は commit してみるし。
				// dynamic データではないのに commit してエラー出力されるのはアレなの。
				if (null != m_ThisObjectManager && ! m_ThisObjectManager.IsReady())
				{
					// Returning here also skips the trunk and root commits below for this frame,
					// not only the fruits.
					return;
				}

				// 子供に ExSprite が付いていたら commit する
				foreach (exSprite mFruit in m_Fruits)
				{
					SpriteUtility.CommitDynamicSprite(mFruit);
				}
			}

			if (null != m_ThisSprite)
			{
				SpriteUtility.CommitDynamicSprite(m_ThisSprite);
			}

			if (null != m_Root)
			{
				SpriteUtility.CommitDynamicSprite(m_Root);
			}
		}
			
	}

	/// <summary>
	/// 成長
	/// </summary>
	void Growth () 
	{
		// Both fields get the same elapsed time since planting: m_FixedTime feeds
		// GetRemainingTime, and m_DeltaTime drives the stage thresholds below.
		m_DeltaTime = GameController.GetDiffTime(m_PlantTime);
		m_FixedTime = GameController.GetDiffTime(m_PlantTime);

		if (m_DeltaTime < 0)
		{
			// A negative elapsed time restarts the cycle from now.
			m_PlantTime = GameController.GetNowTime();
		}

		if (m_HarvestCount == 0)
		{
			// The first cycle uses three equal thirds. Example with m_GrowTime 90 and m_GrowCount
			// 1: past 30 it becomes 2 (Step2, big tree), past 60 it becomes 3 (flower), and past
			// 90 it becomes 4 (fruits and finish). At most one stage advances per frame.
			if (m_DeltaTime > (m_GrowTime / 3) * m_GrowCount)
			{
				m_GrowCount++;

				switch(m_GrowCount)
				{
				// Reached only when m_GrowCount starts at 0; the threshold is then 0, so the first
				// frame with a positive elapsed time lands here.
				case 1:
					m_State = TreeState.Step1;

					break;

				case 2:
					m_State = TreeState.Step2;

					SetTreeLooksBig();

					break;

				case 3:
					m_State = TreeState.Step3;

					SetTreeFlower();

					break;

				case 4:

					SetTreeFruits();

					SetFinish();

					break;
				}
			}
		}
		else
		{
			// Later cycles use halves and start one stage further on. Example with m_GrowTime 90
			// and m_GrowCount 1 (set by CheckFruit): past 45 it becomes 2 (flower), and past 90 it
			// becomes 3 (fruits and finish).
			if (m_DeltaTime > (m_GrowTime / 2) * m_GrowCount)
			{
				m_GrowCount++;

				switch(m_GrowCount)
				{
				// As in the first cycle, only a count that starts at 0 lands here, going straight
				// to the big-tree look.
				case 1:
					m_State = TreeState.Step2;
				
					SetTreeLooksBig();

					break;

				case 2:
					m_State = TreeState.Step3;

					SetTreeFlower();

					break;

				case 3:

					SetTreeFruits();

					SetFinish();

					break;
				}
			}
		}
	}

	/// <summary>
	/// 時間短縮
	/// </summary>
	public void SkipTime()
    {
		// Only a growing tree is skipped; for other trees this call does nothing.
		if (!m_GrowFlag)
        {
            return;
		}

		ItemListParam itemParam = GameController.sInstance.m_ItemList;

		// 待ち時間分たった事にする
		m_PlantTime = GameController.GetNowTime() - (long)itemParam.Param[(int)m_GrowItem].WaitTime * 10000000L;

		// The plant time above is moved back by the item's WaitTime, scaled by 10000000 into
		// GetNowTime's units. Zeroing m_GrowTime makes every stage threshold in Growth 0, so the
		// tree advances one stage per frame and finishes within a few frames. Zeroing m_FixedTime
		// makes GetRemainingTime return 0 until the next Growth call.
		m_GrowTime  = 0;
		m_FixedTime = 0;
	}

	/// <summary>
	/// 時間短縮
	/// </summary>
	public void SkipTimeAll()
    {
		// Skips every tree under m_ValuableTreeBox whose grow item has the same name, this one
		// included; trees that aren't growing return early in SkipTime.
		foreach (Transform obj in GameController.sInstance.m_ValuableTreeBox.transform)
        {
			TreeManager script = obj.GetComponent<TreeManager>();

			if (script != null && script.m_GrowItem.ToString() == m_GrowItem.ToString())
			{
				script.SkipTime();
			}
		}
	}

	/// <summary>
	/// Logs a skip. Call it before SkipTime or SkipTimeAll: once a tree is skipped, its remaining
	/// time reads 0 and the all-trees count would miss it. A single skip always logs a count of 1.
	/// </summary>
	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		int skipCount = 0;

		if (isSkipAll)
		{
			foreach (Transform obj in GameController.sInstance.m_ValuableTreeBox.transform)
			{
				TreeManager script = obj.GetComponent<TreeManager>();
				if (script != null && this.m_GrowItem.ToString() == script.m_GrowItem.ToString())
				{
					int remainingTime = script.GetRemainingTime();
					if (remainingTime > 0)
					{
						skipCount++;
					}
				}
			}
		}
		else
		{
			skipCount = 1;
		}

		string itemName = (string)this.m_GrowItem.ToString();

		string islandName = string.Empty;
		// Maps m_TreeId to the tree's item name; an id outside BANANA to ALMOND leaves islandName
		// empty.
		switch (m_TreeId)
		{
		case (int)TreeManager.ID.BANANA:
			islandName = ItemNameCache.ToStringCache(ItemList.BANANATREE);
			break;
		case (int)TreeManager.ID.APPLE:
			islandName = ItemNameCache.ToStringCache(ItemList.APPLETREE);
			break;
		case (int)TreeManager.ID.CACAO:
			islandName = ItemNameCache.ToStringCache(ItemList.CACAOTREE);
			break;
		case (int)TreeManager.ID.COCONUT:
			islandName = ItemNameCache.ToStringCache(ItemList.COCONUTTREE);
			break;
		case (int)TreeManager.ID.PEAR:
			islandName = ItemNameCache.ToStringCache(ItemList.PEARTREE);
			break;
		case (int)TreeManager.ID.ALMOND:
			islandName = ItemNameCache.ToStringCache(ItemList.ALMONDTREE);
			break;
		default:
			break;
		}

		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_fruit.ToString(), itemName, islandName, skipCount, useRuby);
	}



	/// <summary>
	/// 残り時間取得
	/// </summary>
	public int GetRemainingTime()
    {
		// States that are not growing report 0. For growing states the difference is truncated to
		// a whole number, and it can reach 0 or go below once the elapsed time passes m_GrowTime,
		// as after SkipTime.
		if (m_State == TreeState.NONE   ||
			m_State == TreeState.WAIT   ||
            m_State == TreeState.DIE    ||
            m_State == TreeState.ASPHYXIA ||
            m_State == TreeState.SIGN_REGROW ||
            m_State == TreeState.FINISH )
		{
			return 0;
		}

		int remainingTime = (int)(m_GrowTime - m_FixedTime);

		return remainingTime;
	}

	/// <summary>
	/// 成長開始
	/// </summary>
	public void SetGrowStart()
	{
		// Starts a cycle from now. m_GrowCount is not reset here, so Growth's thresholds continue
		// from its current value, which is 1 after a harvest.
		m_State     = TreeState.Step1;
		m_GrowFlag  = true;

        ItemListParam itemParam = GameController.sInstance.m_ItemList;

		m_GrowTime  = itemParam.Param[(int)m_GrowItem].WaitTime;
		m_PlantTime = GameController.GetNowTime();
		
		// Fresh flags for all 8 slots, matching the default m_Fruits size; SetFinish later sets
		// every one to 1.
		m_RemainingFruits = new int[8];
        // Get event counts
        if (!string.IsNullOrEmpty(m_EventFruitTextureName) && EventController.IsFunassyiPearEventEnable())
        {
            var lot             = FunassyiSettings.I.LotPearTreeBearPearFunassyi();
            m_EventFruitCount  =   lot.Value;
        }

		TutorialController.OnTreeGrowStart(this);

        this._OnGrowStart();
	}

	/// <summary>
	/// 成長完了
	/// </summary>
	public void SetFinish()
	{
		// Ends the cycle: it stops Growth, zeroes the timers, and tells an open ruby dialog that
		// its timer has finished.
		m_State         = TreeManager.TreeState.FINISH;
		m_GrowFlag      = false;
        m_FixedTime     = 0;
        m_DeltaTime     = 0;

        UseRubyDialog useRubyDialog = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");
		if (useRubyDialog != null)
		{
			useRubyDialog.m_FinishTimerFlag = true;
		}

		// -1 marks a finished cycle, so after a reload Start takes its last branch and shows the
		// ripe fruits from m_RemainingFruits.
		m_PlantTime = -1;
		for (int i = 0; i < m_RemainingFruits.Length; i++)
		{
			m_RemainingFruits[i] = 1;
		}
        _OnFinishedGrowth();

        TutorialController.OnGrowth(this);
	}

	/// <summary>
	/// 待ち状態設定
	/// </summary>
	public void SetWait()
	{
		m_State = TreeState.WAIT;
	}

    /// <summary>
    /// Only an ASPHYXIA tree can get a sign. The sign object is created once and parented to the
    /// tree, and m_isSign lets Start restore it after a reload.
    /// </summary>
    public void SetSign()
    {
        if (m_State == TreeState.ASPHYXIA)
        {
            if (m_regrowSign == null)
            {
                m_regrowSign = (GameObject)Object.Instantiate(ResUtils.LoadResource("TreeSignRegrow"));
                m_regrowSign.transform.parent = this.transform;
                m_regrowSign.transform.localPosition = new Vector3(0.63f,1.52f, -0.1f);
                m_regrowSign.transform.localScale = Vector3.one;
            }
            m_State = TreeState.SIGN_REGROW;
            m_isSign = true;
        }
    }
    /// <summary>
    /// Only raises a flag that other code reads through IsRegistRegrow; UpdateRegrow clears it.
    /// </summary>
    public void RegistRegrow()
    {
        m_isRegistRegrow = true;
    }
    //再生登録フラグを返す
    public bool IsRegistRegrow()
    {
        return (m_isRegistRegrow) ? true : false;
    }
    /// <summary>
    /// Marks the tree for regrow only while its sign is shown; UpdateRegrow applies the change.
    /// </summary>
    public void SetRegrow()
    {
        if (m_State == TreeState.SIGN_REGROW)
        {
            m_isRegrow = true;
        }
    }
    /// <summary>
    /// Clears the registration flag on every call, but only revives a tree that is both marked and
    /// still showing its sign. The shadow is switched back on here because SetTreeLooksDie hid it
    /// and SetTreeLooksBig does not show it. m_HarvestCount stays 3, so after a reload Start keeps
    /// the tree alive only through m_isRegrow.
    /// </summary>
    public void UpdateRegrow()
    {
        m_isRegistRegrow = false;
        if (m_isRegrow && m_State == TreeState.SIGN_REGROW)
        {
            //サイン削除
            DestroyRegrowSign();
            //木を大きく
            SetTreeLooksBig();
            //木の影を復活
            m_Shadow.gameObject.SetActive(true);

            m_State = TreeState.WAIT;
            // The fruit slots get their sprites but stay inactive, since SetTreeLooksBig has just
            // hidden them.
            SetTreeFruits();
        }
    }
    /// <summary>
    /// Does nothing when there is no sign, and clears the reference so SetSign can create a new
    /// one.
    /// </summary>
    public void DestroyRegrowSign()
    {
        if (m_regrowSign != null)
        {
            UnityEngine.Object.Destroy(m_regrowSign);
            m_regrowSign = null;
        }
    }

	/// <summary>
	/// 果実チェック
	/// </summary>
	public void CheckFruit()
	{
		// Copies each fruit object's active state into m_RemainingFruits, so fruits count as
		// picked once they have been deactivated elsewhere.
		int activeCount = 0;

		m_FruitTouchFlag = true;

		for (int i = 0; i < m_Fruits.Length; i++)
		{
			if (m_Fruits[i].gameObject.activeSelf)
			{
				activeCount++;

				m_RemainingFruits[i] = 1;
			}
			else
			{
				m_RemainingFruits[i] = 0;
			}
		}

		// The tree is empty, so a harvest is counted. Harvests 1 and 2 send it back to WAIT with
		// plant time 0 and stage count 1, ready for SetGrowStart. The third ends the tree as
		// ASPHYXIA when the traveler function is unlocked, otherwise DIE, and any later harvest
		// gives DIE.
		if (activeCount == 0)
		{
			for (int i = 0; i < m_RemainingFruits.Length; i++)
			{
				m_RemainingFruits[i] = 0;
			}

			m_HarvestCount ++;

			if (3 <= m_HarvestCount)
			{
                SetTreeLooksDie();
                if (m_HarvestCount == 3 && FunctionController.I.IsFunctionUnlocked(FunctionType.TRAVELER))
                {
                    m_State = TreeState.ASPHYXIA;
                    // With m_HarvestCount above 0, a regrown tree's next cycle uses the half-time
                    // thresholds in Growth, starting from stage 1.
                    m_GrowCount = 1;
                }
                else
                {
                    m_State = TreeState.DIE;
                }
			}
			else
			{
				for (int i = 0; i < m_Fruits.Length; i++)
				{
					m_Fruits[i].gameObject.SetActive(false);
				}

                ItemListParam itemParam = GameController.sInstance.m_ItemList;

				m_GrowTime    = itemParam.Param[(int)m_GrowItem].WaitTime;
				m_State       = TreeState.WAIT;
				m_PlantTime   = 0;
				m_GrowCount   = 1;
			}
		}
	}

	/// <summary>
	/// アニメーション
	/// </summary>
	public void Animate()
	{
		// Checks for sparkles once per even whole second of accumulated time. m_LastAnimatedTime
		// starts at 0, so second 0 is skipped and the checks come at 2, 4, 6 and so on.
		m_CheckAnimationTime = m_CheckAnimationTime + Time.deltaTime;

		int currentTime = (int)m_CheckAnimationTime;

		if (currentTime % 2 == 0 && m_LastAnimatedTime != currentTime)
		{
			m_LastAnimatedTime = currentTime;

			// 画面外の場合は、描画を試そうとすらしない
			if (GameCamera.OutOfScreen(new Vector2(this.transform.position.x, this.transform.position.y), 15f))
			{
				return;
			}

			// With m_ParticleRate 0.5, about half of the checks start a burst; a rate above 1
			// starts one every time.
			float rate = Random.value;

			if (rate < m_ParticleRate)
			{
				m_EmittionFlag   = true;
				m_StarEmitter.emit = true;
				m_StarEmitter.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// エミッタータイマー
	/// </summary>
	public void EmitterTimer()
	{
		// Runs one burst: the emitter emits for the first 3 seconds and stays active without
		// emitting until 5 seconds. It is then hidden and the flag is cleared so Animate can start
		// another burst.
		float animationTime = m_StarAnimationTime += Time.deltaTime;

		if (animationTime < 3.0f) return;	// 3 秒まではエミッション

		if (m_StarEmitter.emit)
		{
			// 3 秒経ったので、一旦 Emitter を止める
			m_StarEmitter.emit = false;
		}
		else if (5.0f <= m_StarAnimationTime)
		{
			// 合計で 5 秒たったら、次の処理用の変数をリセット
			m_EmittionFlag = false;
			m_StarAnimationTime = 0;
			m_StarEmitter.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// 木が小さい状態の表示
	/// </summary>
	private void SetTreeLooksSmall()
	{
		// Small look: no root, Texture1 on the trunk, small shadow, fruits hidden. m_TreeId
		// indexes the six-entry shadow tables, so it must be 0 to 5.
		m_Root.gameObject.SetActive(false);

		// 影の大きさを変更
		m_Shadow.scale              = new Vector2(m_SmallTreeShadowScale[(int)m_TreeId], m_SmallTreeShadowScale[(int)m_TreeId]);
		m_Shadow.transform.localPosition = m_SmallTreeShadowPosition[(int)m_TreeId];

		// アタッチされている GameObject に mesh renderer がもしあるなら可視状態を切り替えておく
		m_ThisSprite.GetComponent<Renderer>().enabled = false;	
		// DTN + showFlag false の場合、DisableDynamicTexture が行われるので LOAD の取り消しも必要
		m_ThisSprite.CancelLoad();
		// DTN の場合は Set & LoadDynamicSprite
		m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName(m_Texture1Name), false);
		m_ThisSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMPORTANT);
		
		for (int i = 0; i < m_Fruits.Length; i++)
		{
			m_Fruits[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 木が大きい状態の表示
	/// </summary>
	void SetTreeLooksBig()
	{
		// Big look: root shown, Texture2 on the trunk, big shadow, fruits hidden. The shadow
		// object itself is not re-activated here.
		m_Root.gameObject.SetActive(true);

		// 影の大きさを変更
		m_Shadow.scale           = new Vector2(m_BigTreeShadowScale[(int)m_TreeId], m_BigTreeShadowScale[(int)m_TreeId]);
		m_Shadow.transform.localPosition = m_BigTreeShadowPosition[(int)m_TreeId];

		// アタッチされている GameObject に mesh renderer がもしあるなら可視状態を切り替えておく
		m_ThisSprite.GetComponent<Renderer>().enabled = false;	
		// DTN + showFlag false の場合、DisableDynamicTexture が行われるので LOAD の取り消しも必要
		m_ThisSprite.CancelLoad();
		// DTN の場合は Set & LoadDynamicSprite
		m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName(m_Texture2Name), false);
		m_ThisSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMPORTANT);

		for (int i = 0; i < m_Fruits.Length; i++)
		{
			m_Fruits[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 枯れた木の表示
	/// </summary>
	private void SetTreeLooksDie()
	{
		// 枯れた木は根あり固定
		m_Root.gameObject.SetActive(true);

		// DTN + showFlag false の場合、DisableDynamicTexture が行われるので LOAD の取り消しも必要
		m_Root.CancelLoad();
		// DTN の場合は Set & LoadDynamicSprite
		m_Root.SetSprite(m_Root.atlas, m_Root.atlas.GetIndexByName(m_RootDieTextureName), false);
		// Dead look: the root gets the dead texture and the trunk gets Texture3, then the shadow
		// is hidden and every fruit is deactivated.
		m_Root.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMPORTANT);

		// アタッチされている GameObject に mesh renderer がもしあるなら可視状態を切り替えておく
		m_ThisSprite.GetComponent<Renderer>().enabled = false;	
		// DTN + showFlag false の場合、DisableDynamicTexture が行われるので LOAD の取り消しも必要
		m_ThisSprite.CancelLoad();
		// DTN の場合は Set & LoadDynamicSprite
		m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName(m_Texture3Name), false);
		m_ThisSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMPORTANT);

		// 影も非表示に
		m_Shadow.gameObject.SetActive (false);

		for (int i = 0; i < m_Fruits.Length; i++)
		{
			m_Fruits[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 花の表示
	/// </summary>
	private void SetTreeFlower()
	{
		// Flower stage: every fruit slot becomes visible but cannot be tapped, because its
		// collider is off. Banana and coconut trees, chosen by GameObject name, keep their current
		// fruit sprite with the half-ripe tint; other trees load the flower sprite in white.
		for (int i = 0; i < m_Fruits.Length; i++)
		{
			m_Fruits[i].gameObject.SetActive(true);

			BoxCollider box = m_Fruits[i].GetComponent<BoxCollider>();
			if (box != null) box.enabled = false;

			if (this.name == ItemList.BANANATREE.ToString() || this.name == ItemList.COCONUTTREE.ToString()) 
			{
				//・色を変えてやるべき。
				m_Fruits[i].color = TreeManager.HALF_RIPENESS_COLOR;
			} 
			else
			{
	            m_Fruits[i].color = Color.white;
				// DTN + showFlag false の場合、DisableDynamicTexture が行われるので LOAD の取り消しも必要
				m_Fruits[i].CancelLoad();
				// DTN の場合は Set & LoadDynamicSprite
				SpriteUtility.SetSpriteFromName(m_Fruits[i], m_FlowerTextureName, ItemMaterialType.Default);
				m_Fruits[i].LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);

				// アタッチされている GameObject に mesh renderer がもしあるなら可視状態を切り替えておく
				m_Fruits[i].GetComponent<Renderer>().enabled = false;	
			}
		}
	}

	/// <summary>
	/// フルーツ
	/// </summary>
	private void SetTreeFruits()
	{
		// Ripe fruits: colliders are turned on and sprites are set for every slot, without
		// changing which slots are active. The first m_EventFruitCount slots get the event sprite
		// while the event runs and the player is not on a friend island. For example, with a count
		// of 2, slots 0 and 1 use it and slots 2 to 7 get the normal fruit. Setting the color to
		// white clears the flower-stage tint.
		int pearFunassyi = 0;
		
		for (int i = 0; i < m_Fruits.Length; i++)
		{
			BoxCollider box = m_Fruits[i].GetComponent<BoxCollider>();
			if (box != null) box.enabled = true;

			if(pearFunassyi < m_EventFruitCount && EventController.IsFunassyiPearEventEnable() && !(FriendIslandController.In()))
			{
				// DTN + showFlag false の場合、DisableDynamicTexture が行われるので LOAD の取り消しも必要
				m_Fruits[i].CancelLoad();
				// DTN の場合は Set & LoadDynamicSprite
				SpriteUtility.SetSpriteFromName(m_Fruits[i], m_EventFruitTextureName, ItemMaterialType.Default);
				m_Fruits[i].LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);

				// アタッチされている GameObject に mesh renderer がもしあるなら可視状態を切り替えておく
				m_Fruits[i].GetComponent<Renderer>().enabled = false;	


				pearFunassyi++;
			}
			else
			{
				// DTN + showFlag false の場合、DisableDynamicTexture が行われるので LOAD の取り消しも必要
				m_Fruits[i].CancelLoad();
				// DTN の場合は Set & LoadDynamicSprite
				SpriteUtility.SetSpriteFromName(m_Fruits[i], m_FruitTextureName, ItemMaterialType.Default);
				m_Fruits[i].LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);

				// アタッチされている GameObject に mesh renderer がもしあるなら可視状態を切り替えておく
				m_Fruits[i].GetComponent<Renderer>().enabled = false;	
			}	
			
			m_Fruits[i].color = Color.white;
		}
	}
	#region lightweight code at growth start/finish
	/// <summary>
	/// Trees that are currently in a growth cycle, grouped by grow item; the map is static, so it
	/// outlives individual trees until ResetStaticValues clears it.
	/// </summary>
	private static Dictionary<ItemList, HashSet<TreeManager>> item2growingTreeSet = new Dictionary<ItemList, HashSet<TreeManager>>();
	public static void ResetStaticValues()
	{
		item2growingTreeSet.Clear();
	}
	private void _OnGrowStart()
	{
		TreeManager._OnGrowStart(this);
	}
	/// <summary>
	/// Creates the item's set on first use; the HashSet ignores a tree that is added twice.
	/// </summary>
	private static void _RegisterTreeManager(TreeManager field)
	{
		var item = (ItemList)field.m_GrowItem;
		HashSet<TreeManager> treeHash;
		if (!item2growingTreeSet.TryGetValue(item, out treeHash))
		{
			treeHash = new HashSet<TreeManager>();
			item2growingTreeSet.Add(item, treeHash);
		}
		treeHash.Add(field);
	}
	/// <summary>
	/// Registers the tree and tells the cat controller where a tree of this item started growing.
	/// </summary>
	private static void _OnGrowStart(TreeManager tree)
	{
		_RegisterTreeManager(tree);
		CatController.TreeGrow(tree.transform.localPosition ,  (ItemList)tree.m_GrowItem);
	}
	/// <summary>
	/// すでにTreeリストが作られているときに追加で呼ぶ。フレンド島に移動するときなど。
	/// </summary>
	public static void ReloadTreeList()
	{
		// Registers every tree whose elapsed time is still under its item's wait time, then
		// resumes the cat once per item rather than once per tree.
		var alreadyRegisteredItems = new HashSet<ItemList>();
		foreach (Transform obj in GameController.sInstance.m_ValuableTreeBox.transform)
		{
			TreeManager tree = obj.GetComponent<TreeManager>();
			var itemList = GameController.sInstance.m_ItemList;
			if (GameController.GetDiffTime(tree.m_PlantTime) < itemList.Param[(int)tree.m_GrowItem].WaitTime)
			{
				_RegisterTreeManager(tree);
				alreadyRegisteredItems.Add((ItemList)tree.m_GrowItem);
			}
		}
		// for loop end
		foreach (var item in alreadyRegisteredItems)
		{
			CatController.ResumeTreeGrow(item);
		}
	}
	/// <summary>
	/// Removes the tree from its item's set, and does nothing if that item never registered a tree.
	/// </summary>
	private void _OnFinishedGrowth()
	{
		var item = (ItemList)this.m_GrowItem;
		HashSet<TreeManager> treeHash;
		if (!item2growingTreeSet.TryGetValue(item, out treeHash))
		{
			return;
		}
		treeHash.Remove(this);
	}
	/// <summary>
	/// Returns the live set, not a copy; the result is null when no tree of that item has been
	/// registered since the last reset.
	/// </summary>
	public static HashSet<TreeManager> GetGrowingTree(ItemList type)
	{
		HashSet<TreeManager> itemHash;
		if (!item2growingTreeSet.TryGetValue(type, out itemHash))
		{
			return null;
		}
		else
		{
			return itemHash;
		}
	}
	#endregion
}
