/*
 * Runs a toy-block house decoration that characters enter. IsUsable picks a free entry point near
 * the character and reserves it as one bit in used. It then gives the character a RoutineParam of
 * turned waypoints, timings and stay counts, and Finish clears those bits again. When
 * simultaneousUse is off, any reserved bit makes the whole house busy; otherwise each entry point
 * is held on its own. OpenDoor, CloseDoor, ShowLight, HideRight and ResetDoor switch child objects
 * and start fade or flicker coroutines that read the same used state. A static list of live houses
 * lets GetRandomDecoHouse pick one that is fixed and has room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class ToyBlockHouse : DecopartsManager
{
    public enum ActionType
    {
        SIT,
        SITHALF,
        SLEEP,
        CIRCUS_SIT_HALF,
        CRAWL,
    }

    /// <summary>
    /// Per-visit data built by IsUsable from the serialized arrays at one entry index. useFlag is
    /// always 1 &lt;&lt; index.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;      // 入口
        public Vector3 thresholdPoint;  // 踏み場
        public Vector3 stayPoint;       // 待機座標
        public Vector3 middlePoint;     // 敷居
        public ActionType actionType;   // 行動時のタイプ
        public float thresholdPointReachTime; // 踏み場に行くモーションの再生時間
        public float stayPointReachTime;      // 待機場所に行くモーションの再生時間
        public float stayAnimTime;      // ループアニメーションの再生可能時間
        public int minStayCount;        // 最小重複値
        public int maxStayCount;        // 最大重複値
        public int index;               // 予約位置オフセット
        public int useFlag;             // 予約フラグ
    }

    /// <summary>
    /// The point arrays, m_ActionType and both reach-time arrays are read at the same index i in
    /// IsUsable, so each needs at least m_EntryPoint.Length elements.
    /// </summary>
    [SerializeField] protected Vector3[] m_EntryPoint;
    [SerializeField] protected Vector3[] m_ThresholdPoint;
    [SerializeField] protected Vector3[] m_MiddlePoint;
    [SerializeField] protected Vector3[] m_StayPoint;
    [SerializeField] protected GameObject m_CloseDoorObject;
    [SerializeField] protected GameObject[] m_OpenDoorObject;
    [SerializeField] protected ActionType[] m_ActionType;
    [SerializeField] public float reverseOffset;
    // 新規移動モーション対応
    [SerializeField] public float[] m_ThresholdPointReachTime;
    [SerializeField] public float[] m_StayPointReachTime;

    // 特定のプレイ中はループモーションを行う
    [SerializeField] public float m_StayAnimTime = 0.8f;

    // 重複待機回数
    [SerializeField] public int m_MinStayCount = 3;
    [SerializeField] public int m_MaxStayCount = 5;

    // 休憩モーション状態
    [SerializeField] public CharacterState changeState = CharacterState.Decoparts_ToyBlockHouse;

    // ロック要求カウンター
    private int m_LockRequestCount;

    // 開扉要求カウンター
    private int m_OpenDoorRequestCount;

    // 同時使用可能
    [SerializeField]
    private bool simultaneousUse;

    // 光らせる
    [SerializeField]
    private GameObject m_LightList;
    // 仕掛け用光らせるやつ
    [SerializeField]
    private exSprite[] m_IlluminateLightLists;
    [SerializeField]
    private exSprite[] m_IlluminateDoorLists;
    [SerializeField]
    private float illuminateFadeTime = 2f;
    [SerializeField]
    private Animation[] m_IlluminateAnimationLists;

    /// <summary>
    /// Shared by every instance: Awake adds each house and OnDestroy removes it.
    /// </summary>
    private static List<ToyBlockHouse> decoHouses = new List<ToyBlockHouse>();

    /// <summary>
    /// Time.time of the last successful CanExitRoom call. It starts at 0, so the first call
    /// succeeds once more than m_ExitRoomInterval seconds of play have passed.
    /// </summary>
    private float m_LastExitTime = 0;
    [SerializeField]
    public float m_ExitRoomInterval = 1.0f;

    // 利用中入口フラグ
    // 一つも利用していない場合は 0
    private int used;

    // 光るアニメーションのために必要なフラグ
    private bool illuminateLightFirst = false;


    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoint);
    }

    public override bool IsBusy()
    {
        return used != 0;
    }
    public override bool IsAllBusy()
    {
        // Without simultaneousUse, one reserved entry fills the house; with it, every entry bit
        // must be set. Example: 3 entry points give the mask (1 << 3) - 1 = 7, binary 111.
        return !simultaneousUse && used != 0 || simultaneousUse && used == (1 << m_EntryPoint.Length) - 1;
    }

    public override bool IsPlayingAnimation()
    {
        // This equals IsAllBusy in both modes, since without simultaneousUse IsAllBusy reduces to
        // used != 0.
        return simultaneousUse ? IsAllBusy() : IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // In shared mode only the asked entry's bit counts; otherwise any reserved entry makes
        // every entry busy.
        if (simultaneousUse)
        {
            return ((1 << entryPointIndex) & used) != 0;
        }
        return used != 0;
    }

    // 離脱
    public void Finish(int pIndex)
    {
        // pIndex is a bit mask, not an entry number: passing 4 frees entry 2, while passing 2
        // would free entry 1.
        used &= ~pIndex;
        // Once the last user has left, the fixture sprites fade out (IsBusy() is false here). The
        // one-shot flag is also reset so the next busy period can light them again.
        if (!IsBusy() && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
        {
            StartCoroutine(_IlluminateLightsUp(IsBusy(), illuminateFadeTime));
            if (illuminateLightFirst)
            {
                illuminateLightFirst = false;
            }
        }
        if (!IsBusy() && m_IlluminateDoorLists != null && m_IlluminateDoorLists.Length > 0)
        {
            StartCoroutine(_IlluminateDoorLightsUp(IsBusy(), illuminateFadeTime));
        }
    }

    // 初期化
    protected override void Awake()
    {
        base.Awake();
        decoHouses.Add(this);
        used = 0;
    }

    private void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    public static ToyBlockHouse GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
        {
            return null;
        }

        // Keeps houses that still exist, whose objManager reports IsFixed, and that have a free
        // slot according to IsAllBusy.
        ToyBlockHouse[] houses =
        decoHouses.Where((ToyBlockHouse house) => (null != house && null != house.objManager) ?
                            ((house.objManager.IsFixed()) ? (!house.IsAllBusy()) : false)
                            : false)
                            .ToArray();
        
        if (houses.Length <= 0)
        {
            return null;
        }
        // The int overload of Range excludes its upper bound, so every index from 0 to Length - 1
        // can be chosen.
        return houses[UnityEngine.Random.Range(0, houses.Length)];
    }

    // チェック＆情報生成
    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }


        // Character position relative to the house, in the same local space as the turned entry
        // points it is compared with.
        Vector3 cp = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoint.Length; ++i)
        {
            Vector3 entry = RevisionTurn(m_EntryPoint[i]);
            int bit = 1 << i;
            if ((bit & used) != 0)
            {
                continue;	// 使用中
            }

            // ENTRY_DISTANCE_LIMIT_SQR is a squared distance, matched against sqrMagnitude so no
            // square root is taken.
            if ((entry - cp).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;	// 遠い
            }

            // 予約
            used |= bit;

            // The bit is set before the param is built and returned, so a second IsUsable in the
            // same frame skips this entry. The slot stays reserved until Finish clears that bit.
            RoutineParam param = new RoutineParam();
            param.entryPoint = RevisionTurn(m_EntryPoint[i]);
            param.thresholdPoint = RevisionTurn(m_ThresholdPoint[i]);
            param.stayPoint = RevisionTurn(m_StayPoint[i]);
            param.middlePoint = RevisionTurn(m_MiddlePoint[i]);
            param.actionType = m_ActionType[i];
            param.stayAnimTime = m_StayAnimTime;
            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;

            param.index = i;
            param.useFlag = bit;
            param.thresholdPointReachTime = m_ThresholdPointReachTime[i];
            param.stayPointReachTime = m_StayPointReachTime[i];

            // CHANGE_STATE
            return CreateParam(changeState, param);
        }
        // Null when every free entry is beyond the distance limit.
        return null;
    }

    public override void TapAction()
    {
        base.TapAction();

        // Each idle Animation starts once per tap and one already playing is left alone. The bell
        // check runs once for each animation started.
        if (m_IlluminateAnimationLists != null && m_IlluminateAnimationLists.Length > 0)
        {
            for (int i = 0; i < m_IlluminateAnimationLists.Length; i++)
            {
                if (!m_IlluminateAnimationLists[i].isPlaying)
                {
                    if (IsTurned())
                    {
                        // 回転ありの時はモーション名変更
                        string animName = m_IlluminateAnimationLists[i].clip.name + "__turn";
                        m_IlluminateAnimationLists[i].Play(animName);
                        _TapSeAction();
                    }
                    else
                    {
                        m_IlluminateAnimationLists[i].Play();
                        _TapSeAction();
                    }
                }
            }
        }
    }

    [SerializeField]
    private SoundManager.SE m_BellSE;

    /// <summary>
    /// Acts only when a bell effect is set and the GameObject has one exact fixed name; every other
    /// house stays silent.
    /// </summary>
    private void _TapSeAction()
    {
        // クリスマス限定スノードームのみベル
        if ( m_BellSE != SoundManager.SE.NONE && gameObject.name.ToString () == "XMAS2015CHURCH" )
        {
            // 連続でタップされるとならないので止めて鳴らす
            EL_Singleton<SoundManager>.GetInstance().StopSE(m_BellSE);
            EL_Singleton<SoundManager>.GetInstance().Play(m_BellSE, -1);
        }
    }

    // ロック要求
    public void RequestLockAnimation(bool isLock)
    {
        // Requests nest: two true calls need two false calls before IsLockingAnimation turns false
        // and PlayAnimation or PlayTapAnimation can play again.
        if (isLock)
        {
            m_LockRequestCount++;
        }
        else
        {
            m_LockRequestCount--;
        }
    }

    public void OpenDoor()
    {
        // The door swap and the counting happen only when a closed-door object and open-door
        // objects are set; the lights are hidden either way.
        if (m_CloseDoorObject != null && m_OpenDoorObject.Length > 0)
        {
            m_CloseDoorObject.SetActive(false);
            _TentDoorEvent(true);
            m_OpenDoorRequestCount++;
        }
        HideRight();
    }

    public void CloseDoor()
    {
        // The closed door returns only when the count drops back to 0: two opens then one close
        // leave it at 1 and the door open.
        m_OpenDoorRequestCount--;
        if (m_OpenDoorRequestCount == 0 && m_CloseDoorObject != null && m_OpenDoorObject.Length > 0)
        {
            m_CloseDoorObject.SetActive(true);
            _TentDoorEvent(false);
        }
        ShowLight();
    }

    public void ResetDoor()
    {
        // Forces the door closed and the counter to 0, whatever open requests are pending.
        if (m_CloseDoorObject != null && m_OpenDoorObject.Length > 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorRequestCount = 0;
            _TentDoorEvent(false);
        }

        if (m_LightList != null)
        {
            var coroutine = _ShowLight();
            StopCoroutine(coroutine);
            HideRight();
        }
        // Clearing this lets the next ShowLight in a busy period fade the fixtures up again.
        illuminateLightFirst = false;
        if (m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
        {
            StartCoroutine(_IlluminateLightsUp(false, illuminateFadeTime));
        }
        if (m_IlluminateDoorLists != null && m_IlluminateDoorLists.Length > 0)
        {
            StartCoroutine(_IlluminateDoorLightsUp(false, illuminateFadeTime));
        }
    }

    public void ShowLight()
    {
        // _ShowLight flickers only while IsBusy() is true, so on an empty house it just switches
        // the light children off.
        if (m_LightList != null)
        {
            StartCoroutine(_ShowLight());
        }
        // The fade-up starts once per busy period; illuminateLightFirst blocks repeats until
        // Finish or ResetDoor clears it.
        if (IsBusy() && !illuminateLightFirst)
        {
            illuminateLightFirst = true;
            if (m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
            {
                StartCoroutine(_IlluminateLightsUp(IsBusy(), illuminateFadeTime));
            }
        }
        // On every call, door sprites fade in when the house is busy and are hidden when it is
        // not.
        if (m_IlluminateDoorLists != null && m_IlluminateDoorLists.Length > 0)
        {
            StartCoroutine(_IlluminateDoorLightsUp(IsBusy(), illuminateFadeTime));
        }
    }

    public void HideRight()
    {
        if (m_LightList != null)
        {
            // Turns every light child off at once.
            for (var i = 0; i < m_LightList.transform.childCount; i++)
            {
                m_LightList.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        // Fixture sprites stay on while a user is still inside.
        if (!IsBusy() && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
        {
            StartCoroutine(_IlluminateLightsUp(false, illuminateFadeTime));
        }
        if (m_IlluminateDoorLists != null && m_IlluminateDoorLists.Length > 0)
        {
            StartCoroutine(_IlluminateDoorLightsUp(false, illuminateFadeTime));
        }
    }

    // 仕掛け用光らせるやつ
    IEnumerator _IlluminateLightsUp(bool lightUp, float time)
    {
        // Runs for time seconds of frames. When lightUp is true, alpha goes from 0 toward 1 by _t
        // / t: with time 2 it is 0.5 after about 1 second. When lightUp is false, each frame
        // writes transparent and disables. With time 0 the loop never runs and nothing changes.
        var t = time;
        var _t = 0f;
        while (_t < t)
        {
            for (var i = 0; i < m_IlluminateLightLists.Length; i++)
            {
                if (lightUp)
                {
                    m_IlluminateLightLists[i].color = Color.Lerp(new Color(1, 1, 1, 0f), Color.white, _t / t);
                    m_IlluminateLightLists[i].enabled = lightUp;
                }
                else
                {
                    m_IlluminateLightLists[i].color = new Color(1, 1, 1, 0f);
                    m_IlluminateLightLists[i].enabled = lightUp;
                }
            }
            yield return null;
            _t += Time.deltaTime;
        }
        yield return null;
    }

    IEnumerator _IlluminateDoorLightsUp(bool lightUp, float time)
    {
        // Same fade as _IlluminateLightsUp, applied to the door sprites.
        var t = time;
        var _t = 0f;
        while (_t < t)
        {
            for (var i = 0; i < m_IlluminateDoorLists.Length; i++)
            {
                if (lightUp)
                {
                    m_IlluminateDoorLists[i].color = Color.Lerp(new Color(1, 1, 1, 0f), Color.white, _t / t);
                    m_IlluminateDoorLists[i].enabled = lightUp;
                }
                else
                {
                    m_IlluminateDoorLists[i].color = new Color(1, 1, 1, 0f);
                    m_IlluminateDoorLists[i].enabled = lightUp;
                }
            }
            yield return null;
            _t += Time.deltaTime;
        }
        yield return null;
    }

    IEnumerator _ShowLight()
    {
        // The wait between flicker steps is drawn once per coroutine, between 1 and 5 seconds.
        var t = UnityEngine.Random.Range(1f, 5f);
        while (IsBusy())
        {
            // Inside the loop IsBusy() is true, so visible is true only when the roll of 0 to 99
            // is above 50, which is 49 of the 100 values.
            var visible = !IsBusy() || UnityEngine.Random.Range(0, 100) <= 50 ? false : true;
            // 開いてなければ光らせない
            for (var i = 0; i < m_LightList.transform.childCount; i++)
            {
                if (m_OpenDoorRequestCount == 0)
                {
                    m_LightList.transform.GetChild(i).gameObject.SetActive(visible);
                }
            }
            yield return new WaitForSeconds(t);
        }
        // After the house empties, the lights go off one child per frame.
        for (var i = 0; i < m_LightList.transform.childCount; i++)
        {
            m_LightList.transform.GetChild(i).gameObject.SetActive(false);
            yield return null;
        }
        yield return null;
    }

    private void _TentDoorEvent(bool visible)
    {
        for (int i = 0; i < m_OpenDoorObject.Length; ++i)
        {
            m_OpenDoorObject[i].SetActive(visible);
        }
    }

    public bool CanExitRoom()
    {
        // A successful call also records the time, which limits exits. With interval 1.0 and an
        // exit at 10.0, a call at 10.5 returns false and one at 11.1 returns true.
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

    // デコパーツ用
    public void PlayTapAnimation()
    {
        // A locked or already animating house ignores the tap.
        if (IsAnimating() || IsLockingAnimation())
        {
            return;
        }
        // タップモーション前提となるためClipがあるか調べる
        if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
        {
            // DecopartsTapのClipがあったので再生
            GetComponent<Animation>().Play("DecopartsTap");
        }
        // 他のタップモーションにも対応
        if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
        {
            // DecopartsTap2のClipがあったので再生
            GetComponent<Animation>().Play("DecopartsTap2");
        }
    }

    public virtual void PlayAnimation()
    {
        if (IsAnimating() || IsLockingAnimation())
        {
            return;
        }

        // Range excludes its maximum here: with 4 clips it returns 0, 1 or 2, so DecoHouse0 to
        // DecoHouse2 are requested.
        int animId = UnityEngine.Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);
        GetComponent<Animation>().Play("DecoHouse" + animId);
    }

    public virtual void ToggleLightUp()
    {

    }

    public bool IsAnimating()
    {
        // Looks up the Animation component on each call; this method and the play methods need one
        // on the same GameObject.
        return GetComponent<Animation>().isPlaying;
    }

    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }

    [SerializeField] private bool m_IsRascal;
    public bool IsRascal { get { return m_IsRascal; } }
}
