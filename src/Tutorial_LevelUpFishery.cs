/*
 * Guides the player to buy the next fishing boat. In Progress 0, Update waits until the fishery is
 * unlocked and extended and the fishing level is at least 11. The steps then give speech 42, point
 * at the FISH shop button and point at the boat that GetNextBoatInShop returns. Static flags set
 * through OnTapNewBoat and OnTutorialSkip let Progress 3 (SHOP1) end early. While the skip flag is
 * set, each step method just advances.
 */
using UnityEngine;

using KPI;
using System;
using static Tutorial;


public class Tutorial_LevelUpFishery : TutorialBase2<Tutorial_LevelUpFishery>
{

    public enum StateList
    {
        WAIT_NEW_BOAT,      //ちゅーとりある開始を待機
        AKINDOSPEECH42,     //保険
        SHOP0,              //川タブのみ開き 新しい船に矢印
        SHOP1,              //漁船
    }

    //------------------------

	ItemList BuyableBoat = ItemList.NONE;
    /// <summary>
    /// These flags are static, so they are shared by every instance, and nothing in this class sets
    /// them back to false once set.
    /// </summary>
    static bool HasTappedShopButton = false;
    static bool HasTappedNewBoat = false;  //保険解除用. ObjectButtonのTAPFORCE DEVELOPに連動
    static bool IsTutorialSkip = false;

    //開始待ち.チュートリアルID=41 からの発生. 初Lv11かつ川移住EXT済み.ショップ状態に依存
    public void WAIT_NEW_BOAT()
    {
    }

    public void AKINDOSPEECH42()
    {
        if( IsTutorialSkip )
        {
            NextTutorial();
        }
        else
        {
        SaveProgress();
        Speech(SpeechCatType.AKINDO, 42, 0.0f, true);
        }
    }

    public void SHOP0()
    {
        if( IsTutorialSkip )
        {
            NextTutorial();
        }
        else
        {
        SaveProgress();
            SetArrowOnShopButtonAndWait(ShopType.FISH);
        }
    }

    public void SHOP1()
    {
        if( IsTutorialSkip )
        {
            NextTutorial();
        }
        else
        {
        SaveProgress();
		// Stored so the arrow targets the boat that is next in the shop right now; when that is
		// NONE, Update at Progress 3 advances instead.
		BuyableBoat = FisheryController.sInstance.GetNextBoatInShop();
        SetArrowOnShopItemAndWait(BuyableBoat.ToString(), false, false, false, false);
		}
    }

    //フレーム間処理
    protected override void Update()
    {
        base.Update();

        switch( this.Progress )
        {
        case 0:
            if( FunctionController.I.IsFunctionUnlocked(FunctionType.FISHERY)
             && FisheryController.sInstance.m_HasExtended
             && FishingController.sInstance.m_FishingLevel >= 11 )
            {
                NextTutorial() ;
            }
            break ;

        // Progress 3 is SHOP1. It ends when the new boat has been tapped, when no boat is left to
        // buy, or when a skip was requested.
        case 3:
            //保険&このステップを飛ばすイベント/プレイリスト報酬を受け取っていたら抜ける
            if( HasTappedNewBoat )
            {
                NextTutorial();
            }
			else if( FisheryController.sInstance.GetNextBoatInShop() == ItemList.NONE ){
				//ここに来た時点でここまでの処理で船を買い切ってたら抜ける. 
                NextTutorial();
            }else if( IsTutorialSkip){
                NextTutorial();
            }
            break ;
        }

	}

    public static void OnTapShopButton()
    {
        HasTappedShopButton = true;
    }
    public static void OnTapNewBoat()
    {
        HasTappedNewBoat = true;
    }
    public static void OnTutorialSkip()
    {
        IsTutorialSkip = true;
    }
    public override void OnTutorialSkipFromServer()
    {
        base.OnTutorialSkipFromServer();
    }
}
