/*
 * Takes a character through a Ferris wheel ride: queuing, waiting in line, boarding a gondola
 * seat, acting aboard, and leaving along a return path. The wheel admits the character through
 * Accept and later assigns it a gondola through GetOn, which ends the waiting loop. The stored
 * callback is fired once the character is aboard, or when boarding is cancelled. The gondola, seat
 * and stored wheel position are shared by the routine, OnFinished and _GetGondolaPosition, which
 * recomputes the seat's base position every frame so the character follows the moving gondola. An
 * abort before boarding makes the character walk or run back and quit. An abort aboard waits for
 * the wheel to report exit points, then jumps down, reacts and quits.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class CharacterState_Decoparts_DeptFerris : CharacterState_DecopartsBase
{
	private DeptFerris deptFerris;
	private DeptFerris.RoutineParam routineParam;
	private Vector3[] returnPath;
	private System.Action getOnCallback;
	private DeptFerrisGondola gondola;
	private DeptFerrisGondola.Seat seat;

	/// <summary>
	/// Wheel position captured in GetOn; _GetGondolaPosition adds the gondola's local position to
	/// it each frame.
	/// </summary>
	private Vector3 DeptFerrisPosition = Vector3.zero;
	private Transform gondolaTransform;

	public CharacterState_Decoparts_DeptFerris (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.Decoparts_DeptFerris)
	{
	}

	public override void OnFinished ()
	{
		base.OnFinished ();
		this.IsGlad = false;
		this.playing = false;
		// Fires or cancels any pending boarding first, then releases the seat if a gondola was
		// assigned.
		this._CancelGetOn ();
		if (this.gondola != null) {
			gondola.GetOff (this, this.seat);
		}
		this.RestoreShadow ();
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		this.animeManager.SetActiveShadow (true);
		this.RestoreShadow ();
		this.SetRotate (0f);
		if (this.routineParam != null) {
			// Places the character at the entry point plus a random x/y offset within a unit
			// circle; the z offset is 0.
			SetPosition (this.routineParam.entryPoint + (Vector3)UnityEngine.Random.insideUnitCircle);
		}
		return base.OnDecopartsMoving ();
	}

	private IEnumerator _Accept ()
	{
		this.animeManager.PlayLoop (CharaAnime.Wait);
		Vector3 waitPosition;
		// Polls the wheel every frame until it accepts the character and supplies a place to wait,
		// then walks the character there.
		while (!this.deptFerris.Accept (this, out waitPosition)) {
			yield return null;
		}

		this.GotoWalkLinerNoNormalize (waitPosition);
		yield return null;
	}

	public bool IsGlad { get; private set; }

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		this.routineParam = (DeptFerris.RoutineParam)param_;
		this.deptFerris = (DeptFerris)this.decoparts;

		this.playing = true;

		this.RunAsyncAndBlockedResume (_Accept ());

		yield return null;

		this.RunAsyncAndBlockedResume (this._Wait ());

		yield return null;

		// Reached only if an abort was requested while waiting; the return walk ends by quitting
		// the state.
		if (this.RequestingAbort ()) {
			this._CancelGetOn ();
			this.RunAsyncAndBlockedResume (this._GotoWorkFromBeforeGetOn ());
			yield return null;
		}

		seat = gondola.AcquireSeat ();
		this.SetLookDirection (_GetGondolaPosition ());
		// The target is passed as a delegate, so the jump follows the gondola while it moves. The
		// seat offset is added to the gondola position.
		this.PlayJumpMotionToDynamicObjectAsync (_GetGondolaPosition, seat.offset, 5.1f);
		yield return null;

		this.RunAsyncAndBlockedResume (this._OnGondola ());
		yield return null;

		// The first return-path point, shifted by the seat offset, is the landing spot; the
		// character then runs through the remaining points.
		returnPath = deptFerris.GetReturnPath ();
		this.character.SetFront ();
		this.character.SetLeftOrRight (!this.decoparts.IsTurned ());
		this.PlayJumpMotionAsync (returnPath [0] + seat.offset);
		yield return null;
		// Integer range, so the glad animation gets 3 or 4 as its count.
		this.PlayAnimeAsync (CharaAnime.GladMute, UnityEngine.Random.Range (3, 5));
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort (returnPath.Skip (1).ToArray ());
		yield return null;
		yield return null;
	}

	/// <summary>
	/// Weighted random pick. Example: with ratios Glad 2, Move 3 and Turn 5 the total is 10, and a
	/// value of 4 skips Glad (4-2=2), then stops at Move because 3&gt;2. If every ratio is 0, Glad
	/// is returned.
	/// </summary>
	private DeptFerris.ActionType _GetRandomActionOnGondola ()
	{
		var actions = this.deptFerris.actions;
		int totalRatio = 0;
		foreach (var a in actions) {
			totalRatio += a.ratio;
		}
		int value = UnityEngine.Random.Range (0, totalRatio);
		var result = DeptFerris.ActionType.Glad;
		for (int ii = 0; ii < actions.Length; ++ii) {
			int ratio = actions [ii].ratio;
			if (ratio <= value) {
				value -= ratio;
			} else {
				result = actions [ii].type;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Set once an abort is requested while the character is aboard and not sitting.
	/// </summary>
	public bool Abort { get; private set; }

	private IEnumerator _OnGondola ()
	{
		// Boarding fires the stored callback, so the wheel learns the character is aboard.
		gondola.GetOn (this);

		this._NotifyGetOnFinished ();

		//自身の動作、中止→それに応じた行動
		if (UnityEngine.Random.Range (0, 100) < 20) {
			this.PlayAnimeAndMoveAsync (CharaAnime.FarmCare, _GetGondolaPosition, seat.offset, -1f);
			yield return null;
		}

		bool playAnime = false;
		bool moving = false;
		animeManager.PlayLoop (CharaAnime.Wait);
		var toMove = Vector3.zero;
		var fromMove = Vector3.zero;
		float moveTimeCount = 0f;
		float moveTime = 0f;

		bool escape = false;
		bool playEscapeAnime = false;

		bool sit = false;
		float sitTime = 0f;

		// The timer starts at a random point in the interval, so the first action comes after
		// anywhere from zero to one full interval.
		float actionTimer = UnityEngine.Random.Range (0, deptFerris.actionIntervalOnGondola);

		// Starts as Turn so that the first pick is allowed to be Sit.
		DeptFerris.ActionType beforeAction = DeptFerris.ActionType.Turn;

		while (!gondola.EnabledGetOff ()) {
			float dt = Time.deltaTime;
			if (!playAnime) {
				// The action timer is paused while a one-off animation plays.
				actionTimer += dt;
			}

			//抜ける判定
			if (!sit && RequestingAbort ()) {
				this.Abort = true;
				if (!escape) {
					escape = true;
					playAnime = true;
					playEscapeAnime = true;
					//怒るか悲しむか
					if (UnityEngine.Random.Range (0, 100) < 70) {
						animeManager.Play (CharaAnime.Angry, () => {
							if (playAnime) {
								animeManager.PlayLoop (CharaAnime.Wait);
								playAnime = false;
								playEscapeAnime = false;
							}
						}
						);
					} else {
						animeManager.Play (CharaAnime.Heartbroken, 5, () => {
							if (playAnime) {
								animeManager.PlayLoop (CharaAnime.Wait);
								playAnime = false;
								playEscapeAnime = false;
							}
						}
						);
					}
				}
			}

			if (escape) {
				//抜ける
				if (playEscapeAnime) {
				} else {
					var info = deptFerris.GetExitPoints (gondola);
					// The wheel returns null until this gondola can be exited, so the character
					// keeps riding while the loop repeats. Once info is available, a random exit
					// point is transformed and the facing is XORed with the wheel's turn state.
					if (info != null) {
						//地面まで移動
						gondola.GetOff (this, seat);
						var landingPoint = deptFerris.TransformPoint (info.exitPoints [UnityEngine.Random.Range (0, info.exitPoints.Length)]);
						this.character.SetLeftOrRight (deptFerris.IsTurned () ^ info.left);
						this.character.SetFrontOrBack (info.front);
						this.PlayJumpMotionAsync (landingPoint);
						yield return null;
						this.SetLookDirection (this.decoparts.GetCenter ());
						this.WaitAsync (0.8f, true);
						yield return null;

						//悲しいアニメーション
						if (UnityEngine.Random.Range (0, 100) < 70) {
							this.PlayAnimeAsync (CharaAnime.Heartbroken, 5);
							yield return null;
						}

						this.QuitCurrentState ();
						yield return null;
					}
				}
			} else if (!sit && !moving && !playAnime && actionTimer > deptFerris.actionIntervalOnGondola) {
				//動きを決める
				//              にこにこ      移動          向き転換          座る
				actionTimer -= deptFerris.actionIntervalOnGondola;
				DeptFerris.ActionType actionType;
				do {
					actionType = _GetRandomActionOnGondola ();
				} while (actionType == DeptFerris.ActionType.Sit && beforeAction == DeptFerris.ActionType.Sit);
				beforeAction = actionType;

				switch (actionType) {
				case DeptFerris.ActionType.Glad:
					// IsGlad is true only while facing front, and the animation callback clears
					// it.
					this.IsGlad = Character.IsFront (this.character.Direction);
					playAnime = true;
					animeManager.Play (CharaAnime.GladMute, 3, () => {
						this.IsGlad = false;
						if (playAnime && !playEscapeAnime) {
							animeManager.PlayLoop (CharaAnime.Wait);
							playAnime = false;
						}
					}
					);
					break;

				case DeptFerris.ActionType.Move:
					// The new seat is taken before the old one is freed; if none is free, nothing
					// happens. Move time is distance divided by walk speed, for example 0.6 apart
					// at a speed of 1.2 gives 0.5 seconds.
					var nextSeat = gondola.AcquireSeat ();
					if (nextSeat != null) {
						gondola.ReleaseSeat (seat);
						fromMove = seat.offset;
						seat = nextSeat;
						toMove = seat.offset;
						moveTime = (toMove - fromMove).magnitude / character.WalkSpeed;
						moveTimeCount = 0f;
						character.SetDirectionByVector (toMove - fromMove);
						animeManager.PlayLoop (CharaAnime.Walk);
						moving = true;
					}
					break;

				case DeptFerris.ActionType.Turn:
					// 75% chance of a random facing; otherwise the turn does nothing.
					if (UnityEngine.Random.Range (0, 100) < 75) {
						this.character.SetFrontOrBack (UnityEngine.Random.Range (0, 2) == 0);
						this.character.SetLeftOrRight (UnityEngine.Random.Range (0, 2) == 0);
					}
					break;

				case DeptFerris.ActionType.Sit:
					this.character.SetLeftOrRight (seat.left);

					this.character.SetFrontOrBack (seat.front);

					this.PlayAnimeAndMoveAsync (CharaAnime.Sitdown2, _GetGondolaPosition, deptFerris.sitdownOffset + seat.offset, -1f);
					yield return null;
					sitTime = UnityEngine.Random.Range (deptFerris.minSitTime, deptFerris.maxSitTime);
					sit = true;
					break;
				}
			}

			if (sit) {
				sitTime -= dt;
				// While seated, the position is reapplied every frame with the sitdown offset so
				// the character rides along with the gondola.
				SetPosition (_GetGondolaPosition () + this.seat.offset + this.deptFerris.sitdownOffset);
				if (sitTime <= 0 || this.RequestingAbort ()) {
					this.PlayAnimeAndMoveAsync (CharaAnime.Situp2, _GetGondolaPosition, this.seat.offset, -1f);
					yield return null;
					sitTime = 0f;
					sit = false;
				}
			} else if (!moving) {
				this.SetPosition (_GetGondolaPosition () + this.seat.offset);
			} else {
				moveTimeCount += dt;
				// The clamp keeps the character on the target seat once the time is reached, and
				// reaching it ends the walk.
				float rate = Mathf.Clamp01 (moveTimeCount / moveTime);
				this.SetPosition (_GetGondolaPosition () + Vector3.Lerp (fromMove, toMove, rate));
				if (rate >= 1f) {
					this.animeManager.PlayLoop (CharaAnime.Wait);
					moving = false;
				}
			}

			yield return null;
		}

		playAnime = false;

		// If the gondola allows getting off while the character is seated, it stands first so it
		// leaves from the seat offset.
		if (sit) {
			this.PlayAnimeAndMoveAsync (CharaAnime.Situp2, _GetGondolaPosition, this.seat.offset, -1f);
			yield return null;
			sit = false;
		}
		gondola.GetOff (this, seat);
	}

	/// <summary>
	/// Stores the assigned gondola and callback; a non-null callback is what ends the _Wait loop.
	/// </summary>
	public void GetOn (DeptFerrisGondola gondola, System.Action callback)
	{
		this.getOnCallback = callback;
		this.gondola = gondola;
		this.DeptFerrisPosition = this.deptFerris.transform.localPosition;
		this.gondolaTransform = this.gondola.transform;
	}

	private void _CancelGetOn ()
	{
		// A pending callback means a gondola was already assigned, so it is fired; otherwise the
		// wheel is asked to drop the character from its queue.
		if (getOnCallback != null) {
			this._NotifyGetOnFinished ();
		} else if (deptFerris != null) {
			deptFerris.CancelGetOn (this);
		}
	}

	private void _NotifyGetOnFinished ()
	{
		// The field is cleared before invoking, so a repeat call does nothing until GetOn stores a
		// new callback.
		var callback = this.getOnCallback;
		this.getOnCallback = null;
		if (callback != null) {
			callback ();
		}
	}

	private IEnumerator _Wait ()
	{
		animeManager.PlayLoop (CharaAnime.Wait);

		float actionTimer = 0f;
		float actionInterval = this.deptFerris.waitActionInterval;
		int beforeOtherCharas = 0;

		bool playAnime = false;
		int random;

		// Runs until a gondola is assigned or an abort is requested.
		while (getOnCallback == null && !this.RequestingAbort ()) {
			var other = deptFerris.GetOtherWaitChara (this);
			// A heartbroken reaction plays when fewer other characters are waiting than on the
			// previous frame.
			if (other.Length < beforeOtherCharas && !playAnime) {
				playAnime = true;
				animeManager.Play (CharaAnime.Heartbroken, 3, () => {
					if (playAnime) {
						animeManager.PlayLoop (CharaAnime.Wait);
						playAnime = false;
					}
				});
			}
			beforeOtherCharas = other.Length;

			if (!playAnime && deptFerris.ExistGladChara) {
				this.character.SetBack ();
				this.character.SetLeftOrRight (this.decoparts.IsTurned ());
				playAnime = true;
				animeManager.Play (CharaAnime.GladMute2, 3, () => {
					if (playAnime) {
						animeManager.PlayLoop (CharaAnime.Wait);
						playAnime = false;
					}
				});
			}

			// When the interval elapses, 70% of the time the character looks at a random other
			// waiting character, or faces back when alone. Otherwise it plays the drum animation
			// on a random side.
			if (actionTimer > actionInterval && !playAnime) {
				random = UnityEngine.Random.Range (0, 100);
				if (random < 70) {
					if (other.Length > 0) {
						this.SetLookDirection (other [UnityEngine.Random.Range (0, other.Length)].GetPosition ());
					} else {
						this.character.SetBack ();
						this.character.SetLeftOrRight (this.decoparts.IsTurned ());
					}
				} else {
					playAnime = true;
					this.character.SetLeftOrRight (UnityEngine.Random.Range (0, 2) == 0);
					animeManager.Play (CharaAnime.DrumNoTool, 3, () => {
						if (playAnime) {
							animeManager.PlayLoop (CharaAnime.Wait);
							playAnime = false;
						}
					}
					);
				}
				actionTimer -= actionInterval;
			}
			actionTimer += Time.deltaTime;
			yield return null;
		}
		playAnime = false;
	}

	private IEnumerator _GotoWorkFromBeforeGetOn ()
	{
		// With 60%, a heartbroken walk visits each path point in turn at walk speed. Otherwise
		// there is an 80% chance of an angry animation, then a run along the path.
		Vector3[] path = this.deptFerris.GetReturnPath ();

		this.character.SetFront ();
		if (UnityEngine.Random.Range (0, 100) < 60) {
			this.PlayAnimeAsync (CharaAnime.Heartbroken, 3);
			yield return null;
			animeManager.PlayLoop (CharaAnime.HeartbrokenWalk);
			foreach (var p in path) {
				this.SetLookDirection (p);
				this.MoveLinearAsync (p, this.character.WalkSpeed);
				yield return null;
			}
		} else {
			if (UnityEngine.Random.Range (0, 100) < 80) {
				this.PlayAnimeAsync (CharaAnime.Angry);
				yield return null;
			}
			this.GotoRunningLinerNoNormalize (path);
			yield return null;
		}

		this.QuitCurrentState ();
		yield return null;
	}

	//アニメーションも同時に呼び出す時に必要
	private Vector3 _GetGondolaPosition ()
	{
		// Returns zero until GetOn has assigned a gondola.
		if (this.gondola == null) {
			return Vector3.zero;
		}
		return this.DeptFerrisPosition + this.gondolaTransform.localPosition;
	}
}
