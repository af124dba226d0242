using UnityEngine;

public class MissionLevelUpDialog : DialogBase {
	[SerializeField]
	private exSprite m_Medal = null;
	[SerializeField]
	private TextMeshHelper m_TitleText = null;
	[SerializeField]
	private Transform m_Crackers = null;


	/// <summary>
	/// Determines whether the dialog is money enable.
	/// </summary>
	/// <returns><c>true</c> if this instance is money enable; otherwise, <c>false</c>.</returns>
	public override bool IsMoneyEnable() {
		return false;
	}

	/// <summary>
	/// The medal sprite uses the same "mission_medal_0" + level naming as the mission dialog title,
	/// and the confetti starts as soon as the UI is set.
	/// </summary>
	public void SetUI( int level , string text ){
		SpriteUtility.SetSpriteFromName(this.m_Medal,"mission_medal_0"+level, ItemMaterialType.Default);
		m_TitleText.SetText (text);

		ShowClackerParticle ();
	}

	/// <summary>
	/// 最初にダイアログが開かれた時の処理
	/// ###### virtual function ######
	/// </summary>
	protected override void StartOpen() {
	}


	/// <summary>
	/// 画面の開き始めの処理
	/// </summary>
	protected override void Open() {}


	/// <summary>
	/// 画面が開いた時の処理
	/// </summary>
	protected override void FinishOpen() {}



	/// <summary>
	/// 画面が開いてる間の処理
	/// </summary>
	protected override void Opened() {
		CheckTouch();
	}


	/// <summary>
	/// ダイアログ基底スクリプトにあるあらゆるコルーチンやaction,timerが止まった後に、この関数が呼ばれます
	/// ダイアログを閉じ始めた時の処理
	/// </summary>
	protected override void StartClose() {

	}



	/// <summary>
	/// ダイアログ閉じてる間の処理
	/// </summary>
	protected override void Close() {

	}


	/// <summary>
	/// 画面が閉じ終わった時の処理
	/// </summary>
	protected override void FinishClose() {
		gameObject.SetActive (false);
	}

	
	/// <summary>
	/// ###### virtual function ######
	/// </summary>
	public override void ButtonReleased( ButtonManager iButton ){
		switch( iButton.name ){
		case "CloseButton":
			UIController.CloseDialog( this.name , (System.Action)null );
			// Emission is stopped when closing so the confetti does not carry on into the next
			// level-up shown with this dialog.
			HideClackerParticle();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// クラッカーを表示
	/// </summary>
	private void ShowClackerParticle(){

		// Only direct children of m_Crackers are checked; a child without a ParticleEmitter is
		// passed over.
		foreach (Transform c in m_Crackers) {
			ParticleEmitter particle = c.GetComponent<ParticleEmitter>();

			if ( particle != null ) {
				particle.emit = true;
			}
		}
	}

	/// <summary>
	/// クラッカーを非表示
	/// </summary>
	private void HideClackerParticle(){

		foreach (Transform c in m_Crackers) {
			ParticleEmitter particle = c.GetComponent<ParticleEmitter>();

			if ( particle != null ) {
				particle.emit = false;
			}
		}
	}
}
