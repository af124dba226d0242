using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows an island decoration (fireworks) of the decoration shop before buying it (opened by name
/// "DialogPreviewIslandDeco"). Buying sends it to the server (WebRequest.SetIslandDeco), which
/// answers through OnSuccessSetIslandDeco / OnFailedSetIslandDeco.
/// </summary>
public class PreviewIslandDeco : DialogBase
{
	private static PreviewIslandDeco s_Current;

	public TextMeshHelper m_NameText;
	public TextMeshHelper m_PriceText;
	public exSprite m_DecoSprite;

	private int m_Index;
	private IslandDecoShopList.InnerClass m_Param;
	private Action m_OnSuccess;
	private Action m_OnFailed;
	private bool m_IsRequesting;

	public void SetUp(int index, IslandDecoShopList.InnerClass param, Action onSuccess, Action onFailed)
	{
		m_Index = index;
		m_Param = param;
		m_OnSuccess = onSuccess;
		m_OnFailed = onFailed;
		m_IsRequesting = false;
		m_NameText.SetTextByKeyString(param.NameKey, true);
		m_PriceText.SetText(Util.Number2StringComma(param.Price));
		SpriteUtility.SetSpriteFromName(m_DecoSprite, param.DecoSpriteName);
	}

	/// <summary>The server set the decoration: the dialog closes and the shop is told.</summary>
	public static IEnumerator OnSuccessSetIslandDeco()
	{
		PreviewIslandDeco dialog = s_Current;
		s_Current = null;
		if (dialog == null)
		{
			yield break;
		}
		dialog.m_IsRequesting = false;
		UIController.CloseDialog(dialog.name, dialog.m_OnSuccess);
	}

	public static IEnumerator OnFailedSetIslandDeco()
	{
		PreviewIslandDeco dialog = s_Current;
		s_Current = null;
		if (dialog == null)
		{
			yield break;
		}
		dialog.m_IsRequesting = false;
		if (dialog.m_OnFailed != null)
		{
			dialog.m_OnFailed();
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			if (!m_IsRequesting)
			{
				UIController.CloseDialog(name);
			}
			break;
		case "BuyButton":
			if (m_IsRequesting)
			{
				break;
			}
			m_IsRequesting = true;
			s_Current = this;
			WebRequest.sInstance.SetIslandDeco(m_Index, GameController.GetNowTime().ToString(), m_Param.Price);
			break;
		}
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}
}
