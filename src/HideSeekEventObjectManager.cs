/*
 * Drives one spawned hide-and-seek character through arrival, waiting, tap handling and departure
 * as a state machine advanced once per frame. Its generator supplies the model, map coordinate and
 * seek callback through SetParam before the first Update. A tap sends a seek request. On success
 * the new remaining counts go back through the callback, and the reward and tap animations play;
 * on failure the character returns to waiting. Leaving runs the leave effect and destroys the
 * object, and OnDestroy releases both the generator registration and the map coordinate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Drarivan.Models;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;

/// <summary>
/// ひそかちゃんオブジェクト
/// </summary>
public class HideSeekEventObjectManager : TransientObjectManager
{
    // 各種定数
    private static float DIRECTION_UPDATE_INTERVAL = 1.0f;

    /// <summary>
    /// ひそかちゃんの状態
    /// </summary>
    public enum STATE
    {
        /// <summary>
        /// Each _START value lasts one Update call before moving to its ongoing state.
        /// </summary>
        ARRIVE_START = 0,                                                       // 登場開始
        ARRIVE,                                                                 // 登場中
        WAIT_START,                                                             // 待機開始
        WAIT,                                                                   // 待機中
        REQUEST_START,                                                          // 通信開始
        REQUEST,                                                                // 通信中
        TAP_START,                                                              // 通信中(TAP)
        TAP,                                                                    // 通信中(TAP)
        LEAVE_START,                                                            // 退場開始
        LEAVE,                                                                  // 退場中
        EXIT_START,                                                             // 退場開始
        EXIT,                                                                   // 退場中
    }

    /// <summary>
    /// SpriteAnimation
    /// </summary>
    [Serializable]
    public class SpriteAnimationNames
    {
        /// <summary>
        /// One candidate animation name with its chance value; lists of these become (percent,
        /// name) pairs for Util.GetRandom.
        /// </summary>
        [Serializable]
        public class Percent
        {
            public float percent;
            public string animation;
        }

        /// <summary>
        /// Clip pools for each phase. Each must be assigned, since Convert enumerates it.
        /// </summary>
        public List<Percent> arrives;
        public List<Percent> waits;
        public List<Percent> taps;
        public List<Percent> leaves;
    }

    /// <summary>方向転換時間</summary>
    private float m_DirectionUpdateTime = 0f;
    /// <summary>
    /// Set by SetParam; it must be present before the first Update, which registers with it.
    /// </summary>
    private HideSeekEventGenerator m_Generator;

    // 各種パラメータ
    private int m_EventId;
    private UserHideSeekEventObjectModel m_Model;
    private Action<int, List<UserHideSeekEventRemainingModel>> m_OnSeek;
    private Vector2Int m_Coord = Vector2Int.zero;
    /// <summary>
    /// Cleared on an accepted tap and when leaving starts, so only one seek request is in flight.
    /// It is set again only after a failed request.
    /// </summary>
    private bool m_IsTapEnable = true;

    // 各種パーツ
    private exSprite m_Sprite;
    private MeshRenderer m_Renderer;
    private MeshRenderer m_ShadowRenderer;

    /// <summary>
    /// Not reset by a tap, so after a failed request the wait resumes from where it stopped.
    /// </summary>
    private float m_WaitTime;

    /// <summary>
    /// Public, so outside code can read or set the phase; Update acts on it every frame.
    /// </summary>
    public STATE m_State = STATE.ARRIVE_START;

    private Animation m_Animatiion;
    private exSpriteAnimation m_SpriteAnimation;

    [SerializeField] private SpriteAnimationNames m_SpriteAnimationNames;

    [SerializeField] private float m_ArriveParticleDelay;                       // エフェクトから何秒でオブジェクト切り替えするか
    [SerializeField] private ParticleSystem m_ArriveParticlePrefab;             // 表示エフェクト
    private ParticleSystem m_ArriveParticle                                     // 表示エフェクト
        ;

    [SerializeField] private float m_LeaveParticleDelay;                        // エフェクトから何秒でオブジェクト切り替えするか
    [SerializeField] private ParticleSystem m_LeaveParticlePrefab;              // 退場エフェクト
    private ParticleSystem m_LeaveParticle                                      // 退場エフェクト
        ;

    // タップ時処理。修行の旅等ではコンテンツ的開放用演出を別途入れる場合がある
    [SerializeField] private List<SoundManager.SE> m_TapSEList;
    [SerializeField] private bool m_IsRandomDirectionEnable;                    // 向きをランダムにする
    [SerializeField] private GetItemAnimation m_GetItemAnimationPrefab;         // GET演出のやつ
    #region MonoBehaviour Event Method

    /// <summary>
    /// Both a Sprite child and a Shadow child must exist. The Sprite child must carry the
    /// animation, sprite animation, sprite and renderer.
    /// </summary>
    private void Awake()
    {
        // コンポーネント取得
        m_Animatiion = gameObject.transform.FindChild("Sprite").GetComponent<Animation>();
        m_SpriteAnimation = gameObject.transform.FindChild("Sprite").GetComponent<exSpriteAnimation>();
        m_Sprite = gameObject.transform.FindChild("Sprite").GetComponent<exSprite>();
        m_Renderer = gameObject.transform.FindChild("Sprite").GetComponent<MeshRenderer>();
        m_ShadowRenderer = gameObject.transform.FindChild("Shadow").GetComponent<MeshRenderer>();
    }

    private void Start()
    {
        // 通常表示はOFFにしておく
        m_Renderer.enabled = false;
        m_ShadowRenderer.enabled = false;
    }

    private void Update()
    {
        switch (m_State)
        {
            case STATE.ARRIVE_START:
                // Registering here rather than at spawn means SetParam has already supplied the
                // generator.
                m_Generator.RegisterObjectManager(this, m_Coord);
                StartCoroutine(_ArriveEffect());
                m_State = STATE.ARRIVE;
                break;
            case STATE.ARRIVE:
                // A new random arrival clip starts whenever none is playing, until the arrival
                // particle stops.
                ArriveSpriteAnimation();
                // パーティクルが終わったかチェック
                if (IsArriveParticle() == false)
                {
                    m_State = STATE.WAIT_START;
                }
                break;
            case STATE.WAIT_START:
                m_State = STATE.WAIT;
                break;
            case STATE.WAIT:
                WaitSpriteAnimation();
                m_WaitTime += Time.deltaTime;
                // The model's lifeTime bounds the wait; when it is reached, the character leaves
                // on its own.
                if (m_Model.lifeTime <= m_WaitTime)
                {
                    m_WaitTime = 0;
                    m_State = STATE.LEAVE_START;
                }
                // 方向をもにょもにょする
                if (m_IsRandomDirectionEnable)
                {
                    m_DirectionUpdateTime += Time.deltaTime;
                    // Once every full second, UpdateCharacterDirection may mirror the sprite.
                    if (m_IsRandomDirectionEnable && DIRECTION_UPDATE_INTERVAL <= m_DirectionUpdateTime)
                    {
                        m_DirectionUpdateTime = 0f;
                        UpdateCharacterDirection();                                             // 方向更新
                    }
                }
                break;
            case STATE.REQUEST_START:
                m_State = STATE.REQUEST;
                break;
            case STATE.REQUEST:
                // While the request is in flight the waiting clips keep going; the request
                // callback moves the state on.
                WaitSpriteAnimation();
                break;
            case STATE.TAP_START:
                m_State = STATE.TAP;
                // Both animations start once on entry; the tap sprite animation first stops
                // whatever clip was playing.
                TapAnimation();
                TapSpriteAnimation();
                break;
            case STATE.TAP:
                // When the tap clip ends, a leave clip starts in the same frame.
                if (IsTapSpriteAnimation() == false)
                {
                    m_State = STATE.LEAVE_START;
                    LeaveSpriteAnimation();
                }
                break;
            case STATE.LEAVE_START:
                LeaveSpriteAnimation();
                // Taps are also disabled here, because a timeout reaches this state without a tap.
                m_IsTapEnable = false;
                StartCoroutine(_LeaveEffect());
                m_State = STATE.LEAVE;
                break;
            case STATE.LEAVE:
                // LEAVE waits for the leave particle, not the sprite clip, to finish.
                LeaveSpriteAnimation();
                // パーティクルが終わったかチェック
                if (IsLeaveParticle() == false)
                {
                    m_State = STATE.EXIT_START;
                }
                break;
            case STATE.EXIT_START:
                m_State = STATE.EXIT;
                break;
            case STATE.EXIT:
                DestoryObject();
                break;
        }
    }

    #endregion MonoBehaviour Event Method

    #region 各種通信処理

    private void DummyRequest(Action<ItemList,int> OnSuccess, Action OnFailed)
    {
        OnSuccess.Invoke(ItemList.FLORISTAUTUMNBOUQUET, 1);
    }

    #endregion 各種通信処理

    #region 各種パラメータ設定

    /// <summary>
    /// パラメータ設定
    /// </summary>
    public void SetParam(
        HideSeekEventGenerator generator,
        int eventId,
        UserHideSeekEventObjectModel model,
        Vector2Int coord,
        Action<int, List<UserHideSeekEventRemainingModel>> onSeek)
    {
        m_Generator = generator;
        m_EventId = eventId;
        m_Model = model;
        m_Coord = coord;
        m_OnSeek = onSeek;
    }

    #endregion 各種パラメータ設定

    #region オブジェクト削除

    /// <summary>
    /// 削除
    /// </summary>
    public override void DestoryObject()
    {
        // Destroying the object triggers OnDestroy below, which does the cleanup.
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Unregistering lets a destroying generator finish once its last character is gone, and it
        // frees the map coordinate for new spawns.
        m_Generator.UnregisterObjectManager(this, m_Coord);
        MapController.sInstance.UnregisterTransientCoords(m_Coord);
    }

    #endregion オブジェクト削除

    #region  御触りになった際

    public void OnTouch()
    {
        // Taps are accepted from spawn on, including during arrival, until one is accepted or
        // leaving begins.
        if (m_IsTapEnable == false) return;

        m_IsTapEnable = false;
        m_State = STATE.REQUEST_START;

        PlayTapSound();

        // まずはうたせてみるのだ
        var api = new HideSeekEventSeek(m_Model, (int)PlayerController.I.GetMapType() + 1);
        // サーバ通信終了コールバックに対して、UI処理などを待ちたいがwaitSignalをfalseにしていると、RootPageのHideSeekEnterで
        // サーバ通信が完了した時点でTipSceneに戻ろうとする動作を止める(ので、アニメーションとサーバ通信が終わった後activeになります)
        api.SetWaitSignal(false);
        api.Request((error, seek) =>
         {
             // On failure the error dialog opens, taps are enabled again and waiting resumes with
             // its accumulated wait time.
             if (error.hasError)
             {
                 m_IsTapEnable = true;
                 m_State = STATE.WAIT_START;
                 UIController.OpenNetworkErrorDialog(null, null);
             }
             else
             {
                 // ミッション処理
                 MissionController.I.AddCount(MissionType.HIDESEEK, 1, -1);
                 StartCoroutine(_GetAnimation(seek.reward));
                 // This reaches the controller's OnSeek, which updates the event's stored counts
                 // and refreshes every generator.
                 m_OnSeek(m_EventId, seek.seeks);
                 m_State = STATE.TAP_START;
             }
         });
    }

    /// <summary>
    /// The animation is parented to the shared hide-seek box at this character's world position, so
    /// it outlives this character and its generator. Nothing follows the trailing wait.
    /// </summary>
    private IEnumerator _GetAnimation(ItemRewardModel reward)
    {
        // A single collect animation shows the whole reward.
        var anim = Instantiate(m_GetItemAnimationPrefab);
        anim.transform.parent = GameController.sInstance.HideSeekBox.transform;
        anim.transform.position = transform.position;
        anim.transform.localScale = Vector3.one;
        anim.gameObject.SetActive(true);
        anim.SetItem(reward.item, reward.itemCount, new Vector2(0.013f, 0.013f));
        anim.StartToShutterAnimation(reward);
        yield return new WaitForSeconds(0.2f);
    }

    #endregion ごさわり

    #region 各種演出機能

    /// <summary>
    /// 方向転換
    /// </summary>
    private void UpdateCharacterDirection()
    {
        // Range(0, 2) returns 0 or 1, so each call negates the x scale, mirroring the sprite, with
        // an even chance.
        m_Sprite.scale = new Vector2(UnityEngine.Random.Range(0, 2) != 0 ? m_Sprite.scale.x * -1 : m_Sprite.scale.x, m_Sprite.scale.y);
    }

    private void ArriveSpriteAnimation()
    {
        // A new random clip starts only when none is playing, so calling this every frame chains
        // clips.
        if (m_SpriteAnimation.IsPlaying() == false)
            m_SpriteAnimation.Play(Util.GetRandom(Convert(m_SpriteAnimationNames.arrives)));
    }

    private void WaitSpriteAnimation()
    {
        if (m_SpriteAnimation.IsPlaying() == false)
            m_SpriteAnimation.Play(Util.GetRandom(Convert(m_SpriteAnimationNames.waits)));
    }

    private void TapAnimation()
    {
        m_Animatiion.Play("HIDESEEK_Tap");
    }

    private void TapSpriteAnimation()
    {
        // Stopping first makes the tap clip replace any waiting clip at once.
        m_SpriteAnimation.Stop();
        m_SpriteAnimation.Play(Util.GetRandom(Convert(m_SpriteAnimationNames.taps)));
    }

    private bool IsTapSpriteAnimation()
    {
        return m_SpriteAnimation.IsPlaying();
    }

    private void LeaveSpriteAnimation()
    {
        if (m_SpriteAnimation.IsPlaying() == false)
            m_SpriteAnimation.Play(Util.GetRandom(Convert(m_SpriteAnimationNames.leaves)));
    }

    private void PlayTapSound()
    {
        // With no tap sounds configured, a fixed default sound plays; otherwise one entry is
        // chosen at random.
        if (m_TapSEList == null || m_TapSEList.Count == 0)
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter2, -1);
        else
            EL_Singleton<SoundManager>.GetInstance().Play(m_TapSEList[UnityEngine.Random.Range(0, m_TapSEList.Count)], -1);
    }

    #endregion 各種演出機能

    #region Effect

    /// <summary>
    /// 出現時の演出
    /// </summary>
    private IEnumerator _ArriveEffect()
    {
        // The particle starts at once; the character and its shadow appear only after
        // m_ArriveParticleDelay seconds.
        ArriveParticle();
        yield return new WaitForSeconds(m_ArriveParticleDelay);
        m_Renderer.enabled = true;
        m_ShadowRenderer.enabled = true;
    }

    /// <summary>
    /// 出現時のパーティクル
    /// </summary>
    private void ArriveParticle()
    {
        // The particle is created once, placed above and in front of the character, and reused on
        // later calls.
        if (m_ArriveParticle == null)
        {
            m_ArriveParticle = Instantiate(m_ArriveParticlePrefab);
            m_ArriveParticle.transform.parent = transform;
            m_ArriveParticle.transform.localScale = Vector3.one;
            m_ArriveParticle.transform.localPosition = new Vector3(0, 0.5f, -1.0f);
            m_ArriveParticle.Stop();    // 一回止める
        }

        // 再生
        m_ArriveParticle.Play();
    }

    /// <summary>
    /// 出現パーティクルが再生中かチェック
    /// </summary>
    /// <returns>true:再生中 false:停止中</returns>
    private bool IsArriveParticle()
    {
        // ARRIVE ends once this returns false.
        return m_ArriveParticle.isPlaying;
    }

    /// <summary>
    /// 退場時の演出
    /// </summary>
    private IEnumerator _LeaveEffect()
    {
        // The character hides after m_LeaveParticleDelay, while the particle may keep playing
        // until LEAVE sees it stop.
        LeaveParticle();
        yield return new WaitForSeconds(m_LeaveParticleDelay);
        m_Renderer.enabled = false;
        m_ShadowRenderer.enabled = false;
    }

    /// <summary>
    /// 退場時のパーティクル
    /// </summary>
    private void LeaveParticle()
    {
        if (m_LeaveParticle == null)
        {
            // Created once and reused, placed higher than the arrival particle.
            m_LeaveParticle = Instantiate(m_LeaveParticlePrefab);
            m_LeaveParticle.transform.parent = transform;
            m_LeaveParticle.transform.localScale = Vector3.one;
            m_LeaveParticle.transform.localPosition = new Vector3(0, 1.0f, -1.0f);
            m_LeaveParticle.Stop();    // 一回止める
        }

        // 再生
        m_LeaveParticle.Play();
    }

    /// <summary>
    /// 退場パーティクルが再生中かチェック
    /// </summary>
    /// <returns>true:再生中 false:停止中</returns>
    private bool IsLeaveParticle()
    {
        return m_LeaveParticle.isPlaying;
    }

    /// <summary>
    /// サーバから返ってきた値をパーセンテージに変更
    /// </summary>
    private List<KeyValuePair<float, string>> Convert(List<SpriteAnimationNames.Percent> seed)
    {
        // Copies each entry into a (percent, animation) pair in order; an empty list gives an
        // empty result.
        var ret = new List<KeyValuePair<float, string>>();

        foreach (var p in seed)
        {
            ret.Add(new KeyValuePair<float, string>(p.percent, p.animation));
        }

        return ret;
    }

    #endregion
}
