/*
 * Moves a character onto the double-decker decoration: DecopartsRoutine walks it along an A* path
 * through the move points, moves it into its seat with a looping sit animation and calls
 * SetSitDown, then each frame copies the seat position and the ride car's facing and animation.
 * This lasts until the decoration reaches FINISH or an abort is requested; OnFinished then
 * releases the decoration using the m_deco and m_param set by the routine.
 */
using UnityEngine;
using System.Collections;

//====================================================================================================
//====================================================================================================
public class CharacterState_Decoparts_VehicleDoubleDecker : CharacterState_DecopartsBase
{
	private ParadeBase m_deco = null;
	private ParadeBase.RoutineParam m_param = null;
	private Vector3 m_entryPos = Vector3.zero;

	// コンストラクタ
	public CharacterState_Decoparts_VehicleDoubleDecker(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleDoubleDecker)
	{
	}

	//------------------------------------------------------------------------------
	/*!
	 * @brief	decopartsによってmovingしている時の処理
	 */
	protected override IEnumerator OnDecopartsMoving()
	{
		// Before the base moving routine runs, the shadow is restored and the decoration's scale
		// and rotation are reset to one and identity.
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

		// m_param is assigned only once DecopartsRoutine has started, so a state finished before
		// then skips Finish.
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
		// param_ is cast to both RoutineParam and DoubleDeckerParam below, so any other type
		// throws InvalidCastException.
		m_param = (ParadeBase.RoutineParam)param_;
		Vector3 basePos = m_deco.transform.transform.localPosition;

		// ドアを開く
		((VehicleDoubleDecker)m_deco).SetDoor(true);

		VehicleDoubleDecker.DoubleDeckerParam p = (VehicleDoubleDecker.DoubleDeckerParam)param_;

		// setTargetした場所へのインデックスを探す
		int targetNo = -1;
		for (int i = 0; i < p.movePoint.Count; ++i) {
			if (p.movePoint[i] == p.targetNode) {
				targetNo = i;
				break;
			}
		}

		// If targetNode is not in movePoint, targetNo stays -1 and the walk is skipped. Each path
		// node is offset by the vehicle position and shifted 0.1 toward -z; for example, node
		// (1,0,0) with basePos (5,2,0) gives (6,2,-0.1).
		if (targetNo >= 0) {
			// インデックス0から、直近の場所への道を探しながら乗客を歩かせる
			SearchPathUtil.Result ret = SearchPathUtil.SearchPath_AStar(p.movePoint, 0, targetNo);
			foreach (TransNode path in ret.path) {
				GotoRunningLinerNoNormalize(path.transform.localPosition + basePos - new Vector3(0, 0, 0.1f), false, 1.0f);
				yield return null;
			}
		}

		Vector3 pos = m_deco.UpdatePosition(character.gameObject, m_param.index);
		PlayLoopAnimeAndMoveAsync(CharaAnime.Sit2, pos);

		yield return null;

		m_deco.SetSitDown(m_param.index, true, character);
		
		// 座ったら終わるまで待つ
		while (!m_deco.IsState(ParadeBase.State.FINISH)) {
			// An abort asks the decoration to finish and leaves the loop without waiting for
			// FINISH.
			if( RequestingAbort() ) {
				m_deco.ReqFinish();
				break;
			}

			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			if( ride != null ) {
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
