/*
 * Shows cat speeches 108 and 109 once the exchange button model reports exchange id EVENT_ID.
 * Until then, Progress 0 saves its state and Update polls ExchangeButtonManager every frame.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_NyanOval : TutorialBase2<Tutorial_NyanOval>
{
    static int EVENT_ID = 2 ;

	public enum StateList
	{
		WAIT_ENABLE_EVENT = 0,		//開放待ち
		SPEECH_01 ,                 //ネコねこ発言1
        SPEECH_02 ,                 //ねこねこ発言2
    }

	//-----------------------------

	public void WAIT_ENABLE_EVENT(){
		SaveProgress();
	}

	public void SPEECH_01(){
        Speech(SpeechCatType.CAT, 108, 0f, true) ;
	}
	public void SPEECH_02(){
        Speech(SpeechCatType.CAT, 109, 0f, true) ;
	}

    protected override void Update()
    {
        base.Update();

        if( Progress == 0 ) {
            // Each link is checked for null, so the poll simply waits until the manager and its
            // model exist.
            if ( ExchangeButtonManager.sInstance != null
              && ExchangeButtonManager.sInstance.GetExchangeUIButtonModel() != null
              && ExchangeButtonManager.sInstance.GetExchangeUIButtonModel().exchangeId == EVENT_ID ) {
                NextTutorial(0) ;
            }
        }
    }
}
