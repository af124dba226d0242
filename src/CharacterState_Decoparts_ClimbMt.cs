/*
 * Runs one character up a Fujisan2 mountain decoration, through a pose at the top and down a
 * slide. DecopartsRoutine copies the points from the routine parameter. It runs the first
 * climbTiredCount climb points and walks the rest, poses at the action point, then walks to the
 * slide start. _Sliding then moves the character along the slide routes with sit animations and a
 * rotation that is mirrored when the decoration is turned. The playing flag is true from the start
 * of the climb until the slide has run. OnFinished returns the slot to the decoration through
 * Finish, and OnDecopartsMoving resets the decoration's scale and rotation before running the base
 * behaviour.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// 山登り
/// </summary>
public class CharacterState_Decoparts_ClimbMt : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set in DecopartsRoutine, so OnFinished skips Finish if the routine never ran.
	/// </summary>
	private Fujisan2 m_Decoparts;
	private Fujisan2.RoutineParam m_Param;

	private Vector3 m_EntryPosition;
	private Vector3[] m_ToActionPositions;
	private Vector3 m_ActionPosition;
	private Vector3[] m_ToExitPositions;
	private Vector3 m_StartSlidePosition;
	private Vector3 m_ExitPosition;
    /// <summary>
    /// Refers to the same Fujisan2 as m_Decoparts and supplies RevisionTurn and the sit-down
    /// settings during the slide.
    /// </summary>
    private Fujisan2 slide;
	
	/// <summary>
	/// Kept as a field, so the first Slide step in _Sliding compares against the last type from an
	/// earlier slide.
	/// </summary>
	private Fujisan2.MoveType beforeMoveType;

	public CharacterState_Decoparts_ClimbMt(
		Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ClimbMt)
	{
	}

    public override void OnFinished()
    {
		RestoreShadow();
        base.OnFinished();

		if( m_Decoparts != null && m_Param != null ) {
			m_Decoparts.Finish(m_Param.useFlag);
		}
    }

	/// <summary>
	/// Resets the decoration's scale and rotation and lets it handle the move before the base move
	/// routine runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving() 
	{
		RestoreShadow();
		if (m_Decoparts != null) {
			// キャラを表示と季節の再エントリー
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler (Vector3.zero);
			m_Decoparts.OnDecopartsMoving ();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);

		yield return null;
	}

	// Decoparts
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// m_Decoparts and slide both resolve to the decoration as Fujisan2, one through
		// GetComponent and one by a cast.
		m_Decoparts = decoparts.GetComponent<Fujisan2>();

        slide = (Fujisan2)decoparts;
		m_Param = (Fujisan2.RoutineParam)param_;

		m_EntryPosition = m_Param.entryPoint;
		m_ToActionPositions = m_Param.toActionPoints;
		m_ActionPosition = m_Param.actionPoint;
		m_StartSlidePosition = m_Param.startSlidePoint;
		m_ExitPosition = m_Param.exitPoint;
		// Stays true while climbing, posing and sliding, and is cleared before the run to the
		// exit.
		playing = true;
		int index = 0;
		if( m_ToActionPositions.Length > 0 ) {
			foreach( Vector3 p in m_ToActionPositions ) {
                // The first climbTiredCount points are run and the rest are walked. For example,
                // with 4 points and a count of 2, points 0 and 1 are run and 2 and 3 are walked.
                if (index < m_Param.climbTiredCount) { GotoRunningLinerNoNormalize(p, false, 1f); } else { GotoWalkLinerNoNormalize(p, null, 1f); }
				index++;
				yield return null;
			}
		}

		GotoWalkLinerNoNormalize(m_ActionPosition, null, 1f);
		yield return null;

		// Snaps to the exact action point before the pose animations.
		SetPosition( m_ActionPosition );
		PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve, false );
		yield return null;

		animeManager.PlayLoop( CharaAnime.SigPose, false );
		WaitForSecondWithRequestingAbort(2f);
		yield return null;

		PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve, false );
		yield return null;
		
		// スライド
		GotoWalkLinerNoNormalize(m_StartSlidePosition, null, 1f);
		yield return null;

		PlayLoop(CharaAnime.Wait);
		yield return null;

		WaitForSecondWithRequestingAbort(1f);
		yield return null;

		// Each route step moves from where the previous step left the character.
		RunAsyncAndBlockedResume( _Sliding( m_Param.slide ), null );

		yield return null;
		PlayAnimeAsync( CharaAnime.FarmCare, false );
		yield return null;

		// Cleared after the slide and the FarmCare motion, before the character runs off.
		playing = false;

		GotoRunningLinerNoNormalize(m_ExitPosition, false, 1f);
		yield return null;
		SetPosition( m_ExitPosition );
		yield return null;
	}

	// ReSharper disable once UnusedParameter.Local
	private IEnumerator _Sliding( Fujisan2.Route[] routes, bool reverse = false )
	{
		// AUTO steps are treated as Slide.
		var slideConvertTo = Fujisan2.MoveType.Slide;

		HideShadow();

		if( routes.Length > 0 ) {
	        int routeIndex = 0;
	        while ( routeIndex < routes.Length ) {
	            Fujisan2.Route route = routes[ routeIndex ];
				Vector3 fromPosition = GetPosition();

				var toPosition = route.p;

				// The rotation sign flips when the decoration is turned, so the slide tilt mirrors
				// with it.
				var charaRotate = !decoparts.IsTurned() ? route.charaRotate : -route.charaRotate;//回転定義

				var beforeDirection = character.Direction;
                // The side comes from the move's x direction, and reverseLR inverts it. The
                // front/back facing comes straight from the route.
                character.SetLeftOrRight( fromPosition.x > toPosition.x ^ route.reverseLR  );
				character.SetFrontOrBack (route.front);
				var currentDirection = character.Direction;

				var moveType = route.moveType;
				if( moveType == Fujisan2.MoveType.AUTO ) {
					moveType = slideConvertTo;
				}

				switch( moveType ) {
	            case Fujisan2.MoveType.Slide:

					//作業開始の動作のみ作業前のdirectionの方向を向いているべき
	                if (beforeMoveType != Fujisan2.MoveType.Slide) {						
						// The sit-down plays facing the way the character faced before this step.
						// The new facing is applied once it has sat down.
						character.Direction = beforeDirection;
						animeManager.SetActiveShadow( false );
						// Sitting down shifts the character by sitdownOffset, adjusted for the
						// turn, over sitdownTime.
						PlayAnimeAndTransformAsync (CharaAnime.Sitdown, fromPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate , slide.sitdownTime );
						yield return null;
						character.Direction = currentDirection;
	                }

					// The same offset is added to each slide target, so the character stays seated
					// on the slide. Time is 2D distance divided by slideSpeed.
					PlayAnimeAndTransformAsync (CharaAnime.Sit, toPosition  + slide.RevisionTurn(slide.sitdownOffset) , charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);

					yield return null;
		            break;
		        }

	            // A route marked end stops the slide even if more routes follow.
	            if (route.end) {
	                break;
	            }
	            beforeMoveType = moveType;
	            routeIndex++;
	        }
		}

		// Brings the shadow back after HideShadow and the shadow hidden during the sit-down.
		RestoreShadow();
		animeManager.SetActiveShadow(true);
	}
}
