/*
 * Runs a bench where characters sit and eat, and drives the food props they eat. Seat occupancy is
 * a bitmask. IsUsable claims the first free entry within range and returns the seat's point,
 * timings and eat type under Decoparts_EatOnBench; Finish clears the bit. The prop methods take a
 * seat index. PlayAnime and PlayBBQAnime pick dango clips by CharaAnime and turn state, and
 * schedule a coroutine that hides one dango a moment later. AppearDango resets a seat's props, and
 * PlaySuikaAnime shows one child of the watermelon object and tweens it up or down.
 */
using UnityEngine;
using System.Collections;

public class EatOnBench : DecopartsManager {
    //入口位置
    [SerializeField]
    private Vector3[] entryPoints;
    //座席位置
    [SerializeField]
    private Vector3[] sitPoints;
    //団子を食べるかすいかを食べるか
    public enum EatType {
        DANGO,
        SUIKA,
        BBQ,
        NONE
    };
    /// <summary>
    /// Decides which prop set AppearDango resets, and is copied into every RoutineParam.
    /// </summary>
    [SerializeField]
    private EatType m_eatType;

    //使用中の座席（ビットフィールド）
    private int sits;
    //----
    //見た目変更用
    [System.Serializable]
    public class DangoObject {
        public GameObject dangoSample;
        public Animation dangoAnime;
        public GameObject[] Dangos;
    }
    /// <summary>
    /// Indexed by seat index, the same index IsUsable hands out.
    /// </summary>
    [SerializeField]
    private DangoObject[] m_DangoObjects;

    [System.Serializable]
    public class SuikaObject {
        public Vector3 suikaPoint;
        public GameObject suikaObject;
        public Animation suikaAnime;
    }
    /// <summary>
    /// Indexed by seat index; each element's object is shown, moved and hidden by the watermelon
    /// methods.
    /// </summary>
    [SerializeField]
    private SuikaObject[] m_SuikaObject;
    [SerializeField]
    private Vector3 suikaOffset;
    [SerializeField]
    private float suikaEatTime;
    [SerializeField]
    private float suikaEatSpeed;

    //----

    //使用するかしないかの割合
    [SerializeField]
    private int m_EatModePercent = 50;
    //座っている時の時間
    [SerializeField]
    private float sitTime = 0.8f;
    [SerializeField]
    private float sitStartTimiing = 0.7f;

    [SerializeField]
    private float minSittingTime = 10.0f;
    [SerializeField]
    private float maxSittingTime = 20.0f;

    //---- 入口情報を得る
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    //-----------------
    //  判定
    //-----------------
    //---- 空きチェック -----
    // 誰か一人が使用していると true
    // 誰も使用していないと false
    public override bool IsBusy() {
        return 0 != sits;
    }

    // 全員埋まっていたら true
    // 一人でも空いていたら false が返る
    public override bool IsAllBusy() {
        // Counts sitPoints, not entryPoints: with two sit points allBit is 3, binary 11.
        int allBit = (1 << sitPoints.Length) - 1;
        return (sits & allBit) == allBit;
    }

    // インデックスで指定した入口が使用されていたら true
    // 空いていたら false
    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        return ((sits & (1 << entryPointIndex)) != 0);
    }


    //---- アニメ関連
    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }


    //------- 
    // 初期化
    //-------
    protected override void Awake() {
        base.Awake();
        sits = 0;
    }

    //---- 終了
    public void Finish(int useMask) {
        sits &= ~(useMask);
    }

    //---- 使用できそう？ 
    //---- できそうなら使用情報負債をつくろう
    protected override DecopartsManager.Param IsUsable(Character chara) {
        Vector3 localPosition = chara.transform.localPosition - this.transform.localPosition;
        for (int i = 0; i < entryPoints.Length; i++) {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            // Seat i owns bit i, so entry 0 is mask 1 and entry 2 is mask 4.
            int useMask = 1 << i;

            //誰か座っているか？
            if ((sits & useMask) != 0) {
                continue;
            }

            //距離が離れていないか
            if ((entryPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            RoutineParam exparam = new RoutineParam();
            exparam.entryPoint = entryPoint;
            exparam.sitStartTiming = sitStartTimiing;
            exparam.sitTime = sitTime;
            // sitPoints is indexed by the entry index, so it needs at least as many elements as
            // entryPoints.
            exparam.sitPoint = RevisionTurn(sitPoints[i]);
            exparam.useMask = useMask;
            exparam.minSittingTime = minSittingTime;
            exparam.maxSittingTime = maxSittingTime;
            exparam.index = i;
            exparam.isEatMode = true;
            exparam.eatType = m_eatType;

            // The seat is claimed before returning, so another character cannot take it until
            // Finish clears the same mask.
            sits |= exparam.useMask;
            return CreateParam(CharacterState.Decoparts_EatOnBench, exparam);

        }

        //使用できる感じではない
        return null;
    }

    //----- 見た目関連 -----
    private bool _CanAnimation() {
        // True only when dango objects are configured. PlayAnime and PlayBBQAnime return early
        // otherwise, but AppearDango and VanishDangoAll do not check.
        return (m_DangoObjects != null && m_DangoObjects.Length > 0);
    }

    //----
    //団子アニメーションをする関数をスクリプトから呼ぶものにしたので専用のを作る
    public void PlayAnime(int index , int dangoIndex ,CharaAnime anime) {
        if (!_CanAnimation()) {
            return;
        }

        // Hides the static sample and shows the animated copy before any clip plays, so only one
        // version is visible.
        m_DangoObjects[index].dangoSample.gameObject.SetActive(false);
        m_DangoObjects[index].dangoAnime.gameObject.SetActive(true);

        CharaAnime key = anime;
        switch (key) {
            case CharaAnime.EatBegin:
                // When the object has turned, the "_r" variant of each clip is played.
                if (objManager.HasTurned) {
                    m_DangoObjects[index].dangoAnime.Play("DangoBegin_r");
                }
                else {
                    m_DangoObjects[index].dangoAnime.Play("DangoBegin");
                }
            // EatBegin and EatMiddle hide dango dangoIndex 0.25 seconds after the clip starts;
            // EatEnd and EatWait hide nothing.
            StartCoroutine(_VanishDango(index, dangoIndex, 0.25f));
            break;
            case CharaAnime.EatMiddle:
                if (objManager.HasTurned) {
                    m_DangoObjects[index].dangoAnime.Play("DangoMiddle_r");
                }
                else {
                    m_DangoObjects[index].dangoAnime.Play("DangoMiddle");
                }
            StartCoroutine(_VanishDango(index, dangoIndex, 0.25f));
            break;
            case CharaAnime.EatEnd:
                if (objManager.HasTurned) {
                    m_DangoObjects[index].dangoAnime.Play("DangoEnd_r");
                }
                else {
                    m_DangoObjects[index].dangoAnime.Play("DangoEnd");
                }
            break;
            case CharaAnime.EatWait:
                if (objManager.HasTurned) {
                    m_DangoObjects[index].dangoAnime.Play("DangoWait_r");
                }
                else {
                    m_DangoObjects[index].dangoAnime.Play("DangoWait");
                }
            break;
        }
    }

    

    /// <summary>
    /// Works like PlayAnime, but seat 0 and the other seats face opposite ways. Seat 0 plays "_r"
    /// clips when turned, while every other seat plays "_r" clips when not turned.
    /// </summary>
    public void PlayBBQAnime(int index, int dangoIndex, CharaAnime anime) {
        if (!_CanAnimation()) {
            return;
        }

        m_DangoObjects[index].dangoSample.gameObject.SetActive(false);
        m_DangoObjects[index].dangoAnime.gameObject.SetActive(true);

        CharaAnime key = anime;
        switch (key) {
            case CharaAnime.EatBegin:
                if (objManager.HasTurned) {
                    if (index == 0) {
                        m_DangoObjects[index].dangoAnime.Play("DangoBegin_r");
                    }
                    else {
                        m_DangoObjects[index].dangoAnime.Play("DangoBegin");
                    }
                }
                else {
                    if (index == 0) {
                        m_DangoObjects[index].dangoAnime.Play("DangoBegin");
                    }
                    else {
                        m_DangoObjects[index].dangoAnime.Play("DangoBegin_r");
                    }
                }
                StartCoroutine(_VanishDango(index, dangoIndex, 0.25f));
                break;
            case CharaAnime.EatMiddle:
                if (objManager.HasTurned) {
                    if (index == 0) {
                        m_DangoObjects[index].dangoAnime.Play("DangoMiddle_r");
                    }
                    else {
                        m_DangoObjects[index].dangoAnime.Play("DangoMiddle");
                    }
                }
                else {
                    if (index == 0) {
                        m_DangoObjects[index].dangoAnime.Play("DangoMiddle");
                    }
                    else {
                        m_DangoObjects[index].dangoAnime.Play("DangoMiddle_r");
                    }
                }
                StartCoroutine(_VanishDango(index, dangoIndex, 0.25f));
                break;
            case CharaAnime.EatEnd:
                if (objManager.HasTurned) {
                    if (index == 0) {
                        m_DangoObjects[index].dangoAnime.Play("DangoEnd_r");
                    }
                    else {
                        m_DangoObjects[index].dangoAnime.Play("DangoEnd");
                    }
                }
                else {
                    if (index == 0) {
                        m_DangoObjects[index].dangoAnime.Play("DangoEnd");
                    }
                    else {
                        m_DangoObjects[index].dangoAnime.Play("DangoEnd_r");
                    }
                }
                break;
            case CharaAnime.EatWait:
                if (objManager.HasTurned) {
                    if (index == 0) {
                        m_DangoObjects[index].dangoAnime.Play("DangoWait_r");
                    }
                    else {
                        m_DangoObjects[index].dangoAnime.Play("DangoWait");
                    }
                }
                else {
                    if (index == 0) {
                        m_DangoObjects[index].dangoAnime.Play("DangoWait");
                    }
                    else {
                        m_DangoObjects[index].dangoAnime.Play("DangoWait_r");
                    }
                }
                break;
        }
    }

    public void AppearDango(int index) {
        if ((m_eatType == EatType.DANGO) || (m_eatType == EatType.BBQ)) {
            // Cancels pending _VanishDango coroutines so a dango shown again here is not hidden
            // afterwards. This stops every coroutine on this component, including those started
            // for other seats.
            StopAllCoroutines();

            var animation = m_DangoObjects[index].dangoAnime;

            // Stops the clip, brings the sample back in place of the animated copy and reactivates
            // every dango on that seat.
            animation.Stop();

            m_DangoObjects[index].dangoSample.gameObject.SetActive(true);
            m_DangoObjects[index].dangoAnime.gameObject.SetActive(false);

            foreach (GameObject dango in m_DangoObjects[index].Dangos) {
                dango.SetActive(true);
            }
        }
        else if (m_eatType == EatType.SUIKA) {
            // For watermelon, resetting means hiding the object and all its children;
            // PlaySuikaAnime shows them again. EatType.NONE does nothing here.
            m_SuikaObject[index].suikaObject.SetActive(false);
            for (int i = 0; i < m_SuikaObject[index].suikaObject.transform.childCount; i++) {
                Transform trans = m_SuikaObject[index].suikaObject.transform.GetChild(i);
                trans.gameObject.SetActive(false);
            }
        }
    }

    public void VanishDangoAll(int index) {
        m_DangoObjects[index].dangoAnime.gameObject.SetActive(false);
        m_DangoObjects[index].dangoSample.gameObject.SetActive(false);
    }

    public void SuikaSetPosition(int index) {
        // Returns the watermelon to its rest point for the seat, corrected for turning.
        Vector3 fromPos = RevisionTurn(m_SuikaObject[index].suikaPoint);

        m_SuikaObject[index].suikaObject.transform.localPosition = fromPos;
    }

    public void PlaySuikaAnime(int index, int startIndex, CharaAnime anime) {
        string animationName = m_SuikaObject[index].suikaObject.name.ToString();

        // 回転させていたら
        if (objManager.HasTurned == true) {
            animationName += "Middle_r";
        }
        else {
            animationName += "Middle";
        }

        // EatBegin snaps the watermelon to its rest point first, so each eating cycle starts from
        // the same height.
        if (anime == CharaAnime.EatBegin) {
            SuikaSetPosition(index);
        }

        m_SuikaObject[index].suikaObject.SetActive(true);

        // Only the child at startIndex stays active; an index outside the child count leaves every
        // child hidden.
        for (int i = 0; i < m_SuikaObject[index].suikaObject.transform.childCount; i++) {
            Transform trans = m_SuikaObject[index].suikaObject.transform.GetChild(i);
            GameObject suika = trans.gameObject;

            if (i == startIndex) {
                suika.SetActive(true);
            }
            else {
                suika.SetActive(false);
            }
        }

        if (anime != CharaAnime.EatEnd) {


            Vector3 max = m_SuikaObject[index].suikaObject.transform.position;
            GameObject obj = m_SuikaObject[index].suikaObject;

            // EatBegin and EatMiddle raise the watermelon by suikaOffset.y, and any other non-end
            // animation lowers it. For example, from y 1.0 with offset 0.2 the target is 1.2 or
            // 0.8.
            float y = (anime == CharaAnime.EatMiddle || anime == CharaAnime.EatBegin) ? (max.y + suikaOffset.y) : (max.y - suikaOffset.y);

            // Every animation except EatBegin tweens at double suikaEatSpeed.
            iTween.MoveTo(
                obj,
                iTween.Hash(
                    "y", y,
                    "time", suikaEatTime,
                    "speed", anime != CharaAnime.EatBegin ? suikaEatSpeed * 2.0f : suikaEatSpeed
                ));
        }
        else {
            // EatEnd does not tween; it puts the watermelon straight back at its rest point.
            SuikaSetPosition(index);
        }
    }

    public void VanishSuikaAll(int index) {
        m_SuikaObject[index].suikaObject.SetActive(false);
    }

    /// <summary>
    /// Waits sec seconds, then hides one dango; AppearDango cancels it if called first.
    /// </summary>
    private IEnumerator _VanishDango(int index, int dangoIndex, float sec) {
        yield return new WaitForSeconds(sec);
        m_DangoObjects[index].Dangos[dangoIndex].SetActive(false);
    }

    /// <summary>
    /// Carries one seat's inspector settings to the character that claimed it.
    /// </summary>
    public class RoutineParam {
        public int useMask = 0;
        public int index = 0;
        public Vector3 entryPoint = new Vector3();
        public Vector3 sitPoint = new Vector3();
        public float sitTime = 0;
        public float sitStartTiming = 0;
        public bool isEatMode = false;
        public float minSittingTime = 0.0f;
        public float maxSittingTime = 0.0f;
        public EatType eatType = EatType.DANGO;
    }

}
