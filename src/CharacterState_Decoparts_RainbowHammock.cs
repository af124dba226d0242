/*
 * Plays a sleeping-on-a-hammock scene. DecopartsRoutine resolves the hammock and its parameters
 * and turns the jump and entry offsets into positions relative to the hammock. It then runs
 * SleepAction for the single known customer type. SleepAction waits for the hammock's prepared
 * state to end before jumping on, follows the hammock's swing while sleeping, then jumps off and
 * walks away. OnFinished and OnDecopartsMoving restore the shadow and call Finish on the hammock.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_RainbowHammock : CharacterState_DecopartsBase
{
  private RainbowHammock m_deco;
  private RainbowHammock.RoutineParam m_param;
  
  private Vector3 m_jumpPos;
  private Vector3 m_endPos;

  public CharacterState_Decoparts_RainbowHammock( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_RainbowHammock )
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
      ((RainbowHammock)decoparts).Finish( m_param.type );
    }
    yield return null;
  }

  public override void OnFinished()
  {
    base.OnFinished();

    RestoreShadow();
    animeManager.SetActiveShadow( true );
    
    if( decoparts != null && m_param != null )
    {
      ((RainbowHammock)decoparts).Finish( m_param.type );
    }
  }

  protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed )
  {
    m_deco = decoparts.GetComponent< RainbowHammock >();
    m_param = (RainbowHammock.RoutineParam)param_;

    var basePos = m_deco.transform.transform.localPosition;

    // Offsets are added to the hammock's local position: base (2, 0, 0) plus jumpPoint (0.5, 1, 0)
    // gives (2.5, 1, 0).
    m_jumpPos = basePos + m_param.jumpPoint;
    m_endPos = basePos + m_param.entryPoint;

    switch( m_param.type )
    {
      case RainbowHammock.ActionType.CUSTOMER_00:
      {
        RunAsyncAndBlockedResume( SleepAction() );
        break;
      }
      default:
      {
        // Any type other than CUSTOMER_00 throws, ending the routine.
        throw new System.Exception( "unknown customer type" );
      }
    }
    yield return null;
  }

  IEnumerator SleepAction()
  {
    UpdateCharacterDivision( true );
    SetDirection( true );
    character.SetBack();

    m_deco.PrepareDeco();
    PlayLoop( CharaAnime.Wait );
    // This loop covers the state begun by PrepareDeco; the later loop waits for the state begun by
    // StartDeco.
    while( !m_deco.IsStateEnd() )
    {
      yield return null;
    }

    HideShadow();
    PlayJumpMotionAsync( m_jumpPos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
    yield return null;

    PlayLoop( CharaAnime.Crouch );
    character.SetFront();
    PlayAnimeAsync( CharaAnime.SleepBegin );
    yield return null;

    PlayLoop( CharaAnime.Sleeping );
    yield return new WaitForSeconds( 1.0f );

    m_deco.StartDeco();
    // pos is read once, so each frame sets the character to pos plus the hammock's current offset
    // instead of adding to the last frame: pos (1, 2, 0) with GetPos (0.1, -0.05) gives (1.1,
    // 1.95, 0). z stays as it was.
    Vector3 pos = GetPosition();
    while( !m_deco.IsStateEnd() )
    {
      Vector3 p = m_deco.GetPos();
      SetPosition( new Vector3( pos.x + p.x, pos.y + p.y, pos.z ) );
      PlayLoop( CharaAnime.Sleeping );
      yield return null;
    }
    
    PlayAnimeAsync( CharaAnime.SleepEnd );
    yield return null;

    PlayLoop( CharaAnime.Crouch );
    yield return null;

    SetDirection( false );
    character.SetFront();
    PlayJumpMotionAsync( m_endPos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
    HideShadow();
    yield return null;

    // The hammock is released only after the jump off, before the walk to m_endPos.
    m_deco.ReleaseDeco();

    GotoWalkLinerNoNormalize( m_endPos );
    yield return null;
  }
}
