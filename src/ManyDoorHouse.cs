/*
 * Runs a decoration house that characters enter through several entry points, open doors or
 * windows in, and light up. IsUsable claims the first free entry point within reach by setting its
 * bit in used. It then deep-clones that entry's RoutineParam, moves the route points through
 * TransformPoint and hands them to CreateParam. Door and window events keep per-door request
 * counts, so a door closes only once every open request has been matched by a close. Finish
 * releases the entry's bit and turns the lights off once nothing is busy, and KillPlay resets the
 * lights and all doors.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class ManyDoorHouse : DecopartsManager {
    /// <summary>
    /// Stored in Route.State to tag what each route step is.
    /// </summary>
    public enum ActionState {
        RUN = 0,
        JUMP,
        ACTION,
        SLEEP,
        CRAWL,
        SIT,
        NORMAL_JUMP,
        WALK,
        OUTSIDE_SIT
    };

    /// <summary>
    /// One entry point's route data; DecoRoutes holds these as templates, and IsUsable works on a
    /// clone so the template is never changed.
    /// </summary>
    [Serializable]
    public class RoutineParam : ICloneable {
        public Vector3 EntryPoint { get; set; }
        public Vector3 EndPoint { get; set; }
        public Route[] StartRoute;
        public Route[] ReverseRoute;
        public int index;
        public int useFlag;
        public bool ready;

        /// <summary>
        /// Throws if routes is null. A memberwise Clone per element is enough, because every Route
        /// field is a value type.
        /// </summary>
        static Route[] RoutesClone(Route[] routes) {
            Route[] result = new Route[routes.Length];
            for (int i = 0; i < result.Length; ++i)
                result[i] = (Route) routes[i].Clone();

            return result;
        }

        #region ICloneable Members
        /// <summary>
        /// MemberwiseClone would share the Route arrays and their elements, so both arrays are
        /// rebuilt; otherwise _NormalizePoint on the copy would also move the template's points on
        /// every use.
        /// </summary>
        public object Clone() {
            RoutineParam result = (RoutineParam) MemberwiseClone();

            result.StartRoute = RoutesClone(StartRoute);
            result.ReverseRoute = RoutesClone(ReverseRoute);

            return result;
        }
        #endregion ICloneable Members
    };

    static List<ManyDoorHouse> ManyDoorHouses = new List<ManyDoorHouse>();

    /// <summary>
    /// ともが立っている位置
    /// </summary>
    public Vector3 SitdownOffset;

    /// <summary>
    /// ジャンプして小屋内に侵入する
    /// 位置補正。
    /// </summary>
    public Vector3 JumpOffset;

    /// <summary>
    /// ともがインタラクションするポジション。複数件扱える。
    /// </summary>
    public Vector3[] EntryPoints;

    /// <summary>
    /// とものアクションが終了する位置。複数要素。
    /// </summary>
    public Vector3[] EndPoints;

    /// <summary>
    /// 処理のパラメータ。
    /// エントリポイント、エンドポイントとインデックスの数が一緒で固定。
    /// </summary>
    public RoutineParam[] DecoRoutes;

    /// <summary>
    /// Awake replaces this with a new empty list, so nothing serialized into it survives to
    /// runtime.
    /// </summary>
    [SerializeField]
    private List<RoutineParam> m_HasRoute;

    public List<RoutineParam> HasRoute {
        get { return m_HasRoute; }
    }

    /// <summary>
    /// A door works in one of two ways, swapping GameObject lists (Open/Close/Reset) or playing
    /// named clips (the Anime methods); both ways share OpenDoorRequestCount and DoorState.
    /// </summary>
    [Serializable]
    public class Door {
        public enum State {
            OPEN,
            CLOSE
        }
        public GameObject[] CloseDoorLists;
        public GameObject[] OpenDoorLists;

        public Animation OpenAnime;
        public Animation CloseAnime;
        public Animation OpenWindow;
        public Animation CloseWindow;

        public exSprite LightUpGlass;

        /// <summary>
        /// Read by _WindowFade and _GetAllStateDoorClose to decide whether the glass may fade in
        /// and the lights may come on.
        /// </summary>
        public State DoorState = State.CLOSE;

        /// <summary>
        /// Each open adds one and each close takes one away; the door only looks closed again at
        /// zero. For example, with two users the count goes 1, 2, then 1 after the first close
        /// (still open), then 0 (closed).
        /// </summary>
        public int OpenDoorRequestCount;
        public int OpenWindowRequestCount;
        public string DefaultWindowAnimeName = "SlidingDoor";
        public string DefaultSlideDoowAnimeName = "NEWYEAR16PINEDECOHOUSE";

        /// <summary>
        /// True only when both lists have at least one object.
        /// </summary>
        public bool CanDoorLists() {
            return CloseDoorLists.Length > 0 && CloseDoorLists != null &&
                OpenDoorLists.Length > 0 && OpenDoorLists != null;
        }

        public bool CanDoorAnime() {
            return OpenAnime != null && CloseAnime != null;
        }

        public bool CanWindowAnime() {
            return OpenWindow != null && CloseWindow != null;
        }

        /// <summary>
        /// The count and state change even when the lists can't be swapped.
        /// </summary>
        public void Open() {
            if (CanDoorLists()) {
                for (int i = 0; i < CloseDoorLists.Length; ++i) {
                    CloseDoorLists[i].SetActive(false);
                }
                for (int i = 0; i < OpenDoorLists.Length; ++i) {
                    OpenDoorLists[i].SetActive(true);
                }
            }
            OpenDoorRequestCount++;
            DoorState = State.OPEN;
        }
        /// <summary>
        /// Adds up Time.deltaTime once per frame until time seconds have passed, then runs the
        /// callback if one is given.
        /// </summary>
        IEnumerator _AnimationEvent(float time, Action pCallback = null) {
            float _t = 0f;
            while (_t < time) {
                _t += Time.deltaTime;
                yield return null;
            }
            if (pCallback != null)
                pCallback();
        }

        /// <summary>
        /// Animationのドア操作
        /// </summary>
        /// <param name="turned"></param>
        public void OpenAnimeDoor(bool turned = false) {
            // Does nothing unless both OpenAnime and CloseAnime are set; the close clip is also
            // played on OpenAnime.
            if (CanDoorAnime()) {
                OpenDoorRequestCount++;
                DoorState = State.OPEN;
                // The clip name is DefaultSlideDoowAnimeName plus "_Door_Open", with "___turn"
                // added for the turned variant, so a clip of that exact name must exist.
                var name = DefaultSlideDoowAnimeName + "_Door_Open";
                if (turned) {
                    name += "___turn";
                }

                OpenAnime.Play(name);
                // The glass stays hidden and transparent while open; _WindowFade brings it back
                // after a close.
                if (LightUpGlass != null) {
                    LightUpGlass.color = new Color(1, 1, 1, 0);
                    LightUpGlass.enabled = false;
                }
                _AnimationEvent(OpenAnime.clip.length, () => {
                });
            }
        }

        /// <summary>
        /// The window counterpart; it keeps its own OpenWindowRequestCount but writes the same
        /// DoorState as the door.
        /// </summary>
        public void OpenAnimeWindow(bool turned = false) {
            if (CanWindowAnime()) {
                OpenWindowRequestCount++;
                DoorState = State.OPEN;

                var name = DefaultWindowAnimeName + "_Left_Open";
                if (turned) {
                    name += "___turn";
                }

                OpenWindow.Play(name);
                if (LightUpGlass != null) {
                    LightUpGlass.color = new Color(1, 1, 1, 0);
                    LightUpGlass.enabled = false;
                }
                _AnimationEvent(OpenWindow.clip.length, () => {
                });
            }
        }

        public void CloseAnimeDoor(bool turned = false) {
            // The count is clamped so an unmatched close can't go below zero. Going from 1 to 0
            // plays the close clip, and so does a close at 0 (-1 clamped to 0).
            OpenDoorRequestCount--;
            if (OpenDoorRequestCount < 0) {
                OpenDoorRequestCount = 0;
            }
            if (OpenDoorRequestCount == 0) {
                if (CanDoorAnime()) {
                    DoorState = State.CLOSE;
                    var name = DefaultSlideDoowAnimeName + "_Door_Close";
                    if (turned) {
                        name += "___turn";
                    }
                    OpenAnime.Play(name);
                    _AnimationEvent(OpenAnime.clip.length, () => {
                    });
                }
            }
        }

        public void CloseAnimeWindow(bool turned = false) {
            OpenWindowRequestCount--;
            if (OpenWindowRequestCount < 0) {
                OpenWindowRequestCount = 0;
            }
            if (OpenWindowRequestCount == 0) {
                if (CanWindowAnime()) {
                    DoorState = State.CLOSE;
                    var name = DefaultWindowAnimeName + "_Left_Close";
                    if (turned) {
                        name += "___turn";
                    }
                    OpenWindow.Play(name);
                    _AnimationEvent(OpenWindow.clip.length, () => {
                    });
                }
            }
        }

        /// <summary>
        /// No clamp here: a Close at count 0 leaves -1, and the lists swap back only when the count
        /// is exactly zero.
        /// </summary>
        public void Close() {
            OpenDoorRequestCount--;
            if (OpenDoorRequestCount == 0) {
                DoorState = State.CLOSE;
                if (CanDoorLists()) {
                    for (int i = 0; i < CloseDoorLists.Length; ++i) {
                        CloseDoorLists[i].SetActive(true);
                    }
                    for (int i = 0; i < OpenDoorLists.Length; ++i) {
                        OpenDoorLists[i].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Both counters are zeroed, so the block always runs. It plays the close clip for each
        /// animation pair that exists and hides the glass.
        /// </summary>
        public void ResetAnimeDoor(bool turned = false) {
            OpenDoorRequestCount = 0;
            OpenWindowRequestCount = 0;
            if (OpenDoorRequestCount == 0 && OpenWindowRequestCount == 0) {

                if (CanDoorAnime()) {
                    var name = DefaultSlideDoowAnimeName + "_Door_Close";
                    if (turned) {
                        name += "___turn";
                    }
                    OpenAnime.Play(name);
                }

                if (CanWindowAnime()) {
                    var name = DefaultWindowAnimeName + "_Left_Close";
                    if (turned) {
                        name += "___turn";
                    }
                    OpenWindow.Play(name);
                }

                if (LightUpGlass != null) {
                    LightUpGlass.enabled = false;
                    LightUpGlass.color = new Color(1, 1, 1, 0);
                }

                DoorState = State.CLOSE;
            }
        }

        /// <summary>
        /// Zeroes only the door counter; OpenWindowRequestCount is left as it is.
        /// </summary>
        public void Reset() {
            OpenDoorRequestCount = 0;
            if (OpenDoorRequestCount == 0) {
                DoorState = State.CLOSE;
                if (CanDoorLists()) {
                    for (int i = 0; i < CloseDoorLists.Length; ++i) {
                        CloseDoorLists[i].SetActive(true);
                    }
                    for (int i = 0; i < OpenDoorLists.Length; ++i) {
                        OpenDoorLists[i].SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One step of a route. IsUsable replaces Point with its TransformPoint result on the clone.
    /// </summary>
    [Serializable]
    public class Route : ICloneable {
        public Vector3 Point;
        public ActionState State;
        public bool IsSetFront;
        public bool end;
        public bool DoorOpen;
        public bool DoorClose;
        public bool AnimeDoorOpen;
        public bool AnimeDoorClose;
        public bool AnimeWindowOpen;
        public bool AnimeWindowClose;
        public bool LightUpAction;
        public int DoorIndex;
        public float RunningSpeed = 1.0f;
        public float JumpSpeed = 7.2f;
        public float ReachTime = 0.6f;

        #region ICloneable Members
        public object Clone() {
            return MemberwiseClone();
        }
        #endregion ICloneable Members


    }

    /// <summary>
    /// Indexed directly by pIndex in the event and clip methods, so an index outside the array
    /// throws.
    /// </summary>
    [SerializeField]
    private Door[] m_DoorLists;

    [SerializeField]
    private exSprite[] m_LightLists;

    /// <summary>
    /// Set back to zero by Awake, Finish and KillPlay.
    /// </summary>
    [SerializeField]
    private float m_limitTime;
    public float LimitTime {
        get { return m_limitTime; }
        set { m_limitTime = value; }
    }

    [SerializeField]
    private float m_WaitTime = 6f;

    /// <summary>
    /// When false, one user makes the whole house busy; when true, each entry point can be claimed
    /// on its own.
    /// </summary>
    [SerializeField]
    private bool simultaneousUse;

    /// <summary>
    /// Keeps LightUp to a single fade-in until Finish (once idle) or Awake clears it.
    /// </summary>
    [SerializeField]
    private bool lightupFirst = false;
    
    public bool Playing {
        get; set;
    }

    public CharacterState changeState = CharacterState.Decoparts_ManyDoorHouse;

    /// <summary>
    /// GetPlayTime picks a random float between these; with the defaults it falls in 10 to 30.
    /// </summary>
    [SerializeField]
    private float minPlayTime = 10f;
    [SerializeField]
    private float maxPlayTime = 30f;

    public Vector3 BaseOffset = new Vector3(0f, 0f, 0.012f);

    // 待機時間
    public float WaitTimeOnTop = 1.0f;

    public float JumpTime = 1.4f;

    /// <summary>
    /// Bit i is set while entry point i is claimed; for example, with entries 0 and 2 in use, used
    /// is 0b101 = 5.
    /// </summary>
    private int used;

    [SerializeField]
    private float fadeTime = 2.0f;

    [SerializeField]
    private bool enableBaseRoute;
    [SerializeField]
    private bool enableStartRoute;
    [SerializeField]
    private bool enableReverseRoute;

    public bool UseAnimationDoor = false;

    public void AddHasRoute(RoutineParam pRoute) {
        m_HasRoute.Add(pRoute);
    }

    public float WaitTime {
        get { return m_WaitTime; }
    }

    /// <summary>
    /// Returns the points after RevisionTurn, the same form IsUsable compares against.
    /// </summary>
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(EntryPoints);
    }

    public override bool IsBusy() {
        return (used != 0);
    }

    public override bool IsAllBusy() {
        // With three entry points the full mask is (1<<3)-1 = 7, so used = 7 is all busy and used
        // = 5 is not. Without simultaneousUse any set bit counts as all busy.
        return (!simultaneousUse && used != 0) || (simultaneousUse && (used == ((1 << EntryPoints.Length) - 1)));
    }

    public override bool IsPlayingAnimation() {
        return simultaneousUse ? IsAllBusy() : IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        if (simultaneousUse) {
            // Shift binds tighter than &, so this tests (1 << entryPointIndex) & used.
            return !((1 << entryPointIndex & used) == 0);
        }

        return (used != 0);
    }

    /// <summary>
    /// pFlag is the useFlag that IsUsable gave out. The limit time is zeroed even if other entries
    /// are still in use, and entry 0 also clears HasRoute.
    /// </summary>
    public void Finish(int pFlag, int pIndex) {
        used &= ~pFlag;
        m_limitTime = 0;
        if (pIndex == 0) {
            m_HasRoute.Clear();
        }
        // IsBusy() is false here, so _LightUp turns the lights off; lightupFirst is cleared so a
        // later LightUp can fade them in again.
        if (!IsBusy() && m_LightLists != null && m_LightLists.Length > 0) {
            StartCoroutine(_LightUp(IsBusy(), fadeTime));
            if (lightupFirst) {
                lightupFirst = false;
            }
        }
    }

    public float GetPlayTime() {
        return UnityEngine.Random.Range(minPlayTime, maxPlayTime);
    }

    /// <summary>
    /// Clears all runtime state; HasRoute gets a fresh list.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        used = 0;
        Playing = false;
        lightupFirst = false;
        m_limitTime = 0f;
        m_HasRoute = new List<RoutineParam>();
    }
    /// <summary>
    /// Turns the lights off over half of fadeTime and puts every door back to closed by both ways;
    /// used is not changed here.
    /// </summary>
    public void KillPlay() {
        Playing = false;
        m_limitTime = 0f;
        m_HasRoute.Clear();
        StartCoroutine(_LightUp(false, fadeTime / 2));
        _Reset();
    }
    void _Reset() {
        if (m_DoorLists != null && m_DoorLists.Length > 0) {
            for (int i = 0; i < m_DoorLists.Length; ++i) {
                m_DoorLists[i].Reset();
                m_DoorLists[i].ResetAnimeDoor(IsTurned());
            }
        }
    }
    /// <summary>
    /// The first call fades the lights in over fadeTime; later calls return at once until
    /// lightupFirst is cleared.
    /// </summary>
    public void LightUp() {
        if (lightupFirst) {
            return;
        }
        lightupFirst = true;
        if (m_LightLists != null && m_LightLists.Length > 0) {
            StartCoroutine(_LightUp(true, fadeTime));
        }
    }

    /// <summary>
    /// pClose true swaps to the closed objects, subject to the request count.
    /// </summary>
    public void DoorEvents(int pIndex, bool pClose) {
        if (pClose) {
            m_DoorLists[pIndex].Close();
        } else {
            m_DoorLists[pIndex].Open();
        }
    }

    public Door GetCurrentDoor(int pIndex) {
        return m_DoorLists[pIndex];
    }

    /// <summary>
    /// If the door is still open, the glass stays hidden. It fades in from transparent to white
    /// over fadeTime only while DoorState is CLOSE; the loop yields every frame either way.
    /// </summary>
    IEnumerator _WindowFade(int pIndex) {
        // fadeTime is read once, so the fade length is fixed when it starts. With fadeTime = 2, at
        // _t = 1 the glass alpha is 0.5.
        Door _d = m_DoorLists[pIndex];
        float time = fadeTime;
        if (_d.LightUpGlass != null) {
            if (_d.DoorState != Door.State.CLOSE) {
                _d.LightUpGlass.enabled = false;
                _d.LightUpGlass.color = new Color(1, 1, 1, 0);
            }
        }
        for (float _t = 0; _t < time; _t += Time.deltaTime) {
            if (_d.LightUpGlass != null) {
                if (_d.DoorState == Door.State.CLOSE) {
                    _d.LightUpGlass.enabled = true;
                    _d.LightUpGlass.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / time);
                }
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Throws if the matching Animation or its clip is missing.
    /// </summary>
    public float GetAnimationClip(int pIndex, bool pClose) {
        if (pClose) {
            return m_DoorLists[pIndex].CloseAnime.clip.length;
        } else {
            return m_DoorLists[pIndex].OpenAnime.clip.length;
        }
    }

    public float GetAnimationWindowClip(int pIndex, bool pClose) {
        if (pClose) {
            return m_DoorLists[pIndex].CloseWindow.clip.length;
        } else {
            return m_DoorLists[pIndex].OpenWindow.clip.length;
        }
    }

    /// <summary>
    /// After a close, _WindowFade runs; if other requests keep the door open, DoorState stays OPEN
    /// and the glass stays hidden for the whole fade.
    /// </summary>
    public void DoorAnimeEvents(int pIndex, bool pClose) {
        if (pClose) {
            if (m_DoorLists[pIndex].CanDoorAnime()) {
                m_DoorLists[pIndex].CloseAnimeDoor(IsTurned());
                StartCoroutine(_WindowFade(pIndex));
            }
        } else {
            if (m_DoorLists[pIndex].CanDoorAnime()) {
                m_DoorLists[pIndex].OpenAnimeDoor(IsTurned());
            }
        }
    }

    /// <summary>
    /// Both close and open are gated on CanDoorAnime, and a close also starts _WindowFade.
    /// </summary>
    public void WindowAnimeEvents(int pIndex, bool pClose) {
        if (pClose) {
            if (m_DoorLists[pIndex].CanDoorAnime()) {
                m_DoorLists[pIndex].CloseAnimeWindow(IsTurned());
                StartCoroutine(_WindowFade(pIndex));
            }
        } else {
            if (m_DoorLists[pIndex].CanDoorAnime()) {
                m_DoorLists[pIndex].OpenAnimeWindow(IsTurned());
            }
        }
    }

    /// <summary>
    /// Returns true at the first door that is not OPEN and has both counters at zero; returns false
    /// when no door matches or the array is empty.
    /// </summary>
    bool _GetAllStateDoorClose() {
        int pCount = 0;
        for (int i = 0; i < m_DoorLists.Length; ++i) {
            if (m_DoorLists[i].DoorState != Door.State.OPEN && m_DoorLists[i].OpenDoorRequestCount == 0 && m_DoorLists[i].OpenWindowRequestCount == 0) {
                pCount++;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// While busy and at least one door qualifies, a fade-in starts once per pass of the loop, so N
    /// doors can start up to N _LightUp coroutines.
    /// </summary>
    public void LightUpHandler() {
            for (int i = 0; i < m_DoorLists.Length; ++i) {
                if (IsBusy()) {
                    if (_GetAllStateDoorClose()) {
                        StartCoroutine(_LightUp(true, fadeTime));
                    } 
                }
            }
    }

    /// <summary>
    /// Fading in lerps alpha from 0 to 1 over pTime; with pTime = 2, at _t = 0.5 the alpha is 0.25.
    /// Fading out sets every light transparent and disabled on each frame, with no gradual step.
    /// </summary>
    IEnumerator _LightUp(bool pLightUp, float pTime) {
        float t = pTime;

        for (float _t = 0; _t < t; _t += Time.deltaTime) {
            for (int j = 0; j < m_LightLists.Length; j++) {
                if (pLightUp) {
                    m_LightLists[j].color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / t);
                    m_LightLists[j].enabled = pLightUp;
                } else {
                    m_LightLists[j].color = new Color(1, 1, 1, 0);
                    m_LightLists[j].enabled = pLightUp;
                }
            }
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Changes the Route objects in place, which is why RoutineParam.Clone deep-copies the arrays.
    /// </summary>
    void _NormalizePoint(Route[] pRoute) {
        for (int i = 0; i < pRoute.Length; ++i) {
            pRoute[i].Point = TransformPoint(pRoute[i].Point);
        }
    }

    /// <summary>
    /// Returns null when everything is busy or no free entry point lies within
    /// ENTRY_DISTANCE_LIMIT_SQR. Otherwise the lowest-indexed match wins. EntryPoints, EndPoints
    /// and DecoRoutes are indexed in step, so they need the same length.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara) {
        if (IsAllBusy())
            return null;

        // Position relative to the house, in the same space as the turned entry points.
        var localPosition = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < EntryPoints.Length; ++i) {
            var entryPoint = RevisionTurn(EntryPoints[i]);

            // C# masks the shift count, so only the first 32 entry points get distinct bits.
            int _index = 1 << i;
            if ((_index & used) != 0)
                continue;

            if ((entryPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }
            // The bit is claimed before returning; useFlag carries it so Finish can release the
            // same bit.
            used |= _index;

            var param = (RoutineParam) DecoRoutes[i].Clone();
            param.EntryPoint = RevisionTurn(EntryPoints[i]);
            param.EndPoint = RevisionTurn(EndPoints[i]);
            param.useFlag = _index;
            param.index = i;

            _NormalizePoint(param.StartRoute);
            _NormalizePoint(param.ReverseRoute);

            return CreateParam(changeState, param);
        }
        return null;
    }
}
