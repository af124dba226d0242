using System.Collections;

/// <summary>
/// A cat fishing with a fish on the line: it holds the rod, and each PullFishingRod (asked by the
/// fish's fight mover) makes it pull once; IsPulling is true until that pull is over.
/// </summary>
public class CharacterState_Fishing2 : CharacterStateBase
{
	private bool m_PullRequested;
	private bool m_Pulling;

	public CharacterState_Fishing2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Fishing2, CharacterStateType.Work)
	{
	}

	public bool IsPulling()
	{
		return m_Pulling || m_PullRequested;
	}

	public void PullFishingRod()
	{
		m_PullRequested = true;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		PlayLoop(CharaAnime.Fishing);
		while (true)
		{
			if (m_PullRequested)
			{
				m_PullRequested = false;
				m_Pulling = true;
				PlayAnimeAsync(CharaAnime.FishingCatching);
				yield return null;
				m_Pulling = false;
				PlayLoop(CharaAnime.Fishing);
			}
			yield return null;
		}
	}
}
