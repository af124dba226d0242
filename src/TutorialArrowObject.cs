using UnityEngine;

/// <summary>
/// Sits on each tutorial arrow. Show is false while an effect plays (TutorialBase2.OnStartEffect):
/// the arrows' pictures (their children) are hidden meanwhile.
/// </summary>
public class TutorialArrowObject : MonoBehaviour
{
	public static bool Show = true;

	private void Update()
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf != Show)
			{
				child.gameObject.SetActive(Show);
			}
		}
	}
}
