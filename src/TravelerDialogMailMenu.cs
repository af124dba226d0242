using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list page of the traveler mail box (TravelerMailBoxDialog): one row per letter (TravelerMail&lt;i&gt;,
/// made from m_MailPrefab under the scrolling contents) with its title, a mark while unread
/// (TravelerController.IsReadMail) and one while kept. A row's button (ButtonNo i) opens the i-th letter;
/// its Favorite button (ButtonNo i) keeps the letter or lets it go (WebRequest.ReqFavoriteMail /
/// ReqUnfavoriteMail).
/// </summary>
public class TravelerDialogMailMenu : TravelerDialogBase
{
	private const string ROW_NAME = "TravelerMail";
	private const float ROW_HEIGHT = 80.0f;

	[SerializeField]
	private GameObject m_MailPrefab;

	private List<GameObject> m_Rows = new List<GameObject>();

	public override void Initialize()
	{
		base.Initialize();
		UpdateMailList(null);
	}

	/// <summary>The rows again, as the mail box's letters now stand (changed: the letter that changed).</summary>
	public void UpdateMailList(TravelerMailModel changed)
	{
		Prepare();
		foreach (GameObject row in m_Rows)
		{
			Destroy(row);
		}
		m_Rows.Clear();

		List<TravelerMailModel> mails = GetParentDialog<TravelerMailBoxDialog>().GetMailData();
		if (mails == null)
		{
			return;
		}
		TravelerController controller = EL_Singleton<TravelerController>.GetInstance();
		for (int i = 0; i < mails.Count; i++)
		{
			GameObject row = Instantiate(m_MailPrefab);
			row.name = ROW_NAME + i;
			row.transform.parent = m_ScrollRoot;
			row.transform.localPosition = new Vector3(0.0f, -ROW_HEIGHT * i, 0.0f);
			row.SetActive(true);
			_RowPart<TextMeshHelper>(row, "Title").SetText(mails[i].title);
			_RowPart<Transform>(row, "New").gameObject.SetActive(!controller.IsReadMail(i));
			_RowPart<Transform>(row, "FavoriteMark").gameObject.SetActive(mails[i].isFavorite);
			ButtonManager open = _RowPart<ButtonManager>(row, "OpenButton");
			open.ButtonNo = i;
			open.CallBackClass = gameObject;
			ButtonManager favorite = _RowPart<ButtonManager>(row, "Favorite");
			favorite.ButtonNo = i;
			favorite.CallBackClass = gameObject;
			m_Rows.Add(row);
		}
		m_ScrollLength = ROW_HEIGHT * mails.Count;
	}

	public override void ButtonReleased(ButtonManager button)
	{
		TravelerMailBoxDialog dialog = GetParentDialog<TravelerMailBoxDialog>();
		List<TravelerMailModel> mails = dialog.GetMailData();
		if (mails == null || button.ButtonNo < 0 || button.ButtonNo >= mails.Count)
		{
			return;
		}
		TravelerMailModel mail = mails[button.ButtonNo];
		if (button.name == "OpenButton")
		{
			dialog.OpenMailView(mail.id);
		}
		else if (button.name == "Favorite")
		{
			bool isFavorite = !mail.isFavorite;
			APISuccess<Drarivan.Models.Null> onSuccess = (data) => dialog.SetFavorite(mail.id, isFavorite);
			System.Action<Drarivan.Error> onFailed = (error) => UIController.OpenErrorDialogByNetwork(error);
			if (isFavorite)
			{
				WebRequest.sInstance.ReqFavoriteMail(mail.id, onSuccess, onFailed);
			}
			else
			{
				WebRequest.sInstance.ReqUnfavoriteMail(mail.id, onSuccess, onFailed);
			}
		}
	}

	/// <summary>The row's part of that name (made blank when the row's art has none).</summary>
	private static T _RowPart<T>(GameObject row, string name) where T : Component
	{
		Transform part = row.transform.Find(name);
		if (part == null)
		{
			part = new GameObject(name).transform;
			part.parent = row.transform;
			part.localPosition = Vector3.zero;
		}
		T component = part.GetComponent<T>();
		return component != null ? component : part.gameObject.AddComponent<T>();
	}
}
