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
