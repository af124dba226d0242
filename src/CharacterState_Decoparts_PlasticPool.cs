/*
 * Moves a character through a pool decoration. It jumps in along a curved arc, stomps for a random
 * number of rounds that spawn paired ripple effects with a sound, then jumps out along a second
 * arc and walks off. DecopartsRoutine measures every point as an offset from the decoration's
 * local position. OnDecopartsMoving cuts the play short by clearing playing and calling Finish on
 * the decoration. OnFinished walks back to the position captured when the routine started, or to
 * Vector3.zero if the routine never ran.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_PlasticPool : CharacterState_DecopartsBase {

    Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_PlasticPool( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_PlasticPool ) {
    }
    
    public override void OnFinished() {
        GotoWalkLiner( this.defaultPosition );
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving() {
        // The base moving handling runs before playing is cleared and the pool is released.
        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
        this.playing = false;

        if( this.decoparts != null) {
            (this.decoparts as PlasticPool).Finish();
        }
		yield return null;
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {

		var routineParam = (PlasticPool.RoutineParam)param_;
        // Captured before any movement so that OnFinished can return the character to where it
        // stood on entry.
        this.defaultPosition = this.GetPosition();

		var entryPosition = this.decoparts.transform.localPosition + routineParam.entryPoint;
        var jumpPosition = this.decoparts.transform.localPosition + routineParam.jumpPoint;
        var exitPosition = this.decoparts.transform.localPosition + routineParam.exitPoint;

		var ripplePosition = this.decoparts.transform.localPosition + routineParam.ripplePoint;
        var ripplePosition1 = this.decoparts.transform.localPosition + routineParam.ripplePoint1;
        var rippleeffect = routineParam.ripple;

        var jumpCountMax = routineParam.jumpCountMax;
        var jumpCountMin = routineParam.jumpCountMin;
        var termCountMax = routineParam.termCountMax;
        var termCountMin = routineParam.termCountMin;

		this.playing = true;

        // 部屋入り.
		this.UpdateCharacterDivision(true);

		// The control point is the midpoint raised by twice Character.JumpVector, which bends the
		// path into an arc; for entry (0,0,0) and jump (2,0,0) it is (1,0,0) plus 2 × JumpVector.
		var bezier = new Bezier2( entryPosition, (entryPosition + jumpPosition) * 0.5f + Character.JumpVector * 2.0f, jumpPosition );
		this.SetDirection(false);
		this.character.SetFront();
		this.animeManager.Play( CharaAnime.Jump1 );
		while(this.animeManager.IsPlaying() ) yield return null;

		this.SetDirection(false);
		this.character.SetFront();
		this.animeManager.Play( CharaAnime.Jump2 );
		var time = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
		var t = 0f;
		while(this.animeManager.IsPlaying()) {
			// Elapsed time is normalised to the Jump2 length and clamped, so the character never
			// overshoots the curve; with a 0.5 s animation and t = 0.25 s, r = 0.5 gives the
			// curve's midpoint.
			var r = Mathf.Clamp01( t / time );
			this.SetPosition(bezier.GetPointAtTime( r ) );
			t += Time.deltaTime;
			yield return null;
		}

		// The landing splash is two ripple instances parented to the decoration and placed at the
		// two ripple points, with one Ripple sound for the pair.
		var ripple = GameObject.Instantiate(rippleeffect);
		var ripple1 = GameObject.Instantiate(rippleeffect);
		ripple.SetParent(this.decoparts.transform);
        ripple1.SetParent(this.decoparts.transform);
		ripple.transform.position = ripplePosition;
		ripple1.transform.position = ripplePosition1;
		SoundManager.GetInstance().Play(SoundManager.SE.Ripple);

		this.SetDirection(false);
		this.character.SetFront();
		// Snaps to the exact landing point, because the last Bezier frame may have stopped short
		// of r = 1.
		this.SetPosition(jumpPosition);
		this.animeManager.Play( CharaAnime.Jump3 );
		while(this.animeManager.IsPlaying() ) yield return null;


		// 足踏み.
		var term_count = 0;
		var term_playCount = UnityEngine.Random.Range(termCountMin, termCountMax);
		// Abort is checked only between rounds and between stomps, and the exit jump below still
		// runs after an abort.
		while(term_count < term_playCount && !this.RequestingAbort() ) {
			
			var count = 0;
			var lastRippleCount = -1;
			var playCount = UnityEngine.Random.Range(jumpCountMin, jumpCountMax);
			while(count < playCount && !this.RequestingAbort() ) {


				this.SetDirection(false);
				this.character.SetFront();
				this.animeManager.Play( CharaAnime.GladMute);
				var anime = this.animeManager.exSpriteAnime;
				while(this.animeManager.IsPlaying() ) {
					// Frame 6 of GladMute spawns a ripple pair; lastRippleCount allows only one
					// pair per stomp even when frame 6 lasts several updates.
					if(anime.GetCurFrameIndex() == 6 && lastRippleCount != count) {
						ripple = GameObject.Instantiate(rippleeffect);
						ripple1 = GameObject.Instantiate(rippleeffect);
						ripple.SetParent(this.decoparts.transform);
						ripple1.SetParent(this.decoparts.transform);
                        ripple.transform.position = ripplePosition;                        	
                        ripple1.transform.position = ripplePosition1;	
                        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
						lastRippleCount = count;
					}
					yield return null;
				}

				count++;
				yield return null;
			}

			// ウェイト・プレイ.
			this.animeManager.Play(CharaAnime.Wait);
			while(this.animeManager.IsPlaying() ) yield return null;

			term_count++;
			yield return null;
		}


		// 退出.
		yield return null;
		// The exit arc has the same shape as the entry arc, running from the landing point to the
		// exit point.
		var bezier_a = new Bezier2( jumpPosition, (jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 2.0f, exitPosition );
		this.animeManager.Play( CharaAnime.Jump1);
		while(this.animeManager.IsPlaying() ) yield return null;
		
		this.animeManager.Play( CharaAnime.Jump2 );
		var time_a = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
		var t_a = 0f;
		while(this.animeManager.IsPlaying()) {
			var r = Mathf.Clamp01( t_a / time_a );
			this.SetPosition(bezier_a.GetPointAtTime( r ) );
			t_a += Time.deltaTime;
			yield return null;
		}
		
		// Snaps to the exact exit point before the landing animation, just as the entry jump snaps
		// to jumpPosition.
		this.SetPosition(exitPosition);
		this.animeManager.Play( CharaAnime.Jump3 );
		while(this.animeManager.IsPlaying() ) yield return null;

		yield return null;

		// The pool is released here on normal completion, and then the character walks on from the
		// exit point.
		this.playing = false;
        if( this.decoparts != null) {
            (this.decoparts as PlasticPool).Finish();
        }
        this.GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
    }

	/// <summary>
	/// Sets the back-facing sprite for entering or the front-facing sprite otherwise, and picks
	/// left or right from objManager.HasTurned, so the two cases mirror each other.
	/// </summary>
	private void UpdateCharacterDivision( bool IsEnteringRoom ) {
        if( IsEnteringRoom ) {
            
            character.SetBack();
            
            if( objManager.HasTurned ) {
                character.SetRight();
            } 
            else {
                character.SetLeft();
            }
        } 
        else {
            character.SetFront();
            
            if( objManager.HasTurned ) {
                character.SetLeft();
            } 
            else {
                character.SetRight();
            }
        }
    }
};
