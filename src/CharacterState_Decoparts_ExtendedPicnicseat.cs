/*
 * Sends a character to sleep on a picnic seat. It walks through a middle point to a sleep point,
 * plays the sleep begin, sleeping and end animations for a random time, then walks back through
 * the middle point to the entry point. sleepIndex holds the seat slot from the routine parameters
 * so OnFinished can pass it to Finish; it is -1 until the routine runs.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_ExtendedPicnicseat : CharacterState_DecopartsBase {
    private int	sleepIndex = -1;

    public	CharacterState_Decoparts_ExtendedPicnicseat(Character chara, CharacterAnimeManager anime, object param, bool resume)
                                                                            : base( chara, anime, CharacterState.Decoparts_ExtendedPicnicseat ) {
    }

    public	override	void	OnFinished() {
        base.OnFinished();
        if ( decoparts != null ) {
            ((ExtendedPicnicseat)decoparts).Finish( sleepIndex );
		}
    }

    protected	override	IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        ExtendedPicnicseat.RoutineParam	routineParam = (ExtendedPicnicseat.RoutineParam)param_;

        Vector3	basePosition = decoparts.transform.localPosition;
        sleepIndex = routineParam.index;

		// API プログラムでキャラクターを同じマテリアルにしてしまうバグがある.
		// ナゼかは分からんけど、座標を :z -0.5 してると挙動が変わる.
		// おそらく sleep の shader で z 補正入ってるからなんだろうけど.
		Vector3 revision	= new Vector3( 0.0f, 0.0f, -0.5f );
        Vector3	fromPosition  = basePosition + routineParam.entryPoint;
        Vector3	middlePosition     = basePosition + routineParam.middlePoint;
        // Only the sleep point and the starting position get the -0.5 z offset; the middle and
        // entry points do not.
        Vector3	toPosition    = basePosition + routineParam.sleepPoint + revision;

		SetPosition( NormalizePosition(GetPosition()) + revision );
        KeepGotoNoNormalize( middlePosition );
        yield return null;
        KeepGotoNoNormalize( toPosition );
        yield return null;

		// Picks the sleeping side with an even chance.
		SetDirection( (UnityEngine.Random.value < 0.5f) );
		// playing is true only from the start of the sleep animations until SleepEnd finishes.
		playing = true;
        PlayAnimeAsync( CharaAnime.SleepBegin, false );
        yield return null;
        // Sleeps for a random time between minSleepTime and maxSleepTime, cut short if an abort is
        // requested.
        PlaySleepingAnimeWithRequestingAbort( UnityEngine.Random.Range( routineParam.minSleepTime, routineParam.maxSleepTime ) );
        yield return null;
        PlayAnimeAsync( CharaAnime.SleepEnd, false );
        yield return null;
		playing = false;
        GotoWalkLinerNoNormalize( middlePosition, null, 1.0f );
        yield return null;
        GotoWalkLinerNoNormalize( fromPosition, null, 1.0f );
        yield return null;
    }
}
