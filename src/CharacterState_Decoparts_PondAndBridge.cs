/*
 * Sends a character to a pond-and-bridge decoration and then runs one of three actions chosen by
 * routineParam.actionType. The character either sleeps by the pond, walks a bridge route, or
 * crouches to watch fish, sometimes tumbling first and spawning ripples. Here the entry and middle
 * points are used as given, not as offsets from the decoration. playing is set for the duration of
 * the chosen action. OnFinished restores the shadow and releases the decoration with useFlag, and
 * OnDecopartsMoving resets the decoration's scale and rotation before the base handling.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_PondAndBridge : CharacterState_DecopartsBase {

    /// <summary>
    /// The field shares its name with its type, which is why the switch below names the type with
    /// global::.
    /// </summary>
    PondAndBridge		PondAndBridge;
    PondAndBridge.RoutineParam routineParam;

    
    public CharacterState_Decoparts_PondAndBridge( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_PondAndBridge ) {
    }

    public override void OnFinished() {

        RestoreShadow();

        base.OnFinished();

        if( this.decoparts != null && this.routineParam != null ) {
            (this.decoparts as PondAndBridge).Finish(this.routineParam.useFlag);
        }

    }

    protected override IEnumerator OnDecopartsMoving() {

		RestoreShadow();

        if( this.decoparts != null) {
            // Returns the decoration to unit scale and zero rotation before the base handling
            // runs.
            this.decoparts.transform.localScale = Vector3.one;
            this.decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
        }

        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        this.routineParam = (PondAndBridge.RoutineParam)param_;

        var fromPosition = this.routineParam.entryPoint;
        var middlePosition = this.routineParam.middlePoint;
        var index = this.routineParam.index;

		this.KeepGotoNoNormalize(fromPosition);
		yield return null;
		this.KeepGotoNoNormalize(middlePosition);
		yield return null;

		this.playing = true;
        // An actionType that none of the cases matches runs no action, and playing is cleared
        // right away.
        switch(this.routineParam.actionType) {
        case global::PondAndBridge.ActionType.SleepNearbyPond:
            this.RunAsyncAndBlockedResume( this.SleepNearByPond(this.routineParam, resumed ));
            break;
        case global::PondAndBridge.ActionType.WalkThroughBridge:
            this.RunAsyncAndBlockedResume( this.WalkThroughBridge(this.routineParam, index, resumed ));
            break;
        case global::PondAndBridge.ActionType.WatchFishes:
            this.RunAsyncAndBlockedResume( this.WatchFishes(this.routineParam, resumed) );
            break;
        }

        yield return null;
        this.playing = false;
    }

    private IEnumerator SleepNearByPond( PondAndBridge.RoutineParam param, bool resumed ) {

        // Each action looks up the component again, so the field always refers to the current
        // decoration.
        this.PondAndBridge = decoparts.GetComponent<PondAndBridge> ();

		this.KeepGotoNoNormalize(param.actionPoint);
		yield return null;
		
        this.PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

        this.animeManager.PlayLoop( CharaAnime.Sleeping );
        
        // The range is drawn again on every frame, so the sleep ends once t passes any draw; it
        // lasts at least minActionTime and at most maxActionTime.
        for(var t = 0f; t < UnityEngine.Random.Range(param.minActionTime, param.maxActionTime) && !this.RequestingAbort() ; t += Time.deltaTime) {
			yield return null;
        }

        this.PlayAnimeAsync(CharaAnime.SleepEnd);
        yield return null;

        this.GotoWalkLinerNoNormalize(param.entryPoint );
        yield return null;
    }
    
    private IEnumerator WalkThroughBridge( PondAndBridge.RoutineParam param, int index, bool resumed ) {

        this.PondAndBridge = decoparts.GetComponent<PondAndBridge> ();

		this.KeepGotoNoNormalize(param.actionPoint);
		yield return null;

        Vector3[] myRoute;
        // useFlag values 1, 2, 4 and 512 take bridge route 0, reshaped by AdjustPosArray for this
        // index; every other value takes route 1 unchanged.
        if (param.useFlag == 1 || param.useFlag == 2 || param.useFlag == 4 || param.useFlag == 512) {
            myRoute = this.PondAndBridge.m_BridgeRoute[0].getRoute ();
            myRoute = this.PondAndBridge.AdjustPosArray (myRoute, index);		//表IDを見て橋ルートを動的に取得
        }
        else {
            myRoute = this.PondAndBridge.m_BridgeRoute[1].getRoute();
        }

        for( int i = 0; i < myRoute.Length; ++i ) {
            if(this.RequestingAbort() )         break;
            
            // Route points are local to the character's transform and are converted with
            // TransformPoint; an abort stops the walk before the next point.
            this.GotoWalkLinerNoNormalize(this.TransformPoint(myRoute[i]));
            yield return null;
        }
    }

    private IEnumerator WatchFishes( PondAndBridge.RoutineParam param, bool resumed ) {

        this.PondAndBridge = decoparts.GetComponent<PondAndBridge> ();

		this.KeepGotoNoNormalize(param.actionPoint);
		yield return null;

        // 池を覗く
		var probability = UnityEngine.Random.Range(0, 100);
        // The roll is 0 to 99, so a Prob_tumble of 30 means a 30% chance of tumbling.
        if(probability < this.PondAndBridge.Prob_tumble ) {
            
            this.animeManager.Play( CharaAnime.Tumble1 );
            var anime = this.animeManager.exSpriteAnime;
            // The x offset of the ripple is mirrored when the decoration is turned, keeping the
            // splash on the side the character falls toward.
            var offset = !this.PondAndBridge.IsTurned() ? new Vector3(0.7f, -0.5f, 0f) : new Vector3(-0.7f, -0.5f, 0f);
            var rippleAppear = false;
            // The loop is timed against the Tumble1 length rather than the animation's own end,
            // and rippleAppear limits it to one ripple spawn at frame 1.
            for(var t = 0.0f; t < this.animeManager.GetAnimeLength(CharaAnime.Tumble1) && !this.RequestingAbort() ; t += Time.deltaTime ) {
                if(!rippleAppear && anime.GetCurFrameIndex() == 1 ) {
					this.InstantiateRippleBesideDrarivan(param.ripple, this.character.transform.position + offset);
					rippleAppear = true;
                }
                yield return null;
            }
            

            this.PlayAnimeAsync(CharaAnime.Tumble2);
            yield return null;


			this.PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

        }
        

        // しゃがんで見つめる
        this.animeManager.PlayLoop( CharaAnime.Crouch );
        
        var time = 0.0f;
        // As in SleepNearByPond, the limit is drawn again each frame, so the crouch ends somewhere
        // between minActionTime and maxActionTime.
        while( !this.RequestingAbort() && time < UnityEngine.Random.Range(param.minActionTime, param.maxActionTime) ) {
            time += Time.deltaTime;
            yield return null;
        }

        this.GotoWalkLinerNoNormalize(param.entryPoint );
        yield return null;
    }


    private void InstantiateRippleBesideDrarivan(GameObject rippleeffect, Vector3 drarivanPosition) {
        
        var ripple = GameObject.Instantiate( rippleeffect );
        var ripple1 = GameObject.Instantiate( rippleeffect );

        ripple.SetParent(this.decoparts.transform);
        ripple1.SetParent(this.decoparts.transform);
        // The two ripples sit 0.5 units to the left and right of the given point.
        ripple.transform.position = drarivanPosition + new Vector3(-0.5f, 0f, 0f);
        ripple1.transform.position = drarivanPosition + new Vector3(0.5f, 0f, 0f);

        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
    }
};
