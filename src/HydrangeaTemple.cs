/*
 * Runs a temple prop whose configured routes each take one character at a time. It also has door
 * objects that switch between open and closed, and rain effects that repeat while the prop is in
 * use. IsUsable claims the first free route whose turned entry point lies within
 * ENTRY_DISTANCE_LIMIT_SQR of the character, and passes CreateParam a RoutineParam with the turned
 * route, exit point and runSpeed. Update starts CreateRainDrop while the temple is busy and no
 * rain coroutine is pending. Finish() frees every route and closes both doors, while Finish(index)
 * frees one route.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HydrangeaTemple : DecopartsManager
{
    //ROUTE ENUM
	public enum ActionType{
		IN_HOUSE = 0,
		IN_HOUSE_TO_DECK,
		DECK,
		END,
	}

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_HydrangeaTemple;

    [SerializeField] 
    private float m_RainDropInterval = 1.5f;
    [SerializeField]
    private float runSpeed = 0.7f;
    /// <summary>
    /// True while no CreateRainDrop coroutine is pending; the coroutine clears it on its first step
    /// and sets it again once its rain line is gone.
    /// </summary>
    private bool isCompate = true;

    //アクション経路
    [System.Serializable]
    public class ActionRoute
    {
        public Vector3 entryPoint;              //アクション開始地点
        public List<Vector3> actionPoint;       //アクションの座標情報
        public Vector3 exitPoint;               //アクション終了地点
    }

    public class RoutineParam
    {
        public int                  entryIndex;     //どのルートで開始するのか
        public Vector3              entryPoint;     //開始開始地点
        public List<Vector3>        actionPoint;    //アクションの座標情報
        public Vector3              exitPoint;      //アクション終了地点
        public float runSpeed;
    }

    [SerializeField]
    private List<ActionRoute> actionRoute;

    [SerializeField] private GameObject m_RainLine;                                     //上から下へ落ちる雨情報オブジェクト
    [SerializeField] private List<Transform> m_RainLinePoints;                          //上から下へ落ちる雨情報出す場所
    [SerializeField] private GameObject m_RainDrop;                                     //時たま落ちる雨オブジェクト
    [SerializeField] private List<Transform> m_RainDropPoints;                          //雨が落ちる場所情報リスト
    public GameObject m_closeDoor;                                                      //あじさいの戸が空いた状態
    public GameObject m_openDoor;                                                       //あじさいの戸が開いた状態
    public GameObject m_closeDeckDoor;                                                  //デッキへのドアが閉まった状態
    public GameObject m_openDeckDoor;                                                   //デッキへのドアが開いた状態

    /// <summary>
    /// One flag per route, filled in Awake; index i matches actionRoute[i].
    /// </summary>
    private List<bool> isEntry = new List<bool>();

    private int enteringCount;

    public float m_ActionTimeJumpStone = 1.0f;

    //開始座標を発見
    public override Vector3[] GetEntryPoints()
    {
        List<Vector3> entryPoints = new List<Vector3>();
        foreach (var route in actionRoute)
        {
            entryPoints.Add(route.entryPoint);
        }
        return RevisionTurn(entryPoints.ToArray());
    }

    public override bool IsBusy()
    {
        return enteringCount > 0;
    }

    public override bool IsAllBusy()
    {
        return enteringCount >= actionRoute.Count;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return isEntry[entryPointIndex];
    }

    public override bool IsPlayingAnimation()
    {
        // Counts as playing once at least two routes are claimed, unlike IsAllBusy, which needs
        // every route.
        return enteringCount >= 2;
    }

    public void Finish()
    {
        enteringCount = 0;
        for(int i = 0; i < actionRoute.Count; i++)
        {
            isEntry[i] = false;
        }
        // Both door pairs are reset to closed only on the full release; Finish(index) leaves the
        // doors as they are.
        CloseDoor();
        CloseDeckDoor();
    }

    public void Finish(int index)
    {
        enteringCount--;
        isEntry[index] = false;
    }

	protected override void Awake() {
		base.Awake();
        enteringCount = 0;
        for(int i = 0; i < actionRoute.Count; i++)
        {
            isEntry.Add(false);
        }
	}

    protected override void Update()
    {
        base.Update();
        if (!IsBusy())
            return;
		// StartCoroutine runs CreateRainDrop up to its first yield at once, so isCompate is
		// already false on the next frame and only one rain coroutine runs at a time.
		if (isCompate == true) {
		StartCoroutine (CreateRainDrop ());
		}
	}

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy()) return null;

        // アクションルート毎に空きをみていく
        var charaPoint = chara.transform.localPosition - transform.localPosition;
        for( int i = 0; i < actionRoute.Count; i++ )
        {
            if (isEntry[i])
                continue;

            //Entry
            var entryPoint = GetEntryPoints()[i];
            var useRoute = actionRoute[i].actionPoint;
            var exitPoint = actionRoute[i].exitPoint;

            // Check request point
            var validLen = entryPoint - charaPoint;
            if (validLen.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;

            isEntry[i] = true;

            //支度
            var param = new RoutineParam();
            param.entryIndex = i;
            param.entryPoint = entryPoint;
            
            List<Vector3> actionPoints = new List<Vector3>();
            
            for(int j = 0; j < useRoute.Count; j++)
            {
                actionPoints.Add(RevisionTurn(useRoute[j]));
            }
            
            param.actionPoint = actionPoints;
            param.exitPoint = RevisionTurn(exitPoint);
            // runSpeed is copied at each claim, so changing the serialized value affects only
            // later claims.
            param.runSpeed = runSpeed;

            enteringCount++;
           
            return CreateParam(changeState, param);
        }
        
        return null;
    }

    public bool IsAnimating()
    {
        return GetComponent<Animation>().isPlaying;
    }

    /// <summary>
    /// 戸を開く処理
    /// </summary>
    public void OpenDoor()
    {
        m_closeDoor.SetActive(false);
        m_openDoor.SetActive(true);
    }

    /// <summary>
    /// 戸を閉める処理
    /// </summary>
    public void CloseDoor()
    {
        m_closeDoor.SetActive(true);
        m_openDoor.SetActive(false);
    }

    /// <summary>
    /// デッキにでるためのドアを開く処理
    /// </summary>
    public void OpenDeckDoor()
    {
        m_closeDeckDoor.SetActive(false);
        m_openDeckDoor.SetActive(true);
    }

    /// <summary>
    /// デッキにでるためのドアを閉める処理
    /// </summary>
    public void CloseDeckDoor()
    {
        m_closeDeckDoor.SetActive(true);
        m_openDeckDoor.SetActive(false);
    }

    public IEnumerator CreateRainDrop()
    {
        isCompate = false;
        yield return new WaitForSeconds(m_RainDropInterval);

        // One random index picks both the rain line and the drop position, so m_RainLinePoints
        // needs at least as many entries as m_RainDropPoints.
        int randomId = Random.Range(0, m_RainDropPoints.Count);

        GameObject rainline = Instantiate(m_RainLine);                                                       //落ちる雨情報インスタンス
        rainline.transform.parent = transform;
        rainline.transform.localPosition = m_RainLinePoints[randomId].transform.localPosition;     //ゲームオブジェクトのパーツの場所に合わせて位置をあわせる
        GameObject raindrop = Instantiate(m_RainDrop);                                                       //雨
        raindrop.transform.parent = transform;
        raindrop.transform.localPosition = m_RainDropPoints[randomId].transform.localPosition;     //ゲームオブジェクトのパーツの場所に合わせて位置をあわせる

        // Waits frame by frame until the rain line instance is destroyed, using Unity's null
        // comparison for destroyed objects; the drop instance is not waited on. With the default
        // 1.5 s interval, each new rain line appears at least 1.5 s after the previous one is
        // gone.
        while (rainline != null)
        {
            yield return null;
        }
        isCompate = true;
    }
}
