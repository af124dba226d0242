/*
 * Runs one of the two characters sharing a street stall: either the customer, who eats, or the
 * other role, who reacts while the customer eats. Each instance assigns itself to the stall, walks
 * via the middle point to its action point, and waits for a partner found through the stall. It
 * then runs its role routine, releases the stall and walks back to the entry. The two instances
 * coordinate through shared flags. The customer raises quit when done, the other side loops until
 * that happens or the customer disappears, and the non-customer side reads the partner's abort
 * flag to choose its ending.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_StreetStall : CharacterState_DecopartsBase
{
	private StreetStall m_Decoparts;

	private StreetStall.RoutineParam m_Params;

	private StreetStall.Food m_Food;

	private ObjectManager m_ObjManager;

	/// <summary>
	/// Set when an abort request interrupts the role routine. The partner reads it to choose an
	/// angry or heartbroken ending.
	/// </summary>
	private bool abort;

	/// <summary>
	/// Raised by the customer once it has finished. It ends the partner's reaction loop.
	/// </summary>
	private bool quit;

	public CharacterState_Decoparts_StreetStall(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_StreetStall)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Both fields are set only once the routine has started, so a state finished before that
		// leaves the stall alone.
		if (m_Decoparts != null && m_Params != null)
		{
			m_Decoparts.SetActiveFood(false);
			m_Decoparts.Release(this, m_Params);
			m_Decoparts.Finish(m_Params);
		}
	}

	private CharacterState_Decoparts_StreetStall _GetPartner()
	{
		return m_Decoparts.GetPartner(m_Params);
	}

	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		float waitTimer = 0f;
		float waitLimit = m_Decoparts.maxWaitTime;
		// Keeps waiting only while there is no partner, no abort request, and time left out of
		// maxWaitTime.
		while (!(_GetPartner() != null) && !RequestingAbort() && waitLimit > 0f)
		{
			float deltaTime = Time.deltaTime;
			waitTimer -= deltaTime;
			waitLimit -= deltaTime;
			// waitTimer starts at 0, so an action runs on the first frame and then every
			// waitActionInterval seconds.
			if (waitTimer < 0f)
			{
				// With no character heading to the stall, another free character is sent toward
				// it. Otherwise the remaining wait shrinks by half the timer's overshoot; a timer
				// at -0.02, for example, removes 0.01 seconds.
				if (decoparts.GetGotoDecopartsChara() == 0)
				{
					character.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				else
				{
					waitLimit += waitTimer * 0.5f;
				}
				Character.DIRECTION dir = character.Direction;
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
				waitTimer = m_Decoparts.waitActionInterval;
				// The image is refreshed only when the random left/right and front/back choice
				// changed the facing.
				if (character.Direction != dir)
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
		// Reached after a timeout or an abort with no partner.
		if (_GetPartner() == null)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
		}
	}

	private void _RevisionZ()
	{
		Vector3 currentPosition = GetPosition();
		// Keeps the character in front of the stall. A z value beyond the stall's z minus the edge
		// length is pulled to 0.1 below that limit.
		float limitZ = decoparts.transform.localPosition.z - objManager.EdgeLength();
		if (currentPosition.z > limitZ)
		{
			currentPosition.z = limitZ - 0.1f;
			SetPosition(currentPosition);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		m_Params = (StreetStall.RoutineParam)_param;
		m_Decoparts = (StreetStall)decoparts;
		playing = true;
		// Registers this state with the stall so the partner lookup can find it. Release, both
		// below and in OnFinished, undoes this.
		m_Decoparts.Assign(this, m_Params);
		KeepGotoNoNormalize(m_Params.middlePoint);
		yield return null;
		KeepGotoNoNormalize(m_Params.actionPoint);
		yield return null;
		RunAsyncAndBlockedResume(_Wait());
		yield return null;
		// The role routine runs only when the wait ended with a partner and no abort.
		if (!RequestingAbort() && _GetPartner() != null)
		{
			RunAsyncAndBlockedResume(_MainRoutine(m_Params.type));
			yield return null;
		}
		m_Decoparts.Release(this, m_Params);
		playing = false;
		KeepGotoNoNormalize(m_Params.middlePoint);
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort(m_Params.entryPoint);
		yield return null;
	}

	private IEnumerator _MainRoutine(StreetStall.ActionType type)
	{
		CharacterState_Decoparts_StreetStall partner = null;
		if (type == StreetStall.ActionType.Customer)
		{
			// Customer branch: four bite cycles, each playing the food's eat animation alongside
			// EatFood and then holding EatFoodWait for a random interval.
			m_Decoparts.SummonVisitor(character);
			partner = _GetPartner();
			m_Food = m_Params.food;
			m_ObjManager = m_Params.objManager;
			SetDirection(true);
			animeManager.PlayLoop(CharaAnime.Wait);
			yield return null;
			m_Food.animation.Stop();
			WaitForSecond(2f);
			yield return null;
			m_Decoparts.SetActiveFood(true);
			// The food clip is the first EatAnimNames entry when the object manager reports
			// HasTurned, otherwise that name with "___turn" appended.
			m_Food.animation.Play(m_ObjManager.HasTurned ? m_Food.EatAnimNames[0] : (m_Food.EatAnimNames[0] + "___turn"));
			PlayAnimeAsync(CharaAnime.EatFood);
			yield return null;
			PlayLoop(CharaAnime.EatFoodWait);
			WaitForSecondWithRequestingAbort(Random.Range(m_Params.minEatInterval, m_Params.maxEatInterval));
			yield return null;
			m_Food.animation.Play(m_ObjManager.HasTurned ? m_Food.EatAnimNames[0] : (m_Food.EatAnimNames[0] + "___turn"));
			PlayAnimeAsync(CharaAnime.EatFood);
			yield return null;
			PlayLoop(CharaAnime.EatFoodWait);
			WaitForSecondWithRequestingAbort(Random.Range(m_Params.minEatInterval, m_Params.maxEatInterval));
			yield return null;
			m_Food.animation.Play(m_ObjManager.HasTurned ? m_Food.EatAnimNames[0] : (m_Food.EatAnimNames[0] + "___turn"));
			PlayAnimeAsync(CharaAnime.EatFood);
			yield return null;
			PlayLoop(CharaAnime.EatFoodWait);
			WaitForSecondWithRequestingAbort(Random.Range(m_Params.minEatInterval, m_Params.maxEatInterval));
			yield return null;
			m_Food.animation.Play(m_ObjManager.HasTurned ? m_Food.EatAnimNames[0] : (m_Food.EatAnimNames[0] + "___turn"));
			PlayAnimeAsync(CharaAnime.EatFood);
			yield return null;
			PlayLoop(CharaAnime.EatFoodWait);
			WaitForSecondWithRequestingAbort(Random.Range(m_Params.minEatInterval, m_Params.maxEatInterval));
			yield return null;
			m_Decoparts.SetActiveFood(false);
			PlayLoop(CharaAnime.Wait);
			WaitForSecondWithRequestingAbort(Random.Range(m_Params.minEatInterval, m_Params.maxEatInterval));
			yield return null;
			if (RequestingAbort())
			{
				abort = true;
			}
			// quit is set even after an abort, so the partner's loop ends once the customer
			// reaches this point.
			quit = true;
			m_Decoparts.LeaveVisitor();
		}
		else
		{
			float actionTimer = 0f;
			// The non-customer side faces FrontLeft when the entry lies to the right of the action
			// point, otherwise FrontRight.
			character.Direction = ((!(m_Params.entryPoint.x > m_Params.actionPoint.x)) ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft);
			while ((partner = _GetPartner()) != null && !partner.quit)
			{
				if (RequestingAbort())
				{
					abort = true;
					break;
				}
				float deltaTime = Time.deltaTime;
				actionTimer -= deltaTime;
				// actionTimer starts at 0, so GladMute2 plays on the first frame and then every
				// waitActionInterval seconds.
				if (actionTimer < 0f)
				{
					animeManager.Play(CharaAnime.GladMute2, 3, null);
					yield return null;
					actionTimer = m_Decoparts.waitActionInterval;
				}
				yield return null;
			}
		}
		// A missing partner, a local abort or the partner's abort leads to the angry or
		// heartbroken ending. partner holds the last value this branch fetched.
		if (RequestingAbort() || partner == null || ((CharacterState_Decoparts_StreetStall)partner).abort)
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			m_Decoparts.LeaveVisitor();
			yield return null;
		}
		else if (Random.Range(0, 100) < 60)
		{
			PlayAnimeAsync(CharaAnime.GladMute, 3);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
		}
	}
}
