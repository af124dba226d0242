/*
 * Drives a character through a TropicalSpa decopart's scripted action list. DecopartsRoutine reads
 * a TropicalSpa.RoutineParam, walks action.actionParams in order and dispatches each entry by
 * ACTION_TYPE to a movement or animation coroutine, handing most of them to
 * RunAsyncAndBlockedResume with a yield after each. The steps share state through fields: spa and
 * ripple are cached at routine start, routineParam is kept for OnFinished, and _dive records a
 * dive so a later EXIT climbs out of the bed instead of walking. Positions in each ActionParam are
 * offsets from the spa's CachedTrans.localPosition, and IsTurned mirrors left/right facing and
 * ripple offsets.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_TropicalSpa : CharacterState_DecopartsBase
{
		public CharacterState_Decoparts_TropicalSpa (Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_TropicalSpa)
		{
		}

		/// <summary>
		/// Calls TropicalSpa.Finish only once DecopartsRoutine has stored routineParam. If the
		/// state finishes before the routine starts, routineParam is still null and Finish is
		/// skipped.
		/// </summary>
		public override void OnFinished ()
		{
				base.OnFinished ();
				if (decoparts != null && routineParam != null) {
						((TropicalSpa)decoparts).Finish (routineParam.useMask);
				}
		}

		/// <summary>
		/// Runs the base moving routine, then clears playing.
		/// </summary>
		protected override IEnumerator OnDecopartsMoving ()
		{
				RunAsyncAndBlockedResume (base.OnDecopartsMoving ());
				playing = false;
				yield return null;
		}

		/// <summary>
		/// Ripple prefab copied from routineParam. When it is null, _Spray and _FootBath spawn no
		/// ripples and play no ripple sound.
		/// </summary>
		private GameObject ripple;

		/// <summary>
		/// Kept from the start of the routine so OnFinished can pass its useMask to Finish.
		/// </summary>
		private TropicalSpa.RoutineParam routineParam;

		protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
		{
				this.routineParam = ((TropicalSpa.RoutineParam)param_);
				this.spa = ((TropicalSpa)this.decoparts);
				TropicalSpa.Action action = this.routineParam.action;
				this.ripple = this.routineParam.ripple;
				this.playing = true;
				int i = 0;
				// ACTION_TYPE values are distinct, so each entry runs at most one branch. An entry
				// of any other type is skipped with no yield.
				while (i < action.actionParams.Length) {
						TropicalSpa.ACTION_TYPE actionType = action.actionParams [i].actionType;
						TropicalSpa.ActionParam param = action.actionParams [i];
						if (actionType == TropicalSpa.ACTION_TYPE.MOVE) {
								// MOVE runs straight to the spa-relative point. Every other type
								// delegates to one of the coroutines below.
								Vector3 nextPoint = param.nextPoint + this.spa.CachedTrans.localPosition;
								GotoRunningLinerNoNormalize (new Vector3[]{nextPoint});
								yield return null;
						}
						if (actionType == TropicalSpa.ACTION_TYPE.DIVE_INTO_THE_BED) {
								RunAsyncAndBlockedResume (this._DiveInToTheBed (param));
								yield return null;
						}
						if (actionType == TropicalSpa.ACTION_TYPE.LEG_SWING) {
								RunAsyncAndBlockedResume (this._Spray (param, action.rippleOffset));
								yield return null;
						}
						if (actionType == TropicalSpa.ACTION_TYPE.FOOT_BATH) {
								RunAsyncAndBlockedResume (this._FootBath (param, action.rippleOffset));
								yield return null;
						}
						if (actionType == TropicalSpa.ACTION_TYPE.NORMAL_SIT) {
								RunAsyncAndBlockedResume (this._RouteSit (param));
								yield return null;
						}
						if (actionType == TropicalSpa.ACTION_TYPE.NORMAL_SLEEP) {
								RunAsyncAndBlockedResume (this._RouteSleep (param));
								yield return null;
						}
						if (actionType == TropicalSpa.ACTION_TYPE.EXIT) {
								RunAsyncAndBlockedResume (this._Exit (param));
								yield return null;
						}
						i++;
				}
				yield return null;
				yield break;
		}

		/// <summary>
		/// Set only by the dive branch of _DiveInToTheBed and cleared by _Exit. A DIVE_INTO_THE_BED
		/// entry must therefore come before EXIT in the action list for the bed exit to be chosen.
		/// </summary>
		private bool _dive = false;

		private IEnumerator _DiveInToTheBed (TropicalSpa.ActionParam param)
		{
				// Hides the shadow for the whole stay; _Exit calls RestoreShadow.
				HideShadow ();
				Vector3 nextPoint = param.nextPoint + this.spa.CachedTrans.localPosition;
				this.animeManager.Play (CharaAnime.Wait, null, false);
				WaitForSecond (0.5f);
				yield return null;
				// sitPoint lies 0.5 below the target: nextPoint.y = 1 gives sitPoint.y = 0.5, and
				// the dive branch later rests at sitPoint.y + 0.7 = 1.2.
				Vector3 sitPoint = nextPoint;
				sitPoint.y -= 0.5f;
				// percent is a float from 0 to 100. Below 10 (about 10%) the character turns to
				// the front and sits; from 10 to 30 (about 20%) it sits with its current facing;
				// otherwise (about 70%) it dives.
				float percent = UnityEngine.Random.Range (0f, 100f);
				SetLookDirection (nextPoint);
				if (percent < 10f) {
						character.SetFront ();
						PlayAnimeAndMoveAsync (CharaAnime.Sitdown2, sitPoint, 1f);
						yield return null;
						PlayLoop (CharaAnime.Sit2);
						WaitForSecond (2f);
						yield return null;
				} else if (percent < 30f) {
						PlayAnimeAndMoveAsync (CharaAnime.Sitdown2, sitPoint, 1f);
						yield return null;
						PlayLoop (CharaAnime.Sit2);
						WaitForSecond (2f);
						yield return null;
				} else {
						SetLookDirection (nextPoint);
						PlayAnimeAndMoveAsync (CharaAnime.Dive, nextPoint, 1f);
						yield return null;
						Vector3 p = sitPoint;
						p.y = p.y + 0.7f;
						SetPosition (p);
						WaitForSecond (UnityEngine.Random.Range (10f, 20f));
						this._dive = true;
						yield return null;
						yield break;
				}
				// Integer Random.Range excludes its upper bound, so the character sleeps 1 to 4
				// times. Each cycle moves up to nextPoint to sleep and back down to sitPoint
				// afterwards.
				for (int sleepCount = UnityEngine.Random.Range (1, 5); sleepCount > 0; sleepCount--) {
						WaitForSecond (0.3f);
						yield return null;
						SetPosition (nextPoint);
						character.SetFront ();
						// Sleeps facing left on an unturned spa and right on a turned one.
						if (!this.spa.IsTurned ()) {
								character.SetLeft ();
						} else {
								character.SetRight ();
						}
						PlayAnimeAsync (CharaAnime.SleepBegin, false);
						yield return null;
						// Integer results 51 to 99 (49 of 100 outcomes) pick Sleeping; 0 to 50
						// pick SleepingOpenEye.
						if (UnityEngine.Random.Range (0, 100) > 50) {
								PlayLoop (CharaAnime.Sleeping);
								yield return null;
						} else {
								PlayLoop (CharaAnime.SleepingOpenEye);
								yield return null;
						}
						WaitForSecond (UnityEngine.Random.Range (5f, 15f));
						yield return null;
						PlayAnimeAsync (CharaAnime.SleepEnd, false);
						yield return null;
						character.SetFront ();
						PlayLoop (CharaAnime.Sit2);
						WaitForSecond (UnityEngine.Random.Range (3f, 10f));
						SetPosition (sitPoint);
				}
				yield break;
		}

		/// <summary>
		/// Runs to the seat point, shifted in z by nextPointOffset.z, and sits. It then plays
		/// param.nextAnime 3 to 5 times (Random.Range(3, 6)), spawning ripples during each swing
		/// and resting in Sit2 for 2 seconds between swings. nextPointOffset.y is the height given
		/// to SetCharacterPosition: lowered for sitting, raised for swinging. The calls alternate,
		/// so each raise undoes the lowering before it.
		/// </summary>
		private IEnumerator _Spray (TropicalSpa.ActionParam param, Vector3 rippleOffset)
		{
				Vector3 nextPoint = this.spa.CachedTrans.localPosition + param.nextPoint;
				Vector3 p = nextPoint;
				p.z = p.z + param.nextPointOffset.z;
				nextPoint = p;
				GotoRunningLinerNoNormalize (nextPoint, false, 1f, false);
				yield return null;
				float offset = param.nextPointOffset.y;
				// SetCharacterDirection is re-applied on every frame of each wait: true for the
				// sitting facing outside swings, false during them.
				SetCharacterDirection (true);
				SetPosition (nextPoint);
				SetCharacterPosition (true, offset);
				this.animeManager.Play (CharaAnime.Sitdown2, null, false);
				SetCharacterDirection (true);
				float timer = this.animeManager.GetAnimeLength (CharaAnime.Sitdown2);
				float t = 0f;
				while (t < timer) {
						t += Time.deltaTime;
						SetCharacterDirection (true);
						yield return null;
				}
				SetCharacterDirection (true);
				PlayLoop (CharaAnime.Sit2);
				timer = 1f;
				t = 0f;
				while (t < timer) {
						SetCharacterDirection (true);
						t += Time.deltaTime;
						yield return null;
				}
				int repeat = UnityEngine.Random.Range (3, 6);
				int i = 0;
				while (i < repeat) {
						SetCharacterDirection (false);
						SetCharacterPosition (false, offset);
						this.animeManager.Play (param.nextAnime, null, false);
						timer = this.animeManager.GetAnimeLength (param.nextAnime);
						t = 0f;
						// nextRippleTime starts at 0, so the first frame spawns a ripple. Later
						// ones follow every 0.3 seconds of animation, at most one per frame: a
						// 1-second swing spawns after t passes 0, 0.3, 0.6 and 0.9, four in all.
						float nextRippleTime = 0f;
						while (t < timer) {
								SetCharacterDirection (false);
								t += Time.deltaTime;
								if (this.ripple != null && t > nextRippleTime) {
										Vector3 charaPosition = GetPosition ();
										// The ripple follows the character's current position. On
										// a turned spa the offset's x is negated so the splash
										// mirrors too, and the copy is parented to the spa.
										Vector3 turnedOffset = rippleOffset;
										if (this.spa.IsTurned ()) {
												turnedOffset.x = turnedOffset.x * -1f;
										}
										Vector3 effectPosition = charaPosition + turnedOffset;
										GameObject rip = UnityEngine.Object.Instantiate (this.ripple);
										rip.transform.position = effectPosition;
										rip.transform.rotation = Quaternion.identity;
										rip.SetParent (this.spa.CachedTrans);
										rip.SetActive (true);
										EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.Ripple);
										nextRippleTime += 0.3f;
								}
								yield return null;
						}
						SetCharacterDirection (true);
						SetCharacterPosition (true, offset);
						PlayLoop (CharaAnime.Sit2);
						t = 0f;
						timer = 2f;
						while (t < timer) {
								SetCharacterDirection (true);
								t += Time.deltaTime;
								yield return null;
						}
						yield return null;
						i++;
				}
				yield break;
		}

		/// <summary>
		/// Same approach, sit and repeat structure as _Spray, with two differences. Facing comes
		/// from _QuickDirection and the param's front/back flags. Ripples are created by the spa at
		/// the fixed seat point plus RevisionTurn of the offset, not at the character's position.
		/// </summary>
		private IEnumerator _FootBath (TropicalSpa.ActionParam param, Vector3 rippleOffset)
		{
				Vector3 nextPoint = this.spa.CachedTrans.localPosition + param.nextPoint;
				Vector3 p = nextPoint;
				p.z = p.z + param.nextPointOffset.z;
				nextPoint = p;
				GotoRunningLinerNoNormalize (nextPoint, false, 1f, false);
				yield return null;
				float offset = param.nextPointOffset.y;
				SetPosition (nextPoint);
				SetCharacterPosition (true, offset);
				// false selects the sitting facing. The loop switches to the kick facing with true
				// and back again after each swing.
				this._QuickDirection (param, false);
				this.animeManager.Play (CharaAnime.Sitdown2, null, false);
				float timer = this.animeManager.GetAnimeLength (CharaAnime.Sitdown2);
				float t = 0f;
				while (t < timer) {
						t += Time.deltaTime;
						yield return null;
				}
				PlayLoop (CharaAnime.Sit2);
				timer = 1f;
				t = 0f;
				while (t < timer) {
						t += Time.deltaTime;
						yield return null;
				}
				int repeat = UnityEngine.Random.Range (3, 6);
				int i = 0;
				while (i < repeat) {
						SetCharacterPosition (false, offset);
						this._QuickDirection (param, true);
						this.animeManager.Play (param.nextAnime, null, false);
						timer = this.animeManager.GetAnimeLength (param.nextAnime);
						t = 0f;
						float nextRippleTime = 0f;
						while (t < timer) {
								t += Time.deltaTime;
								if (this.ripple != null && t > nextRippleTime) {
										Vector3 pos = nextPoint + this.spa.RevisionTurn (rippleOffset);
										this.spa.CreateRipple (pos);
										EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.Ripple);
										nextRippleTime += 0.3f;
								}
								yield return null;
						}
						SetCharacterPosition (true, offset);
						this._QuickDirection (param, false);
						PlayLoop (CharaAnime.Sit2);
						t = 0f;
						timer = 2f;
						while (t < timer) {
								t += Time.deltaTime;
								yield return null;
						}
						yield return null;
						i++;
				}
				yield break;
		}

		/// <summary>
		/// Slides toward the seat for 0.4 seconds while Sitdown2 plays, holds Sit2 for
		/// spa.GetPlayTime(), then plays Situp2 for 0.4 seconds. Each frame lerps from the current
		/// position rather than a fixed start, so the move eases in. Vector3.Lerp clamps t / time
		/// at 1, and the final SetPosition lands exactly on nextPoint.
		/// </summary>
		private IEnumerator _RouteSit (TropicalSpa.ActionParam param)
		{
				Vector3 nextPoint = this.spa.CachedTrans.localPosition + param.nextPoint;
				// Faces FrontRight on an unturned spa and FrontLeft on a turned one; _RouteSleep
				// uses the opposite pair.
				this.character.Direction = ((!this.spa.IsTurned ()) ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft);
				this.animeManager.Play (CharaAnime.Sitdown2, null, false);
				float t = 0f;
				float time = 0.4f;
				while (t < time) {
						t += Time.deltaTime;
						SetPosition (Vector3.Lerp (GetPosition (), nextPoint, t / time));
						yield return null;
				}
				this.animeManager.PlayLoop (CharaAnime.Sit2, false);
				SetPosition (nextPoint);
				WaitForSecondWithRequestingAbort (this.spa.GetPlayTime ());
				yield return null;
				this.animeManager.Play (CharaAnime.Situp2, null, false);
				t = 0f;
				float timer = 0.4f;
				while (t < timer) {
						t += Time.deltaTime;
						yield return null;
				}
				yield return null;
				yield break;
		}

		/// <summary>
		/// Same timing and easing as _RouteSit, using the sleep animations instead of the sitting
		/// ones.
		/// </summary>
		private IEnumerator _RouteSleep (TropicalSpa.ActionParam param)
		{
				Vector3 nextPoint = this.spa.CachedTrans.localPosition + param.nextPoint;
				this.character.Direction = ((!this.spa.IsTurned ()) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.FrontRight);
				this.animeManager.Play (CharaAnime.SleepBegin, null, false);
				float t = 0f;
				float time = 0.4f;
				while (t < time) {
						t += Time.deltaTime;
						SetPosition (Vector3.Lerp (GetPosition (), nextPoint, t / time));
						yield return null;
				}
				SetPosition (nextPoint);
				this.animeManager.PlayLoop (CharaAnime.Sleeping, false);
				WaitForSecondWithRequestingAbort (this.spa.GetPlayTime ());
				yield return null;
				this.animeManager.Play (CharaAnime.SleepEnd, null, false);
				t = 0f;
				float timer = 0.4f;
				while (t < timer) {
						t += Time.deltaTime;
						yield return null;
				}
				yield return null;
				yield break;
		}

		/// <summary>
		/// With pKickAnime false, UseDirectionFront gives Right (Left when turned) and
		/// UseDirectionBack gives FrontLeft (FrontRight when turned); with pKickAnime true the two
		/// results swap. If both flags are set, the back result wins because it is assigned last.
		/// With neither flag set, the facing is unchanged.
		/// </summary>
		private void _QuickDirection (TropicalSpa.ActionParam param, bool pKickAnime)
		{
				if (pKickAnime) {
						if (param.UseDirectionFront) {
								this.character.Direction = ((!this.spa.IsTurned ()) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.FrontRight);
						}
						if (param.UseDirectionBack) {
								this.character.Direction = ((!this.spa.IsTurned ()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
						}
				} else {
						if (param.UseDirectionFront) {
								this.character.Direction = ((!this.spa.IsTurned ()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
						}
						if (param.UseDirectionBack) {
								this.character.Direction = ((!this.spa.IsTurned ()) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.FrontRight);
						}
				}
		}

		/// <summary>
		/// After a dive the character tumbles and jumps out, clearing _dive. After an entry whose
		/// nextAnime is LegSwing it slides up over 0.3 seconds. Otherwise it walks. RestoreShadow
		/// runs in every case.
		/// </summary>
		private IEnumerator _Exit (TropicalSpa.ActionParam param)
		{
				Vector3 nextPoint = param.nextPoint + this.spa.CachedTrans.localPosition;
				if (this._dive) {
						RunAsyncAndBlockedResume (this._ExitFromBed (nextPoint));
						this._dive = false;
				} else if (param.nextAnime == CharaAnime.LegSwing) {
						RunAsyncAndBlockedResume (this._SitUpToPos (nextPoint));
				} else {
						GotoWalkLinerNoNormalize (nextPoint, null, 1f);
				}
				RestoreShadow ();
				yield return null;
		}

		/// <summary>
		/// Plays Tumble2, then faces the exit point and jumps to it with the default jump speed and
		/// height.
		/// </summary>
		private IEnumerator _ExitFromBed (Vector3 fromPosition)
		{
				PlayAnimeAsync (CharaAnime.Tumble2, false);
				yield return null;
				SetLookDirection (fromPosition);
				PlayJumpMotionAsync (fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
				yield break;
		}

		/// <summary>
		/// Unlike _RouteSit, lerps from the fixed start p, giving a linear 0.3-second slide, then
		/// lands exactly on point.
		/// </summary>
		private IEnumerator _SitUpToPos (Vector3 point)
		{
				this.animeManager.Play (CharaAnime.Situp, null, false);
				float total = 0f;
				float limit = 0.3f;
				Vector3 p = GetPosition ();
				while (total < limit) {
						total += Time.deltaTime;
						SetPosition (Vector3.Lerp (p, point, total / limit));
						yield return null;
				}
				SetPosition (point);
				yield return null;
		}

		/// <summary>
		/// Subtracts the decopart's local position, turning a local point back into a
		/// decopart-relative offset: localPosition (2, 0, 0) and p (3, 1, 0) give (1, 1, 0). p is a
		/// Vector3 copy, so the caller's value is unchanged.
		/// </summary>
		public Vector3 ClearTransformPoint (Vector3 p)
		{
				return p -= this.decoparts.transform.localPosition;
		}

		private TropicalSpa spa;

		/// <summary>
		/// On an unturned decopart, true gives Left and false gives Right; a turned decopart
		/// mirrors both.
		/// </summary>
		private void SetCharacterDirection (bool defaultLeft = true)
		{
				if (!this.decoparts.IsTurned ()) {
						this.character.Direction = ((!defaultLeft) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
				} else {
						this.character.Direction = ((!defaultLeft) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
				}
		}

		/// <summary>
		/// Reads the current position and writes the character transform's localPosition, with y
		/// lowered by offset when sitting and raised by offset otherwise. The shift is relative, so
		/// calls must alternate for the height to come back.
		/// </summary>
		private void SetCharacterPosition (bool sit, float offset)
		{
				Vector3 p = GetPosition ();
				if (sit) {
						p.y -= offset;
				} else {
						p.y += offset;
				}
				this.character.transform.localPosition = p;
		}
}
