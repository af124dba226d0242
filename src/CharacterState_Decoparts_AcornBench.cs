/*
 * Drives a character through one use of an acorn bench. DecopartsRoutine works out the bench's
 * stand, sit and exit points as the bench's local position plus the routine parameter offsets,
 * then runs DefaultAction: walk up, wait on the bench, sit, walk away. Each step that involves the
 * bench (PrepareDeco, StartDeco, ReleaseDeco) is followed by polling IsStateEnd. OnDecopartsMoving
 * and OnFinished both restore the shadow and call Finish with the same action type, so the bench
 * is finished on both exit paths.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_AcornBench : CharacterState_DecopartsBase
{
	float m_timer = 1.0f;
	AcornBench m_deco;
	AcornBench.RoutineParam m_param;
	Vector3 m_standPoint;
	Vector3 m_sitPoint;
	Vector3 m_endPos;

	public CharacterState_Decoparts_AcornBench( Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base( chara, anime, CharacterState.Decoparts_AcornBench) { }

	/// <summary>
	/// Entering faces the back and picks left or right by objManager.HasTurned. Leaving faces the
	/// front with the opposite side, so a turned layout mirrors both cases.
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
			( (AcornBench)this.decoparts).Finish( this.m_param.type);
		}
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();

		this.RestoreShadow();
		this.animeManager.SetActiveShadow( true);

		if ( this.decoparts != null)
		{
			( (AcornBench)this.decoparts).Finish( this.m_param.type);
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
	{
		this.m_deco = this.decoparts.GetComponent<AcornBench>();

		this.m_param = (AcornBench.RoutineParam)param_;

		Vector3 basePos = this.m_deco.transform.localPosition;
		this.m_standPoint = basePos + this.m_param.standPoint;
		this.m_sitPoint = basePos + this.m_param.sitPoint;
		this.m_endPos = basePos + this.m_param.entryPoint;

		// Only CUSTOMER_00 is handled and any other type throws, so a new bench action needs its
		// own case here.
		switch ( this.m_param.type)
		{
			case AcornBench.ActionType.CUSTOMER_00:
			{
				this.RunAsyncAndBlockedResume( this.DefaultAction(), null, null);
				break;
			}
			default:
			{
				throw new System.Exception( "unknown customer type");
			}
		}
		yield return null;
	}

	IEnumerator DefaultAction()
	{
		this.UpdateCharacterDivision( true);

		this.character.SetFront();
		this.GotoRunningLinerNoNormalize( this.m_standPoint);
		yield return null;

		this.m_deco.PrepareDeco();

		this.PlayLoop( CharaAnime.Wait);
		yield return null;

		// For the first 0.15 s of the prepare phase the character waits, then switches to Glad
		// until the bench reports its state ended. At 60 fps that is about 9 Wait frames.
		this.m_timer = 0.15f;
		while ( !this.m_deco.IsStateEnd())
		{
			if ( this.m_timer >= 0)
			{
				this.m_timer -= Time.deltaTime;
				this.PlayLoop( CharaAnime.Wait);
			}
			else
			{
				this.PlayLoop( CharaAnime.Glad);
			}
			yield return null;
		}
		// Glad then continues for one more second whatever the bench is doing.
		this.m_timer = 1.0f;
		while ( this.m_timer >= 0)
		{
			this.m_timer -= Time.deltaTime;
			this.PlayLoop( CharaAnime.Glad);
			yield return null;
		}

		this.PlayLoop( CharaAnime.Crouch);
		yield return null;

		this.m_deco.StartDeco();

		this.SetPosition( this.m_sitPoint);
		this.UpdateCharacterDivision( true);
		while ( !this.m_deco.IsStateEnd())
		{
			this.PlayLoop( CharaAnime.Sit);
			yield return null;
		}

		this.m_deco.ReleaseDeco();

		while ( !this.m_deco.IsStateEnd())
		{
			this.PlayLoop( CharaAnime.Sit);
			yield return null;
		}

		this.GotoWalkLinerNoNormalize( this.m_endPos);

		yield return null;
	}
}
