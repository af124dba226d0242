/*
 * Moves a character onto the turtle: it runs to the entry point, jumps to the action point, turns
 * sideways and calls SetSitDown right at the landing spot. It then waits until the decoration
 * reaches FINISH or an abort is requested. While waiting it follows the seat position and the
 * car's facing. Instead of using the car's animation, it switches between a wait and a hip-dance
 * animation on a random timer. OnFinished releases the decoration with the stored use flag.
 */
using UnityEngine;
using System.Collections;

//====================================================================================================
//====================================================================================================
public class CharacterState_Decoparts_VehicleRyuguTurtle : CharacterState_DecopartsBase
{
	private ParadeBase m_deco = null;
	private ParadeBase.RoutineParam m_param = null;
	private Vector3 m_entryPos = Vector3.zero;

	// コンストラクタ
	public CharacterState_Decoparts_VehicleRyuguTurtle(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleRyuguTurtle)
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

		// Unlike the other vehicles, there is no move to a seat position; SetSitDown is called
		// straight after the jump.
		m_deco.SetSitDown(m_param.index, true, character);

		PlayLoop(CharaAnime.Wait);
		yield return null;

		// Each phase lasts a random 5 to 10 seconds, counted down by frame time. At 60 fps a draw
		// of 7.0 runs out after about 420 frames; then touchArm flips and a new duration is drawn.
		float time = UnityEngine.Random.Range(5.0f, 10.0f);
		CharaAnime currentAnime = CharaAnime.Wait;
		bool touchArm = false;

		// 座ったら終わるまで待つ
		while (!m_deco.IsState(ParadeBase.State.FINISH)) {
			if( RequestingAbort() ) {
				m_deco.ReqFinish();
				break;
			}

			time -= Time.deltaTime;
			if (time < 0.0f) {
				// touchArm flips on each expiry, so the animation goes Wait, HipDance, Wait, and
				// so on.
				if (touchArm) {
					touchArm = false;
				} else {
					touchArm = true;
				}

				time = UnityEngine.Random.Range(5.0f, 10.0f);

				if (touchArm) {
					currentAnime = CharaAnime.HipDance;
				} else {
					currentAnime = CharaAnime.Wait;
				}
			}

			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			if (ride != null) {
				car = ride.car;
				
				if (car != null) {
					character.Direction = car.GetNowDirection();
					// The chosen animation is applied only while a ride car exists.
					PlayLoop(currentAnime);
				}
			}
			
			yield return null;
		}
	}
}
