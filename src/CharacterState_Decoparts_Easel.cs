/*
 * Runs a character along an Easel's list of move points, has it stand facing the easel for a
 * random time, then runs it back along the same points and out to the entry point. While the
 * routine runs, an interrupt quits the state if objManager becomes null. The end of the routine,
 * OnDecopartsMoving and OnFinished each unregister that interrupt and clear the field, so it is
 * removed at most once.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キャラ状態：デコレーション用 Easel
/// </summary>
public class CharacterState_Decoparts_Easel : CharacterState_DecopartsBase
{
	private Easel m_deco = null;
	private Easel.RoutineParam m_param = null;
	private Vector3 m_entryPos;
	/// <summary>
	/// Handle returned by RegisterInterrupt; null while no interrupt is registered.
	/// </summary>
	private object m_interrupt = null;

	public CharacterState_Decoparts_Easel(
		Character chara, 
		CharacterAnimeManager anime, 
		object param, 
		bool resume)
	: base (chara, anime, CharacterState.Decoparts_Easel)
	{
	}
	
	bool IsDecoMissing()
	{
		return objManager == null;
	}
	
	IEnumerator OnObjectMissing()
	{
		QuitCurrentState ();
		if (m_interrupt != null) {
			UnregisterInterrupt (m_interrupt);
			m_interrupt = null;
		}
		yield break;
	}
	
	/// <summary>
	/// 移動専用処理
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		playing = false;
		if (m_interrupt != null) {
			UnregisterInterrupt (m_interrupt);
			m_interrupt = null;
		}
		animeManager.SetActiveShadow (true);
		if (m_deco) {
			// m_param is read here as well; both fields are assigned at the start of
			// DecopartsRoutine.
			m_deco.Finish (m_param.index);
		}
		yield return null;
	}

	/// <summary>
	/// 終了した時に呼ばれる
	/// </summary>
	public override void OnFinished ()
	{
		base.OnFinished ();
		if (m_interrupt != null) {
			UnregisterInterrupt (m_interrupt);
			m_interrupt = null;
		}
		if (m_deco != null) {
			m_deco.Finish (m_param.index);
		}
	}
	
	/// <summary>
	/// DecopartsRoutine
	/// </summary>
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<Easel>();
		m_param = (Easel.RoutineParam)param_;
		
		m_interrupt = RegisterInterrupt (IsDecoMissing, OnObjectMissing);

		Vector3 basePos = m_deco.transform.transform.localPosition;
		m_entryPos = basePos + m_param.entryPoint;
		
		foreach (Vector3 p in m_param.movePoints) {
			GotoRunningLinerNoNormalize (p + basePos, true);
			yield return null;
		}

		// Looks up and to the left of the current position when the easel is not turned, and up
		// and to the right when it is.
		SetLookDirection (GetPosition () + new Vector3 (!m_deco.IsTurned () ? -1.0f : 1.0f, 1.0f, 0.0f));
		PlayLoop (CharaAnime.Wait);
		yield return null;

		WaitForSecondWithRequestingAbort (Random.Range (m_param.minSitTime, m_param.maxSitTime));
		yield return null;

		// The walk back starts from the second-to-last point, since the character already stands
		// on the last; with three points it visits 1 then 0, and with one point the loop is
		// skipped.
		for (int i = m_param.movePoints.Length - 2; i >= 0; i--) {
			GotoRunningLinerNoNormalize (m_param.movePoints [i] + basePos, true);
			yield return null;
		}
		
		GotoRunningLinerNoNormalize (m_entryPos);
		yield return null;
		
		if (m_interrupt != null) {
			UnregisterInterrupt (m_interrupt);
			m_interrupt = null;
		}
	}
}
