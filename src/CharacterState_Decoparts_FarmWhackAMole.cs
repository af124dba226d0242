/*
 * Drives a character through the farm whack-a-mole deco as a coroutine state. DecopartsRoutine
 * asks the deco to start and waits until it reports playing. Each round it picks a target and
 * walks an A* path over param.pathNodes from startIdx, the node the character stands on, which
 * carries over between rounds. The path ends at the cheapest node near the target, and the
 * character stomps the mole if it is still up. When play ends it walks back to node 0, completes
 * the game, waits for the score, reacts by score band and runs to the entry point. OnFinished
 * tells the deco to finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExtentionMethods;

public class CharacterState_Decoparts_FarmWhackAMole : CharacterState_DecopartsBase {

	FarmWhackAMole m_deco;
	/// <summary>
	/// Entry position in the same local space as basePos, used for the final run home.
	/// </summary>
	Vector3 m_entryPos;

	public CharacterState_Decoparts_FarmWhackAMole( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_FarmWhackAMole )
	{}

	/// <summary>
	/// Runs the base moving routine to its end, then clears playing and turns the shadow back on.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		playing = false;
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if( decoparts != null )
		{
			((FarmWhackAMole)decoparts).Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_deco = decoparts.GetComponent<FarmWhackAMole>();
		FarmWhackAMole.RoutineParam param = (FarmWhackAMole.RoutineParam)param_;
		Vector3 basePos = this.m_deco.transform.localPosition;
		m_entryPos = basePos + param.entryPoint;

		character.SetFront();
		character.SetLeftOrRight( m_deco.IsTurned() );

		PlayLoop(CharaAnime.Wait);
		yield return null;
		m_deco.RequestStartGame();
		while( !m_deco.IsGamePlaying() ){ yield return null; }
		int startIdx = 0;
		while( m_deco.IsGamePlaying() )
		{
			List<FarmMoleBase> targets = m_deco.GetMoles();
			List<FarmBigMole> bigMoles = m_deco.GetBigMoles();
			// A frame is skipped only when there is no mole up and no waiting big mole, so
			// reaching the else branch below means targets holds at least one mole.
			if( ( targets == null || targets.Count <= 0 ) &&
				( (bigMoles == null || bigMoles.Count <= 0 || !bigMoles[0].IsWait()))
			  )
			{
                yield return null; continue;
			}
			FarmMoleBase targetMole;
			int idx = 0;
			// The nearest mole is searched for only when two or more are up and no big mole waits;
			// otherwise idx stays 0. Later indices replace the first only when strictly closer, so
			// ties keep the earlier mole.
			if( targets != null && targets.Count >= 2 )
			{
				if( bigMoles == null || bigMoles.Count <= 0 || !bigMoles[0].IsWait() )
				{
					float distance = 0f;
					for( int i = 0; i < targets.Count; ++i )
					{
						float temp = Vector3.Distance( targets[i].transform.position, GetGlobalPos() );
						if( ( idx == 0 && i == 0 ) || temp < distance )
						{
							idx = i;
							distance = temp;
						}
					}
				}
			}
			if( bigMoles != null && bigMoles.Count >= 1 && bigMoles[0].IsWait() )
			{
				targetMole = bigMoles[0];
			}
			else
			{
				targetMole = targets[idx];
			}
			List<int> targetNodes = targetMole.GetNearNodeIndex();
			if( targetNodes == null || targetNodes.Count <= 0 )
			{
				// Skips this mole and waits a frame before choosing again.
				Debug.LogError( string.Empty );
				yield return null;
				continue;
			}
			// Costs every near node from startIdx and keeps the cheapest, the earliest on ties.
			// For near nodes [4, 7] costing 3.0 and 2.5, endIdx becomes 7, and that path is
			// searched again to walk it.
			var ret = SearchPathUtil.SearchPath_AStar( param.pathNodes, startIdx, targetNodes[ 0 ] );
			var cost = ret.cost;
			var endIdx = targetNodes[ 0 ];
			for( var i = 1; i < targetNodes.Count; ++i )
			{
				var temp = SearchPathUtil.SearchPath_AStar( param.pathNodes, startIdx, targetNodes[ i ] );
				if( temp.cost < cost )
				{
					cost = temp.cost;
					endIdx = targetNodes[ i ];
				}
			}
			ret = SearchPathUtil.SearchPath_AStar( param.pathNodes, startIdx, endIdx );
			foreach( var p in ret.path )
			{
				GotoRunningLinerNoNormalize( p.transform.localPosition + basePos ,false,0.55f * m_deco.GetMoveSpeed()  );
				yield return null;
				// Random.Range(0, 100) yields 0..99, so a tumble probability of 10 trips on 10 of
				// 100 rolls per path step.
				if( Random.Range( 0, 100 ) < m_deco.GetTumbleProb() )
				{
					PlayAnimeAsync(CharaAnime.Tumble);
					yield return null;
				}
			}
			startIdx = endIdx;
			// The character now stands on endIdx; if the mole hid during the walk, no jump happens
			// and a new target is chosen from there.
			if( targetMole.IsAppear() )
			{
				targetMole.PreDamage();
				Vector3 returnPos = GetPosition();
				Vector3 treadOffset = m_deco.RevisionTurn( new Vector3( -0.3f, 1.2f, -0.1f ) );
				SetLookDirection( targetMole.transform.localPosition + basePos );
				// An ordinary mole takes one stomp from an offset passed through RevisionTurn; a
				// big mole takes five stomps straight onto its tread position.
				int loopCnt = 1;
				if( targetMole is FarmBigMole )
				{
					loopCnt = 5;
					treadOffset = Vector3.zero;
				}
				Vector3 jumpPos = targetMole.GetTreadPos() + basePos + treadOffset;
				for( int i = 0; i < loopCnt; ++i )
				{
					if( i > 0 )
					{
						character.SetFront();
					}
					else
					{
						// Only the first jump faces by comparing positions, with a 0.5 margin on
						// y: at y 2.0 and jumpPos.y 2.3, 2.0 >= 1.8 passes true.
						character.SetFrontOrBack( this.GetPosition().y >= ( jumpPos.y - 0.5f ) );
						character.SetLeftOrRight( this.GetPosition().x >= jumpPos.x );
					}
					PlayJumpMotionAsync( jumpPos, 10.799999f, 1.7f, () =>
					{
						EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.TREAD, -1 );
						targetMole.Damage();
					} );
					yield return null;
				}
				// One stomp flips both facings for the jump back; after five, only left/right
				// flips.
				if( loopCnt <= 1 )
				{
					character.FlipFB();
				}
				character.FlipLR();
				PlayJumpMotionAsync( returnPos, 10.799999f, 1.7f );
				yield return null;
				PlayLoop(CharaAnime.Wait);
				yield return new WaitForSeconds( UnityEngine.Random.Range( 0.01f, 0.3f ) );
			}
		}
		// Leaves along the path to node 0 at a fixed speed factor instead of the deco's move
		// speed.
		var result = SearchPathUtil.SearchPath_AStar( param.pathNodes, startIdx, 0 );
		foreach( var p in result.path )
		{
			GotoRunningLinerNoNormalize( p.transform.localPosition + basePos ,false,0.8f );
			yield return null;
		}
		m_deco.CompleteGame();
		character.SetFront();
		character.SetLeftOrRight(m_deco.IsTurned());
		PlayLoop(CharaAnime.Wait);
		yield return null;
		while( m_deco.IsWaitScore() ){ yield return null; }
        var score = m_deco.GetScore();
        // Below 10 plays Angry, 10 to 19 plays Glad three times, 20 and up drums to both sides,
        // turns and plays a mute glad.
        if( score < 10 )
        {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
        }
        else if( score < 20 )
        {
            for (var i = 0; i < 3; ++i)
            {
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
            }
        }
        else 
        {
            var turn = Random.Range(0, 2) == 0;
            character.SetLeftOrRight(turn);
            PlayAnimeAsync(CharaAnime.FastDrumNoTool, 1);
            yield return null;
            character.SetLeftOrRight(!turn);
            PlayAnimeAsync(CharaAnime.FastDrumNoTool, 1);
            yield return null;
            PlayAnimeAsync(CharaAnime.FastTurn, 3);
            yield return null;
            PlayAnimeAsync(CharaAnime.GladMute);
            yield return null;
        }
		GotoRunningLinerNoNormalize( m_entryPos ,false,0.55f );
		yield return null;
	}
}
