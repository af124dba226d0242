/*
 * Shows a yes/no dialog and runs one of two caller-supplied callbacks only after the dialog has
 * finished closing. The button handler picks the callback by clearing the other one, and
 * FinishClose invokes whatever is left.
 */
using UnityEngine;

public class AccessoryResetDialog : DialogBase
{
    System.Action m_OnAccept;
    System.Action m_OnCancel;

    /// <summary>
    /// Close clears the accept callback, so only cancel runs. Accept clears the cancel callback, so
    /// only accept runs.
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                m_OnAccept = null;
                UIController.CloseDialog(name, null);
                break;

            case "AcceptButton":
                m_OnCancel = null;
                UIController.CloseDialog(name, null);
                break;
        }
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

    /// <summary>
    /// The callbacks run after the object is deactivated. A callback that is null is skipped.
    /// </summary>
    protected override void FinishClose()
    {
        gameObject.SetActive(false);
        if (m_OnAccept != null) m_OnAccept();
        if (m_OnCancel != null) m_OnCancel();
    }

    /// <summary>
    /// Must be called before the dialog closes, because FinishClose reads these fields.
    /// </summary>
    public void SetCallback(System.Action onAccept, System.Action onCancel)
    {
        m_OnAccept = onAccept;
        m_OnCancel = onCancel;
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
