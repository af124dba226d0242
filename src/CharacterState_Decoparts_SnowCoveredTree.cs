/*
 * Walks the character past a snow-covered tree in two legs, from the middle point to the exit
 * point, both offsets from the tree's position. After each leg it drops snow at a tap action point
 * picked by rootNumber: route 0 uses points 3 and then 4, and route 1 uses points 1 and then 2.
 * Any other rootNumber drops no snow. The tree is finished at the end of the walk, and again in
 * OnFinished and OnDecopartsMoving once DecopartsRoutine has stored it.
 */
using System.Collections;
using UnityEngine;

//======================================================================================================
public class CharacterState_Decoparts_SnowCoveredTree : CharacterState_DecopartsBase
{
    SnowCoveredTree snowCoveredTree;
    SnowCoveredTree.RoutineParam param;

    public CharacterState_Decoparts_SnowCoveredTree( Character chara, CharacterAnimeManager anime, object param, bool resume ) :
        base( chara, anime, CharacterState.Decoparts_SnowCoveredTree )
    {
    }

    public override void OnFinished()
    {
        // snowCoveredTree is set only in DecopartsRoutine, so Finish is skipped when the state
        // ends before the routine starts.
        if( snowCoveredTree != null )
        {
            snowCoveredTree.Finish();
        }
        base.OnFinished();
    }


    protected override IEnumerator OnDecopartsMoving()
    {
        if( snowCoveredTree != null )
        {
            snowCoveredTree.Finish();
        }
        return base.OnDecopartsMoving();
    }


    //-------------------------------------------------------------------------------------
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        // The casts throw InvalidCastException if the parameter or the part is of another type.
        param = (SnowCoveredTree.RoutineParam)param_;
        snowCoveredTree = (SnowCoveredTree)decoparts;
        Vector3 basePosition = decoparts.transform.localPosition;

        Vector3 middlePoint = param.middlePoint + basePosition;
        Vector3 exitPoint = param.exitPoint + basePosition;

        KeepGotoNoNormalize( middlePoint );
        yield return null;

        // tapActionPoints needs at least four entries for route 1 and at least five for route 0.
        if( param.rootNumber == 0 )
        {
            snowCoveredTree.InstantiateFallParticle( snowCoveredTree.tapActionPoints[3] );
        }
        else if( param.rootNumber == 1 )
        {
            snowCoveredTree.InstantiateFallParticle( snowCoveredTree.tapActionPoints[1] );
        }

        KeepGotoNoNormalize( exitPoint );
        yield return null;

        if( param.rootNumber == 0 )
        {
            snowCoveredTree.InstantiateFallParticle( snowCoveredTree.tapActionPoints[4] );
        }
        else if( param.rootNumber == 1 )
        {
            snowCoveredTree.InstantiateFallParticle( snowCoveredTree.tapActionPoints[2] );
        }
        // The tree is finished here at the end of the walk, and it can be finished again by
        // OnFinished.
        snowCoveredTree.Finish();

        yield break;
    }
}
