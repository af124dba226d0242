/*
 * Takes a character through a waterfall bath. It jumps to the middle point and starts the splash,
 * particles and head animation. It then walks to the action point, idles for a random time, walks
 * back, turns the splash off and jumps out to the entry point. OnDecopartsMoving also turns the
 * splash off, and OnFinished calls Finish with useMask.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WaterFallBath : CharacterState_DecopartsBase
{
    private WaterFallBath deco;
    private WaterFallBath.RoutineParam param;
    private WaterFallBath.WaterFallBathType type;

    public CharacterState_Decoparts_WaterFallBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_WaterFallBath)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && param != null)
        {
            ((WaterFallBath)decoparts).Finish(param.useMask);
        }
    }

    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        if (decoparts != null && param != null)
        {
            ((WaterFallBath)decoparts).SetSplashEnable(param.headAnimation, false);
        }

        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        deco = decoparts.GetComponent<WaterFallBath>();
        param = (WaterFallBath.RoutineParam)_param;

        // All points are offsets from the bath's local position.
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPoint = basePosition + param.entryPoint;
        Vector3 middlePoint = basePosition + param.middlePoint;
        Vector3 actionPoint = basePosition + param.actionPoint;
        type = param.bathType;

        SetLookDirection(middlePoint);
        PlayJumpMotionAsync(middlePoint);
        yield return null;

        deco.CreateParticle(middlePoint);
        deco.SetSplashEnable(param.headAnimation, true);
        deco.PlayHeadAnimation(param.headAnimation);

        GotoWalkLinerNoNormalize(actionPoint);
        yield return null;

        character.SetFront();
        SetDirection(false);

        // Each pass rolls Random.value: below 0.01 plays SurpriseMute and 0.01 up to 0.02 plays
        // FarmCare, about 1% each. Any other roll just keeps the character waiting.
        for (float t = 0f, time = Random.Range(param.minActionTime, param.maxActionTime); t < time;)
        {
            float actionRate = Random.value;
            animeManager.PlayLoop(CharaAnime.Wait);

            yield return null;

            if (actionRate < 0.01f)
            {
                PlayAnimeAsync(CharaAnime.SurpriseMute, false);
                yield return null;
            }
            else if (actionRate < 0.02f)
            {
                PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
            }

            t += Time.deltaTime;
            yield return null;
        }
        GotoWalkLiner(middlePoint);
        yield return null;

        // The splash is turned off before the jump out; OnDecopartsMoving makes the same call for
        // an interrupted bath.
        deco.SetSplashEnable(param.headAnimation, false);
        PlayJumpMotionAsync(entryPoint);
        yield return null;
    }
}
