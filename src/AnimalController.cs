/*
 * Spawns moles, crabs, butterflies and event moles onto the map as time passes. Update runs only
 * while the player is above level 4 and outside the friend island. About once a second it rolls
 * chances and calls the Appear methods, and separate clocks slowly raise a cap for each kind on
 * how many may exist at once. Each Appear method compares the child count of its container
 * transform with that cap, so the containers' children are the live population. The public
 * Decrement methods lower the caps. Other code reaches the one instance through sInstance, which
 * Awake sets.
 */
using UnityEngine;
using System.Collections.Generic;
using ex2D;

public class AnimalController : MonoBehaviour {
	public static AnimalController sInstance;
	public MoleAnimationManager m_Mole;
	public MoleAnimationManager m_BigMole;
	public CrabAnimationManager m_Crab;
	public CrabAnimationManager m_BigCrab;
	public ButterflyAnimationManager m_Butterfly;
	public FunassyiMoleAnimationManager m_FunassyiMole;
	public FunassyiMoleAnimationManager m_BigFunassyiMole;
	/// <summary>
	/// Seconds between each rise of the mole cap: with 60, the cap gains one per elapsed minute of
	/// Time.time until it reaches m_PoolLimit.
	/// </summary>
	private float m_MoleSpawnTime = 60f;
	private float m_CrabSpawnTime = 180f;
	/// <summary>
	/// Not assigned in this class; IsApperButterflyEnable blocks a new butterfly until
	/// BUTTERFLY_REAPPER_TIME seconds have passed since this value.
	/// </summary>
	public float m_ButterFlyLastSpawnTime = 0f;
	public float m_FunassyiMoleLastSpawnTime = 0f;
	public Transform m_BeachBg;
	public Transform m_GrassSeaBg;
	public Transform m_FlowerBedBox;

	/// <summary>
	/// Collects frame time so the spawn rolls happen about once a second instead of every frame.
	/// </summary>
	private float m_DeltaTime = 0f;
	/// <summary>
	/// Upper bound for the mole and crab caps; the event mole cap uses MAX_FUNASSYIMOLE_COUNT
	/// instead.
	/// </summary>
	private int m_PoolLimit = 5;

	/// <summary>
	/// Number of live moles currently allowed; it starts at 0, so no mole can appear until the
	/// first 60 second boundary raises it.
	/// </summary>
	private int m_MolePoolCount = 0;
	private int m_CrabPoolCount = 0;
	private int m_FunassyiMolePoolCount = 0;
	/// <summary>
	/// Number of spawn intervals already counted, so Update raises each cap once per interval even
	/// though it checks every frame.
	/// </summary>
	private int m_MoleAddCount = 0;
	private int m_CrabAddCount = 0;
	private int m_FunassyiMoleAddCount = 0;

	public Transform m_MoleBox;
	public Transform m_CrabBox;
	public Transform m_ButterflyBox;
	public Transform m_FunassyiMoleBox;

	/// <summary>
	/// 10% chance that a spawned mole is the big variant, if the level and single-big-mole
	/// conditions also hold.
	/// </summary>
	private float m_BigMoleRate = 0.1f;
	private float m_BigCrabRate = 0.1f;

	private void Awake()
	{
		sInstance = this;
	}

	private void Update()
	{
		// Creatures appear only from player level 5 upward.
		if (4 < PlayerController.GetLevel ()) {
			if (!FriendIslandController.In ()) {
				m_DeltaTime += Time.deltaTime;
				// The timer is reset to zero rather than reduced by one, so leftover time is
				// dropped and rolls come slightly more than a second apart.
				if (1f < m_DeltaTime) {
					bool isCurMapFirst = PlayerController.I.IsFirstMap();
					// Moles and crabs each get a 10% roll, and they spawn only on the first map;
					// butterflies below have no map condition.
					if (Random.value < 0.1f)
					{
						if (isCurMapFirst) {
							AppearMole ();
						}
					}
					
					if (Random.value < 0.1f)
					{
						if (isCurMapFirst) {
							AppearCrab ();
						}
					}
					
					if (IsApperButterflyEnable())
					{
						AppearButterfly ();
					}
					
					if (IsApperFunassyiMoleEnable())
					{
						if (isCurMapFirst) {
							AppearFunassyiMole ();
						}
					}
					
					m_DeltaTime = 0f;
				}

				// Example: at Time.time 125, 125 / 60 truncates to 2; if m_MoleAddCount is 1 it
				// becomes 2 and the cap gains one. The counter advances even when the cap is full,
				// so a cap lowered by DecrementMoleCount rises again only at the next boundary.
				if ((int)(Time.time / m_MoleSpawnTime) > m_MoleAddCount)
				{
					m_MoleAddCount++;
					if (m_MolePoolCount < m_PoolLimit)
					{
						m_MolePoolCount++;
					}
				}
				
				// Same scheme for crabs, every 180 seconds.
				if ((int)(Time.time / m_CrabSpawnTime) > m_CrabAddCount)
				{
					m_CrabAddCount++;
					if (m_CrabPoolCount < m_PoolLimit)
					{
						m_CrabPoolCount++;
					}
				}

				// The event mole cap is bounded by MAX_FUNASSYIMOLE_COUNT rather than m_PoolLimit.
				if ((int)(Time.time / FunassyiSettings.FUNASSYIMOLE_REAPPER_TIME) > m_FunassyiMoleAddCount)
				{
					m_FunassyiMoleAddCount++;
					if (m_FunassyiMolePoolCount < FunassyiSettings.MAX_FUNASSYIMOLE_COUNT)
					{
						m_FunassyiMolePoolCount++;
					}
				}
			}
		}
	}

	//モグラちゃん出現処理
	public void AppearMole()
	{
		// Live moles are counted as children of m_MoleBox, so spawning stops once that count
		// reaches the cap.
		int nowMoleNum = m_MoleBox.childCount;
		if (nowMoleNum >= m_MolePoolCount)
		{
			return;
		}

		// With no free coordinate the method returns before instantiating anything.
		List<Vector2Int> puttableCoords = MapController.sInstance.GetTransientPuttableCoords (true);
		if (puttableCoords.Count < 1) {
			return;
		}

		// A big mole needs the 10% roll, player level 10 or higher, and no child named
		// "BigMole(Clone)" already under the box, which allows at most one at a time.
		bool bigMole = (Random.value < m_BigMoleRate && 10 <= PlayerController.GetLevel () && m_MoleBox.FindChild("BigMole(Clone)") == null);
		MoleAnimationManager moleAnimMgr1 = (MoleAnimationManager)Object.Instantiate(bigMole ? m_BigMole : m_Mole);
		moleAnimMgr1.transform.parent = m_MoleBox;
		//モグラの出現座標をランダムで取得
		Vector2Int spawnCoord = puttableCoords [Random.Range(0, puttableCoords.Count)];

		//一応マップ管理コントローラーに、モグラが通るために確保した座標だよーって通知はしておく
		MapController.sInstance.RegisterTransientCoords (spawnCoord, moleAnimMgr1);

		//座標を取得し、モグラをその上に出す
		Vector3 pos1 = MapController.sInstance.GetPositionByCoord(spawnCoord);
		// The big mole sits lower (-0.8 against -0.3), and z gets the tile's y plus 0.1, so depth
		// follows vertical position.
		moleAnimMgr1.transform.localPosition = pos1 + new Vector3(0f, bigMole ? -0.8f : -0.3f, pos1.y + 0.1f);

		moleAnimMgr1.m_Coord = spawnCoord;
	}
	
	/// <summary>
	/// A spawn needs all of these: the event is enabled, the count is below the maximum, the
	/// reappear time has passed, today's count is under the term limit, and finally a random roll.
	/// </summary>
	private bool IsApperFunassyiMoleEnable()
	{
		if (!EventController.IsFunassyiPearEventEnable()) {
			return false;
		}

		if (FunassyiSettings.MAX_FUNASSYIMOLE_COUNT <= m_FunassyiMoleBox.childCount)
		{
			return false;
		}
		
		// The last-spawn time is not written in this class; from its start of 0, the first spawn
		// waits until Time.time reaches FUNASSYIMOLE_REAPPER_TIME.
		if (Time.time - m_FunassyiMoleLastSpawnTime < FunassyiSettings.FUNASSYIMOLE_REAPPER_TIME)
		{
			return false;
		}
		
		if (FunassyiSettings.MAX_FUNASSYIMOLE_COUNT_IN_TERM <= FunassyiSettings.I.GetFunassyiMoleDayCount())
		{
			return false;
		}
		
		if (Random.value < FunassyiSettings.FUNASSYIMOLE_APPER_RATE)
		{
			return true;
		}
		
		return false;
	}
	
	//フェアンティコラボ・モグラ出現処理
	public void AppearFunassyiMole()
	{
		
		int nowMoleNum = m_FunassyiMoleBox.childCount;
		if (nowMoleNum >= m_FunassyiMolePoolCount)
		{
			return;
		}

		// Unlike AppearMole, the big variant is decided before checking for free coordinates.
		bool bigMole =(Random.value < FunassyiSettings.FUNASSYIBIGMOLE_APPER_RATE && 10 <= PlayerController.GetLevel () && m_FunassyiMoleBox.FindChild ("BigFunassyiMole(Clone)") == null);
		List<Vector2Int> puttableCoords = MapController.sInstance.GetTransientPuttableCoords (true);
		if (puttableCoords.Count > 0) {
			//モグラ出現
			//フェアンティモグラの出現座標をランダムで取得
			FunassyiMoleAnimationManager funassyiMoleAnimMgr = (FunassyiMoleAnimationManager)Instantiate(bigMole ? m_BigFunassyiMole : m_FunassyiMole);
			funassyiMoleAnimMgr.transform.parent = m_FunassyiMoleBox;
			Vector2Int spawnCoord = puttableCoords[Random.Range(0, puttableCoords.Count)];
			//一応マップ管理コントローラーに、モグラが通るために確保した座標だよーって通知はしておく
			MapController.sInstance.RegisterTransientCoords(spawnCoord, funassyiMoleAnimMgr);
			//座標を取得し、モグラをその上に出す
			Vector3 pos1 = MapController.sInstance.GetPositionByCoord(spawnCoord);
			funassyiMoleAnimMgr.transform.localPosition = pos1 + new Vector3(0f,bigMole ? -0.8f : -0.3f,pos1.y+0.1f);
			funassyiMoleAnimMgr.m_Coord = spawnCoord;
		}
	}


	/// <summary>
	/// No lower bound is applied here; Update raises the cap again by one per
	/// FUNASSYIMOLE_REAPPER_TIME interval.
	/// </summary>
	public void DecrementFunassyiMoleCount()
	{
		m_FunassyiMolePoolCount--;
	}

	private bool IsApperButterflyEnable()
	{
		if (!TutorialController.IsTutorialEnd("SearchSeed"))
		{
			return false;
		}

		if (FlowerBedSettings.MAX_BUTTERFLY_COUNT <= m_ButterflyBox.childCount)
		{
			return false;
		}

		if (Time.time - m_ButterFlyLastSpawnTime < FlowerBedSettings.BUTTERFLY_REAPPER_TIME)
		{
			return false;
		}

		if (FlowerBedSettings.MAX_BUTTERFLY_COUNT_IN_TERM <= FlowerBedSettingsUtil.I.GetButterflyDayCount())
		{
			return false;
		}

		// When the player's seed count is at or below BUTTERFLY_APPER_SEED_COUNT, the butterfly
		// appears without the random roll, though the earlier gates still apply.
		if (PlayerController.GetSeedCount() <= FlowerBedSettings.BUTTERFLY_APPER_SEED_COUNT)
		{
			return true;
		}

		if (Random.value < FlowerBedSettings.BUTTERFLY_APPER_RATE)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Picks a random flower bed among the children of m_FlowerBedBox and places the butterfly 2.5
	/// units above it in world space.
	/// </summary>
	private void AppearButterfly()
	{
		List<ObjectManager> flowerBedList = new List<ObjectManager>();
		foreach(Transform t in m_FlowerBedBox.transform)
		{
			flowerBedList.Add(t.GetComponent<ObjectManager>());
		}

		if (flowerBedList.Count == 0)
		{
			return;
		}

		ButterflyAnimationManager butterfly = (ButterflyAnimationManager)Instantiate(m_Butterfly);
		butterfly.transform.parent = m_ButterflyBox;
		ObjectManager baseFlowerBed = flowerBedList[UnityEngine.Random.Range(0, flowerBedList.Count)];
		butterfly.transform.position = baseFlowerBed.transform.position + Vector3.up*2.5f;
	}

	/// <summary>
	/// Same placement as AppearButterfly, but it returns the instance (null when there are no
	/// flower beds) and sets its minimum move count to int.MaxValue.
	/// </summary>
	public ButterflyAnimationManager AppearButterflyInFriendIsland()
	{
		List<ObjectManager> flowerBedList = new List<ObjectManager>();
		foreach(Transform t in m_FlowerBedBox.transform)
		{
			flowerBedList.Add(t.GetComponent<ObjectManager>());
		}
		
		if (flowerBedList.Count == 0)
		{
			return null;
		}
		
		ButterflyAnimationManager butterfly = (ButterflyAnimationManager)Instantiate(m_Butterfly);
		butterfly.transform.parent = m_ButterflyBox;
		ObjectManager baseFlowerBed = flowerBedList[UnityEngine.Random.Range(0, flowerBedList.Count)];
		butterfly.transform.position = baseFlowerBed.transform.position + Vector3.up*2.5f;
		
		butterfly.SetMinMoveCount(int.MaxValue);
		return butterfly;
	}

	/// <summary>
	/// Uses the given flower bed instead of a random one and does not check whether any flower beds
	/// exist.
	/// </summary>
	public ButterflyAnimationManager AppearButterflyForTutorial(FlowerBedManager flowerbed)
	{
		ObjectManager baseFlowerBed = flowerbed.GetComponent<ObjectManager>();
		
		ButterflyAnimationManager butterfly = (ButterflyAnimationManager)Instantiate(m_Butterfly);
		butterfly.transform.parent = m_ButterflyBox;
		butterfly.transform.position = baseFlowerBed.transform.position + Vector3.up*2.5f;
		
		butterfly.SetMinMoveCount(int.MaxValue);

		return butterfly;
	}

	public void DecrementMoleCount()
	{
		m_MolePoolCount--;
	}

	public void AppearCrab()
	{
		int nowCrabNum = m_CrabBox.childCount;
		if (nowCrabNum >= m_CrabPoolCount)
		{
			return;
		}

		bool bigCrab = (Random.value < m_BigCrabRate && 10 <= PlayerController.GetLevel () && m_CrabBox.FindChild("BigCrab(Clone)") == null);
		CrabAnimationManager crabAnimMgr1 = (CrabAnimationManager)Object.Instantiate(bigCrab ? m_BigCrab : m_Crab);
		crabAnimMgr1.transform.parent = m_CrabBox;

		// get plate size
		Vector3 spawn_pos;
		var mapsize = MapController.sInstance.GetCurMapSize ();
		    // get bg.collider.bound.minX,maxX
		var beachmin = MapController.sInstance.GetPositionByCoord (new Vector2Int (mapsize.minColumn+3, mapsize.minRow));
		// The two ends of the spawn segment lie on the map's first row, three columns in from each
		// side edge.
		var beachmax = MapController.sInstance.GetPositionByCoord (new Vector2Int (mapsize.maxColumn-3, mapsize.minRow));

		    // random point
		spawn_pos = Vector3.Lerp (beachmin, beachmax, Random.value)+new Vector3(bigCrab ? -6.5f : -6f,-3f,-3f);
		// Random.value picks a point along the segment, for example 0.5 gives the midpoint, and
		// then the offset is applied; unlike moles, crabs register no map coordinate.
		crabAnimMgr1.transform.localPosition = spawn_pos ;
	}

	public void DecrementCrabCount()
	{
		m_CrabPoolCount--;
	}

}
