/*
 * Plays two routines on a rainbow house prop. Each starts by waiting for PrepareDeco's state to
 * end; the character then jumps to a target point, rides along through scripted per-frame moves,
 * then jumps to a back point and walks off. EntryAction runs and sits, while ClingAction crawls,
 * dances and slides. CUSTOMER_00 and CUSTOMER_01 select them, and any other type throws. The Move
 * helpers keep the character on the prop by adding how far the prop moved since the last call,
 * tracked in m_beforePos, plus a turn-adjusted step.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_RainbowHouse : CharacterState_DecopartsBase
{
  private RainbowHouse m_deco;
  private RainbowHouse.RoutineParam m_param;
  
  private Vector3 m_targetPos;
  private Vector3 m_endPos;
  /// <summary>
  /// Last prop position seen by Move; it starts at zero, so the first call adds the whole of
  /// GetPos.
  /// </summary>
  private Vector3 m_beforePos = Vector3.zero;

  public CharacterState_Decoparts_RainbowHouse( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_RainbowHouse )
  {}

  private void UpdateCharacterDivision( bool IsEnteringRoom )
  {
    if( IsEnteringRoom )
    {
      character.SetBack();

      if( objManager.HasTurned )
        character.SetRight();
      else
        character.SetLeft();
    }
    else
    {
      character.SetFront();

      if( objManager.HasTurned )
        character.SetLeft();
      else
        character.SetRight();
    }
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
    playing = false;

    RestoreShadow();
    animeManager.SetActiveShadow( true );
    
    if( decoparts != null )
    {
      ((RainbowHouse)decoparts).Finish( m_param.type );
    }
    yield return null;
  }

  public override void OnFinished()
  {
    base.OnFinished();

    RestoreShadow();
    animeManager.SetActiveShadow( true );
    
    if( decoparts != null )
    {
      ((RainbowHouse)decoparts).Finish( m_param.type );
    }
  }

  protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed )
  {
    m_deco = decoparts.GetComponent< RainbowHouse >();
    m_param = (RainbowHouse.RoutineParam)param_;

    var basePos = m_deco.transform.transform.localPosition;

    m_targetPos = basePos + m_param.targetPoint;
    // backPoint becomes m_endPos, used both as the landing point and as the final walk target.
    m_endPos = basePos + m_param.backPoint;

    switch( m_param.type )
    {
      case RainbowHouse.ActionType.CUSTOMER_00:
      {
        RunAsyncAndBlockedResume( EntryAction() );
        break;
      }
      case RainbowHouse.ActionType.CUSTOMER_01:
      {
        RunAsyncAndBlockedResume( ClingAction() );
        break;
      }
      default:
      {
        throw new System.Exception( "unknown customer type" );
      }
    }
    yield return null;
  }

  IEnumerator EntryAction()
  {
    UpdateCharacterDivision( false );
    SetDirection( true );
    character.SetBack();

    m_deco.PrepareDeco();
    PlayLoop( CharaAnime.Wait );
    while( !m_deco.IsStateEnd() )
    {
      yield return null;
    }

    character.SetBack();
    HideShadow();
    PlayJumpMotionAsync( m_targetPos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
    yield return null;

    m_deco.StartDeco();
    PlayLoop( CharaAnime.Wait );
    // Holds the character on the prop for about 0.3 s. The loop runs until timer drops below zero,
    // near 19 frames at 60 fps, each calling Move with no step so only the prop's motion is
    // followed.
    float timer = 0.3f;

    while( timer >= 0.0f )
    {
      timer -= Time.deltaTime;
      Move( Vector3.zero );
      yield return null;
    }

    PlayLoop( CharaAnime.Run );
    RunAsyncAndBlockedResume( Move( new Vector3( 0.06f, 0.01f, 0), 33 ) );
    yield return null;

    PlayLoop( CharaAnime.Sit );
    // The -0.51 drop and the +0.51 below are each applied once around 242 frames of zero steps, so
    // the sitting offset is removed again before running off.
    Move( new Vector3( 0, -0.51f, 0 ) );
    yield return null;
    RunAsyncAndBlockedResume( Move( Vector3.zero, 242 ) );
    yield return null;
    Move( new Vector3( 0, 0.51f, 0 ) );

    SetDirection( false );
    character.SetFront();
    PlayLoop( CharaAnime.Run );
    // Counterpart of the earlier (0.06, 0.01) run with x reversed and NORMALIZE_POSITION_REVISION
    // as the y step.
    RunAsyncAndBlockedResume( Move( new Vector3( -0.06f, NORMALIZE_POSITION_REVISION, 0), 33 ) );
    yield return null;

    PlayLoop( CharaAnime.Crouch );
    yield return null;

    SetDirection( false );
    character.SetFront();
    PlayJumpMotionAsync( m_endPos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
    HideShadow();
    yield return null;

    GotoWalkLinerNoNormalize( m_endPos );
    yield return null;
  }

  IEnumerator ClingAction()
  {
    UpdateCharacterDivision( false );
    SetDirection( true );
    character.SetBack();

    m_deco.PrepareDeco();
    PlayLoop( CharaAnime.Wait );
    while( !m_deco.IsStateEnd() )
    {
      yield return null;
    }

    HideShadow();
    PlayJumpMotionAsync( m_targetPos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
    yield return null;
    m_deco.StartDeco();

    PlayLoop( CharaAnime.CrawlBack );
    // Frame counts in these calls are the number of Move steps, one per frame; zero steps only
    // follow the prop.
    RunAsyncAndBlockedResume( Move( Vector3.zero, 9 ) );
    yield return null;
    
    RunAsyncAndBlockedResume( Move( new Vector3( 0.02f, 0.005f, 0 ), 97 ) );
    yield return null;

    character.SetFront();
    PlayLoop( CharaAnime.HipDance );
    RunAsyncAndBlockedResume( Move( Vector3.zero, 151 ) );
    yield return null;

    PlayLoop( CharaAnime.Wait );
    RunAsyncAndBlockedResume( Move( Vector3.zero, 9 ) );
    yield return null;

    PlayLoop( CharaAnime.Sit );
    // These three sitting slides run 48, 36 and 18 frames, each with its own step.
    RunAsyncAndBlockedResume( Move( new Vector3( 0.04f, -0.03f, 0 ), 48 ) );
    yield return null;

    RunAsyncAndBlockedResume( Move( new Vector3( 0.02f, -0.04f, 0 ), 36 ) );
    yield return null;
    RunAsyncAndBlockedResume( Move( new Vector3( 0.02f, -0.02f, 0 ), 18 ) );
    yield return null;

    character.SetFront();
    PlayLoop( CharaAnime.Glad );
    RunAsyncAndBlockedResume( Move( Vector3.zero, 121 ) );
    yield return null;

    SetDirection( true );
    character.SetFront();
    PlayLoop( CharaAnime.Crouch );
    yield return null;

    PlayJumpMotionAsync( m_endPos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
    HideShadow();
    yield return null;

    GotoWalkLinerNoNormalize( m_endPos );
    yield return null;
  }

  void Move( Vector3 movePoint )
  {
    // The new position is the current one plus the prop's change since the last call plus the
    // turned step, with z taking only the step. Current (2, 1, 0), previous (0, 0), GetPos (0.1,
    // 0) and revision (0.06, 0.01, 0) give (2.16, 1.01, 0), and m_beforePos becomes (0.1, 0).
    Vector3 revision = m_deco.RevisionTurn( movePoint );
    Vector3 newPos = m_deco.GetPos();
    Vector3 currentPos = GetPosition();
    SetPosition(new Vector3( currentPos.x - m_beforePos.x + newPos.x + revision.x,
      currentPos.y - m_beforePos.y + newPos.y + revision.y,
      currentPos.z + revision.z ) );
    m_beforePos = newPos;
  }

  IEnumerator Move( Vector3 movePoint, int timer )
  {
    // Calls Move once per frame, timer times: 33 means 33 frames, and 0 or less returns at once.
    while( timer > 0 )
    {
      timer--;
      Move( movePoint );
      yield return null;
    }
  }
}
