/*
 * Shows one text message with a close button, and runs an optional completion callback once the
 * dialog has finished closing.
 */
using UnityEngine;

public class CommonTextDialog : DialogBase
{
    [SerializeField] private TextMeshHelper m_mainText = null;


    private System.Action m_onComplete = null;


    /// <summary>
    /// The callback is never cleared after it runs, so a later close without re-initializing calls
    /// it again.
    /// </summary>
    public void Initialize(string _text, System.Action _onComplete)
    {
        this.m_mainText.SetText(_text);
        this.m_onComplete = _onComplete;
    }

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

    protected override void Open() { }

    protected override void FinishOpen() { }

    protected override void Opened()
    {
        CheckTouch();
    }

    protected override void StartClose() { }

    protected override void Close() { }

    protected override void FinishClose()
    {
		// Deactivates the object first, then runs m_onComplete only if one was given.
		gameObject.SetActive(false);
        if (this.m_onComplete != null) this.m_onComplete();
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
