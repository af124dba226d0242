/*
 * Settings dialog for two saving options, sound and deco parts, each shown as an OnOffButton. On
 * open, both buttons are set straight from stored prefs. A press logs a page view, toggles the
 * button and writes its new m_IsOn back through PrefsAccessor. BackButton and CloseButton both
 * just close the dialog.
 */
using UnityEngine;

public class SavingDialog : DialogBase
{
	public OnOffButton m_SoundButton;				//サウンドのオンオフボタン
	public OnOffButton m_DecoPartsButton;       	//デコパーツの表示オンオフボタン

    protected override void StartOpen()
    {
		ResetUI();
    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
    }

    protected override void Opened()
    {
        CheckTouch();
    }

    protected override void StartClose()
    {
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        gameObject.SetActive(false);
    }

	public override bool IsMoneyEnable()
	{
		return false;
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "BackButton":
		        BackButtonLogic();
		        break;
		    case "CloseButton":
		        UIController.CloseDialog(name);
		        break;
			// Toggle has to run before SaveButtonState, because the saved value is read from the
			// button's m_IsOn after it flips.
			case "SoundButton":
				Native.TrackPageView("/Saving/Sound");
				m_SoundButton.toggle();
				SaveButtonState(m_SoundButton);
				break;
			case "DecoPartsButton":
				Native.TrackPageView("/Saving/DecoParts");
				m_DecoPartsButton.toggle();
				SaveButtonState(m_DecoPartsButton);
				break;
		}
	}
    
    //リセットボタン以外の状態を、保存データをもとにリセットする
    private void ResetUI()
	{
		SetOnOffButtonBySaveData(m_SoundButton);
		SetOnOffButtonBySaveData(m_DecoPartsButton);
	}


	/// <summary>
	/// 保存されているデータを取得してオンオフボタンを発言させる
	/// </summary>
	/// <param name="button">Button.</param>
	private void SetOnOffButtonBySaveData(OnOffButton button)
	{
		// A button of any other type returns here and keeps whatever state it already had.
		bool isOn = false;
		switch (button.m_ButtonType)
		{
			case OnOffButton.ButtonType.SAVING_SOUND:
				isOn = PrefsAccessor.GetSavingSound();
				break;
			case OnOffButton.ButtonType.SAVING_DECO:
				isOn = PrefsAccessor.GetSavingDeco();
				break;
			default:
				return;
		}

		SetOnOffButton(button, isOn);
	}

	/// <summary>
	/// ボタンをオフオンする(トグルを使わない)
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="isOn">If set to <c>true</c> is on.</param>
	private void SetOnOffButton(OnOffButton button, bool isOn)
	{
		// Sets the state directly instead of toggling, so reopening shows the stored value
		// whatever the button showed before.
		if ( isOn ) { button.On(); }
		else { button.Off(); }

		return;
	}

    //ボタンのステータスをもとに保存データを保存する
	private void SaveButtonState(OnOffButton button)
	{
		// Only the two saving types are stored; a button of any other type writes nothing.
		switch (button.m_ButtonType)
		{
			case OnOffButton.ButtonType.SAVING_SOUND:
				PrefsAccessor.SetSavingSound(button.m_IsOn);
				break;
			case OnOffButton.ButtonType.SAVING_DECO:
				PrefsAccessor.SetSavingDeco(button.m_IsOn);
				break;
		}
	}

	private void BackButtonLogic()
	{
		UIController.CloseDialog(name);
	}
}
