/*
 * Makes a cat jump onto a flower ride, sway with the ride's swing animation for 8.4 seconds, cheer
 * for 2 to 3 seconds, then jump off and walk to the exit. The sway places the cat on a circle that
 * follows the animated rotation. The starting position is saved so OnFinished can walk the cat
 * back to it.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Spring16RideFlower : CharacterState_DecopartsBase
{
	/// <summary>
	/// Captured when the routine starts and used by OnFinished to walk the cat back.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;
	
	public CharacterState_Decoparts_Spring16RideFlower(Character chara, CharacterAnimeManager anime, object param, bool resume) :
		base(chara, anime, CharacterState.Decoparts_Spring16RideFlower)
	{
	}
	
	public override void OnFinished()
	{
		GotoWalkLiner(defaultPosition);
		animeManager.SetActiveShadow( true );
		RestoreShadow();
		
		base.OnFinished();
	}

	/// <summary>
	/// Runs the base handling first, then clears the playing flag, brings back the shadow and
	/// finishes the ride.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		playing = false;
		animeManager.SetActiveShadow( true );
		RestoreShadow();
		
		if (decoparts != null)
		{
			((Spring16RideFlower)decoparts).Finish();
		}
		
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		Spring16RideFlower.RoutineParam routineParam = param_ as Spring16RideFlower.RoutineParam;

		// Saved before any movement so it is the spot the cat stood on before the ride.
		defaultPosition = GetPosition();
		
		Vector3 jumpPosition = decoparts.transform.localPosition + routineParam.jumpPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		
		Animation swingAnimation = routineParam.swingAnimation;
		
		playing = true;

		UpdateCharacterDivision( true );

		SetDirection(true);

		character.SetBack();

		HideShadow();

		PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
		
		animeManager.PlayLoop(CharaAnime.Crouch, false);
		
		float mozomozotime = 8.4f;
		float mozomozodeltatime = 0.0f;
		Vector3 basePos = GetPosition();
		// The swing clip is replayed every frame, and the cat's pose is taken from its rotation.
		while( mozomozodeltatime < mozomozotime )
		{
			mozomozodeltatime += Time.deltaTime;
			
			swingAnimation.Play( "spring16rideflower_swing" );
			Quaternion temp = swingAnimation.transform.localRotation;
			Vector3 rotate = temp.eulerAngles;
			
			// The cat rides a circle of radius 2 around a pivot 2 units below basePos. At 0
			// degrees pos is (0,2,0), so the cat stays at basePos. At 90 degrees pos is (-2,0,0),
			// which gives basePos + (-2,-2,0).
			Vector3 pos = Quaternion.AngleAxis( rotate.z, Vector3.forward ) * ( Vector3.up * 2.0f );
			
			SetPosition(basePos + pos - Vector3.up * 2.0f );
			
			SetRotate( swingAnimation.transform.localRotation.eulerAngles.z );
			
			yield return null;
		}
		
		swingAnimation.Stop();
		
		SetPosition(jumpPosition);
		
		// The cheering lasts a random 2 to 3 seconds.
		float yointime = Random.Range( 2.0f, 3.0f );
		float yoindeltatime = 0.0f;
		while( yoindeltatime < yointime )
		{
			yoindeltatime += Time.deltaTime;
			
			animeManager.PlayLoop( CharaAnime.Glad, false );
			
			yield return null;
		}
		
		animeManager.Stop();
		animeManager.PlayLoop(CharaAnime.Crouch, false);
		
		yield return null;
		
		SetDirection(false);

		character.SetFront();

		// The ride is finished only after the jump off, before the walk to the exit.
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		
		HideShadow();

		yield return null;

		RestoreShadow();
	
		playing = false;
		
		if (decoparts != null)
		{
			((Spring16RideFlower)decoparts).Finish();
		}

		GotoWalkLinerNoNormalize(exitPosition, null);
		yield return null;
    }

	/// <summary>
	/// When entering, the cat faces back and turns left, or right if the object is turned. When
	/// leaving, it faces front and turns right, or left if turned.
	/// </summary>
	private void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		if( IsEnteringRoom )
		{
			character.SetBack();

			if( objManager.HasTurned )
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
		else
		{
			character.SetFront();

			if( objManager.HasTurned )
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
	}
}
