/*
 * Drives an account sign-in popup with three panels: a first panel, a mail and password login
 * panel, and a forgotten-password panel with a secret question picker. Every button reports
 * through ButtonReleased, which dispatches on the button's object name. The targets are panel
 * switches, keyboard inputs, the question pulldown, LoginCheck or SendMail. LoginCheck validates
 * the typed mail and password before calling GameController's account authentication, whose
 * success callback closes the dialog and records the advanced state. SendMail validates the
 * forgotten-password form and passes a composed message to Native.OpenMail.
 */
using Network;
using System;
using UnityEngine;

public class ModelChangeDialog : DialogBase
{
	public GameObject m_First;

	public GameObject m_Mail;

	public GameObject m_Forget;

	/// <summary>
	/// Holds the keyboard currently open from one of the input buttons; each close callback resets
	/// it to null whatever the result.
	/// </summary>
	private Keyboard m_CurrentKeyboard;

	public Keyboard m_MailInputButton;

	public Keyboard m_PassWordInputButton;

	public TextMeshHelper m_MailButtonText;

	public TextMeshHelper m_PassWordText1;

	public TextMeshHelper m_PassWordText2;

	public TextMeshHelper m_PassWordText3;

	public Keyboard m_ForgetMailInputButton;

	public Keyboard m_ForgetQuestionAnswerInputButton;

	public TextMeshHelper m_QuestionText;

	/// <summary>
	/// Index of the chosen secret question: Question1 to Question4 set 0 to 3, and ForgetUISet
	/// resets it to -1, which SendMail treats as no question chosen.
	/// </summary>
	private int m_QuestionsNum;

	public GameObject m_Questions;

	/// <summary>
	/// Question button heights: index 0 is used while the pulldown is open, index 1 while it is
	/// closed.
	/// </summary>
	private float[] m_BorderVal = new float[]
	{
		250f,
		35f
	};

	public exSpriteBorder m_QuestionButton;

	/// <summary>
	/// Each opening starts on the mail login panel with its texts set and both inputs cleared.
	/// </summary>
	protected override void StartOpen()
	{
		this.TextSet();
		this.MailUISet();
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		this.CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Names not listed fall through with no effect, as does a null name.
	/// </summary>
	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		if (name != null)
		{
			if (!(name == "CloseButton"))
			{
				if (!(name == "MailButton"))
				{
					if (!(name == "MailInputButton"))
					{
						if (!(name == "PassWordInputButton"))
						{
							if (!(name == "LoginButton"))
							{
								if (!(name == "InquiryButton"))
								{
									if (!(name == "MailForgetInputButton"))
									{
										if (!(name == "QuestionForgetButton"))
										{
											if (!(name == "Question1"))
											{
												if (!(name == "Question2"))
												{
													if (!(name == "Question3"))
													{
														if (!(name == "Question4"))
														{
															if (!(name == "QuestionAnswerForgetInputButton"))
															{
																if (name == "SendMailButton")
																{
																	this.SendMail();
																}
															}
															else
															{
																this.m_CurrentKeyboard = this.m_ForgetQuestionAnswerInputButton.GetComponent<Keyboard>();
																// The callback does nothing with the outcome apart
																// from clearing m_CurrentKeyboard; the typed text is
																// read later through the keyboard's GetText.
																this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
																{
																	if (result == Keyboard.RESULT.SUCCESS)
																	{
																	}
																	this.m_CurrentKeyboard = null;
																});
															}
														}
														else
														{
															// Picking a question stores its index, shows its
															// text in place of the pulldown title and collapses
															// the list.
															this.m_QuestionsNum = 3;
															this.m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q4", true, string.Empty);
															this.PulldownOff();
														}
													}
													else
													{
														this.m_QuestionsNum = 2;
														this.m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q3", true, string.Empty);
														this.PulldownOff();
													}
												}
												else
												{
													this.m_QuestionsNum = 1;
													this.m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q2", true, string.Empty);
													this.PulldownOff();
												}
											}
											else
											{
												this.m_QuestionsNum = 0;
												this.m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q1", true, string.Empty);
												this.PulldownOff();
											}
										}
										else
										{
											this.PulldownOn();
										}
									}
									else
									{
										this.m_CurrentKeyboard = this.m_ForgetMailInputButton.GetComponent<Keyboard>();
										this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
										{
											if (result == Keyboard.RESULT.SUCCESS)
											{
											}
											this.m_CurrentKeyboard = null;
										});
									}
								}
								else
								{
									this.ForgetUISet();
								}
							}
							else
							{
								this.LoginCheck();
							}
						}
						else
						{
							this.m_CurrentKeyboard = this.m_PassWordInputButton.GetComponent<Keyboard>();
							this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
							{
								if (result == Keyboard.RESULT.SUCCESS)
								{
								}
								this.m_CurrentKeyboard = null;
							});
						}
					}
					else
					{
						this.m_CurrentKeyboard = this.m_MailInputButton.GetComponent<Keyboard>();
						this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
						{
							if (result == Keyboard.RESULT.SUCCESS)
							{
							}
							this.m_CurrentKeyboard = null;
						});
					}
				}
				else
				{
					this.MailUISet();
				}
			}
			else
			{
				UIController.CloseDialog(base.name, null);
			}
		}
	}

	public void FirstUISet()
	{
		this.m_First.SetActive(true);
		this.m_Mail.SetActive(false);
		this.m_Forget.SetActive(false);
	}

	public void MailUISet()
	{
		this.m_First.SetActive(false);
		this.m_Mail.SetActive(true);
		this.m_Forget.SetActive(false);
		this.m_MailInputButton.Clear();
		this.m_PassWordInputButton.Clear();
	}

	/// <summary>
	/// Clearing both inputs and the question choice keeps a previous attempt's values from reaching
	/// SendMail.
	/// </summary>
	public void ForgetUISet()
	{
		this.m_First.SetActive(false);
		this.m_Mail.SetActive(false);
		this.m_Forget.SetActive(true);
		this.m_QuestionsNum = -1;
		this.m_QuestionText.SetText(string.Empty);
		this.m_ForgetMailInputButton.Clear();
		this.m_ForgetQuestionAnswerInputButton.Clear();
	}

	public void TextSet()
	{
		this.m_MailButtonText.SetTextByKeyString("ADVANCED_LOGIN_QUIZ_TITLE", true, string.Empty);
		this.m_PassWordText1.SetTextByKeyString("ADVANCED_LOGIN_PASSWORD_FORGET_01", true, string.Empty);
		this.m_PassWordText2.SetTextByKeyString("ADVANCED_LOGIN_PASSWORD_FORGET_02", true, string.Empty);
		this.m_PassWordText3.SetTextByKeyString("ADVANCED_LOGIN_PASSWORD_FORGET_03", true, string.Empty);
	}

	/// <summary>
	/// Checks run in order and stop at the first failure, each shown as an OK dialog: empty mail,
	/// empty password, then a password shorter than 6 characters, so a 5-character password such as
	/// abc12 is rejected while 6 characters pass. Only then is authentication called with the value
	/// of Util.GetIP(), and its outcome arrives in SuccessdAction or FaildAction.
	/// </summary>
	public void LoginCheck()
	{
		string mailAddress = this.m_MailInputButton.GetText();
		string password = this.m_PassWordInputButton.GetText();
		if (string.IsNullOrEmpty(mailAddress))
		{
			base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_MAIL", false, true), null, null, false, false));
			return;
		}
		if (string.IsNullOrEmpty(password))
		{
			base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_0001", false, true), null, null, false, false));
			return;
		}
		if (password.Length < 6)
		{
			base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD", false, true), null, null, false, false));
			return;
		}
		GameController.AuthJalriZoAccount("YOUR_APP_ID", mailAddress, password, Util.GetIP(), delegate
		{
			this.SuccessdAction();
		}, delegate
		{
			this.FaildAction();
		});
	}

	/// <summary>
	/// Closes the dialog, stores the advanced flag in preferences, clears the first-play flag and
	/// sets the web request create flag.
	/// </summary>
	public void SuccessdAction()
	{
		UIController.CloseDialog(base.name, null);
		PrefsAccessor.SetAdvanced(true);
		BootController.m_IsFirstPlay = false;
		WebRequest.sInstance.m_CreateFlag = true;
	}

	/// <summary>
	/// Only logs; the dialog stays open with its inputs as typed.
	/// </summary>
	public void FaildAction()
	{
		Debug.Log("Faild");
	}

	/// <summary>
	/// Opens the question list, shows the list title and sets the button height to 250. The
	/// border's camera is the UI camera inside the game scene, otherwise the camera on the object
	/// named TitleCamera.
	/// </summary>
	public void PulldownOn()
	{
		Debug.Log("pulldown");
		this.m_Questions.SetActive(true);
		this.m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_TITLE_2", true, string.Empty);
		Camera renderCamera = null;
		if (GameController.IsInGameScene())
		{
			renderCamera = UIController.sInstance.m_UICamera;
		}
		else
		{
			renderCamera = GameObject.Find("TitleCamera").GetComponent<Camera>();
		}
		this.m_QuestionButton.renderCamera = renderCamera;
		this.m_QuestionButton.height = this.m_BorderVal[0];
	}

	public void PulldownOff()
	{
		this.m_Questions.SetActive(false);
		this.m_QuestionButton.height = this.m_BorderVal[1];
	}

	/// <summary>
	/// All four checks share one error message and stop at the first failure: empty mail, a mail
	/// failing GameController.isAtMarkCheck, no question chosen, and an empty answer. The question
	/// index is turned into text first, so -1 is compared as the string "-1".
	/// </summary>
	public void SendMail()
	{
		string mailAddress = this.m_ForgetMailInputButton.GetText();
		string questionIndex = this.m_QuestionsNum.ToString();
		string answer = this.m_ForgetQuestionAnswerInputButton.GetText();
		if (string.IsNullOrEmpty(mailAddress))
		{
			base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_ERROR", false, true), null, null, false, false));
			return;
		}
		if (!GameController.isAtMarkCheck(mailAddress))
		{
			base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_ERROR", false, true), null, null, false, false));
			return;
		}
		if (questionIndex == "-1")
		{
			base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_ERROR", false, true), null, null, false, false));
			return;
		}
		if (string.IsNullOrEmpty(answer))
		{
			base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_ERROR", false, true), null, null, false, false));
			return;
		}
		Debug.Log("email:" + mailAddress);
		Debug.Log("secretQuestionType:" + questionIndex);
		string mailBody = GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_BODY", false, true);
		// The body template from the string table gets the mail address as {0} and the answer as
		// {1}; the subject and recipient also come from the string table.
		mailBody = string.Format(mailBody, mailAddress, answer);
		Native.OpenMail(GameString.GetString("MAIL_ADVANCED_SUBJECT", false, true), mailBody, GameString.GetString("MAIL_ADDRESS", false, true));
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
