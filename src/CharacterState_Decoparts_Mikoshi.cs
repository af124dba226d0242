/*
 * Moves a character over a Mikoshi decoration. DecopartsRoutine first walks the character through
 * the decoration's route list and pauses on top. It may then replay the action list, and finally
 * either jumps back to the entry point or hands off to the GotoDecoparts state. _GoRoutes does the
 * walking for both lists: it sets goAction when a WAIT route finishes and exit when it reaches an
 * end route, and DecopartsRoutine reads both flags afterwards. The decoration and parameter cached
 * by DecopartsRoutine let OnFinished return the slot by index.
 */
using ex2D;
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Mikoshi
: CharacterState_DecopartsBase
{
	private Mikoshi.RoutineParam	m_Param;
	private Mikoshi					m_Decoparts;

	/// <summary>
	/// Type of the last route that _GoRoutes stepped past normally; WAIT and end routes stop the
	/// walk before it is written.
	/// </summary>
	private Mikoshi.ActionType		beforeActionType;

	/// <summary>
	/// Set by _GoRoutes on reaching an end route; once true the routine jumps out to the entry
	/// point instead of switching to GotoDecoparts.
	/// </summary>
	public bool	exit;
	/// <summary>
	/// Set after a WAIT route completes; DecopartsRoutine clears it and then walks the action
	/// routes.
	/// </summary>
	public bool	goAction;

	//------------------------------
	public CharacterState_Decoparts_Mikoshi(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_Mikoshi)
	{
	}

	//------------------------------
	public override void OnFinished()
	{
		// The base finish runs first, then the slot index is handed back to the decoration; this
		// is skipped if DecopartsRoutine never stored its parameter.
		base.OnFinished();

		if (decoparts != null && m_Param != null) {
			((Mikoshi)decoparts).Finish(m_Param.index);
		}
	}

	//------------------------------
	private Vector3	defaultPosition = Vector3.zero;

	//------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		// 移動中っていうかデコパーツ出て行こうとしてるんだけどね
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		// Once the base moving routine returns, play is flagged off and the shadow restored before
		// the decoration's own playback is killed.
		playing = false;
		RestoreShadow();


		if (decoparts != null) {
			((Mikoshi)decoparts).KillPlay();
		}

		yield return null;
	}

	//------------------------------
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (Mikoshi)decoparts;
		m_Param = (Mikoshi.RoutineParam)param_;
		playing = true;

		// Blocks until _GoRoutes ends, which may have set goAction or exit.
		RunAsyncAndBlockedResume(_GoRoutes(m_Param.route));
		yield return null;

		// Waits on top for m_WaitTimeOnTop seconds before acting on the flags.
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
		yield return null;
		
		if (!RequestingAbort()) {

			if (goAction) {

				goAction = false;
				RunAsyncAndBlockedResume(_GoRoutes(m_Param.action));
				yield return null;
			}
			
			if (!exit) {

				// Neither the entry routes nor the action routes reached an end route, so the
				// character is sent back toward the decoration through the GotoDecoparts state and
				// this state exits.
				character.ChangeState(
					CharacterState.GotoDecoparts,
					new CharacterState_GotoDecoparts.TargetParam(objManager)
				);
				yield return null;

				Exit();

				yield return null;
			}

			if (exit) {

				SetLookDirection(m_Param.entryPoint);

				// Jumps from the last route point back to the entry point, shifted by the same
				// base offset used for route points.
				PlayJumpMotionAsync(
					m_Param.entryPoint + m_Decoparts.m_BaseOffset,
					DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
			}
		}

	}

	//------------------------------
	private IEnumerator _GoRoutes(Mikoshi.Route[] routes, bool reverse=false)
	{
		int index = 0;
		while (index < routes.Length) {

			var route = routes[index];

			// The start is re-read at every route so the facing follows the actual position, while
			// the target is offset by the decoration's base offset.
			var fromPosition = GetPosition();
			var toPosition = route.p + m_Decoparts.m_BaseOffset;

			float moveSpeed = character.WalkSpeed;
			CharaAnime animeType = CharaAnime.Run;

			character.Direction = _GetDirection(fromPosition, toPosition);

			var moveType = route.actionType;
			switch (moveType) {

			case Mikoshi.ActionType.RUN:

				// Duration is 2D distance over speed, ignoring z: 3 units at RunningSpeed 2 times
				// route.runningSpeed 1.5 takes 1 second.
				moveSpeed = character.RunningSpeed * route.runningSpeed;
				PlayLoopAnimeAndTransformAsync(
					animeType,
					toPosition, 0,
					((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
				yield return null;

				break;

			case Mikoshi.ActionType.WAIT:

				animeType = CharaAnime.Glad;
				character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right;

				animeManager.Play(CharaAnime.Wait);
				yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);

				// Registers this route as the slot's current last route, then loops Glad until the
				// decoration reports the last-route action.
				m_Decoparts.SetCurrentLastRoute(route, m_Param.index);
				route.action = true;
				while (!m_Decoparts.GetLastRouteAction()) {
					animeManager.PlayLoop(animeType);
					yield return null;
				}

				goAction = true;
				// yield break ends the whole walk, skipping the end check and the index step, so a
				// WAIT route finishes whatever list it is in.
				yield break;

			case Mikoshi.ActionType.ACTION:

				animeType = CharaAnime.Mikoshi;


				var time = animeManager.GetAnimeLength(animeType);
				var playTime = m_Decoparts.m_PlayTime;

				var delta_main = 0.0f;
				var delta_sub = 0.0f;
				var delta_action = 0.0f;
				var delta_goal = 0.0f;

				// Toggles the cat call flag on entry; a visitor is summoned only when CanVisitor
				// is set, and the flag is cleared first.
				m_Decoparts.m_CallCats = !m_Decoparts.m_CallCats;
				if (m_Decoparts.CanVisitor) {
					m_Decoparts.CanVisitor = false;
					m_Decoparts.SummonVisitor(character);
				}

				character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right;

				animeManager.Play(CharaAnime.Wait);
				yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);

				if (route.flip) {
					character.FlipLR();
					character.Direction = (m_Decoparts.IsTurned()) ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft;
				}

				animeManager.Play(CharaAnime.MikoshiBegin);

				m_Decoparts.HandsUp();

				yield return null;
				// delta_goal stays 0, so delta_action is reset every frame and PlayLoop and
				// DecoMove run on every frame of the play time; delta_sub fires CatsBgm once per
				// animation length, e.g. a 1.2 s loop in 6 s of play fires it four times.
				while (delta_main < playTime) {

					if (delta_action == 0.0f) {
						animeManager.PlayLoop(animeType);
						m_Decoparts.DecoMove();
					}

					if (delta_sub > time) {
						delta_sub = 0.0f;
						m_Decoparts.m_CallCats = true;
						m_Decoparts.CatsBgm();
					}

					delta_main += Time.deltaTime;
					delta_action += Time.deltaTime;
					delta_sub += Time.deltaTime;

					if (delta_goal < delta_action) {
						delta_action = 0.0f;
					}

					yield return null;

				}

				animeManager.PlayLoop(CharaAnime.MikoshiEnd);
				m_Decoparts.HandsDown();
				yield return null;

				break;

			}

			// An end route stops the walk and flags exit for DecopartsRoutine.
			if (route.end) {
				exit = true;
				break;
			}

			beforeActionType = moveType;
			index++;
		}
	}

	//------------------------------
	private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
	{
		// Ors a horizontal and a vertical flag; the 0.3 margin still gives Front for a target up
		// to 0.3 lower, e.g. from y 1.0 to y 0.8 tests 1.0 < 1.1.
		Character.DIRECTION direction = 0;
		direction |= (from.x < to.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
		direction |= (from.y < (to.y + 0.3f)) ? Character.DIRECTION.Front : Character.DIRECTION.Back;
		return direction;
	}

}
