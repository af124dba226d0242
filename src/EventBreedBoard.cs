using UnityEngine;

/// <summary>
/// The board of a breeding event's decoration (its child "EventBoardManager"): it plays its
/// achievement animation when the server reports a newly reached goal (EventBreedManager).
/// </summary>
public class EventBreedBoard : MonoBehaviour
{
	private const string ACHIEVE_ANIMATION = "EventBoardAchieve";

	public void EnableAchieveAction()
	{
		Animation animation = GetComponent<Animation>();
		if (animation != null)
		{
			animation.Play(ACHIEVE_ANIMATION);
		}
	}
}
