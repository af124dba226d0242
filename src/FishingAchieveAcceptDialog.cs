using System;

/// <summary>
/// The fish book's reward dialog: the reward was taken, was taken before, or the request failed.
/// It is the customer book's dialog (CustomerBookAchieveAcceptDialog, which shows these three) under
/// the fish book's own result type.
/// </summary>
public class FishingAchieveAcceptDialog : CustomerBookAchieveAcceptDialog
{
	public enum AcceptType
	{
		Accept,
		Exist,
		NetworkError,
	}

	public void SetUp(AcceptType type, Action onFinish)
	{
		switch (type)
		{
		case AcceptType.Accept:
			SetUp(Type.Accept, onFinish);
			break;
		case AcceptType.Exist:
			SetUp(Type.Exist, onFinish);
			break;
		default:
			SetUp(Type.NetworkError, onFinish);
			break;
		}
	}
}
