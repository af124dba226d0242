/*
 * Drives a visitor summoned by a Mikoshi decoration: it runs in from an entry offset to an action
 * point and cheers with random animations while the decoration keeps playing, then leaves. A
 * normal end plays a glad animation and jumps to the exit point; otherwise _Exit plays an angry
 * animation and runs there. The last decoration-use time is stamped before the state quits.
 */
using ex2D;
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_MikoshiVisitor
: CharacterStateBase
{
	private Mikoshi					m_Decoparts;

	//------------------------------
	public CharacterState_Decoparts_MikoshiVisitor(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_MikoshiVisitor, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}

	//------------------------------
	private bool _IsContinued()
	{
		// Cheering continues only while the decoration exists, is still playing and no abort is
		// requested.
		return (m_Decoparts != null) && m_Decoparts.Playing && !RequestingAbort();
	}

	//------------------------------
	public override IEnumerator Routine(object param_, bool resumed)
	{
		var m_Param = (Mikoshi.VisitorParam)param_;
		m_Decoparts = m_Param.m_Instance;

		var basePosition = m_Decoparts.transform.localPosition;
		// All three points are offsets from the decoration's local position, read once at start.
		var entryPosition = basePosition + m_Param.m_Offset;
		var actionPosition = basePosition + m_Param.m_ActionPoint;
		var exitPosition = basePosition + m_Param.m_ExitPoint;

		GotoRunning(m_Decoparts.GetComponent<ObjectManager>(), m_Param.m_Offset);
		yield return null;

		// Faces front toward the action point, e.g. an entry to its right gives FrontLeft; the
		// exit facings use the same test with back directions.
		character.Direction = (entryPosition.x > actionPosition.x) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.FrontRight;

		GotoRunningLiner(actionPosition);
		yield return null;

		if (m_Decoparts == null) {
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			QuitCurrentState();
			yield return null;
		}

		bool played = false;
		while (_IsContinued()) {
			int random = Random.Range(0, 100);
			played = true;
			// About 40% of passes pick the drum animation facing front-left or front-right, the
			// rest pick Glad facing back or left.
			if (random < 40) {
				PlayAnimeAsync(CharaAnime.DrumNoTool);
				character.SetFront();
				if (Random.Range(0, 2) == 0)	character.SetLeft();
				else							character.SetRight();
			} else {
				PlayAnimeAsync(CharaAnime.Glad);
				if (Random.Range(0, 2) == 0)	character.Direction = Character.DIRECTION.Back;
				else							character.Direction = Character.DIRECTION.Left;
			}
			yield return null;
		}

		// If the decoration stopped before the first cheer, played stays false and the visitor
		// leaves angrily even without an abort request.
		bool abort = (RequestingAbort() || !played);

		if (m_Decoparts != null && !abort) {

			PlayAnimeAsync(CharaAnime.GladMute, 2);
			yield return null;

			character.Direction = (entryPosition.x > actionPosition.x) ? Character.DIRECTION.BackRight : Character.DIRECTION.BackLeft;

			PlayJumpMotionAsync(exitPosition,
				DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;

		} else if (abort || m_Decoparts == null) {

			// 異常終了かつ、出口のあるものの場合
			RunAsyncAndBlockedResume(_Exit(entryPosition, actionPosition, exitPosition));
		}	

		// Stamped on both exit paths.
		character.LastUseDecopartsTime = GameController.GetNowTime();
		QuitCurrentState();
		yield return null;
	}

	//------------------------------
	private IEnumerator _Exit(Vector3 entryPosition, Vector3 actionPosition, Vector3 exitPosition)
	{
		PlayAnimeAsync(CharaAnime.Angry);
		yield return null;

		character.Direction = (entryPosition.x > actionPosition.x) ? Character.DIRECTION.BackRight : Character.DIRECTION.BackLeft;

		GotoRunningLiner(exitPosition);
		yield return null;
	}

}
