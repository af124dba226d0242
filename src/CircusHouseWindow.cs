/*
 * Runs a decorative house that characters can enter, plus its door, window, light and particle
 * effects. IsUsable reserves a free entry point by setting a bit in a shared mask and returns
 * route data for it. Finish clears that bit again. The open and close calls keep counters so the
 * closed door or window comes back only when the last opener closes it. Coroutines flicker the
 * room lights while anyone is inside and fade the illuminated sprites in or out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CircusHouseWindow : DecopartsManager
{
    [SerializeField]
    HouseType m_HouseType = HouseType.CIRCUS;
    [SerializeField]
    GameObject m_CloseDoorObject;
    [SerializeField]
    GameObject[] m_OpenDoorObject;
    [SerializeField]
    GameObject m_CloseWindowObject;
    [SerializeField]
    GameObject[] m_OpenWindowObject;
    [SerializeField]
    GameObject m_LightList;
    [SerializeField]
    GameObject m_WindowLight;
    [SerializeField]
    List<ParticleEmitter> m_ConfettiParticles;
    [SerializeField]
    List<Vector3> m_ConfettiParticlePosition;
    [SerializeField]
    List<ParticleEmitter> m_CardList;
    [SerializeField]
    List<ParticleEmitter> m_HeartList;

    /// <summary>
    /// Sprites faded in by _IlluminateLightsUp while the house is occupied and hidden again when it
    /// empties.
    /// </summary>
    [SerializeField]
    exSprite[] m_IlluminateLightLists;
    [SerializeField]
    float illuminateFadeTime = 1.4f; // Fadeにかかる時間
    /// <summary>
    /// Set by ShowLight so the fade-in starts only once per occupancy. Finish and ResetDoor clear
    /// it.
    /// </summary>
    bool illuminateLightFirst = false;

    [SerializeField]
    ActionType[] m_ActionType;

    /// <summary>
    /// The point arrays and the two reach-time arrays below are parallel to m_EntryPoint and to
    /// m_ActionType. IsUsable reads each of them at the same entry index, so each must be at least
    /// as long as m_EntryPoint.
    /// </summary>
    [SerializeField]
    Vector3[] m_EntryPoint;
    [SerializeField]
    Vector3[] m_ThresholdPoint;
    [SerializeField]
    Vector3[] m_MiddlePoint;
    [SerializeField]
    Vector3 m_TrumpPointOffset;
    [SerializeField]
    Vector3[] m_StayPoint;
    [SerializeField]
    Vector3[] m_SleepPoint;
    [SerializeField]
    float[] m_ThresholdPointReachTime;
    [SerializeField]
    float[] m_StayPointReachTime;
    [SerializeField]
    bool m_SimultaneousUse; // Physicsレイヤー衝突での、窓、ベッド（椅子）の同時使用を許可するか
    public float ReverseOffset;
    public Vector3 ReverseOffsetPoint;

    [SerializeField]
    bool enableRouteEdit;
    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_CircusHouseWindow;

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public Vector3 middlePoint;
        public Vector3 sleepPoint;
        public ActionType actionType;
        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public int index;
        public int useFlag;
    }

    // タイプ変更
    public enum HouseType
    {
        CIRCUS = 0,
        ALICE = 1,
    }

    public enum ActionType
    {
        SIT = 0,
        SLEEP = 1,
        WINDOWJUMP = 2,
        TOWERJUMP = 3,
    }

    public float StayAnimTime = 0.8f;
    public float ExitRoomInterval = 1.0f;
    public float WindowJumpHeight = 2.0f;

    public int MinStayCount = 3;
    public int MaxStayCount = 5;
    int m_LockRequestCount = 0;
    int m_OpenDoorRequestCount = 0;
    int m_OpenWindowRequestCount = 0;
    float m_LastExitTime = 0.0f;

    /// <summary>
    /// Bit mask of reserved entry points, where bit i is entry i. For example, 5 means entries 0
    /// and 2 are taken.
    /// </summary>
    int used;

    // 入口位置を反転
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoint);
    }

    // 予約者がいるかチェック
    public override bool IsBusy()
    {
        return used != 0;
    }

    // 予約者がいるかチェックし、席が全部埋まっている状態か返す
    public override bool IsAllBusy()
    {
        // Without simultaneous use, one reservation fills the house. With it, every entry bit must
        // be set: for 3 entry points the house is full only when used == (1 << 3) - 1 == 7.
        return (!m_SimultaneousUse && used != 0) || (m_SimultaneousUse && used == ((1 << m_EntryPoint.Length) - 1));
    }

    // 再生中フラグ
    public override bool IsPlayingAnimation()
    {
        // Physicsレイヤーでの窓同時起動を可能にする場合
        if (m_SimultaneousUse)
        {
            return IsAllBusy();
        }
        else
        {
            return IsBusy();
        }
    }

    // 指定入口で予約者がいるかチェック
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // In simultaneous mode only this entry's bit matters. Otherwise any reservation makes
        // every entry busy.
        if (m_SimultaneousUse)
        {
            return (1 << entryPointIndex & used) != 0;
        }
        else
        {
            return used != 0;
        }
    }

    // 終了
    public void Finish(int pIndex)
    {
        // pIndex is treated as a bit mask, so the caller passes RoutineParam.useFlag rather than
        // the entry index. Passing the index 2 would clear bit 1 instead of entry 2's bit 4.
        used &= ~pIndex;

        // Once nobody is left, IsBusy() is false, so the coroutine hides the illuminated sprites
        // rather than lighting them.
        if (!IsBusy() && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
        {
            StartCoroutine(_IlluminateLightsUp(IsBusy(), illuminateFadeTime));
            if (illuminateLightFirst)
            {
                illuminateLightFirst = false;
            }
        }
    }

    // 初期化
    protected override void Awake()
    {
        base.Awake();

        used = 0;
    }

    // 使用可能か
    protected override Param IsUsable(Character chara)
    {
        // In non-simultaneous mode this returns null as soon as anything is reserved, so at most
        // one character uses the house at a time.
        if (IsAllBusy())
        {
            return null;
        }

        // キャラクターのローカル座標を取る
        Vector3 ch_pos = chara.transform.localPosition - transform.localPosition;

        // Takes the first entry that is free and within range; later entries are not compared for
        // distance.
        for (int en_index = 0; en_index < m_EntryPoint.Length; en_index++)
        {
            // 入口位置取得
            Vector3 pos = (RevisionTurn(m_EntryPoint[en_index]));

            int useBit = 1 << en_index;

            // 他のキャラクターが使用してたらダメ
            if ((useBit & used) != 0)
            {
                continue;
            }

            // 距離制限
            if ((pos - ch_pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // The bit is reserved before the parameter object is built and stays set until Finish
            // clears it.
            used |= useBit;

            // パラメーター構築
            RoutineParam newRoutineParam = new RoutineParam();
            newRoutineParam.entryPoint = RevisionTurn(m_EntryPoint[en_index]);
            newRoutineParam.thresholdPoint = RevisionTurn(m_ThresholdPoint[en_index]);
            newRoutineParam.stayPoint = RevisionTurn(m_StayPoint[en_index]);
            newRoutineParam.middlePoint = RevisionTurn(m_MiddlePoint[en_index]);
            newRoutineParam.sleepPoint = RevisionTurn(m_SleepPoint[en_index]);
            newRoutineParam.actionType = m_ActionType[en_index];
            newRoutineParam.index = en_index;
            newRoutineParam.useFlag = useBit;
            newRoutineParam.thresholdPointReachTime = m_ThresholdPointReachTime[en_index];
            newRoutineParam.stayPointReachTime = m_StayPointReachTime[en_index];

            // 構築したパラメーターを返す
            return CreateParam(changeState, newRoutineParam);
        }

        return null;
    }

    #region Animation:Request

    // アニメーションロック、空中で中断された場合に解除だけされて終了するバグを抑止
    public void RequestLockAnimation(bool isLock)
    {
        // Calls are counted, so each lock needs a matching unlock. Animations stay blocked while
        // the count is above zero.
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
        // The counter grows only when door objects are configured, but CloseDoor always
        // decrements. Calls are therefore paired only on configured houses.
        if (m_CloseDoorObject != null && m_OpenDoorObject.Length > 0)
        {
            m_CloseDoorObject.SetActive(false);

            _DoorEvent(true);

            m_OpenDoorRequestCount++;
        }

        // Turns off the flickering room lights while the door is open. CloseDoor restarts them
        // through ShowLight.
        HideRight();
    }

    public void OpenWindow()
    {
        if (m_CloseWindowObject != null && m_OpenWindowObject.Length > 0)
        {
            m_CloseWindowObject.SetActive(false);

            if (m_WindowLight != null)
            {
                m_WindowLight.SetActive(false);
            }

            _WindowEvent(true);

            m_OpenWindowRequestCount++;
        }
    }

    public void CloseDoor()
    {
        m_OpenDoorRequestCount--;

        // With two characters opening the door, the first CloseDoor only takes the count to 1. The
        // closed door returns on the second call.
        if (m_OpenDoorRequestCount == 0)
        {
            if (m_CloseDoorObject != null && m_OpenDoorObject.Length > 0)
            {
                m_CloseDoorObject.SetActive(true);

                _DoorEvent(false);
            }
        }

        ShowLight();
    }

    public void CloseWindow()
    {
        m_OpenWindowRequestCount--;

        if (m_OpenWindowRequestCount == 0)
        {
            if (m_CloseWindowObject != null && m_OpenWindowObject.Length > 0)
            {
                m_CloseWindowObject.SetActive(true);

                _WindowEvent(false);
            }
        }
    }

    public void ResetDoor()
    {
        if (m_CloseDoorObject != null && m_OpenDoorObject.Length > 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorRequestCount = 0;

            _DoorEvent(false);
        }

        if (m_CloseWindowObject != null && m_OpenWindowObject.Length > 0)
        {
            m_CloseWindowObject.SetActive(true);
            m_OpenWindowRequestCount = 0;

            _WindowEvent(false);
        }

        if (m_LightList != null)
        {
            // A freshly created enumerator is passed here, not the one StartCoroutine received in
            // ShowLight.
            IEnumerator _itr = _ShowLight();
            StopCoroutine(_itr);

            HideRight();
        }

        illuminateLightFirst = false;
        if (m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
        {
            StartCoroutine(_IlluminateLightsUp(false, illuminateFadeTime));
        }
    }

    public void ShowLight()
    {
        if (m_LightList != null)
        {
            // Each call starts a separate flicker coroutine, and each one ends by itself when
            // IsBusy() turns false.
            StartCoroutine(_ShowLight());
        }

        // Only the first call during an occupancy fades the sprites in, because the flag stays
        // true until Finish or ResetDoor.
        if (IsBusy() && !illuminateLightFirst)
        {
            illuminateLightFirst = true;

            if (m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
            {
                StartCoroutine(_IlluminateLightsUp(IsBusy(), illuminateFadeTime));
            }
        }

    }

    public void HideRight()
    {
        if (m_LightList != null)
        {
            for (int i = 0; i < m_LightList.transform.childCount; i++)
            {
                m_LightList.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        if (!IsBusy() && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0) // 上の条件だけだと（2つ同時に遊んでると）ビチャモリちゃんが点かなくなる
        {
            StartCoroutine(_IlluminateLightsUp(false, illuminateFadeTime));
        }
    }
    #endregion

    // 照明当たると暖色系になる
    IEnumerator _IlluminateLightsUp(bool lightUp, float time)
    {
        float t = time;
        float _t = 0;

        // Alpha rises with elapsed/time. With the default 1.4 s, after 0.7 s the sprites are at
        // alpha 0.5. The loop ends when elapsed reaches time, so the last value set can be just
        // below 1. In the off case each frame sets them transparent and disabled.
        while (_t < t)
        {
            for (int i = 0; i < m_IlluminateLightLists.Length; i++)
            {
                if (lightUp)
                {
                    m_IlluminateLightLists[i].color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / t);
                    m_IlluminateLightLists[i].enabled = lightUp;
                }
                else
                {
                    m_IlluminateLightLists[i].color = new Color(1, 1, 1, 0);
                    m_IlluminateLightLists[i].enabled = lightUp;
                }
            }

            yield return null;

            _t += Time.deltaTime;
        }

        yield return null;
    }

    IEnumerator _ShowLight()
    {
        // The interval is drawn once per coroutine, so the flicker rhythm stays fixed for that
        // run.
        float t = UnityEngine.Random.Range(1f, 5f);

        while (IsBusy())
        {
            // Range(0, 100) returns 0 to 99, so values 51 to 99 make the lights visible: 49 of 100
            // cases.
            bool visible = (IsBusy() && UnityEngine.Random.Range(0, 100) > 50);

            for (int i = 0; i < m_LightList.transform.childCount; i++)
            {
                // Room lights are left alone while any door opener is active, and the window light
                // while the window is open.
                if (m_OpenDoorRequestCount == 0)
                {
                    m_LightList.transform.GetChild(i).gameObject.SetActive(visible);
                }
            }

            if (m_OpenWindowRequestCount == 0 && m_WindowLight != null)
            {
                m_WindowLight.SetActive(visible);
            }


            yield return new WaitForSeconds(t);
        }

        // After the house empties, the child lights are switched off one per frame.
        for (int i = 0; i < m_LightList.transform.childCount; i++)
        {
            m_LightList.transform.GetChild(i).gameObject.SetActive(false);

            yield return null;
        }

        yield return null;
    }

    private void _DoorEvent(bool visible)
    {
        for (int i = 0; i < m_OpenDoorObject.Length; i++)
        {
            m_OpenDoorObject[i].SetActive(visible);
        }
    }

    private void _WindowEvent(bool visible)
    {
        for (int i = 0; i < m_OpenWindowObject.Length; i++)
        {
            m_OpenWindowObject[i].SetActive(visible);
        }
    }

    public bool CanExitRoom()
    {
        // 一定時間ごとに行動してもいい
        if ((Time.time - m_LastExitTime) > ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }

        return false;
    }

    public void PlayTapAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap");
            }

            if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap2");
            }
        }
    }

    public virtual void PlayAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            // Integer Random.Range excludes its upper bound. With 4 clips, i is 0, 1 or 2.
            int i = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);

            GetComponent<Animation>().Play("DecoHouse" + i);
        }
    }

    public bool IsAnimating()
    {
        return GetComponent<Animation>().isPlaying;
    }

    bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }

    public void PlayParticles()
    {
        if (m_ConfettiParticles == null || m_ConfettiParticles.Count == 0)
        {
            return;
        }

        // Index 1 is used when IsTurned() is true, so the confetti list and the position list need
        // two entries for turned houses.
        int deco_type = IsTurned() ? 1 : 0;

        var go = Instantiate(m_ConfettiParticles[deco_type].gameObject);
        go.SetParent(transform);
        go.transform.localPosition = RevisionTurn(m_ConfettiParticlePosition[deco_type]);
        go.SetActive(true);
    }

    public void SetPointParticles(Vector3 point)
    {
        if (m_CardList == null || m_CardList.Count == 0 || m_HeartList == null || m_HeartList.Count == 0)
        {
            return;
        }

        int deco_type = IsTurned() ? 1 : 0;

        GameObject go = null;
		// The split gives two items, so the random value is 0 or 1. Case 0 spawns from the heart
		// list and case 1 from the card list.
		switch (UnityEngine.Random.Range(0, "Card|Heart".Split ('|').Length))
        {
            case 0:
                go = Instantiate(m_HeartList[deco_type].gameObject);
                break;
            case 1:
                go = Instantiate(m_CardList[deco_type].gameObject);
                break;
        }

        if (go != null)
        {
            go.SetParent(transform);
            // Only the stored offset is passed through RevisionTurn. The caller's point is added
            // as given.
            go.transform.localPosition = point + RevisionTurn(m_TrumpPointOffset);
            go.SetActive(true);
        }
    }
}
