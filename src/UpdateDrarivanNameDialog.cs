/*
 * A Unity dialog for naming a character: the player either types a name of at most 10 characters
 * or picks a random one, and the name is validated before it is stored on the character and passed
 * to a callback. Awake loads the random-name keys from a resource. SetUp must run before the
 * register button is pressed, because registering writes to m_Character and invokes m_OnComplete.
 * ButtonReleased routes each press by button name to keyboard input, random fill,
 * validate-and-register, or close. A rejected name shows an OK dialog and leaves this dialog open.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class UpdateDrarivanNameDialog : DialogBase
{
    private const int NAME_MAX_LENGTH = 10;

    [SerializeField]
    private Keyboard m_NameInputKeyboard;

    [SerializeField]
    private TextMeshHelper m_Hint1Text;

    /// <summary>
    /// Holds string keys rather than display text; GetRandomName resolves each key through
    /// GameString.
    /// </summary>
    private System.Collections.Generic.List<string> m_RandomDrarivanNameList = new System.Collections.Generic.List<string>();
    private Keyboard m_CurrentKeyboard;
    private System.Action<string> m_OnComplete;
    /// <summary>
    /// Set when the random button fills the keyboard, so the next manual input starts from an empty
    /// field instead of editing the random name.
    /// </summary>
    private bool m_IsRandomName;

    /// <summary>
    /// Static, so the last text read by the register button is shared by all instances and outlives
    /// the dialog.
    /// </summary>
    private static string m_HasInputName = string.Empty;

    private Character m_Character;
    private CharacterAccessoryManager m_CharacterAccessory;

    private void Awake()
    {
        base.Awake();

        if (m_NameInputKeyboard != null)
        {
            // Keeps the keyboard's input limit equal to the length that IsValidName enforces.
            m_NameInputKeyboard.info.text_length_max = NAME_MAX_LENGTH;
        }

        var param = ResUtils.LoadResource("RandomDrarivanNameList.param") as RandomDrarivanNameList;
        foreach (var data in param.Param)
        {
            m_RandomDrarivanNameList.Add(data.StringKey);
        }
    }

    protected override void StartOpen() { }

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
        gameObject.SetActive(false);
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(base.name);
                break;
            case "NameInputButton":
                m_CurrentKeyboard = m_NameInputKeyboard.GetComponent<Keyboard>();
                if (m_IsRandomName)
                {
                    m_CurrentKeyboard.Clear();
                    m_IsRandomName = false;
                }
                // The callback only drops the keyboard reference; the typed text is read from
                // m_NameInputKeyboard when the register button is pressed.
                m_CurrentKeyboard.Open((Keyboard.RESULT result, string text) =>
                {
                    m_CurrentKeyboard = null;
                });
                break;
            case "RegisterButton":
                m_HasInputName = m_NameInputKeyboard.GetText();
                if (IsValidName(m_HasInputName))
                {
                    RegisterNewName(m_HasInputName);
                }
                break;
            case "RandomButton":
                m_NameInputKeyboard.Clear();
                var random = GetRandomName();
                m_NameInputKeyboard.SetText(random);
                m_NameInputKeyboard.InputText = random;
                m_IsRandomName = true;
                break;
        }
    }

    public void SetUp(Character character, CharacterAccessoryManager accessory, System.Action<string> onComplete)
    {
        m_Character = character;
        m_CharacterAccessory = accessory;
        m_OnComplete = onComplete;
    }

    private void RegisterNewName(string name)
    {
        // The name is written before the callback runs and the dialog closes, so the callback
        // already sees the updated character.
        m_Character.m_NName = name;
        if(m_OnComplete != null)
        {
            m_OnComplete(name);
        }
        UIController.CloseDialog(base.name);
    }

    private bool IsValidName(string name)
    {
        // Only the double quote is rejected here; for Ab"c, IndexOfAny returns 2 and the error
        // message is formatted with the quote character.
        char[] invalidCharList = new char[] { '"' };
        var foundInvalidChara = -1;
        var maxLength = NAME_MAX_LENGTH;

        if (string.IsNullOrEmpty(name))
        {
            StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ERROR_INPUT_EMPTY"), null, null, false));
            return false;
        }

        // The checks run in order (empty, too long, invalid character) and only the first failure
        // is reported; an 11-character name gets the length error with 10 filled in.
        if (name.Length > maxLength)
        {
            StartCoroutine(UIController.OpenOkDialog(string.Empty, string.Format(GameString.GetString("ERROR_INPUT_LENGTH_OVER"), maxLength), null, null, false));
            return false;
        }

        if ((foundInvalidChara = name.IndexOfAny(invalidCharList)) != -1)
        {
            StartCoroutine(UIController.OpenOkDialog(string.Empty, string.Format(GameString.GetString("ERROR_INPUT_INVALID_CHARA"), name[foundInvalidChara]), null, null, false));
            return false;
        }

        return true;
    }

    private string GetRandomName()
    {
        // The integer overload of Random.Range excludes its maximum, so with 5 keys the index is 0
        // to 4.
        return GameString.GetString(m_RandomDrarivanNameList[UnityEngine.Random.Range(0, m_RandomDrarivanNameList.Count)]);
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
