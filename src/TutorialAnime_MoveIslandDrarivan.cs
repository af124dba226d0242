/*
 * Tutorial animation whose Awake and ResetAnimation only defer to TutorialAnimeBase.
 */
using UnityEngine;

public class TutorialAnime_MoveIslandDrarivan : TutorialAnimeBase
{
	[SerializeField]
	private Transform hand;

	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void ResetAnimation()
	{
		base.ResetAnimation ();
	}
}
