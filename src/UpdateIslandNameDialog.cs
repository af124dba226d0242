/*
 * Lets the player type or randomly generate an island name, validates it, and sends it to the
 * server. Whether it is sent as sign-up or as a rename depends on the static flag set by SetUp.
 * Callers register close and success callbacks under a key with AddCallback, and the close button
 * runs the close callbacks. The static coroutine OnSuccessUpdateIslandName runs the success
 * callbacks with the entered name, stores it on the player's island info, and closes the dialog by
 * its tag. FinishClose clears both callback tables and the sign-up flag, so they must be set again
 * before each open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MinigameUtility;

public class UpdateIslandNameDialog : DialogBase
{
	public delegate void OnCloseDialog();
	public delegate void OnUpdateIslandName(string newName);

	public const int JP_NAME_MAX_LENGTH = 10;
	public const int US_NAME_MAX_LENGTH = 15;

	/// <summary>
	/// Shared by all instances. AddCallback uses Dictionary.Add, so registering the same key twice
	/// throws ArgumentException.
	/// </summary>
	public static Dictionary<string, OnCloseDialog> sm_OnCloseDialog = new Dictionary<string, OnCloseDialog>();
	public static Dictionary<string, OnUpdateIslandName> sm_OnUpdateIslandName = new Dictionary<string, OnUpdateIslandName>();

	[SerializeField]
	GameObject m_RegisterNameObject;
	[SerializeField]
	Keyboard m_NameInputKeyboard;
	[SerializeField]
	TextMeshHelper m_Hint1Text;
	[SerializeField]
	GameObject m_CloseButtonObject;
	Keyboard m_CurrentKeyboard;
	
	/// <summary>
	/// Set in Awake: 10 for Japanese, 15 for any other language.
	/// </summary>
	int NAME_MAX_LENGTH = JP_NAME_MAX_LENGTH;

	public bool isRandomName = false;
	List<string>    m_RandomKeywordHeadList = new List<string>();
	List<string>    m_RandomKeywordTailList = new List<string>();

	//サインアップ中判定用
	static bool m_IsSignUpMode = false;
	/// <summary>
	/// Static so the static success coroutine can read the name that RegisterButton sent.
	/// </summary>
	static string m_HasInputName = string.Empty;

	static string m_NameTag = "DialogIslandName";

	protected void Awake()
	{
		if (Property.LanguageIndex != NetConst.LanguageIndex.JP)
		{
			NAME_MAX_LENGTH = UpdateIslandNameDialog.US_NAME_MAX_LENGTH;
		}
		else 
		{
			NAME_MAX_LENGTH = UpdateIslandNameDialog.JP_NAME_MAX_LENGTH;
		}
		// The limit is pushed to the keyboard before base.Awake runs.
		if (m_NameInputKeyboard != null){
			m_NameInputKeyboard.info.text_length_max = this.NAME_MAX_LENGTH;
		}
		
		base.Awake();
		LoadRandomKeyword();
	}

	public static void SetUp(bool IsSignUpMode)
	{
		m_IsSignUpMode = IsSignUpMode;
	}

	protected override void StartOpen()
	{
		m_NameInputKeyboard.Clear();

		m_RegisterNameObject.SetActive(true);
		m_CloseButtonObject.SetActive(true);
		// The hint is a format string filled with the current length limit.
		m_Hint1Text.text = string.Format(GameString.GetString("UPDATE_ISLAND_NAME_HINT2"), NAME_MAX_LENGTH.ToString());
	}
	protected override void Open() { }
	protected override void FinishOpen() { }
	protected override void Opened()
	{
		// "OnOpened"はタッチ制御用のみにしてください。
		// プログラムはOnOpenedで実行しても動かない場合があります。
		CheckTouch();
	}
	protected override void StartClose() { }
	protected override void Close() { }
	protected override void FinishClose()
	{
		gameObject.SetActive(false);
		sm_OnCloseDialog.Clear();
		sm_OnUpdateIslandName.Clear();
		m_IsSignUpMode = false;
	}
	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			foreach (var callback in sm_OnCloseDialog.Values)
			{
				callback();
			}
			UIController.CloseDialog(name);
			break;
		case "NameInputButton":
			m_CurrentKeyboard = m_NameInputKeyboard.GetComponent<Keyboard>();

			// After a random name was generated, the next manual input starts from an empty field.
			if (isRandomName) {
				m_CurrentKeyboard.Clear();
				isRandomName = false;
			}
			// The callback only clears m_CurrentKeyboard. The typed text is read back from
			// m_NameInputKeyboard when RegisterButton is pressed.
			m_CurrentKeyboard.Open((Keyboard.RESULT result, string text) =>
									{
										m_CurrentKeyboard = null;
									}
								);
			break;
		case "RegisterButton":
			// An invalid name shows an error dialog from IsValidName, and nothing is sent.
			m_HasInputName = m_NameInputKeyboard.GetText();
            if (this.IsValidName(m_HasInputName))
			{
				StartWebRequest(m_HasInputName);
			}
			break;
		case "RandomButton":
			m_NameInputKeyboard.Clear();		
			string randomName = GetRandomName();
			// 入力されない不具合に対応
			m_NameInputKeyboard.SetText(randomName);
			m_NameInputKeyboard.InputText = randomName;
			// Marks the field as generated, so the next NameInputButton press clears it first.
			isRandomName = true;
			break;
		default:
			break;
		}
	}

	void StartWebRequest(string name)
	{
		if (m_IsSignUpMode)
		{
			// Sign-up also sends the shop level and the extended-field level as strings.
			WebRequest.sInstance.SetIslandName(name, ShopLevelController.GetShopLevel().ToString(), MapController.sInstance.GetLvOfExtendedField().ToString());
		}
		else 
		{
			WebRequest.sInstance.ChangeIslandName(name);
		}
	}

	public static IEnumerator OnSuccessUpdateIslandName()
	{
		// Waits 0.01 seconds before acting.
		yield return new WaitForSeconds(0.01f);

		// Close callbacks are cleared first. Every success callback gets the stored name, which
		// also replaces the player's island name before the dialog with tag DialogIslandName is
		// closed.
		sm_OnCloseDialog.Clear();
		foreach (var callback in sm_OnUpdateIslandName.Values)
		{
            callback(m_HasInputName);
		}
		PlayerController.sInstance.m_MyIslandInfo.friendDetail.name = m_HasInputName;
		UIController.CloseDialog(m_NameTag);
	}

	public static void AddCallback(string key, OnCloseDialog onCloseDialog, OnUpdateIslandName onUpdateIslandName)
	{
		sm_OnCloseDialog.Add(key, onCloseDialog);
		sm_OnUpdateIslandName.Add(key, onUpdateIslandName);
	}

    bool IsValidName(string name)
    {
		// Checks run in order and stop at the first failure, each opening an OK dialog. First,
		// null or empty. Then, longer than the limit: an 11-character name fails under the
		// Japanese limit of 10. Last, a double quote anywhere, which is shown in the message.
		char[] INVALID_CHARACTERS = new char[]{'"'};
		int index = -1;
        int maxLength = NAME_MAX_LENGTH;
        if (string.IsNullOrEmpty(name))
        {
			StartCoroutine(UIController.OpenOkDialog(string.Empty,
					GameString.GetString("ERROR_INPUT_EMPTY")));
            return false;
        }
		
		if (name.Length > maxLength)
		{
			StartCoroutine(UIController.OpenOkDialog(string.Empty, 
					string.Format(GameString.GetString("ERROR_INPUT_LENGTH_OVER"), maxLength)));
			return false;
		}
		
		if ((index = name.IndexOfAny(INVALID_CHARACTERS)) != -1)
		{
			StartCoroutine(UIController.OpenOkDialog(string.Empty, 
					string.Format(GameString.GetString("ERROR_INPUT_INVALID_CHARA"), name[index])));
			return false;
		}
        
        return true;
    }
    
    private void LoadRandomKeyword()
    {
        RandomIslandNameList list =
            (RandomIslandNameList)ResUtils.LoadResource("RandomIslandNameList.param");
        foreach (RandomIslandNameList.InnerClass keyword in list.Param) 
        {
            // Entries with KeyIndex 0 become heads and any other value becomes a tail. The lists
            // hold string keys, which GameString resolves when a name is built.
            if (keyword.KeyIndex == 0) 
            { 
                m_RandomKeywordHeadList.Add( keyword.StringKey );
            }
            else 
            {
                m_RandomKeywordTailList.Add( keyword.StringKey );
            }
        }
    }
    
    private string GetRandomName()
    {
        string result = string.Empty;
        string randomSub = string.Empty;
        List <string> subs = new List<string>();
        // Outside Japanese, Random.Range(0, 2) returns 0 or 1, choosing head-first or tail-first
        // equally. The second part is drawn only from entries that fit the 15-character limit
        // together with the first; a 9-character head allows tails of up to 6. If none fit, the
        // name is the first part alone.
        if (Property.LanguageIndex != NetConst.LanguageIndex.JP)
        {
            if (Random.Range(0, 2) <= 0)
            {
                // HEAD + TAILの組み合わせ作る
                result = GameString.GetString(m_RandomKeywordHeadList[Random.Range(0, m_RandomKeywordHeadList.Count)]);
                // 最初のキーワードによって２個目以降のキーワードを絞る
                for (int i = 0; i < m_RandomKeywordTailList.Count; i++)
                {
                    string str = GameString.GetString(m_RandomKeywordTailList[i]);
                    if (str.Length <= (UpdateIslandNameDialog.US_NAME_MAX_LENGTH - result.Length))
                    {
                        subs.Add(str);
                    }
                }
                
                if (subs.Count > 0)
                {
                    randomSub = subs[Random.Range(0, subs.Count)];
                }
            }
            else
            {
                randomSub = GameString.GetString(m_RandomKeywordTailList[Random.Range(0, m_RandomKeywordTailList.Count)]);
                // 最初のキーワードによって２個目以降のキーワードを絞る
                for (int i = 0; i < m_RandomKeywordHeadList.Count; i++)
                {
                    string str = GameString.GetString(m_RandomKeywordHeadList[i]);
                    if (str.Length <= (UpdateIslandNameDialog.US_NAME_MAX_LENGTH - randomSub.Length))
                    {
                        subs.Add(str);
                    }
                }
                
                if (subs.Count > 0)
                {
                    result = subs[Random.Range(0, subs.Count)];
                }
            }
        }
        else 
        {
            // HEAD + TAILの組み合わせ作る
            result = GameString.GetString(m_RandomKeywordHeadList[Random.Range(0, m_RandomKeywordHeadList.Count)]);
            randomSub = GameString.GetString(m_RandomKeywordTailList[Random.Range(0, m_RandomKeywordTailList.Count)]);
        }
        
        return result + randomSub;
    }

	public override bool IsMoneyEnable() { return false; }

}
