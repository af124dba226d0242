/*
 * Leads the player on the first map from the second island unlocking to repairing the tram and
 * tapping it. Step methods set up speeches, arrows and the camera. Once the tram has been found,
 * Update checks Progress every frame and advances on the SECOND_ISLAND unlock, a tram tap before
 * the repair, HasExtended on the tram, the last of three summoned cats reaching its Wait
 * animation, and a tram tap after the repair. Taps arrive through the static OnTappedTram, which
 * sets both tap flags. Each waiting step clears its own flag when it starts, so only taps made
 * after its arrow appears count. The instance stores itself in sInstance on its first Update.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 「さあ島へ行こう」専用のチュートリアル。
/// TutorialZeroをベースに.
/// </summary>
public class Tutorial_LetsIsland2 : TutorialBase2<Tutorial_LetsIsland2>
{
    public enum StateList
    {
        WAIT_UNLOCK_FUNCTION,
        SPEECH55,
        WAIT_TAP_TRAM_BEFORE_REPAIR,
        WAIT_REPAIR_TRAM,
        SPEECH56,
        SUMMON_RED_EPRON,
        SPEECH70,
        SPEECH71,
        WAIT_TAP_TRAM_AFTER_REPAIR,
    }

    [SerializeField]
    public Vector3 m_CatCreatePoint;

    private TramController m_Tram;
    private Transform m_TramTrans;
    private Vector3 m_TramOffset = new Vector3(0.0f, 3.0f, -1.0f);
    /// <summary>
    /// Filled by SUMMON_RED_EPRON; Update reads the entry at TRAM_CATS_COUNT - 1 to tell when the
    /// summoned cats are done.
    /// </summary>
    private List<Character> m_TutorialCats = new List<Character>();
    private int TRAM_CATS_COUNT = 3;

    public static Tutorial_LetsIsland2 sInstance = null;

    // ゲームカメラの位置調整
    private static readonly Vector3 m_GameCameraOffset = new Vector3(0.0f, 3.0f, -1.0f);

    // フォーカスするゲームカメラのサイズ
    private static readonly float FOCUS_GAME_CAMERA_SIZE = 8.0f;

    // タップフラグ
    private static bool m_HasTappedTramBeforeRepair = false;
    /// <summary>
    /// Static so the static OnTappedTram can set them; since they keep their value between
    /// instances, the waiting steps reset them.
    /// </summary>
    private static bool m_HasTappedTramAfterRepair = false;

    /// <summary>
    /// 機能アンロックを待つ
    /// </summary>
    public void WAIT_UNLOCK_FUNCTION()
    {
    }

    /// <summary>
    /// トラムの壊れテロップ
    /// </summary>
    public void SPEECH55()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.CAT, 55, 0.0f, true);
    }

    /// <summary>
    /// トラムをタップするまで待つ。
    /// </summary>
    public void WAIT_TAP_TRAM_BEFORE_REPAIR()
    {
        SaveProgress();
        // Taken up again at a start, this step runs before Update has looked for the tram.
        m_Tram = MapController.sInstance.m_tramObject;
        m_TramTrans = m_Tram.transform;
        line.ActiveGameArrow(m_TramOffset, m_TramTrans);
        GameCamera.MoveHighSpeed(m_TramTrans.position);

        // タップを未操作にする
        m_HasTappedTramBeforeRepair = false;
    }

    /// <summary>
    /// 修理が完了するまで待つ
    /// </summary>
    public void WAIT_REPAIR_TRAM()
    {
        SaveProgress();
    }

    /// <summary>
    /// トラム修復完了のテロップ
    /// </summary>
    public void SPEECH56()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.CAT, 56, 0.0f, true);
    }

    /// <summary>
    /// トラムを押してもらう用の赤エプロンを出現（3人）
    /// </summary>
    public void SUMMON_RED_EPRON()
    {
        SaveProgress();
        // Touch stays off until Update sees the last cat in its Wait animation; Update then also
        // stops the camera tracking started below.
        TouchController.m_TouchableFlag = false;

        for (int idx = 0; idx < TRAM_CATS_COUNT; ++idx)
        {
            // Each cat gets its loop index (0, 1 or 2) as characterId and the tram as its target.
            var stateInfo = new CharacterState_Tutorial_MoveTram.af();
            stateInfo.characterId = idx;
            stateInfo.target = MapController.sInstance.m_tramObject;

            // A fresh copy of the normal cat prefab is parented to the tram's inner m_tram
            // transform, not to the tram object itself.
            var prefab = Object.Instantiate(TutorialController.sInstance.m_CatPrefab.m_Normal);
            var script = prefab.GetComponent<Character>();
            script.transform.parent = MapController.sInstance.m_tramObject.m_tram.transform;
            script.RandomMoveSpped = false;
            script.SetStartState(CharacterState.Tutorial_MoveTram, stateInfo);

            m_TutorialCats.Add(script);
        }

        // The camera follows the first cat, using the focus offset and size.
        GameCamera.StartTrackingWithDetail(m_TutorialCats[0].transform, m_GameCameraOffset, GameCamera.TrackingCameraHighSpeed, FOCUS_GAME_CAMERA_SIZE);
    }

    /// <summary>
    /// 赤エプロンのテロップ「早くトラムを動かしたい」
    /// </summary>
    public void SPEECH70()
    {
        Speech(Tutorial.SpeechCatType.WORKER, 70, 0.0f, true);
    }

    /// <summary>
    /// マダオのテロップ「トラムをタップしよう」
    /// </summary>
    public void SPEECH71()
    {
        Speech(Tutorial.SpeechCatType.CAT, 71, 0.0f, true);
    }

    /// <summary>
    /// トラムをタップするまで待つ
    /// </summary>
    public void WAIT_TAP_TRAM_AFTER_REPAIR()
    {
        line.ActiveGameArrow(m_TramOffset, m_TramTrans);
        GameCamera.MoveHighSpeed(m_TramTrans.position);

        // タップを未操作にする
        m_HasTappedTramAfterRepair = false;
    }

    // 外部からの強制終了命令用
    public void ForceQuitTutorial()
    {
        QuitTutorial();
    }

    protected override void Update()
    {
        base.Update();

        if (null == sInstance)
        {
            sInstance = this;
        }

        // Nothing advances off the first map, and nothing at all until MapController and its tram
        // exist.
        if (PlayerController.sInstance.IsFirstMap())
        {
            if (null == m_TramTrans)
            {
                if (null == MapController.sInstance || null == MapController.sInstance.m_tramObject)
                {
                    return;
                }
                m_TramTrans = MapController.sInstance.m_tramObject.transform;
                m_Tram = MapController.sInstance.m_tramObject;
            }

            // SPEECH55, SPEECH56, SPEECH70 and SPEECH71 have no case here, so Update never
            // advances them.
            switch ((StateList)Progress)
            {
                case StateList.WAIT_UNLOCK_FUNCTION:
                    if (FunctionController.I.IsFunctionUnlocked(FunctionType.SECOND_ISLAND))
                    {
                        NextTutorial();
                    }
                    break;

                case StateList.WAIT_TAP_TRAM_BEFORE_REPAIR:
                    if (m_HasTappedTramBeforeRepair)
                    {
                        NextTutorial();
                    }
                    break;

                case StateList.WAIT_REPAIR_TRAM:
                    if (m_Tram.HasExtended())
                    {

                        // タップを未操作にする
                        m_HasTappedTramAfterRepair = false;

                        NextTutorial();
                    }
                    break;

                case StateList.SUMMON_RED_EPRON:
                    if (TRAM_CATS_COUNT <= m_TutorialCats.Count)
                    {
                        // With TRAM_CATS_COUNT at 3, index 2 is the last cat spawned; the count
                        // check keeps this from running before all three exist.
                        var script = m_TutorialCats[TRAM_CATS_COUNT - 1];
                        if (CharaAnime.Wait == script.animeManager.CurrentAnime)
                        {
                            TouchController.m_TouchableFlag = true;
                            GameCamera.StopTracking();
                            NextTutorial();
                        }
                    }
                    break;

                case StateList.WAIT_TAP_TRAM_AFTER_REPAIR:
                    if (m_HasTappedTramAfterRepair)
                    {
                        NextTutorial();
                    }
                    break;
            }
        }
    }

    public static void OnTappedTram()
    {
        // Both flags are set whichever step is active; the one not being waited on is cleared
        // again when its step starts.
        m_HasTappedTramBeforeRepair = true;
        m_HasTappedTramAfterRepair = true;
    }
}
