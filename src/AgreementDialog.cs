/*
 * Shows the terms agreement screen, where the agree button stays grey and untouchable until the
 * check box is ticked. Agreeing asks WebRequest to create user data, and the terms text button
 * opens a web view. An advanced button that opens DialogModelChange is switched on only when the
 * asynchronous status reply allows it.
 */
using UnityEngine;

public class AgreementDialog : MonoBehaviour
{
    public TextMeshHelper m_TitleText;
    public TextMeshHelper m_AgreementText;
    public TextMeshHelper m_AgreeText;
    public TextMeshHelper m_CheckText;
    public TextMeshHelper m_AdvancedText;
    public GameObject CheckIcon;
    public exSpriteBorder AgreeButton;
    public BoxCollider AgreeButtonBoxCollider;
    public GameObject m_AdvancedButton;
    private bool m_CheckFlag;

    private void Start()
    {
        // Starts unticked, so the agree button begins grey and its collider is off.
        m_CheckFlag = false;
        CheckIcon.SetActive(false);
        AgreeButtonSet();
        TextSet();
        WebRequest.sInstance.GetAdvancedStatus((advancedModel) =>
        {
            AdvancedButtonCheck(advancedModel);
        }, false);
    }

    private void Update()
    {
        // Polls touch input through BootController on every frame.
        BootController.sInstance.CheckTouch();
    }

    public void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "AgreementTextButton":
                UIController.OpenWebView("/help/terms");
                break;
            case "AgreeButton":

                // The collider is off until the box is ticked, so this case can run only after
                // agreeing to the terms.
                WebRequest.sInstance.CreateUserData();
                break;
            case "CheckBox":

                m_CheckFlag = !m_CheckFlag;
                CheckIcon.SetActive(m_CheckFlag);
                AgreeButtonSet();
                break;
            case "AdvancedButton":
                UIController.OpenDialog("DialogModelChange");
                break;
        }
    }

    private void TextSet()
    {
        m_TitleText.SetTextByKeyString("PROTECTION_TITLE");
        m_AgreementText.SetTextByKeyString("TERMS_CONSENT");
        m_AgreeText.SetTextByKeyString("TERMS_AGREE");
        m_CheckText.SetTextByKeyString("TERMS_MESSAGE");
    }

    public void AgreeButtonSet()
    {
        if (m_CheckFlag)
        {
            // When ticked the button is green (0.25, 0.8, 0.05) with its collider on; when
            // unticked it is gray with its collider off.
            AgreeButton.color = new Color(0.25f, 0.8f, 0.05f, 1f);
            AgreeButtonBoxCollider.enabled = true;
        }
        else
        {
            AgreeButton.color = Color.gray;
            AgreeButtonBoxCollider.enabled = false;
        }
    }

    public void OpenAnimation()
    {
        GetComponent<Animation>().Play("OpenDialog");
    }

    public void CloseAnimation()
    {
        GetComponent<Animation>().Play("CloseDialog");
    }

    public void AdvancedButtonCheck(AdvancedModel advancedModel)
    {
        // The button is switched on only when isNotOpen is false; otherwise it keeps the state set
        // in the scene.
        if (!advancedModel.isNotOpen)
        {
            AdvancedButtonOn();
        }
    }

    public void AdvancedButtonOn()
    {
        m_AdvancedButton.SetActive(true);
    }
}
