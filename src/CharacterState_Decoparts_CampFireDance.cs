/*
 * Moves a character onto a CampFireDance route and keeps it in step with the part's shared dance.
 * MainRoutine runs along the route for the character's index and chases the ratio-based position
 * until it is close enough. It then registers a callback through which the part supplies an
 * animation, a position and a playing flag. After starting synchronization, it copies those values
 * onto the character until the flag turns false or an abort is requested, and finally unregisters
 * and walks back to the entry point.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CampFireDance : CharacterState_DecopartsBase
{
	private CampFireDance.RoutineParam m_Param;

	public CharacterState_Decoparts_CampFireDance(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_CampFireDance)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && m_Param != null)
		{
			((CampFireDance)decoparts).Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Param != null && decoparts != null)
		{
			Vector3 basePosition = decoparts.transform.localPosition;
			SetPosition(basePosition + m_Param.entryPoint);
		}
		if (decoparts != null && m_Param != null)
		{
			((CampFireDance)decoparts).UnregistSynchronize(m_Param.characterIndex);
			((CampFireDance)decoparts).StopSynchronize();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		m_Param = (CampFireDance.RoutineParam)_param;
		playing = true;
		RunAsyncAndBlockedResume(MainRoutine());
		yield return null;
		playing = false;
	}

	private IEnumerator MainRoutine()
	{
		CampFireDance campFireDance = (CampFireDance)decoparts;
		Vector3 decopartsPos = decoparts.transform.localPosition;
		Vector3 entryPos = decopartsPos + m_Param.entryPoint;
		GotoRunningLiner(campFireDance.GetRoute(m_Param.characterIndex));
		yield return null;
		bool aborted = false;
		Vector2 vec;
		// The target is read again on each pass, so the loop keeps chasing it. It stops once the
		// squared XY gap is at most 0.1: an offset of (0.3, 0.1) gives 0.09 + 0.01 = 0.1, which
		// stops the loop.
		do
		{
			if (RequestingAbort())
			{
				aborted = true;
				break;
			}
			GotoRunningLiner(campFireDance.GetPositionFromRatio(m_Param.characterIndex));
			yield return null;
			vec = (Vector2)base.character.transform.localPosition - (Vector2)campFireDance.GetPositionFromRatio(m_Param.characterIndex);
		}
		while (vec.sqrMagnitude > 0.1f);
		if (!aborted)
		{
			bool isDancing = true;
			Vector3 dancePos = Vector3.zero;
			CharaAnime anime = CharaAnime.None;
			// The delegate writes these captured locals and the loop below polls them. Adding
			// decopartsPos puts dancePos in the same space as the part's localPosition.
			campFireDance.RegistSynchronize(m_Param.characterIndex, delegate(bool isPlaying, CharaAnime _anime, Vector3 position)
			{
				anime = _anime;
				dancePos = position + decopartsPos;
				isDancing = isPlaying;
			});
			campFireDance.StartSynchronize();
			while (isDancing)
			{
				// Until a callback sets an animation, the loop only waits, and abort is not
				// checked during that wait.
				if (anime == CharaAnime.None)
				{
					yield return null;
					continue;
				}
				if (RequestingAbort())
				{
					aborted = true;
					break;
				}
				animeManager.Play(anime, null);
				SetLookDirection(dancePos);
				SetPosition(dancePos);
				yield return null;
			}
			if (!aborted)
			{
				// When the dance was not aborted, a 50/50 roll picks FarmCare with 1 or Glad with
				// 3.
				if (UnityEngine.Random.Range(0, 100) < 50)
				{
					PlayAnimeAsync(CharaAnime.FarmCare, 1, false);
				}
				else
				{
					PlayAnimeAsync(CharaAnime.Glad, 3, false);
				}
				yield return null;
			}
		}
		// Every path reaches this line, aborts included, so the callback is removed before the
		// walk back.
		campFireDance.UnregistSynchronize(m_Param.characterIndex);
		GotoWalkLiner(entryPos);
		yield return null;
	}
}
