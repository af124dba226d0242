/*
 * Has a cat jump onto a Halloween pan, act there for a random time, and jump back to where it came
 * in. DecopartsRoutine sends the cat to the entry point and jumps it to the landing point. It then
 * shows the box, hides the rod and plays the pan motion at the action point. The return jump
 * brings the rod back and hides the box. OnFinished sets the same box and rod state and finishes
 * the decoration with the stored useFlag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_HalloweenPan : CharacterState_DecopartsBase
{
	/// <summary>
	/// Kept so OnFinished can pass useFlag to Finish; while it is null because DecopartsRoutine
	/// never ran, Finish is not called.
	/// </summary>
	HalloweenPan.RoutineParam routineParam = null;

    public CharacterState_Decoparts_HalloweenPan( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base(chara, anime, CharacterState.Decoparts_HalloweenPan)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
		
		RestoreShadow();
		
		if( decoparts != null ){
			((HalloweenPan)decoparts).SetActiveBox(false);
			((HalloweenPan)decoparts).SetActiveRod(true);
			if(routineParam != null)
			{
				((HalloweenPan)decoparts).Finish(routineParam.useFlag);
			}
		}
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
		//API基本解析
		this.routineParam = (HalloweenPan.RoutineParam)param_;
		HalloweenPan HalloweenPan = decoparts.GetComponent<HalloweenPan>();
	    Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 LandingPosition = basePosition + routineParam.LandingPoint;
		Vector3 actionPosition = basePosition + routineParam.actionPoint;
		
		KeepGotoNoNormalize(entryPosition);
		
		yield return null;
		playing = true;
		
		//待機表示
		character.Direction = (entryPosition.x > actionPosition.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
		PlayJumpMotionAsync( LandingPosition, 10.8f, 1.5f );
		HalloweenPan.SetActiveBox(true);

		yield return null;

		//待機モーション
		HalloweenPan.SetActiveRod(false);
		SetPosition(actionPosition);
		// The cat faces left when the entry point lies right of the action point; entry x 2 and
		// action x 0 give LEFT.
		character.Direction = (entryPosition.x > actionPosition.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
		animeManager.Play(CharaAnime.HalloweenPan);
		WaitForSecondWithRequestingAbort(Random.Range(routineParam.minActionTime,routineParam.maxActionTime));
		
		yield return null;
		
		//フェーズ４：終了モーション
		{
			SetPosition(LandingPosition);
			SetLookDirectionLR(entryPosition);
			HalloweenPan.SetActiveRod(true);
			PlayJumpMotionAsync( entryPosition, 10.8f, 1.5f );

			yield return null;
			playing = false;
			
			HalloweenPan.SetActiveBox(false);
		}
    }
}
