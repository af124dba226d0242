/*
 * Moves a character into the VehicleShishimai decoration: it runs along the decoration's path,
 * runs to its assigned point, turns sideways and calls SetSitDown. Each frame after that it
 * follows the seat position and the ride car's facing and animation, until the decoration reaches
 * FINISH or an abort is requested. Here m_deco and m_param use the VehicleShishimai types rather
 * than the ParadeBase ones. OnFinished releases the decoration with the stored use flag once both
 * are set.
 */
using UnityEngine;
using System.Collections;

//====================================================================================================
//====================================================================================================
public class CharacterState_Decoparts_VehicleShishimai : CharacterState_DecopartsBase
{
	private VehicleShishimai m_deco = null;
	private VehicleShishimai.AnimalParam m_param = null;
	private Vector3 m_entryPos = Vector3.zero;

	// コンストラクタ
	public CharacterState_Decoparts_VehicleShishimai(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleShishimai)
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
		m_deco = decoparts.GetComponent<VehicleShishimai>();
		m_param = (VehicleShishimai.AnimalParam)param_;
		Vector3 basePos = m_deco.GetPosition();
		Vector3 offset = new Vector3(0, 0.5f, 0);

		// ルート移動開始
		GotoRunningLiner(TransformPoint(m_deco.pathArray), true, true);
		yield return null;

		// 指定座標へ移動
		GotoRunningLinerNoNormalize(basePos + m_param.point, false, 1.0f);
		yield return null;

		// Facing is Left when not turned and Right when turned. No sit animation is started before
		// the wait loop, which takes its animation from the ride car.
		if (!m_deco.IsTurned()) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}
		m_deco.SetSitDown(m_param.index, true, character);

		// 座ったら終わるまで待つ
		while (!m_deco.IsState(ParadeBase.State.FINISH)) {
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
