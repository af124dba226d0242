using UnityEngine;
using System.Collections;
using System;

public class NewsDialog :DialogBase
{
	public WebViewObject m_WebViewObject;

	private string m_Url;

	//Webページの表示領域（画像に対する割合で指定。Landscape）
	//縦長画面でのWebViewの配置のずれを考慮しないってことにしちゃいました（ごめんなさい）
	//WebViewの指定座標は0~1の指定しかなく中央揃えで指定した場合ジャストな位置にならず訳分かんねーことになるので関係ないとこに飛ばしてます
	public MarginSet m_WebViewViewportLandscape;

	protected override bool DontPlayOpenAnimation {
		get {
			return true;
		}
	}
	protected override bool DontPlayCloseAnimation {
		get {
			return true;
		}
	}

	private GameObject _tweenHost1;
	private GameObject _tweenHost2;

	private GameObject tweenHost1 {
		get {
			if(!_tweenHost1) {
				_tweenHost1=new GameObject("TweenHost1");
				_tweenHost1.transform.parent=transform;
			}
			return _tweenHost1;
		}
	}
	private GameObject tweenHost2 {
		get {
			if(!_tweenHost2) {
				_tweenHost2=new GameObject("TweenHost2");
				_tweenHost2.transform.parent=transform;
			}
			return _tweenHost2;
		}
	}

	protected override bool IsCloseAnimationPlaying {
		get {
			return _isCloseAnimationPlaying;
		}
	}
	private bool _isCloseAnimationPlaying;

	// 外部から呼ぶそのものズバリなメソッド
	public void OpenURL(string url)
	{
		//先に値をセットしてっと
		m_Url=url;
		//WebViewを準備してからアニメーションを開始したかったが、多分無理っぽいから
		//アニメーション開始してから徐々にWebViewも作成を開始する感じで
		PlayOpenAnimation("OpenDialog", this);
	}

	public void SetURL(string url){
		m_Url = url;
	}

	// これは勝手に呼び出されるメソッド
	protected override void StartOpen()
	{
		if(_isCloseAnimationPlaying)
			return;

		var pos=transform.localPosition;
		float z=pos.z;

		//ダイアログ自体の座標を画面外に移動
		transform.localPosition=new Vector3(0f, -1000f, z);

		//ダイアログを弾ませる
		iTween.Stop(tweenHost1);
		iTween.ValueTo(tweenHost1, new Hashtable{
			{"from", 0f},
			{"to", 1f},
			{"onupdatetarget", gameObject},
			{"onupdate", "OpenTween1"},
			{"time", 0.4f},
			{"easetype", iTween.EaseType.easeInQuad},
		});

		//スタートパーティクルを再生
		Invoke("PlayStarParticles", 0.3f);

		//ダイアログのスケールをバウンドさせる。さらに(ここ重要)完了後に「Webページを開く」を呼び出すようにする
		iTween.Stop(tweenHost2);
		iTween.ValueTo(tweenHost2, new Hashtable{
			{"from", new Vector3(0.7f, 0.7f, 1f)},
			{"to", new Vector3(1f, 1f, 1f)},
			{"onupdatetarget", gameObject},
			{"onupdate", "OpenTween2"},
			{"oncompletetarget", gameObject},
			{"oncomplete", "OpenTween2Complete"},
			{"delay", 0.4f},
			{"time", 0.7f},
			{"easetype", iTween.EaseType.easeOutElastic},
		});

	}


	// WebViewからのイベント受信用メソッド
	void OnEvent(string msg) 
	{
		Debug.Log("*** NewsDialog WebView OnEvent : " + msg);
		string[] spm = msg.Split(new string[] { "::" }, StringSplitOptions.None);
		if (spm.Length == 0) return;
		string request = spm[0];

		switch(request)
		{
		case "OpenURL":
			{
				Debug.Log("OpenURL:" + spm[1]);
				Application.OpenURL(spm[1]);
				break;
			}
		case "OpenUnityDialog":
			{
				if(UIController.sInstance != null && GameController.sInstance != null)
				{
					if(spm[1] == DialogName.AccessoryShopDialog.ToString())
					{
						UIController.sInstance.OpenAccessoryShopDialogAfterClose(name);
						break;
					}
					else if (spm[1] == DialogName.ShopDialog.ToString())
					{
						if(spm.Length > 2 && !string.IsNullOrEmpty(spm[2]))
						{
							UIController.sInstance.OpenShopDialogAfterClose(name, value : spm[2]);
							break;
						}
						UIController.sInstance.OpenShopDialogAfterClose(name);
						break;
					}
					Debug.LogError(string.Format("@@@ WebViewDialog wasn't supported method of {0}", spm[1]));
				}
				break;
			}
		case "MoveOfficialIsland":
			{
				if(spm.Length >= 2)
				{
					UIController.CloseDialog("DialogNews");
					WebRequest.sInstance.GetFriendIslandData(int.Parse(spm[1]),
					                                         (result)=>{
																			FriendListDetailModel model = new FriendListDetailModel();
																			model.userId = result.friendIsland.friendDetail.userId;
																			model.name = result.friendIsland.friendDetail.name;
																			model.likeCount = result.friendIsland.friendDetail.likeCount;
																			model.lv = result.friendIsland.friendDetail.lv;
																			model.shopLv = result.friendIsland.friendDetail.shopLv;
																			model.extendFieldLv = result.friendIsland.friendDetail.extendFieldLv;
																			model.address = result.friendIsland.friendDetail.address;
																			FriendIslandController.MoveIsland(result.friendIsland.friendDetail.userId.ToString(), model, true);
																		},
																		()=>{
																			if(BackGroundAnimation.sInstance != null 
																			   && BackGroundAnimation.sInstance.IsDark
																			   && !BackGroundAnimation.sInstance.SetBgFlag)
																			{
																				BackGroundAnimation.sInstance.SetBg(false, true);
																			}
																		});
				}
				break;
			}
		}
	}

	// これは勝手に呼び出されるメソッド
	protected override void Open()
	{

	}

	// これは勝手に呼び出されるメソッド
	protected override void FinishOpen()
	{
	}

	// これは勝手に呼び出されるメソッド
	protected override void Opened()
	{
		CheckTouch();
	}

	// これは勝手に呼び出されるメソッド
	protected override void StartClose()
	{
		if(m_WebViewObject != null)
		{
			m_WebViewObject.SetVisibility(false);
			Destroy(m_WebViewObject);
			Destroy(m_WebViewObject.gameObject);
			m_WebViewObject = null;
		}

		_isCloseAnimationPlaying=true;

		//ダイアログを閉じるトウィーンを行う
		iTween.Stop(tweenHost1);
		iTween.ValueTo(tweenHost1, new Hashtable{
			{"from", Vector3.one},
			{"to", new Vector3(.9f, 1.4f, 1f)},
			{"onupdatetarget", gameObject},
			{"onupdate", "CloseTween1"},
			{"time", 0.2f},
			{"easetype", iTween.EaseType.easeOutCubic},
		});

		float z=transform.localPosition.z;

		iTween.Stop(tweenHost2);
		iTween.ValueTo(tweenHost2, new Hashtable{
			{"from", new Vector3(0f, 0f, z)},
			{"to", new Vector3(0f, -1000f, z)},
			{"onupdatetarget", gameObject},
			{"onupdate", "CloseTween2"},
			{"delay", 0.2f},
			{"time", 0.2f},
			{"easetype", iTween.EaseType.easeInCubic},
		});

		//パーティクルだす
		Invoke("PlayStarParticles", 0.2f);

		//自身の終了処理
		Invoke("OnCloseAnimationStop", 0.3f);

		// お知らせボタンを赤丸から白丸にするリクエスト
		WebRequest.sInstance.GetPresentList(null, null);
	}

	// これは勝手に呼び出されるメソッド
	protected override void Close()
	{

	}

	// これは勝手に呼び出されるメソッド
	protected override void FinishClose()
	{
		TutorialLine.StopTutorialByNews = false;
		this.gameObject.SetActive(false);
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}
	// ボタンが押下されたら呼び出される。
	// @param	iButton	[i] 押下されたボタン。
	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		switch(name)
		{
		case "CloseButton":
		{
			UIController.CloseDialog(this.name);
		}
		break;
		}
	}

	void OnEnable()
	{
		transform.localScale=new Vector3(0f, 0f, 1f);
	}

	/*********************************************
		自身ファイルの独自メソッド
	 *********************************************/

	//WebViewをゼロから作り直してページを読み込み直す
	private void LoadWebPage()
	{
		//WebView構築
		m_WebViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();

		m_WebViewObject.Init(OnEvent);

		m_WebViewObject.SetMargins(
			(int)(m_WebViewViewportLandscape.left * Screen.width),
			(int)(m_WebViewViewportLandscape.top * Screen.height),
			(int)(m_WebViewViewportLandscape.right * Screen.width),
			(int)(m_WebViewViewportLandscape.bottom * Screen.height)
		);

#if !UNITY_EDITOR
		if(CookieManager.HasCookie())
		{
			m_WebViewObject.SetCookie(Drarivan.SingletonBehaviour<Drarivan.Networking.Credentials>.Instance.apiHost, Singleton<CookieManager>.I.getPtCookieName(), Singleton<CookieManager>.I.GetPtCookieValue());
		}
		// バージョン情報CookieのセットはiPhone/Androidのみ
		m_WebViewObject.SetCookie(Drarivan.SingletonBehaviour<Drarivan.Networking.Credentials>.Instance.apiHost, "X-Apv", NetworkNative.getNativeVersionCode().ToString());
		m_WebViewObject.LoadURL(HTTP.CreateNonAjaxURL(false, m_Url));

		m_WebViewObject.SetVisibility(true);
#endif
	}

	//----- トゥイーン関連 -----//

	void OpenTween1(float t)
	{
		float z=transform.localPosition.z;
		//y=-1000からy=0に移動
		transform.localPosition=Vector3.Lerp(new Vector3(0f, -1000f, z), new Vector3(0f, 0f, z), t);
		//scale=(0,0,1)から(0.7,0.7,1)に変化
		transform.localScale=Vector3.Lerp(new Vector3(0, 0, 1), new Vector3(.7f, .7f, 1), t);
	}

	void OpenTween2(Vector3 scale)
	{
		transform.localScale=scale;
	}

	void OpenTween2Complete()
	{
		LoadWebPage();
	}

	void CloseTween1(Vector3 scale)
	{
		transform.localScale=scale;
	}

	void CloseTween2(Vector3 pos)
	{
		transform.localPosition=pos;
	}

	void OnCloseAnimationStop()
	{
		_isCloseAnimationPlaying=false;
	}


	void PlayStarParticles()
	{
		var go=Instantiate(ResUtils.LoadResource("Prefabs/DialogNewsStarParticles", typeof(ParticleSystem))) as ParticleSystem;
		go.Play();
		Destroy(go.gameObject, 2f);
	}


	public override bool IsMoneyEnable()
	{
		return false;
	}
}
