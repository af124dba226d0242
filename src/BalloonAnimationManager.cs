using UnityEngine;

/// <summary>
/// The balloon a new cat hangs from: a tap (TouchBalloon) pops it and the cat drops
/// (CatBalloonAnimationManager.Drop).
/// </summary>
public class BalloonAnimationManager : MonoBehaviour
{
	public void TouchBalloon()
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
		gameObject.SetActive(false);
		CatBalloonAnimationManager cat = GetComponentInParent<CatBalloonAnimationManager>();
		if (cat != null)
		{
			cat.Drop();
		}
	}
}
