/*
 * Moves a character onto the VehicleTukTuk decoration: it runs to the jump start, jumps on using
 * the param's jump height, runs to the move point, moves into its seat with a looping sit
 * animation and calls SetSitDown. Each frame after that it follows the seat position and the ride
 * car's facing and animation, until the decoration reaches FINISH or an abort is requested.
 * OnFinished releases the decoration with the stored use flag.
 */
using UnityEngine;
using System.Collections;

//====================================================================================================
//====================================================================================================
public class CharacterState_Decoparts_VehicleTukTuk : CharacterState_DecopartsBase
{
	private VehicleTukTuk m_deco = null;
	private VehicleTukTuk.TukTukParam m_param = null;
	private Vector3 m_entryPos = Vector3.zero;

	// コンストラクタ
	public CharacterState_Decoparts_VehicleTukTuk(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleTukTuk)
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
		m_deco = decoparts.GetComponent<VehicleTukTuk>();
		m_param = (VehicleTukTuk.TukTukParam)param_;
		Vector3 basePos = m_deco.transform.localPosition;
		// All three approach targets are the vehicle position plus a param offset plus this 0.1
		// shift toward -z; for example, basePos (2,0,0) and jumpStartPos (-1,0,0) give (1,0,-0.1).
		Vector3 offset = new Vector3(0.0f, 0.0f, -0.1f);

		GotoRunningLinerNoNormalize(basePos + m_param.jumpStartPos + offset, false, 1.0f);
		yield return null;

		// The jump height comes from the param rather than DEFAULT_JUMP_HEIGHT; the speed is still
		// the default.
		PlayJumpMotionAsync(basePos + m_param.jumpEndPos + offset, DEFAULT_JUMP_SPEED, m_param.jumpHeight);

		yield return null;

		GotoRunningLinerNoNormalize(basePos + m_param.movePoint + offset, false, 1.0f);
		
		yield return null;

		Vector3 pos = m_deco.UpdatePosition(character.gameObject, m_param.index);
		PlayLoopAnimeAndMoveAsync(CharaAnime.Sit2, pos);

		yield return null;

		m_deco.SetSitDown(m_param.index, true, character);

		// 座ったら終わるまで待つ
		while (!m_deco.IsState(ParadeBase.State.FINISH)) {
			// An abort asks the decoration to finish and ends the loop without waiting for FINISH.
			if( RequestingAbort() ) {
				m_deco.ReqFinish();
				break;
			}

			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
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
