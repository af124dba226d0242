/*
 * Moves a character waiting at the traffic-light decoration: it faces the crossing and loops the
 * wait animation until the light reports green. It then walks to an end point given relative to
 * the decoration.
 */
using UnityEngine;
using System.Collections;

//====================================================================================================
//====================================================================================================
public class CharacterState_Decoparts_VehicleTrafficLight : CharacterState_DecopartsBase
{
	private VehicleTrafficLight m_deco = null;
	private VehicleTrafficLight.RoutineParam m_param = null;
	private Vector3 m_endPos = Vector3.zero;

	// コンストラクタ
	public CharacterState_Decoparts_VehicleTrafficLight(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleTrafficLight)
	{
	}

	//------------------------------------------------------------------------------
	/*!
	 * @brief	decopartsによってmovingしている時の処理
	 */
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		// After the base moving routine, playing is cleared and the shadow is turned back on,
		// instead of the RestoreShadow call the vehicle states use.
		playing = false;
		animeManager.SetActiveShadow(true);
		yield return null;
	}
	
	//------------------------------------------------------------------------------
	/*!
	 * @brief	デコパーツのルーチンから落ちた時に呼ばれるもの
	 */
	public override void OnFinished()
	{
		base.OnFinished();

		// Here the decoration is finished after the base OnFinished runs, and Finish takes no use
		// flag.
		if( decoparts != null ) {
			(decoparts as VehicleTrafficLight).Finish();
		}
	}
	//------------------------------------------------------------------------------
	/*!
	 * @brief	デコパーツルーチン
	 */
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<VehicleTrafficLight>();
		m_param = (VehicleTrafficLight.RoutineParam)param_;
		Vector3 basePos = m_deco.transform.transform.localPosition;

		m_endPos = basePos + m_param.endPoint;

		character.SetBack();
		character.SetLeftOrRight(m_deco.IsTurned());

		PlayLoop(CharaAnime.Wait);
		yield return null;

		// The only way out of this wait is IsGreen returning true; the loop does not check for an
		// abort request.
		while (!m_deco.IsGreen()) {
			yield return null;
		}

		GotoWalkLinerNoNormalize(m_endPos);
		yield return null;
	}
}
