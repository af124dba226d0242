/*
 * Runs a character's visit to a JapaneseCafe decoration. DecopartsRoutine builds every position as
 * the decoration's local position plus an offset from RoutineParam, walks the character to a start
 * point and slides it into the seat. It then runs either the eating sequence or the sleeping
 * sequence, and walks back to m_EntryPos. The position fields, m_Index and isEatMode must be set
 * by DecopartsRoutine before the helper coroutines read them. m_cafe and m_Index are also read by
 * OnFinished and OnDecopartsMoving, which both hide the food at m_Index and turn the shadow back
 * on.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_JapaneseCafe : CharacterState_DecopartsBase {
    JapaneseCafe m_cafe;
    JapaneseCafe.RoutineParam m_Param;

    Vector3 m_BasePos;
    Vector3 m_EntryPos;
    Vector3 m_ActionPos;
    Vector3 m_ActionStartPos;
    int m_Index;
    bool isEatMode;
    Vector3 m_foodPosition;
    Vector3 m_sitUpPos;

    float time = 0f;
    float timer = 1F;


    // コンストラクタ
    public CharacterState_Decoparts_JapaneseCafe(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_JapaneseCafe) {}

    // 基本的にはオーバーライドして呼ばないこと
    protected override IEnumerator OnDecopartsMoving() {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        playing = false;

        animeManager.SetActiveShadow(true);
        // m_cafe is assigned only inside DecopartsRoutine, so it can still be null here; the check
        // skips the food when no visit has begun.
        if (m_cafe != null) {
            m_cafe.HideFood(m_Index);
        }
        yield return null;
    }

    // 終了処理
    public override void OnFinished() {
        base.OnFinished();

        animeManager.SetActiveShadow(true);

        if (m_cafe != null) {
            // m_Param is also null until DecopartsRoutine runs. Finish needs its useMask, while
            // HideFood needs only the cafe and m_Index.
            if (m_Param != null) {
                m_cafe.Finish(m_Param.useMask);
            }
            m_cafe.HideFood(m_Index);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
        m_cafe = (JapaneseCafe)decoparts;
        m_Param = (JapaneseCafe.RoutineParam)param_;

        m_BasePos = m_cafe.CacheTrans.localPosition;
        m_EntryPos = m_BasePos + m_Param.entryPoint;
        m_ActionPos = m_BasePos + m_Param.sitPoint;
        // Lerp clamps its factor to 0..1. Example: entry offset (0,0,0), sit offset (1,0,0) and
        // sitStartTiming 0.25 give a start point of (0.25,0,0) relative to the base. The character
        // walks only this far, and _SitDownToPos slides it the rest of the way.
        m_ActionStartPos = Vector3.Lerp(m_EntryPos, m_ActionPos, m_Param.sitStartTiming);
        m_Index = m_Param.index;

        isEatMode = m_Param.isEatMode;
        m_foodPosition = m_BasePos + m_Param.foodPosition;
        m_sitUpPos = m_BasePos + m_Param.actionPoint;

        KeepGotoNoNormalize(m_ActionStartPos);
        yield return null;

        SetDirection(false);

        // The shadow stays hidden while playing is true. If the routine stops before its own
        // restore below, OnFinished or OnDecopartsMoving turns the shadow back on.
        animeManager.SetActiveShadow(false);
        playing = true;

        //// 実行
        RunAsyncAndBlockedResume(_SitDownToPos());
        yield return null;

        RunAsyncAndBlockedResume(_MainAction());
        yield return null;

        //// 実行
        if (!isEatMode){
          RunAsyncAndBlockedResume(_SitUpToPos());
          yield return null;
        }

        playing = false;

        animeManager.SetActiveShadow(true);
        GotoWalkLinerNoNormalize( m_EntryPos, null, 1.0f );
        yield return null;
    }


    /// <summary>
    /// Slides the character from m_ActionStartPos to m_ActionPos over m_Param.sitTime seconds of
    /// summed frame time. Example: sitTime 0.5 with 0.2 s frames gives factors 0.4, 0.8 and then
    /// 1.2, which Lerp clamps to the seat. The final SetPosition snaps exactly onto the seat. With
    /// a sitTime of zero or less, the loop is skipped and only the snap happens.
    /// </summary>
    IEnumerator _SitDownToPos() {

      animeManager.Play(CharaAnime.Sitdown);

      float total = 0f;
      float limit = m_Param.sitTime;
      while (total < limit) {
        total += Time.deltaTime;
        SetPosition(Vector3.Lerp(m_ActionStartPos, m_ActionPos, total / limit));
        yield return null;
      }
      SetPosition(m_ActionPos);

      yield return null;
    }

    IEnumerator _MainAction() {
        if (isEatMode){
          RunAsyncAndBlockedResume(_EatIce());
        }else{
          RunAsyncAndBlockedResume(_OverSleep());
        }

        yield return null;
    }

    /// <summary>
    /// The loop body ends in break, so the eating sequence runs at most once, and not at all if an
    /// abort is already requested on entry. Food stages go 0, 1, 1, 2 with each bite, and each
    /// pause between bites is a random 1 to 3 seconds.
    /// </summary>
    IEnumerator _EatIce() {

        while (!RequestingAbort()){
            WaitForSecond(2f);
            yield return null;

            m_cafe.PlayFoodAnime(m_Index, 0, CharaAnime.EatBegin);
            PlayAnimeAsync(CharaAnime.EatBegin, false);
            yield return null;

            m_cafe.PlayFoodAnime(m_Index, 0, CharaAnime.EatWait);
            PlayLoop(CharaAnime.EatWait);
            yield return null;

            WaitForSecond( Random.Range(1f, 3f));
            yield return null;

            m_cafe.PlayFoodAnime(m_Index, 1, CharaAnime.EatMiddle);
            PlayAnimeAsync(CharaAnime.EatMiddle, false);
            yield return null;

            PlayLoop(CharaAnime.EatWait);
            yield return null;
            WaitForSecond( Random.Range(1f, 3f));
            yield return null;

            m_cafe.PlayFoodAnime(m_Index, 1, CharaAnime.EatMiddle);
            PlayAnimeAsync(CharaAnime.EatMiddle, false);
            yield return null;

            PlayLoop(CharaAnime.EatWait);
            yield return null;
            WaitForSecond( Random.Range(1f, 3f));
            yield return null;

            m_cafe.PlayFoodAnime(m_Index, 2, CharaAnime.EatMiddle);
            PlayAnimeAsync(CharaAnime.EatMiddle, false);
            yield return null;

            m_cafe.PlayFoodAnime(m_Index, 2, CharaAnime.Wait);
            PlayLoop(CharaAnime.EatWait);
            yield return null;

            WaitForSecond( Random.Range(1f, 3f));
            yield return null;

            PlayAnimeAsync(CharaAnime.EatEnd, false);
            yield return null;

            m_cafe.EatEnd(m_Index);
            PlayLoop(CharaAnime.Sit);
            yield return null;

            WaitForSecond( 1f );
            yield return null;

            // After the short sit, the character stays for minSittingTime or until an abort
            // request. Then all food at m_Index is vanished.
            WaitForSecondWithRequestingAbort(m_Param.minSittingTime);
            yield return null;

            m_cafe.VanishFoodAll(m_Index);
            break;
        }
        yield return null;
    }


    /// <summary>
    /// The character sleeps while the ice steps through melt stages 1, 2 and 3 at five-second
    /// intervals. It then wakes, stands, looks at the food if there is any, faces front and plays
    /// Angry before the food is vanished.
    /// </summary>
    IEnumerator _OverSleep() {

        PlayAnimeAsync(CharaAnime.SleepBegin, false);
        SetLookDirection(m_EntryPos);
        if( m_cafe.IsTurned() ){
            character.Direction = Character.DIRECTION.Left;
        }else{
            character.Direction = Character.DIRECTION.Right;
        }
        // The sleeping pose sits 0.4 higher and 0.2 to the side picked by IsTurned. After SleepEnd
        // the same offsets are subtracted, which puts the character back on m_ActionPos, the point
        // _GoToPos starts from.
        Vector3 sp=GetPosition();
        sp.y += 0.4f;
        if( !m_cafe.IsTurned() ){
            sp.x += 0.2f;
        }else{
            sp.x -= 0.2f;
        }
        SetPosition(sp);
        yield return null;


        animeManager.PlayLoop(CharaAnime.Sleeping);
        WaitForSecond( 5f );
        yield return null;

        m_cafe.MeltingIceAnimation(m_Index, 1);
        WaitForSecond( 5f );
        yield return null;

        m_cafe.MeltingIceAnimation(m_Index, 2);
        WaitForSecond( 5f );
        yield return null;

        m_cafe.MeltingIceAnimation(m_Index, 3);
        WaitForSecond( 5f );
        yield return null;

        PlayAnimeAsync( CharaAnime.SleepEnd, false);
        WaitForSecond( animeManager.GetAnimeLength( CharaAnime.SleepEnd));
        yield return null;

      sp=GetPosition();
      sp.y -= 0.4f;
      if( !m_cafe.IsTurned() ){
          sp.x -= 0.2f;
      }else{
          sp.x += 0.2f;
      }
      SetPosition(sp);
      animeManager.PlayLoop(CharaAnime.Sit2);
      WaitForSecond( 2f);
      yield return null;

        animeManager.Play(CharaAnime.Situp);

        // Slides toward m_sitUpPos over sitTime while the Situp clip plays.
        RunAsyncAndBlockedResume(_GoToPos(m_sitUpPos));

        WaitForSecond( animeManager.GetAnimeLength( CharaAnime.Situp));
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);

        WaitForSecond( Random.Range( 1f, 4f));
        yield return null;

        // The character looks at m_foodPosition only when a food object exists for m_Index.
        // Otherwise the look direction set toward m_EntryPos at the start of the sleep stays.
        JapaneseCafe.FoodObject food = m_cafe.GetFoodObject( m_Index);
        if( food != null){
            SetLookDirection( m_foodPosition);
        }

        PlayLoop( CharaAnime.Wait);

        WaitForSecond( Random.Range( 2f, 5f));
        yield return null;

        character.SetFront();

        WaitForSecond( 0.5f);
        yield return null;

        PlayAnimeAsync( CharaAnime.Angry, false);
        yield return null;
        PlayLoop( CharaAnime.Wait);
        WaitForSecond( 0.5f);
        yield return null;
        m_cafe.VanishFoodAll(m_Index);

        yield return null;

    }

    IEnumerator _SitUpToPos() {

        animeManager.Play(CharaAnime.Situp);

       _GoToPos(m_ActionStartPos);

        yield return null;
    }

    /// <summary>
    /// Always interpolates from m_ActionPos, not from the current position, to point over
    /// m_Param.sitTime. It uses the same clamped factor and final snap as _SitDownToPos.
    /// </summary>
    IEnumerator _GoToPos(Vector3 point) {

        float total = 0f;
        float limit = m_Param.sitTime;
        while (total < limit) {
            total += Time.deltaTime;
            SetPosition(Vector3.Lerp(m_ActionPos, point, total / limit));
            yield return null;
        }
        SetPosition(point);

      yield return null;
    }
}
