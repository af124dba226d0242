using UnityEngine;
using System;

/// <summary>
/// The "new friend island found" banner of the friend island dialog: Open shows it, Close hides it,
/// each calling back once done.
/// </summary>
public class Discovery : MonoBehaviour
{
	public void Open(FriendListInfoModel info, Action onFinished)
	{
		gameObject.SetActive(true);
		if (onFinished != null)
		{
			onFinished();
		}
	}

	public void Close(Action onFinished)
	{
		gameObject.SetActive(false);
		if (onFinished != null)
		{
			onFinished();
		}
	}
}
