using UnityEngine;

/// <summary>
/// The shop's level (opened by name "DialogShopLevel" from the heart of the order dialog): the shop's rank title,
/// the experience still needed for the next level (none at the limit) and the gauge of the way there, as
/// ShopLevelController shows them (the displayed, dummy level).
/// </summary>
public class ShopLevelDialog : DialogBase
{
	public TextMeshHelper m_RankTitleText;
	public TextMeshHelper m_RemainExperienceText;
	/// <summary>Scaled along x by the share of the next level's experience already gained.</summary>
	public Transform m_ExperienceGauge;

	protected override void StartOpen()
	{
		m_RankTitleText.SetTextByKeyString(ShopLevelController.GetRankTitleKeyString());
		int remain = ShopLevelController.GetRemainExperienceToNextLevel();
		m_RemainExperienceText.SetText(remain < 0 ? string.Empty : Util.Number2StringComma(remain));
		Vector3 scale = m_ExperienceGauge.localScale;
		scale.x = ShopLevelController.GetExperiencePersent();
		m_ExperienceGauge.localScale = scale;
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		}
	}
}
