using UnityEngine;

/// <summary>
/// An option (hat, ribbon ...) on a cat shown in a dialog: SetAnimation starts its own animation
/// again, in step with the cat's.
/// </summary>
public class CatOptionAnimationManager : MonoBehaviour
{
	public void SetAnimation()
	{
		exSpriteAnimation anime = GetComponent<exSpriteAnimation>();
		if (anime != null)
		{
			anime.PlayDefault();
		}
	}
}
