/*
 * Plays a reaction when the character is focused on, and keeps it going while the name plate UI
 * stays active. With accessory special motions, it repeats randomly chosen motions until the plate
 * closes. Without them, it plays one weighted random reaction, then faces front and idles until
 * the plate closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Focus : CharacterStateBase
{
    public CharacterState_Focus(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Focus, CharacterStateType.Work)
    {
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        var specialMotions = character.m_AccessoryManager.GetSpecialMotions();
        if (0 < specialMotions.Count)
        {
            // The do-while runs at least one motion even if the plate is already closed.
            do
            {
                var targetMotion = specialMotions[UnityEngine.Random.Range(0, specialMotions.Count)];
                if (targetMotion.SpecialMotion == CharaAnime.CatPlay)
                {
                    // Random.Range(2, 3) with ints excludes the upper bound, so the count is
                    // always 2.
                    PlaySleep(targetMotion.SpecialMotion, UnityEngine.Random.Range(2, 3));
                    yield return null;
                }
                else if (targetMotion.SpecialMotion == CharaAnime.YukataGoldFish || targetMotion.SpecialMotion == CharaAnime.YukataFireWork)
                {
                    animeManager.SetToolColor(targetMotion.SpecialMotion, "YUKATA_FAN_COLOR", targetMotion.SpecialMotionColor);
                    // After the tool colour is set, the Yukata motions alternate with Wait five
                    // times.
                    for (int i = 0; i < 5; i++)
                    {
                        PlayAnimeAsync(targetMotion.SpecialMotion, 2);
                        yield return null;
                        PlayAnimeAsync(CharaAnime.Wait);
                        yield return null;
                    }
                }
                else
                {
                    if (targetMotion.SpecialMotion == CharaAnime.RainCoat)
                    {
                        animeManager.SetToolColor(CharaAnime.RainCoat, "RAINCOAT0", targetMotion.SpecialMotionColor);
                    }
                    PlayAnimeAsync(targetMotion.SpecialMotion, UnityEngine.Random.Range(2, 3));
                    yield return null;
                }
            } while (UIController.sInstance.NamePlate.gameObject.activeSelf);
        }
        else
        {
            // per falls in 0..99 and is checked against cumulative thresholds. Example: with Glad
            // 30, Tumble 20 and Angry 10, values 0–29 give Glad, 30–49 Tumble, 50–59 Angry and
            // 60–99 Surprise. Whatever is left of 100 goes to Surprise.
            int per = UnityEngine.Random.Range(0, 100);
            if (per < Param.GladInWalkingTap)
            {
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
            }
            else if (per < Param.GladInWalkingTap + Param.TumbleInWalkingTap)
            {
                PlayAnimeAsync(CharaAnime.Tumble);
                yield return null;
            }
            else if (per < Param.GladInWalkingTap + Param.TumbleInWalkingTap + Param.AngryInWalkingTap)
            {
                PlayAnimeAsync(CharaAnime.Angry);
                yield return null;
            }
            else
            {
                PlayAnimeAsync(CharaAnime.Surprise);
                yield return null;
            }

            // Facing front and the looping Wait are set once, before the per-pass poll for the
            // plate to close.
            if (UIController.sInstance.NamePlate.gameObject.activeSelf)
            {
                character.SetFront();
                animeManager.PlayLoop(CharaAnime.Wait);
                yield return null;
            }

            while (UIController.sInstance.NamePlate.gameObject.activeSelf)
            {
                yield return null;
            }
        }
    }
}
