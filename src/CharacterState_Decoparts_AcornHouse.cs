/*
 * Drives a character through one visit to an acorn house, choosing by action type between sitting
 * at an inner seat, resting at the entry spot, or crawling up into a loft. DecopartsRoutine works
 * out each target point as the house's local position plus a parameter offset, runs the character
 * to the stand point, then hands off to one of three coroutines. All three share one opening
 * (prepare, wait briefly for entry, open door, walk in, close door) and one ending (release, wait
 * for the state end, open door, stand, walk out, close door). They use m_timer for their timed
 * phases.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_AcornHouse : CharacterState_DecopartsBase
{
	AcornHouse m_deco;
	AcornHouse.RoutineParam m_param;
	GameObject m_acornHouse;
	Vector3 m_standPoint;
	Vector3 m_sitPoint;
	Vector3 m_endPos;
	Vector3 m_restPos;
	Vector3 m_loftPos;
	Vector3 m_loftPreParePos;
	float m_timer = 1.0f;

	public CharacterState_Decoparts_AcornHouse( Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base( chara, anime, CharacterState.Decoparts_AcornHouse) { }

	/// <summary>
	/// Same facing rules as the bench state: entering faces the back, leaving faces the front, and
	/// HasTurned swaps the side.
	/// </summary>
	void UpdateCharacterDivision( bool IsEnteringRoom)
	{
		if ( IsEnteringRoom)
		{
			this.character.SetBack();
			if ( this.objManager.HasTurned)
			{
				this.character.SetRight();
			}
			else
			{
				this.character.SetLeft();
			}
		}
		else
		{
			this.character.SetFront();
			if ( this.objManager.HasTurned)
			{
				this.character.SetLeft();
			}
			else
			{
				this.character.SetRight();
			}
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null, null);
		this.playing = false;

		this.RestoreShadow();
		this.animeManager.SetActiveShadow( true);

		if ( this.decoparts != null)
		{
			( (AcornHouse)this.decoparts).Finish( this.m_param.type);
		}
		yield return null;
	}

	/// <summary>
	/// Unlike OnDecopartsMoving, this path also closes the door and the window, since the visit can
	/// end while either is open.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		this.RestoreShadow();
		this.animeManager.SetActiveShadow( true);

		if ( this.decoparts != null)
		{
			( (AcornHouse)this.decoparts).CloseDoor();
			( (AcornHouse)this.decoparts).CloseWindow();
			( (AcornHouse)this.decoparts).Finish( this.m_param.type);
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
	{
		this.m_deco = this.decoparts.GetComponent<AcornHouse>();

		this.m_param = (AcornHouse.RoutineParam)param_;

		Vector3 basePos = this.m_deco.transform.localPosition;
		this.m_standPoint = basePos + this.m_param.standPoint;
		this.m_sitPoint = basePos + this.m_param.sitPoint;
		this.m_endPos = basePos + this.m_param.entryPoint;
		this.m_restPos = basePos + this.m_param.restPoint;
		this.m_loftPos = basePos + this.m_param.loftPoint;
		this.m_loftPreParePos = basePos + this.m_param.loftPreParePoint;

		this.UpdateCharacterDivision( true);
		this.character.SetFront();
		this.GotoRunningLinerNoNormalize( this.m_standPoint);
		yield return null;

		// Any type other than CUSTOMER_00 to CUSTOMER_02 throws.
		switch ( this.m_param.type)
		{
			case AcornHouse.ActionType.CUSTOMER_00:
			{
				this.RunAsyncAndBlockedResume( this.SitAction(), null, null);
				break;
			}
			case AcornHouse.ActionType.CUSTOMER_01:
			{
				this.RunAsyncAndBlockedResume( this.RestAction(), null, null);
				break;
			}
			case AcornHouse.ActionType.CUSTOMER_02:
			{
				this.RunAsyncAndBlockedResume( this.LoftAction(), null, null);
				break;
			}
			default:
			{
				throw new System.Exception( "unknown customer type");
			}
		}
		yield return null;
	}

	IEnumerator SitAction()
	{
		this.m_deco.PrepareDeco();
		// Waits until the house allows entry or about one second has passed, whichever comes
		// first; the door opens in either case.
		this.m_timer = 1.0f;
		while ( !this.m_deco.canEnter() && this.m_timer >= 0)
		{
			this.m_timer -= Time.deltaTime;
			this.PlayLoop( CharaAnime.Wait);
			yield return null;
		}
		this.m_deco.OpenDoor();
		yield return null;

		this.GotoWalkLinerNoNormalize( this.m_restPos);
		yield return null;

		this.m_deco.CloseDoor();
		yield return null;

		this.GotoWalkLinerNoNormalize( this.m_sitPoint);
		yield return null;

		this.m_deco.StartDeco();

		this.UpdateCharacterDivision( true);
		this.character.SetFront();
		this.SetSitPosition();
		PlayLoop( CharaAnime.Sit);
		yield return null;
		// Sits for a fixed 18 s before releasing the house, then keeps sitting until its state
		// ends.
		this.m_timer = 18.0f;
		while ( this.m_timer >= 0)
		{
			this.m_timer -= Time.deltaTime;
			this.PlayLoop( CharaAnime.Sit);
			yield return null;
		}
		this.m_deco.ReleaseDeco();

		while ( !this.m_deco.IsStateEnd())
		{
			this.PlayLoop( CharaAnime.Sit);
			yield return null;
		}

		this.m_deco.OpenDoor();
		yield return null;

		// Undoes the 0.3 lowering from SetSitPosition before walking back to the stand point and
		// then to the exit point.
		this.SetStandPosition();
		this.GotoWalkLinerNoNormalize( this.m_standPoint);
		yield return null;

		this.GotoWalkLinerNoNormalize( this.m_endPos);
		yield return null;

		this.m_deco.CloseDoor();
		yield return null;
	}

	IEnumerator RestAction()
	{
		this.m_deco.PrepareDeco();
		this.m_timer = 1.0f;
		while ( !this.m_deco.canEnter() && this.m_timer >= 0)
		{
			this.m_timer -= Time.deltaTime;
			this.PlayLoop( CharaAnime.Wait);
			yield return null;
		}
		this.m_deco.OpenDoor();
		yield return null;

		this.GotoWalkLinerNoNormalize( this.m_restPos);
		yield return null;

		this.m_deco.CloseDoor();
		yield return null;

		// RestAction stays at the rest point instead of walking on to the sit point; otherwise it
		// matches SitAction.
		this.m_deco.StartDeco();

		this.UpdateCharacterDivision( true);
		this.character.SetFront();
		this.SetSitPosition();
		this.PlayLoop( CharaAnime.Sit);
		yield return null;
		this.m_timer = 18.0f;
		while ( this.m_timer >= 0)
		{
			this.m_timer -= Time.deltaTime;
			this.PlayLoop( CharaAnime.Sit);
			yield return null;
		}
		this.m_deco.ReleaseDeco();

		while ( !this.m_deco.IsStateEnd())
		{
			this.PlayLoop( CharaAnime.Sit);
			yield return null;
		}

		this.m_deco.OpenDoor();
		yield return null;

		this.SetStandPosition();
		this.GotoWalkLinerNoNormalize( this.m_standPoint);
		yield return null;

		this.GotoWalkLinerNoNormalize( this.m_endPos);
		yield return null;

		this.m_deco.CloseDoor();
		yield return null;
	}

	IEnumerator LoftAction()
	{
		this.m_deco.PrepareDeco();
		this.m_timer = 1.0f;
		while ( !this.m_deco.canEnter() && this.m_timer >= 0)
		{
			this.m_timer -= Time.deltaTime;
			this.PlayLoop( CharaAnime.Wait);
			yield return null;
		}
		this.m_deco.OpenDoor();
		yield return null;

		this.GotoWalkLinerNoNormalize( this.m_restPos);
		yield return null;

		this.m_deco.CloseDoor();
		yield return null;

		this.m_deco.StartDeco();

		this.UpdateCharacterDivision( true);
		this.character.SetFront();
		this.SetPosition( this.m_loftPreParePos);
		this.PlayLoop( CharaAnime.CrawlFront);
		yield return null;
		// Holds still for 3 s at the loft prepare point before the window opens.
		this.m_timer = 3.0f;
		while ( this.m_timer >= 0)
		{
			this.m_timer -= Time.deltaTime;
			yield return null;
		}
		this.m_deco.OpenWindow();
		yield return null;
		// Crawls to the loft over 6 s. On the last frame t/time passes 1, which Vector3.Lerp
		// clamps, so the final position is exactly m_loftPos; at 60 fps this is about 360 frames.
		float t = 0.0f;
		float time = 6.0f;
		while ( t < time)
		{
			t += Time.deltaTime;
			this.SetPosition( Vector3.Lerp( this.m_loftPreParePos, this.m_loftPos, t / time));
			this.PlayLoop( CharaAnime.CrawlFront);
			yield return null;
		}

		// Stays 10 s in the loft, then crawls back over another 6 s.
		this.m_timer = 10.0f;
		while ( this.m_timer >= 0)
		{
			this.m_timer -= Time.deltaTime;
			this.PlayLoop( CharaAnime.CrawlFront);
			yield return null;
		}

		t = 0.0f;
		time = 6.0f;
		while ( t < time)
		{
			t += Time.deltaTime;
			this.SetPosition( Vector3.Lerp( this.m_loftPos, this.m_loftPreParePos, t / time));
			this.PlayLoop( CharaAnime.CrawlFront);
			yield return null;
		}

		this.m_deco.CloseWindow();
		yield return null;

		// Jumps back to the rest point after the window closes and before the house is released.
		this.SetPosition( this.m_restPos);
		yield return null;

		this.m_deco.ReleaseDeco();

		while ( !this.m_deco.IsStateEnd())
		{
			this.PlayLoop( CharaAnime.Sit);
			yield return null;
		}

		this.m_deco.OpenDoor();
		yield return null;

		this.SetStandPosition();
		this.GotoWalkLinerNoNormalize( this.m_standPoint);
		yield return null;

		this.GotoWalkLinerNoNormalize( this.m_endPos);
		yield return null;

		this.m_deco.CloseDoor();
		yield return null;
	}

	/// <summary>
	/// SetSitPosition and SetStandPosition shift the current height down and up by 0.3, so y 1.0
	/// becomes 0.7 when seated and 1.0 again when standing.
	/// </summary>
	void SetSitPosition()
	{
		Vector3 pos = this.GetPosition();
		pos.y -= 0.3f;
		this.SetPosition( pos);
	}

	void SetStandPosition()
	{
		Vector3 pos = this.GetPosition();
		pos.y += 0.3f;
		this.SetPosition( pos);
	}
}
