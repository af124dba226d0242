/*
 * Runs one pass of the Moon16Rabbit kine work as a decoparts state, using the decoparts object
 * from the base class. DecopartsRoutine looks up the event's components and goes to the object. It
 * then walks to the entry point and the first KINE action point, faces according to the object's
 * turn, and plays Kine a random number of times before walking back. When the object moves, this
 * state finishes the object first and then defers to the base handler.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedMoon16Rabbit_Free : CharacterState_DecopartsBase {
    Moon16Rabbit m_Decoparts;

    EventBreedManager m_EventBreed;
    ObjectManager m_ObjManager;

    public CharacterState_EventBreedMoon16Rabbit_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.EventBreedMoon16Rabbit_Free) {
    }

    public override void OnFinished() {
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null) {
            m_Decoparts.Finish();
        }
    }

    /// <summary>
    /// Not an iterator itself, so RestoreShadow and Finish run as soon as this is called, before
    /// the base coroutine it returns is stepped.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving() {
        RestoreShadow();
        if (m_Decoparts != null) {
            m_Decoparts.Finish();
        }

        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// decoparts comes from the base class. The EventBreedManager, ObjectManager and Moon16Rabbit
    /// are read from it, so it must carry an EventBreedManager.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
        m_EventBreed = decoparts.GetComponent<EventBreedManager>();
        m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
        m_Decoparts = m_EventBreed.GetComponent<Moon16Rabbit>();

        GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero);
        yield return null;

        RunAsyncAndBlockedResume(_GuestKineAction());
        yield return null;
    }

    IEnumerator _GuestKineAction() {

        var param = m_Decoparts.GetActionParam(Moon16Rabbit.ACTION_TYPE.KINE);

        GotoRunningLiner(m_Decoparts.GetEntryPoint());
        yield return null;

        GotoRunningLinerNoNormalize(TransformPoint(param.actionPointList[0]));
        yield return null;

        // Facing follows the object's turn: right normally, left when turned.
        if (m_Decoparts.IsTurned() == false) {
            character.Direction = Character.DIRECTION.Right;
        } else {
            character.Direction = Character.DIRECTION.Left;
        }

        // Integer Random.Range excludes the upper bound, so count is 5 to 9. An abort request ends
        // the loop early, and the character still walks back to the entry point.
        var count = Random.Range(5, 10);
        while ((RequestingAbort() == false) && (count > 0)) {
            count--;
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
    /// Counts s down by frame time and stops early, without a further yield, on an abort request.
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
