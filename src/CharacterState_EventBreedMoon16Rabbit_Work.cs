/*
 * Keeps a character working at the Moon16Rabbit event object. It goes to the object, walks to the
 * entry point and the first KINE action point, and faces according to the object's turn. It then
 * plays Kine alongside the object's animation until an abort is requested, and walks back. At
 * reward state LEVEL1 to LEVEL3 it registers two interrupts. One ends the work with
 * GladAndQuitRoutine once the state leaves LEVEL2/LEVEL3. The other reacts when the ObjectManager
 * is no longer fixed, quitting at LEVEL1 and otherwise restarting from the Init state.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedMoon16Rabbit_Work : CharacterStateBase {
    Moon16Rabbit m_Decoparts;

    EventBreedManager m_EventBreed;
    ObjectManager m_ObjManager;

    public CharacterState_EventBreedMoon16Rabbit_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.EventBreedMoon16Rabbit_Work, CharacterStateType.Work) {

        m_EventBreed = (param as GameObject).GetComponent<EventBreedManager>();

        if (m_EventBreed != null) {
            m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
            m_Decoparts = m_EventBreed.GetComponent<Moon16Rabbit>();
        }

        // Outside LEVEL1 to LEVEL3 neither interrupt check is installed.
        var state = Moon16RabbitEventUtil.GetRewardState();
        if ((state == Moon16RabbitEventUtil.STATE.LEVEL1)
         || (state == Moon16RabbitEventUtil.STATE.LEVEL2)
         || (state == Moon16RabbitEventUtil.STATE.LEVEL3)) {
            RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
            RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
        }
    }

    public override void OnFinished() {
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null) {
            m_Decoparts.Finish();
        }
    }

    /// <summary>
    /// True for any state other than LEVEL2 and LEVEL3, LEVEL1 included.
    /// </summary>
    bool IsRoutineCompleted() {
        var state = Moon16RabbitEventUtil.GetRewardState();
        if ((state == Moon16RabbitEventUtil.STATE.LEVEL2)
         || (state == Moon16RabbitEventUtil.STATE.LEVEL3)) {
            return false;
        } else {
            // 月16兎の相手をやめる
            return true;
        }
    }

    /// <summary>
    /// ObjectReset(false) and the move to the entry point come before GladAndQuitRoutine, so the
    /// exit starts from the entry point.
    /// </summary>
    IEnumerator OnRoutineCompleted() {
        RestoreShadow();

        m_Decoparts.ObjectReset(false);

        SetPosition(m_Decoparts.GetEntryPoint());

        RunAsyncAndBlockedResume(GladAndQuitRoutine());

        yield return null;
    }

    bool IsDecopartsMoving() {
        if (m_ObjManager == null) {
            return false;
        }
        return !m_ObjManager.IsFixed();
    }

    /// <summary>
    /// At LEVEL1 the character quits from a normalized position and LastUseDecopartsTime is
    /// stamped. At other levels the object is reset and the character is parked at the entry point
    /// in the wait loop. It then restarts from EventBreedMoon16Rabbit_Init, which sends it back to
    /// this state.
    /// </summary>
    IEnumerator OnDecopartsMoving() {
        RestoreShadow();

        var state = Moon16RabbitEventUtil.GetRewardState();
        if (state == Moon16RabbitEventUtil.STATE.LEVEL1) {
            // 月16兎の相手をやめる
            SetPosition(NormalizePosition(GetPosition()));
            character.LastUseDecopartsTime = GameController.GetNowTime();
            QuitCurrentState();
            yield return null;
        } else {
            m_Decoparts.ObjectReset(false);

            SetPosition(m_Decoparts.GetEntryPoint());
            animeManager.PlayLoop(CharaAnime.Wait, false);

            yield return null;

            // Moon16Rabbit初期化状態に戻る
            ChangeState(CharacterState.EventBreedMoon16Rabbit_Init, m_EventBreed.gameObject);
            yield return null;
        }

    }


    public override IEnumerator Routine(object param, bool resumed) {

        GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero);
        yield return null;

        RunAsyncAndBlockedResume(_GuestKineAction());
        yield return null;
    }

    IEnumerator _GuestKineAction() {

        var param = m_Decoparts.GetActionParam(Moon16Rabbit.ACTION_TYPE.KINE);

        GotoRunningLiner(m_Decoparts.GetEntryPoint());
        yield return null;

        // actionPointList must have at least one entry; only the first is used.
        GotoRunningLinerNoNormalize(TransformPoint(param.actionPointList[0]));
        yield return null;

        if (m_Decoparts.IsTurned() == false) {
            character.Direction = Character.DIRECTION.Right;
        } else {
            character.Direction = Character.DIRECTION.Left;
        }

        // No count limit here: Kine repeats until an abort request, and only then does the walk
        // back to the entry point run.
        while (RequestingAbort() == false) {
            m_Decoparts.AnimePlay();
            PlayAnimeAsync(CharaAnime.Kine);
            yield return null;
        }

        GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint());
        yield return null;
    }

    IEnumerator _WaitAction() {
        GotoRunningLiner(m_Decoparts.GetEntryPoint());
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;
        WaitForSecondWithRequestingAbort(1);
        yield return null;
    }
    Vector3 TransformPoint(Vector3 p) {
        return m_Decoparts.TransformPoint(p);
    }

    void WaitForSecondWithRequestingAbort(float s) {
        RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
    }

    /// <summary>
    /// Counts s down by frame time. Zero or less returns at once, and an abort request ends it
    /// without another yield.
    /// </summary>
    IEnumerator _WaitForSecondWithRequestingAbort(float s) {
        while (s > 0.0f) {
            s -= Time.deltaTime;
            if (RequestingAbort()) {
                yield break;
            }
            yield return null;
        }
    }

    void CatVoice() {
        var ran = Random.Range(0, 80);

        if (ran <= 20) {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
        } else if (ran <= 40) {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
        } else if (ran <= 60) {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
        } else {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
        }
    }
}
