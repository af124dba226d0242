/*
 * On tap, plays a randomly chosen clip on the target Animation unless one is already playing or
 * none exist.
 */
using UnityEngine;

public class DrarivanTapAnimation : MonoBehaviour
{
	[SerializeField] private Animation targetAnimation;
	[SerializeField] private AnimationClip[] animes;

	private void OnTap()
	{
		if( targetAnimation.isPlaying || animes.Length == 0 )
		{
			return;
		}

		AnimationClip anime = animes[Random.Range(0, animes.Length)];
		targetAnimation.Play(anime.name);
	}
}
