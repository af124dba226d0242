/*
 * Walks a character from the entry point through a middle point to a seat on a Hearth decoration.
 * It sits facing front or back depending on which way it arrived, then walks back out the same
 * way. The shadow is hidden while seated and restored in both OnFinished and OnDecopartsMoving.
 * routineParam is kept as a field so that OnFinished can pass its useFlag to Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_PlayHouseSheet : CharacterState_DecopartsBase {

	Hearth.RoutineParam routineParam;

    public CharacterState_Decoparts_PlayHouseSheet( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_PlayHouseSheet ) {
    }

    public override void OnFinished () {
        
        base.OnFinished();

		this.animeManager.SetActiveShadow( true );
        RestoreShadow();

        // routineParam is still null if the state finishes before DecopartsRoutine has run, and
        // then Finish is not called.
        if( this.decoparts != null && this.routineParam != null ) {
            (this.decoparts as Hearth).Finish(this.routineParam.useFlag);
        }
    }
   
    protected override IEnumerator OnDecopartsMoving () {
        this.animeManager.SetActiveShadow( true );
        RestoreShadow();
        return base.OnDecopartsMoving ();
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {
         
		this.routineParam = (Hearth.RoutineParam)param_;

        var basePosition = this.decoparts.transform.localPosition;
        var fromPosition = basePosition + this.routineParam.entryPoint;
        var middlePosition = basePosition + this.routineParam.middlePoint;
        var toPosition = basePosition + this.routineParam.actionPoint;	
       
        var front = false;

        // The seat is treated as front-facing when the last walking leg moves upward in y.
        if( middlePosition.y < toPosition.y )   front = true;

		this.KeepGotoNoNormalize(middlePosition);
		yield return null;
		this.KeepGotoNoNormalize(toPosition);
		yield return null;

        this.animeManager.SetActiveShadow( false );

		// The direction flags combine the horizontal and vertical parts of the final approach; for
		// middle (0,0) and seat (1,2) the result is SHIFT_RIGHT | SHIFT_TOP.
		var sitDirection =
			((middlePosition.x < toPosition.x) ? Character.DIRECTION.SHIFT_RIGHT : Character.DIRECTION.SHIFT_LEFT) |
			((middlePosition.y < toPosition.y) ? Character.DIRECTION.SHIFT_TOP : Character.DIRECTION.SHIFT_BOTTOM);

		this.character.Direction = sitDirection;
		if(front) {
			// 正面に座る
			this.animeManager.PlayLoop( CharaAnime.Sit2 );
			this.SetPosition(toPosition);
			this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
			yield return null;
			this.SetLookDirectionLR(fromPosition);	
		} else {
			// 背面に座る.
			this.animeManager.PlayLoop( CharaAnime.Sit );
			this.SetPosition(toPosition);

            do {
                // Range(0, 100) yields 0 to 99, so values 26 to 99 (74%) play SitShake, repeated 1
                // to 4 times.
                if( UnityEngine.Random.Range( 0, 100 ) > 25 ) {
                    var repeat = UnityEngine.Random.Range(1, 5);
                    this.PlayAnimeAsync(CharaAnime.SitShake, repeat);
                    yield return null;
                }
                else {
                    this.PlayLoop(CharaAnime.Sit2);
                    // The float overload of Range includes both ends, so this idle lasts between 2
                    // and 10 seconds.
                    float sitTime = UnityEngine.Random.Range(2.0f, 10.0f);
                    this.WaitForSecondWithRequestingAbort(sitTime);
                    yield return null;
                }
            } while (UnityEngine.Random.Range(0, 100) > 10 && !RequestingAbort());

            this.PlayLoop( CharaAnime.Sit2);
			this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
			yield return null;
			this.SetLookDirectionLR(fromPosition);
		}

        // The character leaves by the same path it arrived on, through the middle point and then
        // the entry point.
        this.GotoWalkLinerNoNormalize(middlePosition);
        yield return null;
        this.GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
};
