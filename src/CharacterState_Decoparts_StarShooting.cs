/*
 * Seats a character on one seat of a parade decoration until the decoration reaches its FINISH
 * state. The character runs to the entry point, jumps to the action point, moves onto the seat
 * position for m_param.index and is registered with SetSitDown. From then on, each frame it copies
 * the seat position and, when a car rides that seat, the car's direction and animation.
 * DecopartsRoutine sets m_deco and m_param, which OnFinished then uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StarShooting : CharacterState_DecopartsBase
{
	ParadeBase m_deco = null;
	ParadeBase.RoutineParam m_param = null;
	Vector3 m_entryPos;
	#region life cycle
	public CharacterState_Decoparts_StarShooting(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StarShooting)
	{
	}
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if( null != decoparts ){
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}
	public override void OnFinished()
	{
		RestoreShadow();

		// Finish runs before base.OnFinished here, and only once DecopartsRoutine has set m_param.
		if (decoparts != null && m_param != null)
		{
			m_deco.Finish(m_param.useFlag);
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed){
		m_deco = decoparts.GetComponent<ParadeBase>();
		m_param = ((ParadeBase.RoutineParam)param_);

		Vector3 fromPosition = m_param.entryPoint;
		Vector3 toPosition = m_param.actionPoint;
		
		//向かう
		{
			GotoRunningLinerNoNormalize(fromPosition, false);
			yield return null;

			//入場時の向きに応じて向きを変える
			if( m_deco.IsTurned() ){
				// A turned decoration gives the right-hand variants: BackRight before the jump and
				// Right after it.
				character.Direction = Character.DIRECTION.BackRight;
			}else{
				character.Direction = Character.DIRECTION.Back;
			}
		}

		//登る
		{
			PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
			yield return null;

			//入場時の向きに応じて向きを変える
			if( m_deco.IsTurned() ){
				character.Direction = Character.DIRECTION.Right;
			}else{
				character.Direction = Character.DIRECTION.Left;
			}
		}

		//降りる
		{
			Vector3 pos = m_deco.UpdatePosition(character.gameObject,m_param.index);
			PlayAnimeAndMoveAsync(CharaAnime.Wait, pos, -1f);
			yield return null;

			m_deco.SetSitDown(m_param.index, true, character);
			PlayLoop(CharaAnime.Wait);
			yield return null;
		}

		while(false == m_deco.IsState(ParadeBase.State.FINISH))
		{
			// An abort asks the decoration to finish and leaves the loop at once, without waiting
			// for FINISH.
			if( RequestingAbort() )
			{
				m_deco.ReqFinish();
				break;
			}
			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject,m_param.index);

			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			if (ride != null)
			{
				car = ride.car;
				if (car != null)
				{
					character.Direction = car.GetNowDirection();
					PlayLoop(car.GetCharaAnime());
				}
			}
			yield return null;
		}
	}
	#endregion // life cycle
}
