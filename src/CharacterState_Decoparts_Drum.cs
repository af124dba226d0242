/*
 * Seats a character at a DrumSet and plays a drum sequence. The character walks to a waypoint,
 * slides onto the seat and pauses. It then repeats the configured list of drum actions a random
 * number of times while the set plays sound, pauses again, stands and walks to the exit. An
 * interrupt registered in the constructor walks the character back to the entry point and quits
 * the state when an abort is requested. OnDecopartsMoving and OnFinished both stop the set's
 * sound, and OnFinished also calls Finish with the mask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラ状態：デコレーション用 Drum
/// </summary>
public class CharacterState_Decoparts_Drum : CharacterState_DecopartsBase
{
	private DrumSet.RoutineParam m_Param = null;
	private DrumSet m_Decoparts = null;
	/// <summary>
	/// Nullable so _Abort can tell whether DecopartsRoutine has computed the entry point yet.
	/// </summary>
	private Vector3? m_EntoryPos = null;
	private Vector3 m_WayPos = Vector3.zero;
	private Vector3 m_SitPos = Vector3.zero;
	private Vector3 m_ExitPos = Vector3.zero;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_Drum (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.Decoparts_Drum)
	{
		// RequestingAbort is the trigger condition and _Abort its handler.
		RegisterInterrupt (RequestingAbort, _Abort);
	}

	private IEnumerator _Abort ()
	{
		// Until the routine sets the entry point there is nowhere to walk back to, so the abort
		// does nothing.
		if (!m_EntoryPos.HasValue) {
			yield break;
		}

		GotoWalkLinerNoNormalize (m_EntoryPos.Value);
		yield return null;
		QuitCurrentState ();
		yield return null;
	}


	/// <summary>
	/// 終了した時に呼ばれる
	/// </summary>
	public override void OnFinished ()
	{
		base.OnFinished ();

		if (m_Decoparts != null) {
			if (m_Param != null) {
				m_Decoparts.Finish (m_Param.useMask);
			}
			m_Decoparts.StopSound ();
		}
	}

	/// <summary>
	/// 移動専用処理
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		// Snaps the character to the entry point before the base moving step; decoparts is tested
		// with Unity's object-to-bool conversion.
		if (m_Param != null && decoparts) {
			Vector3 basePosition = decoparts.transform.localPosition;
			SetPosition (basePosition + m_Param.entryPoint);
		}

		if (decoparts != null) {
			((DrumSet)decoparts).StopSound ();
		}

		RunAsyncAndBlockedResume (base.OnDecopartsMoving ());
		yield return null;
	}

	/// <summary>
	/// DecopartsRoutine
	/// </summary>
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		m_Param = (DrumSet.RoutineParam)param_;
		m_Decoparts = (DrumSet)decoparts;

		Vector3 basePosition = decoparts.transform.localPosition;

		m_EntoryPos = basePosition + m_Param.entryPoint;
		m_WayPos = basePosition + m_Param.wayPoint;
		m_SitPos = basePosition + m_Param.sitPoint;
		m_ExitPos = basePosition + m_Param.exitPoint;

		character.SetFront ();
		// Left/right facing uses the inverse of the set's turn while approaching, the set's turn
		// while seated, and the inverse again when leaving.
		character.SetLeftOrRight (!decoparts.IsTurned ());

		KeepGotoNoNormalize (m_WayPos);
		yield return null;

		// ドラムセットができる位置まで移動して待機状態に
		animeManager.Play (CharaAnime.Sitdown);
		{
			// Slides from waypoint to seat over sitDownTime seconds; on the final frame t reaches
			// at least 1, which Lerp clamps, so the character ends exactly on the seat.
			float now = 0;
			float time = m_Param.sitDownTime;
			while (now < time) {
				now += Time.deltaTime;
				SetPosition (Vector3.Lerp (m_WayPos, m_SitPos, now / time));
				yield return null;
			}
		}
		character.SetFront ();
		character.SetLeftOrRight (decoparts.IsTurned ());
		animeManager.PlayLoop (CharaAnime.DrumSet_Pause);
		{
			float now = 0;
			float time = m_Param.waitStartTime;
			while (now < time) {
				now += Time.deltaTime;
				yield return null;
			}
		}

		List<DrumSet.DrumAction> actions = m_Param.m_DrumAction;
		// Integer Random.Range excludes the maximum, hence the +1: min 2 and max 4 give 2, 3 or 4
		// repeats.
		int roopCount = UnityEngine.Random.Range (m_Param.minActionCount, m_Param.maxActionCount + 1);

		// The repeat count goes to the set's sound before the first action.
		m_Decoparts.PlaySound (roopCount);
		for (int rc = 0; rc < roopCount; rc++) {
			for (int ac = 0; ac < actions.Count; ac++) {
				CharaAnime anime = CharaAnime.None;
				// CloseHighHat, Flam and OpenHighHat also trigger the bass; OpenHighHat reuses the
				// closed hi-hat animation and adds OpenShot. A state not listed leaves anime as
				// None.
				switch (actions [ac].state) {
				case DrumSet.DrumState.CloseHighHat:
					anime = CharaAnime.DrumSet_HH;
					m_Decoparts.BlowBass ();
					break;
				case DrumSet.DrumState.HighHatSnare:
					anime = CharaAnime.DrumSet_HHSN;
					break;
				case DrumSet.DrumState.Move:
					anime = CharaAnime.DrumSet_Move;
					break;
				case DrumSet.DrumState.Fill:
					anime = CharaAnime.DrumSet_Fill;
					break;
				case DrumSet.DrumState.Flam:
					anime = CharaAnime.DrumSet_Flam;
					m_Decoparts.BlowBass ();
					break;
				case DrumSet.DrumState.OpenHighHat:
					anime = CharaAnime.DrumSet_HH;
					m_Decoparts.BlowBass ();
					m_Decoparts.OpenShot ();
					break;
				}
				Debug.Log ("[" + ac + "] " + anime);
				animeManager.PlayLoop (anime);
				float now = 0;
				// Each action loops its animation for its own time in seconds, followed by one
				// extra frame.
				float limit = actions [ac].time;
				while (now < limit) {
					now += Time.deltaTime;
					yield return null;
				}
				yield return null;
			}
		}

		// ドラムアニメ終わり、待機状態に
		animeManager.PlayLoop (CharaAnime.DrumSet_Pause);
		yield return null;
		{
			float now = 0f;
			float time = m_Param.waitEndTime;
			while (now < time) {
				now += Time.deltaTime;
				yield return null;
			}
		}

		// ドラムセットから立ち去る
		character.SetFront ();
		character.SetLeftOrRight (!decoparts.IsTurned ());
		animeManager.Play (CharaAnime.Situp);
		{
			float now = 0f;
			float time = m_Param.sitUpTime;
			while (now < time) {
				now += Time.deltaTime;
				// Slides back from seat to waypoint over sitUpTime before the FarmCare reaction
				// and the walk to the exit.
				SetPosition (Vector3.Lerp (m_SitPos, m_WayPos, now / time));
				yield return null;
			}
		}
		PlayAnimeAsync (CharaAnime.FarmCare);
		yield return null;
		GotoWalkLinerNoNormalize (m_ExitPos);
		yield return null;
	}
}
