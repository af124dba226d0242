/*
 * Drives a character through one of three routines on a jungle gym decoration, picked by the
 * animation type in the routine parameter: walking a path of points with an optional crouch,
 * jumping up to sit, or jumping up to idle and then sleep. DecopartsRoutine stores the parameter
 * and the character's Shadow sprite in fields. OnDecopartsMoving and OnFinished read both later to
 * put the character on the entry point, make the shadow opaque again and release the decoration.
 * Every point in the parameter is an offset added to the decoration's local position.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_JungleGym : CharacterState_DecopartsBase
{
  /// <summary>
  /// Set by DecopartsRoutine and null until then, which is why OnFinished and OnDecopartsMoving
  /// check it before use.
  /// </summary>
  private JungleGym.RoutineParam m_Param;
  /// <summary>
  /// Child sprite named Shadow on the character; the sit and sleep routines hide it by zeroing
  /// alpha, and moving or finishing sets it back to opaque white.
  /// </summary>
  private exSprite m_Shadow;

  public CharacterState_Decoparts_JungleGym( Character chara, CharacterAnimeManager anime, object param, bool resume )
    : base( chara, anime, CharacterState.Decoparts_JungleGym )
	{
	}

  public override void OnFinished()
  {
    base.OnFinished();

    // m_Param is only set in DecopartsRoutine, so this skips the release when the routine never
    // started; the shadow is still restored below.
    if ( decoparts != null && m_Param != null )
    {
      ((JungleGym)decoparts).Finish(m_Param.useMask);

    }
    if (m_Shadow != null)
    {
      m_Shadow.color = new Color(1f, 1f, 1f);
    }
  }


	protected override IEnumerator OnDecopartsMoving()
  {

    if (m_Shadow != null)
    {
      m_Shadow.color = new Color(1f, 1f, 1f);
    }


    // Puts the character back on the entry point, offset from the decoration's current local
    // position, before handing off to the base moving routine.
    if ( m_Param != null && decoparts != null ) {
      Vector3 basePosition = decoparts.transform.localPosition;
      SetPosition( basePosition + m_Param.entryPoint );
    }
     
    RunAsyncAndBlockedResume(base.OnDecopartsMoving());

    yield return null;
  }

  protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
  {
    m_Param = (JungleGym.RoutineParam)_param;
    playing = true;

    // The character must have a child named Shadow carrying an exSprite, because the Sit and
    // Sleeping cases write to it with no null check.
    m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

    // Animation types other than Walk, Sit and Sleeping start no routine, and playing is cleared
    // at once.
    switch ( m_Param.animeType )
    {
    case CharaAnime.Walk:
      RunAsyncAndBlockedResume( WalkIn() );
      yield return null;
      break;
    case CharaAnime.Sit:
      // Alpha 0 hides the shadow while the character is up on the gym; OnFinished and
      // OnDecopartsMoving set alpha back to 1.
      m_Shadow.color = new Color(1f, 1f, 1f, 0f);
      RunAsyncAndBlockedResume( SitOn() );
      yield return null;
      break;
    case CharaAnime.Sleeping:
      m_Shadow.color = new Color(1f, 1f, 1f, 0f);
      RunAsyncAndBlockedResume( SleepOn() );
      yield return null;
      break;
    }

    playing = false;
  }

  private IEnumerator WalkIn()
	{
    Vector3 basePosition = decoparts.transform.localPosition;
    Vector3 entryPoint = basePosition + m_Param.entryPoint;
    // Path offsets are turned into positions once, at the start, so the walk does not follow the
    // decoration if it moves during the walk.
    Vector3[] walkPathes = new Vector3[m_Param.walkPathes.Length];
      
    for ( int index = 0; index < m_Param.walkPathes.Length ; ++index )
    {
	    walkPathes[index] = basePosition + m_Param.walkPathes[index];
    }

    {
	  character.SetBack();
    for ( int i = 0 ; i < walkPathes.Length ; ++i )
    {
      Vector3 toPos = walkPathes[i];
      Vector3 fromPos = GetPosition();

      // Segment time is the 2D distance divided by walk speed, ignoring z. For example, a 3-unit
      // segment at WalkSpeed 1.5 takes 2 seconds, and Lerp moves the character t / limit of the
      // way each frame. A zero-length segment gives limit 0 and skips the loop.
      float limit = ((Vector2)(toPos-fromPos)).magnitude / character.WalkSpeed;
      float t = 0.0f;

	  animeManager.Play( CharaAnime.Walk );
	  character.Direction = fromPos.x < toPos.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;
	  
	  // Moving down the screen shows the character's front; moving up or staying level shows its
	  // back.
	  if ( toPos.y < fromPos.y ){
		  character.SetFront();
	  }
	  else {
		  character.SetBack();
	  }
      
      while ( t < limit )
      {
		  // An abort stops mid-segment, and the check after the loop then leaves the path, so the
		  // abort route below starts from wherever the character stopped.
		  if ( RequestingAbort() ) { break; }
        SetPosition( Vector3.Lerp( fromPos, toPos, t / limit ) );
        t += Time.deltaTime;
        yield return null;
      }

		if ( RequestingAbort() ){ break; }

      // Only the segment whose index equals walkActionIndex ends with a crouch held for a random
      // time between the min and max walk action times. An index outside the path never matches.
      if ( i == m_Param.walkActionIndex )
		  {
       animeManager.PlayLoop( CharaAnime.Crouch );
			WaitForSecondWithRequestingAbort( Random.Range( m_Param.minWalkActionTime, m_Param.maxWalkActionTime ) );
         yield return null;
      }
    }

    }

    if ( RequestingAbort() )
    {
      Vector3[] abortRoutes = null;

      // The way out depends on which side of the decoration's origin the character stands. Right
      // of it, the character runs to the last path point; otherwise it runs to the first path
      // point and then the entry point. For example, x 1.2 against base x 1.0 gives 0.2, which is
      // positive, so only the last point is used.
      if ( 0 < character.transform.localPosition.x - basePosition.x )
      {
        abortRoutes = new Vector3[]{ walkPathes[walkPathes.Length-1] };
      }
      else
      {
        abortRoutes = new Vector3[]{ walkPathes[0], entryPoint };
      }

      for ( int i = 0 ; i < abortRoutes.Length ; ++i )
      {
        Vector3 toPos = abortRoutes[i];
        Vector3 fromPos = GetPosition();
        // Same timing as the walk but at RunningSpeed, and these loops do not check for abort, so
        // the run goes on to its last point.
        float limit = ((Vector2)(toPos-fromPos)).magnitude / character.RunningSpeed;
        float t = 0.0f;

        animeManager.Play( CharaAnime.Run );
        character.Direction = fromPos.x < toPos.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;
        
        if ( toPos.y < fromPos.y ){
          character.SetFront();
        }
        else {
          character.SetBack();
        }

        while ( t < limit )
        {
          SetPosition( Vector3.Lerp( fromPos, toPos, t / limit ) );
          t += Time.deltaTime;
          yield return null;
        }
      }
    }
  }

  private IEnumerator SitOn()
  {
    Vector3 basePosition = decoparts.transform.localPosition;
    Vector3 entryPosition = basePosition + m_Param.entryPoint;
    Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
    Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
    Vector3 sitPosition = basePosition + m_Param.sitPoint;

    {
      // Bezier curve from the entry to the landing point. Its middle control point is the midpoint
      // raised by twice Character.JumpVector; for example, entry (0,0) and landing (4,2) give
      // midpoint (2,1) before the lift.
      Bezier2 bezier = new Bezier2( entryPosition, (entryPosition+sitLandPosition)*0.5f + Character.JumpVector*2 , sitLandPosition );
    character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
    PlayAnimeAsync( CharaAnime.Jump1 );
      yield return null;
    character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
      animeManager.Play( CharaAnime.Jump2 );
			{
        // Arc time equals the Jump2 animation length, so the character lands as that animation
        // ends. The point at time 1 is set after the loop because the last frame's t / limit is
        // still below 1.
        float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
				{
				float t = 0.0f;
				while ( t < limit )
        {
          SetPosition( bezier.GetPointAtTime( t / limit ) );
          t += Time.deltaTime;
          yield return null;
        }
      }
    }
      SetPosition( bezier.GetPointAtTime(1)  );
    }

    animeManager.PlayLoop( CharaAnime.HalfSitting );
    yield return null;
    WaitForSecond( 0.2f );
    yield return null;

    character.SetFront();

    animeManager.PlayLoop( CharaAnime.HalfSitting );
    yield return null;
    WaitForSecond( 0.2f );
    yield return null;

    // Faces toward the seat, then snaps to the rotate point before Sitdown moves the character on
    // to the seat over that animation's length.
    character.Direction = sitLandPosition.x < sitPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;
    SetPosition( sitRotatePosition );
    WaitForSecond( 0.4f );
    yield return null;

    PlayAnimeAndMoveAsync( CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength( CharaAnime.Sitdown ) );
    yield return null;

    animeManager.PlayLoop( CharaAnime.Sit );
    // The wait can be aborted; the character stands up and jumps back whether or not the sit ran
    // its full time.
    WaitForSecondWithRequestingAbort( Random.Range( m_Param.minSitTime, m_Param.maxSitTime ) );
    yield return null;

    PlayAnimeAndMoveAsync( CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength( CharaAnime.Situp ) );
    yield return null;

    {
      // The return arc mirrors the jump up, with the facing set to Left or Right toward the entry
      // point.
      Bezier2 bezier = new Bezier2( sitLandPosition, (sitLandPosition+entryPosition)*0.5f + Character.JumpVector*2, entryPosition );
character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right;
    PlayAnimeAsync( CharaAnime.Jump1 );
      yield return null;
      character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right;
      character.SetFront();
      animeManager.Play( CharaAnime.Jump2 );
			{
        float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
				{
				float t = 0.0f;
				while ( t < limit )
        {
          SetPosition( bezier.GetPointAtTime( t / limit ) );
          t += Time.deltaTime;
          yield return null;
        }
      }
    }
    }

    SetPosition( entryPosition );
    
    PlayAnimeAsync( CharaAnime.Jump3 );
    yield return null;
  }

	  private IEnumerator SleepOn()
  {
    Vector3 basePosition = decoparts.transform.localPosition;
    Vector3 entryPosition = basePosition+m_Param.entryPoint;
    Vector3 sleepPosition = basePosition+m_Param.sleepPoint;

    {
      Bezier2 bezier = new Bezier2( entryPosition, (entryPosition+sleepPosition)*0.5f + Character.JumpVector*2 , sleepPosition );
	  character.Direction = entryPosition.x < sleepPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;
      PlayAnimeAsync( CharaAnime.Jump1 );
      yield return null;
	  character.Direction = entryPosition.x < sleepPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;
      animeManager.Play( CharaAnime.Jump2 );
			{
        float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
				{
				float t = 0.0f;
				while ( t < limit )
        {
          SetPosition( bezier.GetPointAtTime( t / limit ) );
          t += Time.deltaTime;
          yield return null;
        }
      }
    }
      SetPosition( bezier.GetPointAtTime(1)  );
    }


    animeManager.PlayLoop( CharaAnime.HalfSitting );
    yield return null;
    yield return new WaitForSeconds( 0.2f );

    // The idle loop runs at least once and repeats while Random.Range(0, 100) is above 50, which
    // holds for 49 of the 100 values (51 to 99), so each extra round has about a 49% chance. Each
    // round is either FarmCare to both sides or Wait plus DrumNoTool to both sides, split by the
    // same 49 to 51 test.
    do
    {
      if ( Random.Range( 0, 100 ) > 50 )
      {
        SetDirection( true );
        PlayAnimeAsync( CharaAnime.FarmCare );
        yield return null;

        SetDirection( false );
        PlayAnimeAsync( CharaAnime.FarmCare );
        yield return null;

      }
      else
      {
        SetDirection( true );
        PlayAnimeAsync( CharaAnime.Wait );
        yield return null;

        PlayAnimeAsync( CharaAnime.DrumNoTool, 4 );
        yield return null;

        SetDirection( false );
        PlayAnimeAsync( CharaAnime.DrumNoTool, 4 );
        yield return null;

        PlayAnimeAsync( CharaAnime.Wait );
        yield return null;
      }
    }
    while ( Random.Range( 0, 100 ) > 50 );

    SetDirection( true );
    PlayAnimeAsync( CharaAnime.SleepBegin );
    yield return null;

    animeManager.PlayLoop( CharaAnime.Sleeping );

    {
			// Sleep time is random between the min and max sleep times and ends early on abort;
			// the wake-up and the jump back run either way.
			float t = 0;
			float limit = Random.Range( m_Param.minSleepTime, m_Param.maxSleepTime );

      while ( t < limit )
      {
				if ( RequestingAbort() ) { break; }
        t += Time.deltaTime;
        yield return null;
      }
    }

    PlayAnimeAsync( CharaAnime.SleepEnd );
    yield return null;

      {
        // The jump down uses the same raised-midpoint arc, from the sleep point to the entry
        // point, timed by Jump2.
        Bezier2 bezier = new Bezier2( sleepPosition, (sleepPosition+entryPosition)*0.5f + Character.JumpVector*2, entryPosition );
          SetDirection( true );
          character.SetBack();
      PlayAnimeAsync( CharaAnime.Jump1 );
        yield return null;
          SetDirection( true );
          character.SetBack();
        animeManager.Play( CharaAnime.Jump2 );
			{
          float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
				{
					float t = 0.0f;
					while ( t < limit )
          {
            SetPosition( bezier.GetPointAtTime( t / limit ) );
            t += Time.deltaTime;
            yield return null;
          }
        }
      }
    }

    SetPosition( entryPosition );
    PlayAnimeAsync( CharaAnime.Jump3 );
    yield return null;
  }
}
