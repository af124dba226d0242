/*
 * Runs one pen of kept animals. It owns a set of child AnimalManager objects, turns them on one at
 * a time, counts their care states and animates them only while the pen is on screen. Finished
 * goods are held as a counter mirrored by icon objects; collecting one adds it to the player's
 * items, may give experience, and sets one finished animal back to the NONE state. It also hands
 * out wander positions from a fixed list and marks each as taken so no two animals share a point.
 * Awake must run before Update or GetMovePoint, since it builds the animal list and the
 * taken-flags array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//飼育動物全体を管理するクラス
public class DomesticAnimalManager : MonoBehaviour
{
    /// <summary>
    /// The numeric value indexes m_AnimalMax, so CHICKEN maps to 5, BEE to 6, and COW and PIG to 5.
    /// </summary>
    public enum AnimalType
    {
        CHICKEN,
        BEE,
        COW,
        PIG
    }
    //各タイプに存在できる最大数
    public int[] m_AnimalMax = {5,6,5,5};
    //タイプ
    public AnimalType m_AnimalType;
    //飼育動物タイプ
    public int m_DomesticAnimalId;
    //各飼育タイプのID
    public int m_DomesticAnimalProperId;
    //プレハブ
    public GameObject m_DomesticAnimal;
    //子アニマル達
    public GameObject m_AnimalsObject;
    //受け取り成功エフェクト
    public GameObject m_GetItem;
    //現在表示可能な個数
    public int m_CurrentActiveAnimal;

    /// <summary>
    /// Number of finished items waiting; the first this many entries of m_CompletionItem are shown.
    /// </summary>
    private int m_CompletionItemCount;

    //飼育で手に入るアイテムリスト
    [EnumPropertyAttribute("ItemList")]
    public ItemListProperty m_GrowItem;
    //アイテムIcon
    public GameObject[] m_CompletionItem;
    //経験値もらうアニメーション
    public GameObject[] m_ExpStarList;
    //子アニマルたち
    AnimalManager [] m_Animals;
    /// <summary>
    /// Offset from the pen's local position to its ObjectManager center, set in Awake and added to
    /// the world position for the on-screen test.
    /// </summary>
    Vector2 m_CenterOffset;

    //設置位置のリスト
    [SerializeField]private Vector2[] points;
    //存在する位置かどうか
    private bool[] alreadyPoint;

    public void Awake()
    {
        // One taken-flag per point, all starting false.
        alreadyPoint = new bool[points.Length];
        // The true argument includes inactive children, so animals switched on later still get
        // updated.
        m_Animals = m_AnimalsObject.GetComponentsInChildren<AnimalManager>(true);
        // Holds the gap between the ObjectManager's center and this object's local position, used
        // as the screen test point.
        m_CenterOffset = (Vector2)(GetComponent<ObjectManager>().GetCenter()-transform.localPosition);
    }

    public bool HasCompletionItem{
        get{return m_CompletionItemCount > 0;}
    }

    public void Update()
    {
        //動物が画面内ならアニメーションを有効化
        //画像の中心で判定
        bool showAnimal = !GameCamera.OutOfScreen((Vector2)transform.position+m_CenterOffset, 9f);
        
        // Every active animal gets the same visibility flag; inactive ones are skipped.
        foreach(var animal in m_Animals){
            if(animal.gameObject.activeInHierarchy){
                animal.UpdateInternal(showAnimal);
            }
        }
    }

    /// <summary>
    /// True as soon as any active animal is in the NONE state.
    /// </summary>
    public bool CheckAnimalState()
    {
        foreach (Transform childTransform in m_AnimalsObject.transform)
        {
            var childAnimalManager = childTransform.GetComponent<AnimalManager>();
            if (childAnimalManager != null && childAnimalManager.gameObject.activeSelf)
            {
                if (childAnimalManager.m_State == AnimalManager.AnimalState.NONE)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when every active animal is out of NONE; with none active, both counts are 0 and it
    /// returns true. For example, 3 active with 2 not in NONE gives false.
    /// </summary>
    public bool ActiveAnimalAllGrowing()
    {
        int active = 0;     //アクティブな個数
        int stateCount = 0; //stateがNONE以外のアニマル状態
        foreach (Transform childTransform in m_AnimalsObject.transform)
        {
            var childAnimalManager = childTransform.GetComponent<AnimalManager>();
            if (childAnimalManager != null && childAnimalManager.gameObject.activeSelf)
            {
                active++;
            }
            if (childAnimalManager != null && childAnimalManager.gameObject.activeSelf && childAnimalManager.m_State != AnimalManager.AnimalState.NONE)
            {
                stateCount++;
            }
        }
        if (active == stateCount)
        {
            return true;
        }
        return false;
    }

    //現在のアクティブなアニマルの数を取得
    public int GetActiveAnimalCount()
    {
        int active = 0;     //アクティブな個数
        // Counts every active child, including ones without an AnimalManager.
        foreach (Transform childTransform in m_AnimalsObject.transform)
        {
            if (childTransform.gameObject.activeSelf)
            {
                active++;
            }
        }
        return active;
    }

    //全てのアニマルがアクティブかどうか
    public bool IsActiveAnimalFull(){
        // Exact match against the per-type maximum, so a count above it also reads as not full.
        return m_AnimalMax[(int)m_AnimalType] == GetActiveAnimalCount();
    }

    //非アクティブなアニマルの数を取得
    public int CheckCurrentNonActiveAnimal()
    {
        int disable = 0;
        foreach (Transform childTransform in m_AnimalsObject.transform)
        {
            if (!childTransform.gameObject.activeSelf)
            {
                disable++;
            }
        }
        return disable;
    }

    //アニマルをアクティブに
    public void ActivateAnimal()
    {
        // Activates only the first inactive child in hierarchy order, then starts it and plays its
        // effect.
        foreach (Transform childTransform in m_AnimalsObject.transform)
        {
            if (!childTransform.gameObject.activeSelf)
            {
                childTransform.gameObject.SetActive(true);
                var childAnimalManager = childTransform.GetComponent<AnimalManager>();
                if (childAnimalManager != null)
                {
                    childAnimalManager.SetStart();
                    childAnimalManager.CreateEffect();
                }
                break;
            }
        }
    }

    //飼育状態が全部Noneかどうか
    public bool AllAnimalStateChack()
    {
        // Counts active animals in NONE, so the result matches ActiveAnimalAllGrowing for children
        // that carry an AnimalManager.
        int noneOrNot = 0;
        foreach (Transform childTransform in m_AnimalsObject.transform)
        {
            if (childTransform.gameObject.activeSelf)
            {
                var childAnimalManager = childTransform.GetComponent<AnimalManager>();
                if (childAnimalManager != null)
                {
                    if (childAnimalManager.m_State == AnimalManager.AnimalState.NONE)
                    {
                        noneOrNot++;
                    }
                }
            }
        }
        if (noneOrNot == 0)
        {
            return true;
        }
        return false;
    }

    // 完成アイテム追加
    public void SetCompletionItem()
    {
        // Each call adds one waiting item and redraws the icons to match.
        m_CompletionItemCount++;
        SetCompletionItemIcon();
    }

    //完成したアイテムの表示
    public void SetCompletionItemIcon()
    {
        // Hides all icons, then shows the first m_CompletionItemCount of them, so the count must
        // not exceed the icon array length.
        for (int i = 0; i < m_CompletionItem.Length; i++)
        {
            m_CompletionItem[i].SetActive(false);
        }
        for (int i = 0; i < m_CompletionItemCount; i++)
        {
            m_CompletionItem[i].gameObject.SetActive(true);
        }
    }

    public void GetCompletionItem(){
        ItemListParam ItemListMst = GameController.sInstance.m_ItemList;
        bool added = PlayerController.AddItemCount((ItemList)m_GrowItem);
        // Everything below runs only when the player's item count was raised; otherwise the item
        // stays waiting.
        if (added == true)
        {
            //　偉業
            MissionController.I.AddCount(MissionType.ANIMAL, 1, gameObject.name);
            m_CompletionItemCount--;
            SetCompletionItemIcon();
            GameObject sucsessEffect = Instantiate(m_GetItem);
            sucsessEffect.transform.parent = UIController.sInstance.m_ShutterIcon;
            // The effect starts where the first icon appears: world to screen through the main
            // camera, then screen to world through the UI camera, with local z then set to 1.
            Vector3 pos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_CompletionItem[0].transform.position);
            sucsessEffect.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0));
            sucsessEffect.transform.localPosition = new Vector3(sucsessEffect.transform.localPosition.x, sucsessEffect.transform.localPosition.y, 1f);
            sucsessEffect.GetComponent<UIGetItemAnimation>().SetItemSprite((ItemList)m_GrowItem);

            //経験値もらうアニメーションを最初だけのに
            for (int j = 0; j < m_ExpStarList.Length; j++)
            {
                // Only the first inactive star is used, and only then is experience added; if
                // every star is already active, no experience is given for this item.
                if (!m_ExpStarList[j].activeSelf)
                {
                    m_ExpStarList[j].SetActive(true);
                    m_ExpStarList[j].GetComponent<ExperienceStar>().m_GrowItem = this.m_GrowItem;
                    // Experience comes from the item table row indexed by the grown item.
                    PlayerController.AddExperience(ItemListMst.Param[(int)m_GrowItem].ExperiencePoint);
                    break;
                }
            }
            //アイテム受け取ったら動物の状態を成長中にする


            foreach (Transform childTransform in m_AnimalsObject.transform)
            {
                var childAnimalManager = childTransform.GetComponent<AnimalManager>();
                if (childAnimalManager != null)
                {
                    // Resets the first FINISH animal to NONE with care time 0, one animal per
                    // collected item.
                    if (childAnimalManager.m_State == AnimalManager.AnimalState.FINISH)
                    {
                        childAnimalManager.m_State = AnimalManager.AnimalState.NONE;
                        childAnimalManager.m_CareTime = 0;
                        break;
                    }
                }
            }
            
            // The tutorial is told about the collected item only after a successful add.
            TutorialController.OnCompletionItem((ItemList)m_GrowItem);
        }
    }

    // 完成済みアイテムの数
    public int GetCompletionItemCount()
    {
        int i;
        int cnt = 0;
        for (i = 0; i < m_CompletionItem.Length; i++)
        {
            // Counts shown icons rather than reading m_CompletionItemCount.
            if (m_CompletionItem[i].gameObject.activeSelf)
            {
                cnt++;
            }
        }

        return cnt;
    }

    // 残り時間の取得用
    public int GetRemainingTime()
    {
        int remainintTimer = 0;
        foreach (Transform childTransform in m_AnimalsObject.transform)
        {
            var childAnimalManager = childTransform.GetComponent<AnimalManager>();
            if (childAnimalManager != null)
            {
                if (childAnimalManager.gameObject.activeSelf)
                {
                    // Each active animal overwrites the value, so the result is the last active
                    // child's time in hierarchy order, or 0 when none is active.
                    remainintTimer = childAnimalManager.GetRemainingTime();
                }
            }
        }

        return remainintTimer;
    }

    //吹き出しのオンオフ
    public void PopUpOpen()
    {
        foreach (Transform childTransform in m_AnimalsObject.transform)
        {
            var childAnimalManager = childTransform.GetComponent<AnimalManager>();
            if (childAnimalManager != null)
            {
                if (childAnimalManager.m_State == AnimalManager.AnimalState.NONE)
                {
                    // A close timer starts only for animals whose bubble was hidden, so several
                    // timers can run at once; each one hides every bubble after five seconds.
                    if (!childAnimalManager.m_PopUp.activeSelf)
                    {
                        StartCoroutine(PopUpClose());
                    }
                    childAnimalManager.m_PopUp.SetActive(true);
                }
            }
        }
    }

    //吹き出し消す処理
    public IEnumerator PopUpClose()
    {
        yield return new WaitForSeconds(5.0f);
        foreach (Transform childTransform in m_AnimalsObject.transform)
        {
            var childAnimalManager = childTransform.GetComponent<AnimalManager>();
            if (childAnimalManager != null)
            {
                // Hides the bubbles of all children, whatever their state.
                childAnimalManager.m_PopUp.SetActive(false);
            }
        }
    }

    //インスタンス生成時
    public void FirstStartSet(){
        foreach (Transform childTransform in m_AnimalsObject.transform) {
            var childAnimalManager = childTransform.GetComponent<AnimalManager>();
            if (childAnimalManager != null)
            {
                // Proper id 0 is activated and initialised, ids 1 and 2 are only activated, and
                // any other id is left as it is.
                if (childAnimalManager.m_ProperId == 0)
                {
                    childAnimalManager.gameObject.SetActive(true);
                    childAnimalManager.FirstStartSet();
                }
                else if (childAnimalManager.m_ProperId == 1 || childAnimalManager.m_ProperId == 2)
                {
                    childAnimalManager.gameObject.SetActive(true);
                }
            }
        }
    }

    public KeyValuePair<Vector3, int> GetMovePoint(int cur){
        int index;
        do{
            // Integer Random.Range excludes the upper bound; the loop retries until a free point
            // comes up, so at least one point must be free or it never ends.
            index = Random.Range(0, points.Length);
        }while(alreadyPoint[index]);


        // The current point is freed only after choosing, so the new index always differs from
        // cur; pass a negative cur when the animal holds no point yet.
        if(cur >= 0){
            alreadyPoint[cur] = false;
        }
        alreadyPoint[index] = true;

        // The index is returned so the caller can pass it back later as cur or to ResetMovePoint.
        return new KeyValuePair<Vector3, int>(points[index], index);
    }

    //알 부화 시 Animal 위치 리셋
    public void ResetMovePoint (int i) {
        alreadyPoint[i] = false;
    }
}
