/*
 * Runs the tutorial fishing scene from outside calls. Routine hides the rod, float and line, then
 * runs the character along point.Routes. It shows the rod and waits for StartFishing(). The
 * FishingStart animation casts through _ThrowFloat at callback point 5, and the state switches to
 * looping Fishing until the float's landing callback sets landing. It then waits for Reset() and
 * starts the whole round again from the first route point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CallbackInfo = CharacterAnimeManager.CALLBACK_INFO;

public class CharacterState_TutorialFishing : CharacterStateBase
{
    /// <summary>
    /// Set by StartFishing(). Cleared at the top of each round, so a call made before the character
    /// reaches the spot is discarded.
    /// </summary>
    private bool startFishing = false;
    /// <summary>
    /// Set by Reset(). Read only after landing, and cleared at the start of the next round.
    /// </summary>
    private bool reset = false;
    private FishingLine line;
    private FishingRod rod;
    private Float fishingFloat;
    private TutorialFishingPoint point;
    /// <summary>
    /// Cleared by _ThrowFloat and set by the float through _OnLanding.
    /// </summary>
    private bool landing = false;

    public CharacterState_TutorialFishing(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.TutorialFishing, CharacterStateType.Free)
    {
    }

    public void Reset()
    {
        reset = true;
    }

    public void StartFishing()
    {
        startFishing = true;
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        this.point = (TutorialFishingPoint)param;
        Vector3[] routes = this.point.Routes;

        rod = this.point.rod;
        line = this.point.line;
        fishingFloat = this.point.fishingFloat;

        while (true)
        {
            rod.gameObject.SetActive(false);
            fishingFloat.gameObject.SetActive(false);
            line.gameObject.SetActive(false);

            reset = false;
            startFishing = false;

            SetPosition(routes[0]);
            character.SetBack();
            character.SetLeft();
            GotoRunningLiner(routes, false, true);
            yield return null;

            character.SetFront();
            character.SetLeft();
            animeManager.PlayLoop(CharaAnime.FishWait);
            this.point.rod.gameObject.SetActive(true);
            this.point.rod.Setup(this.character);

            // 開始させるまで待つ
            while (!startFishing)
            {
                yield return null;
            }

            // 釣りの始まり
            var callback = new CallbackInfo(5, this._ThrowFloat);
            // The rod follows the animation during the cast, then is held fixed with zero bend
            // while the line is out.
            rod.Mode = FishingRod.MODE.SyncObjectAnimation;
            PlayAnimeAsync(CharaAnime.FishingStart, new CallbackInfo[] { callback });
            yield return null;

            // 釣りアニメに遷移して広げてく
            rod.Mode = FishingRod.MODE.Fixed;
            rod.FixedBend = 0;
            animeManager.PlayLoop(CharaAnime.Fishing);

            // 着水するまで待つ
            while (!landing)
            {
                yield return null;
            }
            // After landing, the line switches from the in-flight Dangle2 mode to Dangle2To1.
            line.Mode = FishingLine.MODE.Dangle2To1;

            // リセットされるまで待つ
            while (!reset)
            {
                yield return null;
            }
        }
    }

    private void _OnLanding()
    {
        landing = true;
    }

    private void _ThrowFloat()
    {
        // ウキを投げる
        this.fishingFloat.Reset();
        landing = false;

        // The target fishingPoint is in the point's local space. TransformPoint turns it into the
        // world position the float is thrown to from the rod tip.
        fishingFloat.Throw(this.rod.GetTopPointTransform().position, this.point.transform.TransformPoint(point.fishingPoint), this._OnLanding);

        line.Setup(this.character);

        // 糸をセット
        line.SetBeginPoint(this.rod.GetTopPointTransform(), Vector3.zero);
        line.SetEndPoint(this.fishingFloat.transform, Vector3.zero);
        line.gameObject.SetActive(true);
        line.Mode = FishingLine.MODE.Dangle2;
    }
}
