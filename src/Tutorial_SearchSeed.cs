/*
 * Introduces butterflies. After a delay and speech 30, a dialog explains them. At Progress 3,
 * Update spawns a tutorial butterfly on the first cached flowerbed. At Progress 4, an arrow points
 * at its Sprite child, and once the butterfly is touched or finished, speech 31 follows.
 * m_Butterfly is set only by Update, so WAIT_TAP_BUTTERFLY depends on Update having created it
 * first.
 */
using System.Collections.Generic;
using static Tutorial;

public class Tutorial_SearchSeed : TutorialBase2<Tutorial_SearchSeed>
{
    private int m_SetUppedFlowerBedCount;
    private ButterflyAnimationManager m_Butterfly;
    /// <summary>
    /// Flowerbed components under m_FlowerBedBox; the list is rebuilt whenever its size differs
    /// from the box's child count.
    /// </summary>
    private List<FlowerBedManager> m_Flowerbeds = new List<FlowerBedManager>();

    public enum StateList
    {
        DELAY,              //解放後デモスタート待ち
        SPEECH30,           //デュークスピーチ
        BUTTERFLY_DIALOG,   //ダイアログ
        APPER_BUTTERFLY,    //蝶出現
        WAIT_TAP_BUTTERFLY, //蝶タップまち
        SPEECH31,           //デュークのスピーチ
    }

    //-----------------------------

    public void DELAY()
    {
        SaveProgress();
        NextTutorial(2f);
    }

    public void SPEECH30()
    {
        SaveProgress();
        Speech(SpeechCatType.AKINDO, 30, 0f, true);
    }

    //ダイアログ表示
    public void BUTTERFLY_DIALOG()
    {
        OpenDialog("FLOWERSEEDTUTORIALTITLE1", "FLOWERSEEDTUTORIALCOMMENT1",
            "TutorialAnime_HowToButterfly", "Tutorial_HowToButterfly", true);
    }

    //蝶出現
    public void APPER_BUTTERFLY()
    {
        SaveProgress();
    }

    public void WAIT_TAP_BUTTERFLY()
    {
        var vec = new UnityEngine.Vector3(0f, 2f, -1f);
        var child = m_Butterfly.transform.FindChild("Sprite");
        line.ActiveGameArrow(vec, child);
    }

    public void SPEECH31()
    {
        SaveProgress();
        Speech(SpeechCatType.AKINDO, 31, 0f, true);
    }

    //------------------------

    //フレーム間処理
    protected override void Update()
    {
        base.Update();

        if (Progress == 3)
        {
            //保険
            if (m_Butterfly != null)
            {
                NextTutorial(0.1f);
            }

            //いー感じに蝶をアピールするまで現在の岸の度数をカウントさせてね
            var flowerbedCountNow = GameController.sInstance.m_FlowerBedBox.transform.childCount;
            // Comparing counts is a cheap test for change. A child without FlowerBedManager keeps
            // the counts unequal, so in that case the list is rebuilt every frame.
            if (m_Flowerbeds.Count != flowerbedCountNow)
            {
                UpdateCachedFlowerbed();
            }

            // With no flowerbed placed, no butterfly appears and the step keeps waiting.
            if (m_Flowerbeds.Count != 0 && m_Butterfly == null)
            {
                m_Butterfly = AnimalController.sInstance.AppearButterflyForTutorial(m_Flowerbeds[0]);
            }
        }
        else if (Progress == 4)
        {
            // Either TOUCH or END ends the wait, so a butterfly that finishes without being tapped
            // still lets the tutorial continue.
            if (m_Butterfly.State == ButterflyAnimationManager.AnimeState.TOUCH
                || m_Butterfly.State == ButterflyAnimationManager.AnimeState.END)
            {
                line.DeactiveGameArrow();
                NextTutorial(3f);
            }
        }
    }

    private void UpdateCachedFlowerbed()
    {
        // A new list replaces the old one, and only children that carry a FlowerBedManager are
        // kept.
        m_Flowerbeds = new List<FlowerBedManager>();
        foreach (UnityEngine.Transform child in GameController.sInstance.m_FlowerBedBox.transform)
        {
            var flowerbed = child.GetComponent<FlowerBedManager>();

            if (flowerbed != null)
            {
                m_Flowerbeds.Add(flowerbed);
            }
        }
    }
}
