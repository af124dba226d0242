/*
 * Runs one present box that rides a factory belt line, showing a toy, a two-stage box, or a
 * character, and then leaves the belt. Init picks the box colour and toy kind, and may take a
 * character from the factory's house. It places the box at the belt start and hides everything.
 * RequestVisible moves the box from READY to VISIBLE. Update then drives the state machine each
 * frame: VISIBLE advances along the belt, and HIDING either fades the box out (HIDE, then READY)
 * or drops the character at the goal with smoke (SMOKE, then READY). Position, visuals and the
 * character all read the shared m_ToyFactory reference.
 */
using UnityEngine;
using System;

public class ToyFactory_PresentBox : MonoBehaviour{
	public enum STATE{
		READY,
		VISIBLE,
		HIDING,
		HIDE,
		SMOKE,
		NUM
	}

	public enum BOX_KIND{
		PINK,
		BLUE,
		GREEN,
		NUM
	}

	public enum BOX_STATE{
		BOX1,
		BOX2,
		TOY,
		NUM
	}

	public enum TOY_KIND{
		REINDEER,
		BEAR,
		NUM
	}


	STATE m_State = STATE.READY;
	BOX_KIND m_BoxKind = BOX_KIND.PINK;
	TOY_KIND m_ToyKind = TOY_KIND.REINDEER;
	Color m_BoxColor = Color.white;
	Color m_RibbonColor = Color.white;
	public GameObject Box1;
	public GameObject Box2;
	public GameObject ToyA;
	public GameObject ToyB;
	public exSprite Box1Sprite;
	public exSprite Box1RibbonSprite;
	public exSprite Box2Sprite;
	public exSprite Box2RibbonSprite;
	/// <summary>
	/// Seconds into the VISIBLE run at which the factory is told the screen can be pressed. With
	/// the default of 10 and m_TimeMax of 10, this fires on the same frame the box reaches the belt
	/// end.
	/// </summary>
	public float PressTiming = 10f;
	/// <summary>
	/// Seconds into the run at which a carried character is hidden and the box graphics take over
	/// (for example at 6 of 10 seconds, 60% along the belt).
	/// </summary>
	public float ChangeTiming = 6f;
	public ParticleEmitter SmokeEffect;
	ToyFactory m_ToyFactory;
	float m_Time = 0f;
	/// <summary>
	/// Length of the belt run in seconds; m_Time / m_TimeMax is the belt fraction passed to
	/// GetBeltLinePos.
	/// </summary>
	float m_TimeMax = 10f;
	bool m_PressFlag = false;
	bool m_ChangeFlag = false;
	/// <summary>
	/// True while the toy is shown instead of Box1/Box2; starts true on Init and is set false at
	/// ChangeTiming.
	/// </summary>
	bool m_NonBoxFlag = true;
	/// <summary>
	/// Seconds spent in HIDING; also clamped to mark the end of the fade or the smoke delay.
	/// </summary>
	float m_AlphaTime = 0f;
	Character	m_Character = null;

	/// <summary>
	/// Resets every timer and flag, so it must run before each new trip. With a null factory the
	/// character placement, belt position and visuals are skipped, and only colours and Hide apply.
	/// </summary>
	public void Init(ToyFactory fac, bool lottery = true){
		m_State = STATE.READY;
		m_ToyFactory = fac;
		m_Time = 0f;
		m_TimeMax = 10f;
		m_PressFlag = false;
		m_ChangeFlag = false;
		m_NonBoxFlag = true;
		m_AlphaTime = 0f;

		//キャラあった時のクリア
		if(m_Character != null && m_ToyFactory != null){
			// A character kept from the last trip is made visible again and put back at the house
			// position.
			ActiveChara(true);
			m_Character.transform.localPosition = GetHousePosition();
		}

		//ランダムで仕分け
		if(UnityEngine.Random.Range(0,100) <= 50 && lottery != false){
			// Reached when Range(0,100), which excludes 100, gave 0 to 50, roughly 51 times in
			// 100. An already held character is kept; otherwise one is taken from the factory and
			// placed at the belt start plus the factory's base offset.
			if(m_Character == null){
				if(m_ToyFactory != null){
					m_Character = m_ToyFactory.GetHouseChara();
				}

				if(m_Character != null){
					ToyFactory.BeltLineParam param = null;
					if(m_ToyFactory != null){
						m_Character.transform.localPosition = m_ToyFactory.GetBeltLinePos(0f,out param) + m_ToyFactory.TransformPoint(m_ToyFactory.BaseTrans.localPosition);
					}
				}
			}
		}else{
			// Only drops the reference; unlike ClearChara, it does not hand the character back to
			// the house.
			m_Character = null;
		}

		//カラーを決める
		m_BoxKind = (BOX_KIND)UnityEngine.Random.Range(0,(int)BOX_KIND.NUM);
		//オモチャの種類を決める
		m_ToyKind = (TOY_KIND)UnityEngine.Random.Range(0,(int)TOY_KIND.NUM);
		//ピンク箱
		if(m_BoxKind == BOX_KIND.PINK){
			m_BoxColor = new Color32(255, 142, 203, 255);
			m_RibbonColor = new Color32(21, 231, 162, 255);
		}
		//空色箱
		if(m_BoxKind == BOX_KIND.BLUE){
			m_BoxColor = new Color32(89, 241, 255, 255);
			m_RibbonColor = new Color32(255, 186, 0, 255);
		}
		//緑色箱
		if(m_BoxKind == BOX_KIND.GREEN){
			m_BoxColor = new Color32(49, 188, 26, 255);
			m_RibbonColor = new Color32(255, 80, 51, 255);
		}
		// Colours are reassigned with full alpha, which also undoes the fade that BoxAlpha applied
		// in the previous HIDING.
		if(Box1Sprite != null){
			Box1Sprite.color = m_BoxColor;
		}
		if(Box1RibbonSprite != null){
			Box1RibbonSprite.color = m_RibbonColor;
		}
		if(Box2Sprite != null){
			Box2Sprite.color = m_BoxColor;
		}
		if(Box2RibbonSprite != null){
			Box2RibbonSprite.color = m_RibbonColor;
		}

		//初期位置を決める
		if(m_ToyFactory != null){
			ToyFactory.BeltLineParam prm = null;
			// Belt fraction 0 is the start; prm tells SetVisual which box stage belongs there.
			transform.localPosition = m_ToyFactory.GetBeltLinePos(0f,out prm);
			SetVisual(prm);
		}
		// Leaves everything hidden after SetVisual, so nothing shows until the box is running.
		Hide();
	}

	//状態チェック
	public bool IsState(STATE state){
		if(state == m_State){
			return true;
		}
		
		return false;
	}

	//開始リクエストおくる
	public bool RequestVisible(){
		// Only a READY box can start. Starting switches the factory light off, and the next Update
		// begins ExecVisible.
		if(IsState(STATE.READY) != true){
			return false;
		}

		if(m_ToyFactory != null){
			m_ToyFactory.LightActive(false);
		}

		m_State = STATE.VISIBLE;
		return true;
	}

	//箱が開いてるかどうか
	public void SetNonBoxFlag(bool flag){
		m_NonBoxFlag = flag;

		if(m_NonBoxFlag == true){
			VisibleToy();
		}
	}

	//見た目決定
	void SetVisual(ToyFactory.BeltLineParam prm){
		// While a character rides and ChangeTiming has not passed, only its facing follows the
		// factory turn. Otherwise the belt stage picks Box1 or Box2, or the toy is shown while
		// m_NonBoxFlag is true.
		if(prm == null){
			return;
		}

		//キャラが居る時と居ない時
		if(m_Character != null && m_ChangeFlag == false){
			if(m_ToyFactory.IsTurned() == true){
				m_Character.Direction = Character.DIRECTION.Left;
			}else{
				m_Character.Direction = Character.DIRECTION.Right;
			}
		}else{
			//物
			if(m_NonBoxFlag == false){
				if(prm.state == BOX_STATE.BOX1){
					VisibleBox1();
				}
				if(prm.state == BOX_STATE.BOX2){
					VisibleBox2();
				}
			}else{
				VisibleToy();
			}
		}
	}
	
	//全部隠す
	public void Hide(){
		if(Box1 != null){
			Box1.SetActive(false);
		}
		if(Box2 != null){
			Box2.SetActive(false);
		}
		if(ToyA != null){
			ToyA.SetActive(false);
		}
		if(ToyB != null){
			ToyB.SetActive(false);
		}
	}
	//１を見せる
	void VisibleBox1(){
		Hide();
		if(Box1 != null && Box1.activeInHierarchy != true){
			Box1.SetActive(true);
		}
	}
	//２を見せる
	void VisibleBox2(){
		Hide();
		if(Box2 != null && Box2.activeInHierarchy != true){
			Box2.SetActive(true);
		}
	}
	//オモチャを表示
	public void VisibleToy(){
		Hide();
		if(m_ToyKind == TOY_KIND.REINDEER){
			if(ToyA != null && ToyA.activeInHierarchy != true){
				ToyA.SetActive(true);
			}
		}else if(ToyB != null && ToyB.activeInHierarchy != true){
			ToyB.SetActive(true);
		}
	}

	void BoxAlpha(float alpha){
		Color col = Color.white;
		
		if(Box1Sprite != null){
			col = Box1Sprite.color;
			col.a = alpha;
			Box1Sprite.color = col;
		}
		if(Box1RibbonSprite != null){
			col = Box1RibbonSprite.color;
			col.a = alpha;
			Box1RibbonSprite.color = col;
		}

		if(Box2Sprite != null){
			col = Box2Sprite.color;
			col.a = alpha;
			Box2Sprite.color = col;
		}
		if(Box2RibbonSprite != null){
			col = Box2RibbonSprite.color;
			col.a = alpha;
			Box2RibbonSprite.color = col;
		}
	}


	//動作をチェック
	public bool CheckStop(){
		// Stays true from the end of the run until Init resets m_Time.
		if(m_Time >= m_TimeMax){
			return true;
		}

		return false;
	}

	void ExecReady(){
	}
	/// <summary>
	/// Each frame adds deltaTime, clamps it at m_TimeMax and switches to HIDING there. Both timing
	/// flags fire only once per trip.
	/// </summary>
	void ExecVisible(){
		//動作させる
		m_Time += Time.deltaTime;
		//終わったらテーブルに消える
		if(m_Time >= m_TimeMax){
			m_Time = m_TimeMax;
			m_State = STATE.HIDING;
		}

		if(m_ToyFactory != null){
			//画面がタップできるように
			if(m_PressFlag == false && m_Time >= PressTiming){
				m_PressFlag = true;
				m_ToyFactory.SetPressRequestFlag(true);
			}

			//タイミングでキャラに変更する
			if(m_ChangeFlag == false && m_Time >= ChangeTiming){
				// Hides the character and switches to box graphics; SetVisual then stops treating
				// the character as the thing on show.
				m_ChangeFlag = true;
				ActiveChara(false);
				SetNonBoxFlag(false);
			}

			ToyFactory.BeltLineParam prm = null;
			// For example, at m_Time 5 of 10, the box sits at belt fraction 0.5, and a character
			// is pinned to the same world position.
			transform.localPosition = m_ToyFactory.GetBeltLinePos(m_Time / m_TimeMax,out prm);

			if(m_Character != null){
				m_Character.transform.position  = transform.position;
			}
			SetVisual(prm);
		}
	}
	/// <summary>
	/// A box with a character waits 0.1 s, moves the character to the goal (belt fraction 1) and
	/// emits smoke. A box without one fades over 0.5 s.
	/// </summary>
	void ExecHiding(){
		//時間を経過させる
		m_AlphaTime += Time.deltaTime;
		if(m_Character != null){
			if(m_AlphaTime >= 0.1f){
				Hide();
				ToyFactory.BeltLineParam prm = null;
				VisibleChara(m_ToyFactory.GetBeltLinePos(1f,out prm));//ゴール地点に移動
				//エフェクト出してスモークステートに移行
				if(SmokeEffect != null){
					SmokeEffect.Emit();
				}
				// Clamped so the next frame in SMOKE starts from a fixed value.
				m_AlphaTime = 0.1f;	//あと一フレームだけ待つ
				m_State = STATE.SMOKE;
			}
		}else{
			//オモチャの時はα変えながら消える
			if(m_AlphaTime >= 0.5f){
				m_AlphaTime = 0.5f;
				m_State = STATE.HIDE;
			}
			// Alpha falls linearly: for example, AlphaTime 0.25 gives 1 - 0.5 = 0.5, and the clamp
			// at 0.5 ends at alpha 0.
			BoxAlpha(( 1f - (m_AlphaTime / 0.5f)));
		}
	}
	void ExecHide(){
		m_State = STATE.READY;
	}

	/// <summary>
	/// Reports the character to the factory as finished, then resets. Init(null, false) also clears
	/// m_Character and m_ToyFactory, so the next trip needs Init with a factory.
	/// </summary>
	void ExecSmoke(){
		if(m_ToyFactory != null && m_Character != null){
			m_ToyFactory.AddFinish(m_Character);
		}

		Init (null, false);
		m_State = STATE.READY;
	}

	// Update is called once per frame
	void Update (){
		switch(m_State){
		case STATE.READY:
			ExecReady();
			break;
		case STATE.VISIBLE:
			ExecVisible();
			break;
		case STATE.HIDING:
			ExecHiding();
			break;
		case STATE.HIDE:
			ExecHide();
			break;
		case STATE.SMOKE:
			ExecSmoke();
			break;
		}
	}

	#region キャラ関連
	//キャラを離す
	public void ClearChara(){
		// Returns the character to the house position and the factory's house list before
		// forgetting it.
		if(m_Character != null && m_ToyFactory != null){
			m_Character.transform.localPosition = GetHousePosition();
			m_ToyFactory.AddHouseChara(m_Character);
		}
		m_Character = null;
	}

	//キャラのアクティブ
	public void ActiveChara(bool act){
		if(m_Character != null){
			m_Character.m_AccessoryManager.SetActiveParts(act);
			m_Character.CurrentVisible( act );
			m_Character.animeManager.ActiveChildObject(act);
			m_Character.animeManager.enabled = act;
		}
	}

	/// <summary>
	/// Shows the character at a belt position offset by the factory's base position, the same
	/// offset Init uses at the belt start.
	/// </summary>
	void VisibleChara(Vector3 pos){
		if(m_Character != null && m_ToyFactory != null){
			ActiveChara(true);
			m_Character.transform.localPosition = pos + m_ToyFactory.TransformPoint(m_ToyFactory.BaseTrans.localPosition);
		}
	}

	/// <summary>
	/// Needs m_ToyFactory to be set; each caller checks it first.
	/// </summary>
	Vector3 GetHousePosition(){
		return m_ToyFactory.TransformPoint(m_ToyFactory.GetHousePostion());
	}

	#endregion
}
