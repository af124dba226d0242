/*
 * Runs the P-KID's event tutorial. Waiting states alternate with speeches by Gachapin, Mukku and a
 * cat, and then the DECORATION shop button and the PKIDSFLAG item are pointed at. Each
 * WAIT_ENABLE_EVENT state saves progress, and Update advances it when IsPKidsOrderEventEnable
 * returns true. Leaving WAIT_ENABLE_EVENT5 at Progress 8, or a server skip, puts one PKIDSFLAG in
 * the box if none is there.
 */
using UnityEngine;
using static Tutorial;

/// <summary>P-KID's用チュートリアル.</summary>
public class Tutorial_PKids : TutorialBase2<Tutorial_PKids>
{
	public enum StateList
	{
		WAIT_ENABLE_EVENT1,	    //開放待ち
		GACHAPINSPEECH1,		//ガチャピン発言1
		WAIT_ENABLE_EVENT2,	    //開放待ち

		MUKKUSPEECH1,	        //ムック発言1
		WAIT_ENABLE_EVENT3,	    //開放待ち

		SPEECH54,		        //オーダー出現
		WAIT_ENABLE_EVENT4,	    //開放待ち

		MUKKUSPEECH2,	        //ムック発言2
		WAIT_ENABLE_EVENT5,	    //開放待ち

		GACHAPINSPEECH2,		//ガチャピン発言2
		WAIT_ENABLE_EVENT6,	    //開放待ち

		OPEN_SHOP0,	            //ショップ開く
		OPEN_SHOP1,	            //フラグ
		WAIT_ENABLE_EVENT7,	    //開放待ち

        WAIT_REPOSIT_PKIDSFLAG, //成功時の市旗再配置待ち
    }

	//-----------------------------
	
	//開放待ち
	public void WAIT_ENABLE_EVENT1(){
		SaveProgress();
	}
	
	//ガチャピン発言
	public void GACHAPINSPEECH1(){
		Speech(SpeechCatType.GACHAPIN, 1, 0f, true);
	}
	
	//開放待ち
	public void WAIT_ENABLE_EVENT2(){
		SaveProgress();
	}
	
	//ムック発言
	public void MUKKUSPEECH1(){
		Speech(SpeechCatType.MUKKU, 1, 0f, true);
	}
	
	//開放待ち
	public void WAIT_ENABLE_EVENT3(){
		SaveProgress();
	}
	
	//ネコ発言
	public void SPEECH54(){
		Speech(SpeechCatType.CAT, 54, 0f, true);
	}
	
	//開放待ち
	public void WAIT_ENABLE_EVENT4(){
		SaveProgress();
	}
	
	//ムック発言
	public void MUKKUSPEECH2(){
		Speech(SpeechCatType.MUKKU, 2, 0f, true);
	}
	
	//開放待ち
	public void WAIT_ENABLE_EVENT5(){
		SaveProgress();
	}
	
	//ガチャピン発言
	public void GACHAPINSPEECH2(){
		Speech(SpeechCatType.GACHAPIN, 2, 0f, true);
	}

    //開放待ち
    public void WAIT_ENABLE_EVENT6()
    {
        SaveProgress();
    }

    //ショップ開く
    public void OPEN_SHOP0()
    {
        SetArrowOnShopButtonAndWait( ShopType.DECORATION ) ;
    }

    //フラグ開く
    public void OPEN_SHOP1()
    {
        // The flag being pointed at was placed in the box when Progress 8 was left, or by a server
        // skip.
        SetArrowOnShopItemAndWait( ItemList.PKIDSFLAG.ToString(), false, true, true, false ) ;
    }

	//開放待ち
	public void WAIT_ENABLE_EVENT7(){
		SaveProgress();
	}
    public void WAIT_REPOSIT_PKIDSFLAG()
    {
    }

    protected override void Update()
    {
        base.Update() ;

        // Every branch is the same event check on a waiting state: Progress 0, 2, 4, 6, 8, 10 and
        // 13 are WAIT_ENABLE_EVENT1 to WAIT_ENABLE_EVENT7 in enum order.
        if( Progress == 0 ){
            if( EventController.IsPKidsOrderEventEnable()  ){
                NextTutorial() ;
            }
        }
        else if( Progress == 2 ){
            if( EventController.IsPKidsOrderEventEnable()  ){
                NextTutorial() ;
            }
        }
        else if( Progress == 4 ){
            if( EventController.IsPKidsOrderEventEnable()  ){
                NextTutorial() ;
            }
        }
        else if( Progress == 6 ){
            if( EventController.IsPKidsOrderEventEnable()  ){
                NextTutorial() ;
            }
        }
        else if( Progress == 8 ){
            if( EventController.IsPKidsOrderEventEnable()  ){
                // The flag is granted before the shop steps that point at it, and only when none
                // is in the box, so passing here again adds no second one.
                if( PlayerController.InBox(ItemList.PKIDSFLAG) == false ){
                    PlayerController.AddBoxItemList(ItemList.PKIDSFLAG, 1) ;
                }
                NextTutorial() ;
            }
        }
        else if( Progress == 10 ){
            if( EventController.IsPKidsOrderEventEnable()  ){
                NextTutorial() ;
            }
        }
        else if( Progress == 13 ){
            if( EventController.IsPKidsOrderEventEnable()  ){
                NextTutorial() ;
            }
        }
    }

    public override void OnTutorialSkipFromServer()
    {
        base.OnTutorialSkipFromServer();
        // スキップしたらフラグをもたせる.
        if ( PlayerController.InBox(ItemList.PKIDSFLAG) == false ) {
            PlayerController.AddBoxItemList(ItemList.PKIDSFLAG, 1) ;
        }
    }
}
