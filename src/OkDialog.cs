/*
 * Shows a message dialog with one close button. SetMessage can wrap the text, and SetAction stores
 * an action plus a blocking flag. FinishClose hides the object and runs the action, which is not
 * cleared.
 */
using UnityEngine;

public class OkDialog : DialogBase
{
	public TextMeshHelper Text;
	
	private System.Action	action;
	private bool			blocking;

	public void SetMessage(string message, bool autoLineFeed)
	{
		Text.text = autoLineFeed ? AutoLineFeed(message) : message;
	}

	public void SetAction(System.Action act, bool blocking = false)
	{
		action        = act;
		this.blocking = blocking;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string buttonName = iButton.name;
		switch(buttonName)
		{
		case "CloseButton":
			{
				// While blocking is true, the close button does nothing.
				if (!blocking)
				{
					UIController.CloseDialog(base.name);
				}
			}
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

	protected override void FinishClose()
	{
		this.gameObject.SetActive(false);

		if(action != null)
		{
			action();
		}
	}

	private string AutoLineFeed(string text)
	{
		int length = 12;
		int count  = 1;
		string lineFeed = "\n";
		if(Property.LanguageIndex != Property.LANGUAGES.JP)
		{
			length *= 2;
		}
		
		while(true)
		{
			// Each break point shifts by the breaks already inserted. For 25 Japanese characters,
			// a break goes in at 12, then at 25, and the loop stops at 38 > 27.
			int lenAndCode = (length * count) + ((count - 1) * lineFeed.Length);
			// A text whose length is an exact multiple, such as 12 characters, gets a trailing
			// break.
			if(text.Length >= lenAndCode)
			{
				text = text.Insert(lenAndCode, lineFeed);
			}
			else
			{
				break;
			}
			count++;
		}

		return text;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
