/*
 * Drives a character through a dive into a DiveFuta decoration: from the entry point it jumps in
 * along a curve while the lid opens, sits for a random time, climbs out with a second curved jump
 * back to the entry point, reacts, and walks to the exit. DecopartsRoutine stores the five target
 * points in fields, so _JumpTo and _JumpFrom can build their curves from entryPosition. The
 * position held before the routine starts is kept so that OnFinished can walk the character back
 * there. OnFinished and OnDecopartsMoving both turn the shadow back on, because the routine hides
 * it for the dive.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キャラ状態：デコレーション用 DiveFuta
/// </summary>
public class CharacterState_Decoparts_DiveFuta : CharacterState_DecopartsBase
{
	/// <summary>
	/// Captured at the start of DecopartsRoutine; OnFinished walks the character back to it, so it
	/// stays Vector3.zero if the routine never ran.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;
	private DiveFuta goemon = null; // 親
	/// <summary>
	/// Null until DecopartsRoutine casts its parameter; OnDecopartsMoving checks it before calling
	/// Finish with its mask.
	/// </summary>
	private DiveFuta.RoutineParam routineParam = null;
	/// <summary>
	/// Each of the five points is the decoration's local position plus an offset from routineParam,
	/// set once per routine run.
	/// </summary>
	private Vector3 entryPosition;
	private Vector3 jumpPosition;
	private Vector3 sitPosition;
	private Vector3 playPosition;
	private Vector3 exitPosition;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_DiveFuta (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.Decoparts_DiveFuta)
	{
	}

	/// <summary>
	/// 終了した時に呼ばれる
	/// </summary>
	public override void OnFinished ()
	{
		// Walks back to the position saved before the dive, then re-enables the shadow that was
		// hidden inside.
		GotoWalkLiner (defaultPosition);
		animeManager.SetActiveShadow (true);
		RestoreShadow ();

		base.OnFinished ();
	}

	/// <summary>
	/// 移動専用処理
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		// One base moving enumerator goes to RunAsyncAndBlockedResume, and a second one from the
		// same base method is returned at the end; in between, the play flag is cleared, the
		// shadow restored and the decoration finished.
		RunAsyncAndBlockedResume (base.OnDecopartsMoving ());

		playing = false;
		animeManager.SetActiveShadow (true);
		RestoreShadow ();

		if (decoparts != null && routineParam != null) {
			((DiveFuta)decoparts).Finish (routineParam.useMask);
		}
		return base.OnDecopartsMoving ();
	}

	/// <summary>
	/// DecopartsRoutine
	/// </summary>
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		routineParam = (DiveFuta.RoutineParam)param_;
		goemon = (DiveFuta)decoparts;

		// 復帰用座標を保存
		defaultPosition = GetPosition ();


		Vector3 basePosition = decoparts.transform.localPosition;

		entryPosition = basePosition + routineParam.entryPoint;
		jumpPosition = basePosition + routineParam.jumpPoint;
		sitPosition = basePosition + routineParam.sitPoint;
		playPosition = basePosition + routineParam.playPoint;
		exitPosition = basePosition + routineParam.exitPoint;

		// Raises the exit jump's starting point one unit above jumpPosition.
		Vector3 offsetPosition = new Vector3 (0, 1, 0);

		float sitMinTime = routineParam.actionMinTime;
		float sitMaxTime = routineParam.actionMaxTime;


		// Facing is Left when entry.x is greater than sit.x, otherwise Right, combined with Back;
		// for example, entry.x 3 and sit.x 1 give Left|Back.
		playing = true;
		// ---------------------------------------

		character.Direction = (((entryPosition.x > sitPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Back);
		goemon.PlayLidOpenAnimation ();
		animeManager.SetActiveShadow (false);

		// 飛び込む
		RunAsyncAndBlockedResume (_JumpTo (jumpPosition));
		yield return null;

		// Same left/right rule as before the jump, but combined with Front instead of Back.
		Character.DIRECTION sitDirection = ((entryPosition.x > sitPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front;
		character.Direction = sitDirection;

		PlayAnimeAndMoveAsync (CharaAnime.Sit, sitPosition);
		yield return null;

		// 待ち
		float sitTime = Random.Range (sitMinTime, sitMaxTime);
		// Random.Range with floats can return either bound, so the seated time lies in
		// [actionMinTime, actionMaxTime].
		WaitForSecondWithRequestingAbort (sitTime);
		yield return null;

		// ぬける
		animeManager.Play (CharaAnime.Situp);
		{
			// Lerps from the seat up to jumpPosition over a fixed 0.2 seconds; on the last frame
			// now/time can exceed 1, which Vector3.Lerp clamps, and the SetPosition after the loop
			// lands exactly on jumpPosition.
			float now = 0f;
			float time = 0.2f;
			while (now < time) {
				now += Time.deltaTime;
				SetPosition (Vector3.Lerp (sitPosition, jumpPosition, now / time));
				yield return null;
			}
		}
		SetPosition (jumpPosition);

		RunAsyncAndBlockedResume (_JumpFrom (jumpPosition + offsetPosition));
		yield return null;

		if (goemon != null) {
			goemon.PlayLidCloseAnimation ();
		}
		yield return null;

		// Integer Random.Range excludes its upper bound, so values 0 to 99 give a 60% chance of
		// GladMute and 40% of FarmCare.
		if (Random.Range (0, 100) < 60) {
			PlayAnimeAsync (CharaAnime.GladMute, 3);
			yield return null;
		} else {
			PlayAnimeAsync (CharaAnime.FarmCare);
			yield return null;
		}

		// The play flag is cleared and the decoration finished before the walk to the exit starts.
		playing = false;

		if (decoparts != null) {
			((DiveFuta)decoparts).Finish (routineParam.useMask);
		}

		// 立ち去る
		GotoWalkLinerNoNormalize (exitPosition);
		yield return null;
	}

	/// <summary>
	/// _JumpTo
	/// </summary>
	private IEnumerator _JumpTo (Vector3 toPosition)
	{
		// Quadratic curve from entryPosition to the target, with its control point raised from the
		// midpoint by twice Character.JumpVector; entry (0,0,0) and target (4,0,0) put the control
		// at (2,0,0) plus 2 × JumpVector.
		Bezier2 bezier = new Bezier2 (entryPosition, (entryPosition + toPosition) * 0.5f + Character.JumpVector * 2f, toPosition);

		// Both branches face Left when the target is left of the entry and Right when it is right;
		// they differ only at equal x, where a turned decoration gives Right and an unturned one
		// Left. The same rule is applied again before Jump2.
		if (goemon.IsTurned ()) {
			character.Direction = (((entryPosition.x > toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Back);
		} else {
			character.Direction = (((entryPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back);
		}
		PlayAnimeAsync (CharaAnime.Jump1);
		yield return null;

		if (goemon.IsTurned ()) {
			character.Direction = (((entryPosition.x > toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Back);
		} else {
			character.Direction = (((entryPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back);
		}
		animeManager.Play (CharaAnime.Jump2);
		{
			float limit = animeManager.GetAnimeLength (CharaAnime.Jump2);
			float now = 0f;
			// Position is set before now advances, so the curve is sampled from t = 0 up to just
			// under 1; the SetPosition after the loop lands exactly on t = 1. A zero-length Jump2
			// skips the loop.
			while (now < limit) {
				SetPosition (bezier.GetPointAtTime (now / limit));
				now += Time.deltaTime;
				yield return null;
			}
		}
		SetPosition (bezier.GetPointAtTime (1f));
		yield return null;

		animeManager.PlayLoop (CharaAnime.HalfSitting);
		yield return null;

		WaitForSecond (0.2f);
		yield return null;
	}
	/// <summary>
	/// _JumpFrom
	/// </summary>
	private IEnumerator _JumpFrom (Vector3 fromPosition)
	{
		// Mirror of _JumpTo: the curve runs from fromPosition back to entryPosition through the
		// same kind of raised midpoint.
		Bezier2 bezier = new Bezier2 (fromPosition, (fromPosition + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);

		// Faces Right when the entry is right of the start point and Left when it is left,
		// combined with Front; at equal x a turned decoration gives Left and an unturned one
		// Right.
		if (goemon.IsTurned ()) {
			character.Direction = (((entryPosition.x > fromPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front);
		} else {
			character.Direction = (((entryPosition.x < fromPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front);
		}
		PlayAnimeAsync (CharaAnime.Jump1);
		yield return null;

		if (goemon.IsTurned ()) {
			character.Direction = (((entryPosition.x > fromPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front);
		} else {
			character.Direction = (((entryPosition.x < fromPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front);
		}
		animeManager.Play (CharaAnime.Jump2);
		{
			float limit = animeManager.GetAnimeLength (CharaAnime.Jump2);
			float now = 0f;
			while (now < limit) {
				SetPosition (bezier.GetPointAtTime (now / limit));
				now += Time.deltaTime;
				yield return null;
			}
		}
		// Snaps to entryPosition instead of sampling the curve end, then plays the landing Jump3.
		SetPosition (entryPosition);
		PlayAnimeAsync (CharaAnime.Jump3);
		yield return null;
	}
}
