/*
 * Moves a character onto the mini car: it runs to the entry point, jumps to the action point,
 * turns sideways, moves into its seat with the sit animation and calls SetSitDown. Each frame
 * after that it follows the seat position and the ride car's facing and animation, until the
 * decoration reaches FINISH or an abort is requested. OnFinished restores the shadow and releases
 * the decoration with the stored use flag.
 */
using UnityEngine;
using System.Collections;

//====================================================================================================
//====================================================================================================
public class CharacterState_Decoparts_VehicleMiniCar : CharacterState_DecopartsBase
{
	private ParadeBase m_deco = null;
	private ParadeBase.RoutineParam m_param = null;
	private Vector3 m_entryPos = Vector3.zero;

	// コンストラクタ
	public CharacterState_Decoparts_VehicleMiniCar(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleMiniCar)
	{
	}

	//------------------------------------------------------------------------------
	/*!
	 * @brief	decopartsによってmovingしている時の処理
	 */
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if( decoparts != null ) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}
	
	//------------------------------------------------------------------------------
	/*!
	 * @brief	デコパーツのルーチンから落ちた時に呼ばれるもの
	 */
	public override void OnFinished()
	{
		RestoreShadow();

		if( decoparts != null && m_param != null ) {
			m_deco.Finish(m_param.useFlag);
		}
		base.OnFinished();
	}
	//------------------------------------------------------------------------------
	/*!
	 * @brief	デコパーツルーチン
	 */
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<ParadeBase>();
		m_param = (ParadeBase.RoutineParam)param_;
		Vector3 fromPosition = m_param.entryPoint;
		Vector3 toPosition = m_param.actionPoint;

		GotoRunningLinerNoNormalize(fromPosition, false, 1.0f);
		yield return null;

		// jump先割り出し
		if (m_deco.IsTurned()) {
			character.Direction = Character.DIRECTION.BackRight;
		} else {
			character.Direction = Character.DIRECTION.Back;
		}

		PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

		yield return null;

		if (m_deco.IsTurned()) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}
		Vector3 pos = m_deco.UpdatePosition(character.gameObject, m_param.index);
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, pos);

		yield return null;

		m_deco.SetSitDown(m_param.index, true, character);

		// Sit2 is started again as a loop here, because the move into the seat used
		// PlayAnimeAndMoveAsync rather than the looping variant.
		PlayLoop(CharaAnime.Sit2);
		yield return null;

		// 座ったら終わるまで待つ
		while (!m_deco.IsState(ParadeBase.State.FINISH)) {
			// An abort asks the decoration to finish and exits the loop without waiting for its
			// FINISH state.
			if( RequestingAbort() ) {
				m_deco.ReqFinish();
				break;
			}

			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			// Without a ride car, the character keeps its last facing and animation but still
			// follows the seat position.
			if (ride != null) {
				car = ride.car;
				
				if (car != null) {
					character.Direction = car.GetNowDirection();
					PlayLoop(car.GetCharaAnime());
				}
			}
			
			yield return null;
		}
	}
}
