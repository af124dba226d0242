/*
 * Minimal dialog with no setup or closing work. Only CloseButton is handled, which asks
 * UIController to close the dialog by its name, and Opened just re-checks touch. It reports money
 * display as disabled.
 */
using UnityEngine;

public class TextureDownloadErrorDialog : DialogBase
{
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(name);
                break;
            default:
                break;
        }
    }
    protected override void StartOpen(){}
    protected override void Open(){}
    protected override void FinishOpen(){}
    protected override void Opened()
    {
        // "OnOpened"はタッチ制御用のみにしてください。
        // プログラムはOnOpenedで実行しても動かない場合があります。
        CheckTouch();
    }
    protected override void StartClose(){}
    protected override void Close(){}
    protected override void FinishClose(){}
    public override bool IsMoneyEnable() { return false; }
}
