using UnityEngine;

/// <summary>A customer's page of the customer book: who it is, and its comment.</summary>
public class CustomerBookDetailDialog : DialogBase
{
	public TextMeshHelper m_NameText;
	public TextMeshHelper m_CommentText;

	private Customer.CUSTOMER_ID m_CustomerId = Customer.CUSTOMER_ID.NONE;

	public Customer.CUSTOMER_ID CustomerId
	{
		get { return m_CustomerId; }
	}

	public void SetUp(Customer.CUSTOMER_ID customerId)
	{
		m_CustomerId = customerId;
		m_NameText.SetTextByKeyString(customerId.ToString());
		m_CommentText.SetTextByKeyString(customerId + "_COMMENT", true);
	}

	/// <summary>
	/// Once open, the page asks the server for the reward of the next rank the customer's served orders have reached
	/// (as the fish book's page asks for its goals) and shows what came of it.
	/// </summary>
	protected override void FinishOpen()
	{
		Customer.CUSTOMER_ID customerId = m_CustomerId;
		CustomerCatBookSetting.RANK rank = CustomerBookManager.sInstance.GetReceivedRank(customerId) + 1;
		if (rank > CustomerBookManager.sInstance.GetRank(customerId))
		{
			return;
		}
		WebRequest.sInstance.SetCustomerAchievement(customerId, rank, (result) =>
		{
			CustomerBookManager.sInstance.SetReceivedRank(customerId, rank);
			_OpenAchieveAccept(result.acceptCount <= 0 ? CustomerBookAchieveAcceptDialog.Type.Exist : rank == CustomerCatBookSetting.RANK.RANK1 ? CustomerBookAchieveAcceptDialog.Type.AcceptFirst : CustomerBookAchieveAcceptDialog.Type.Accept);
		}, () => _OpenAchieveAccept(CustomerBookAchieveAcceptDialog.Type.NetworkError));
	}

	private static void _OpenAchieveAccept(CustomerBookAchieveAcceptDialog.Type type)
	{
		UIController.GetDialog<CustomerBookAchieveAcceptDialog>("DialogCustomerBookAchieveAccept").SetUp(type, null);
		UIController.OpenDialog("DialogCustomerBookAchieveAccept");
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
