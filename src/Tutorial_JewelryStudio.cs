/*
 * A single-state tutorial that saves progress and shows merchant speech 36.
 */
using UnityEngine;

public class Tutorial_JewelryStudio : TutorialBase2<Tutorial_JewelryStudio>
{
    public enum StateList
    {
        AKINDOSPEECH36
    }

    /*
     * 商人のセリフ
     */
    public void AKINDOSPEECH36()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 36, 0f, true);
    }
}
