using UnityEngine;

/// <summary>
/// A tutorial panel of TutorialController: the dark screen behind speeches and dialogs, and the
/// paper a tutorial dialog is written on. SetOpenAnima shows it (playing its "Open" animation if it
/// has one), SetCloseAnima hides it.
/// </summary>
public class TutorialBg : MonoBehaviour
{
	public bool IsOpen
	{
		get { return gameObject.activeSelf; }
	}

	public void SetOpenAnima()
	{
		gameObject.SetActive(true);
		Animation anime = GetComponent<Animation>();
		if (anime != null)
		{
			anime.Play("Open");
		}
	}

	public void SetCloseAnima()
	{
		gameObject.SetActive(false);
	}
}
