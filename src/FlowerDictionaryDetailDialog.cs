using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A page of the flower book: the flower, its seed and season, how many were grown, and its two goals, each with its
/// mark while reached. Opened with a goal reached and not yet seen (1), it sends the goals' states to the server; on
/// the answer those goals are seen (2), in the live list the save holds.
/// </summary>
public class FlowerDictionaryDetailDialog : DialogBase
{
	public class Data
	{
		public int number;
		public ItemList item;
		public ItemList seed;
		public int season;
		public int count;
		public List<FlowerParam.FlowerAchivementType> achieveTypes;
		public List<string> achieveValues;
		public List<int> achieveStates;

		public Data(int number, ItemList item, ItemList seed, int season, int count, List<FlowerParam.FlowerAchivementType> achieveTypes, List<string> achieveValues, List<int> achieveStates)
		{
			this.number = number;
			this.item = item;
			this.seed = seed;
			this.season = season;
			this.count = count;
			this.achieveTypes = achieveTypes;
			this.achieveValues = achieveValues;
			this.achieveStates = achieveStates;
		}
	}

	public TextMeshHelper m_NumberText;
	public TextMeshHelper m_NameText;
	public TextMeshHelper m_CountText;
	public ItemIconSprite m_FlowerIcon;
	public ItemIconSprite m_SeedIcon;
	public List<TextMeshHelper> m_AchieveTexts = new List<TextMeshHelper>();
	/// <summary>Each goal's mark, shown while the goal is reached.</summary>
	public List<GameObject> m_AchieveMarks = new List<GameObject>();

	private Data m_Data;

	public void SetUp(Data data)
	{
		m_Data = data;
		m_NumberText.SetText(string.Format("{0:D3}", data.number));
		m_NameText.SetTextByKeyString(data.item.ToString());
		m_CountText.SetText(Util.Number2StringComma(data.count));
		m_FlowerIcon.SetSprite(data.item);
		m_SeedIcon.SetSprite(data.seed);
		for (int i = 0; i < m_AchieveTexts.Count && i < data.achieveValues.Count; i++)
		{
			m_AchieveTexts[i].SetText(data.achieveValues[i]);
		}
		for (int i = 0; i < m_AchieveMarks.Count && i < data.achieveStates.Count; i++)
		{
			m_AchieveMarks[i].SetActive(data.achieveStates[i] > 0);
		}
	}

	/// <summary>
	/// Once open, the page has been seen (the book's mark is checked again); goals reached and not yet seen are sent,
	/// and the answer is told as the fish book's page tells its own.
	/// </summary>
	protected override void FinishOpen()
	{
		CheckBookMark();
		List<int> states = m_Data.achieveStates;
		if (!states.Contains(1))
		{
			return;
		}
		WebRequest.sInstance.setFlowerAchievement(GameController.GetItemParam(m_Data.item).ObjectId, states, (result) =>
		{
			for (int i = 0; i < states.Count; i++)
			{
				if (states[i] == 1)
				{
					states[i] = 2;
				}
			}
			CheckBookMark();
			UIController.OpenFishingAchieveAcceptDialog(result.acceptCount > 0 ? FishingAchieveAcceptDialog.AcceptType.Accept : FishingAchieveAcceptDialog.AcceptType.Exist);
		}, () =>
		{
			UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.NetworkError);
		});
	}

	private void CheckBookMark()
	{
		if (FlowerDictionary.sInstance != null)
		{
			FlowerDictionary.sInstance.Check();
		}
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
