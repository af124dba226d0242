/*
 * Plays a pumpkin-box sequence with a decoration: the lid opens and the character jumps in. A roll
 * against jumpRate then picks one of two branches. In one, the character sleeps inside, sometimes
 * with the lid closed and the parent box animating. In the other, it crouches, the lid closes, and
 * it pops out along with the lid's jump clip. Both branches end with a three-part jump along a
 * curve to the exit point and a walk. The lid clips are addressed by the lid Animation's own name
 * plus "_open", "_close" or "_jump". defaultPosition is the starting spot that OnFinished walks
 * back to.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiPear : CharacterState_DecopartsBase
{
	//-----------------
	// メンバ変数

	Vector3 defaultPosition = Vector3.zero;

	//-----------------
	// メンバ関数

	public CharacterState_Decoparts_FunassyiPear(
		Character chara,
		CharacterAnimeManager anime,
		System.Object param,
		bool resume)
		: base(chara, anime, CharacterState.Decoparts_FunassyiPear)
	{
	}

	/// <summary>
	/// Walks back to the start point and re-enables the shadow that the pop-out branch hides, then
	/// runs the base cleanup.
	/// </summary>
	public override void OnFinished()
	{
		this.GotoWalkLiner(this.defaultPosition);
		animeManager.SetActiveShadow(true);

		base.OnFinished();
	}

	/// <summary>
	/// Runs the base moving routine, clears playing and finishes the pear so it is left in its end
	/// state.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		this.playing = false;

		if(this.decoparts != null)
		{
			var Pear = ((FunassyiPear)(this.decoparts));
			Pear.Finish();
		}

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		FunassyiPear.RoutineParam routineParam = (FunassyiPear.RoutineParam)param_;
		FunassyiPear pear = (FunassyiPear)this.decoparts;

		this.defaultPosition = this.GetPosition();

		Vector3 jumpPosition	= decoparts.transform.localPosition + routineParam.jumpPoint;
		Vector3 sleepPosition	= decoparts.transform.localPosition + routineParam.sleepPoint;
		Vector3 exitPosition	= decoparts.transform.localPosition + routineParam.exitPoint;

		Animation pumpkinBox_LidAnimation	= routineParam.pumpkinBox_LidAnimation;
		Animation parentAnimation			= routineParam.parentAnimation;
		float	sleepMinTime	= routineParam.sleepingMinTime;
		float	sleepMaxTime	= routineParam.sleepingMaxTime;
		float	closeMinTime	= routineParam.closeMinTime;
		float	closeMaxTime	= routineParam.closeMaxTime;
		int		sleepCloseLibRate	= routineParam.sleepLibCloseRate;
		int		jumpRate		= routineParam.jumpRate;

		playing = true;

		//---------------------------
		UpdateCharacterDivision(true);
		// Each lid clip name is built by appending a suffix to the lid Animation's own name.
		pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");
		yield return null;

		// ジャンプする
		SetDirection(true);
		character.SetBack();
		PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;


		// j_rate is 0..99, and the sleeping branch runs when it exceeds jumpRate. For example,
		// jumpRate 30 sends 31 to 99 (69%) to sleeping and 0 to 30 (31%) to the pop-out branch; a
		// jumpRate of 99 or more never sleeps.
		int j_rate = Random.Range(0, 100);
		if (j_rate > jumpRate)
		{
			//-----------------------------


			// 寝床に移動
			SetPosition(sleepPosition);

			// キャラクター分けを正面にする
			SetDirection(false);
			character.SetFront();

			animeManager.Play(CharaAnime.SleepBegin);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}


			// 寝床
			float	sleep_time = Random.Range(closeMinTime, closeMaxTime);
			float	sleep_deltatime = 0f;
			animeManager.PlayLoop(CharaAnime.Sleeping);

			// ときどき蓋を閉じて寝床状態に
			int s_rate = Random.Range(0, 100);
			// With sleepCloseLibRate 20, the lid-closed phase happens for 20 of the 100 possible
			// values.
			if(s_rate < sleepCloseLibRate)
			{
				pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");
				parentAnimation.Play("HalloweenPumpkinBoxAnimation");

				{
					// This duration comes from the sleepingMin/MaxTime range, while sleep_time
					// above uses the closeMin/MaxTime range.
					float close_time = Random.Range(sleepMinTime, sleepMaxTime);
					float close_deltatime = 0f;
					while (close_deltatime < close_time)
					{
						close_deltatime += Time.deltaTime;
						yield return null;
					}
				}

				parentAnimation.Stop();
				pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");


				// This is an if, not a loop, so it waits a single frame when the reopening lid is
				// still playing.
				if(pumpkinBox_LidAnimation.isPlaying)
				{
					yield return null;
				}
			}

			// The sleep timer starts only after the optional lid-closed phase, so that phase adds
			// to the total time spent asleep.
			while (sleep_deltatime < sleep_time)
			{
				sleep_deltatime += Time.deltaTime;

				yield return null;
			}

			// 寝床が終わるときにぬるぬる
			animeManager.Play(CharaAnime.SleepEnd);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
		}
		else
		{
			//-----------------------------


			// しゃがんで
			animeManager.PlayLoop(CharaAnime.Crouch);


			// 蓋を閉める
			pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");
			while (pumpkinBox_LidAnimation.IsPlaying(pumpkinBox_LidAnimation.name + "_close"))
			{
				yield return null;
			}


			// モゾモゾして
			float mozomozotime = Random.Range(3f, 6f);
			float mozomozodeltatime = 0f;
			while (mozomozodeltatime < mozomozotime)
			{
				mozomozodeltatime += Time.deltaTime;
				yield return null;
			}


			// 飛び出す
			animeManager.SetActiveShadow(false);


			pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_jump");

			// キャラクター分けを正面にする
			SetDirection(false);
			character.SetFront();

			pear.PlaySE();
			animeManager.Play(CharaAnime.FunassyiJumpDrarivanSequence);
			// The character's local y before the pop-out, used as the lower clamp bound below.
			float nyankodefaultpos = character.transform.localPosition.y;
			float time_j = 0f;

			while (pumpkinBox_LidAnimation.IsPlaying(pumpkinBox_LidAnimation.name + "_jump"))
			{
				time_j += Time.deltaTime;

				float y = 0f;
				// y tracks the lid's world y minus 3.5, clamped between the recorded start y and
				// the lid's y. For example, with a start y of 0, a lid at 5 gives 1.5 and a lid at
				// 2 gives 0. Once y is back at the start value and more than one second has
				// passed, the character is snapped to the jump point and crouches.
				y = (pumpkinBox_LidAnimation.transform.position.y - 3.5f);
				y = Mathf.Clamp(y, nyankodefaultpos, pumpkinBox_LidAnimation.transform.position.y);

				Vector3 pos = new Vector3(character.transform.localPosition.x, y, character.transform.localPosition.z);

				SetPosition(pos);

				// ニャンコ位置戻していいよ
				if (y == nyankodefaultpos && time_j > 1)
				{
					// 寝床に移動
					SetPosition(jumpPosition);
					animeManager.PlayLoop(CharaAnime.Crouch);
				}

				yield return null;
			}


			// ジャックオランタンの目が光る感じのアレ
			float yointime = Random.Range(2f, 4f);
			float yoindeltatime = 0f;
			while (yoindeltatime < yointime)
			{
				yoindeltatime += Time.deltaTime;
				yield return null;
			}


			// 寝床に移動
			SetPosition(jumpPosition);
			animeManager.PlayLoop(CharaAnime.Crouch);


			// 蓋を開ける
			pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");
			while (pumpkinBox_LidAnimation.isPlaying)
			{
				yield return null;
			}


			yield return null;
			//-----------------------------
		}

		yield return null;


		// ジャンプして
		Bezier2	bezier_a = new Bezier2(
			jumpPosition,
			(jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 2.0f,
			exitPosition);

		
		// キャラクター分けを正面にする
		SetDirection(false);
		character.SetFront();

		// Jump1 plays in place. Jump2 then moves the character along a three-point curve from the
		// jump point to the exit point, with the middle point at their midpoint raised by twice
		// Character.JumpVector.
		for(animeManager.Play(CharaAnime.Jump1); animeManager.IsPlaying(); ){ yield return null; }

		// キャラクター分けを正面にする
		SetDirection(false);
		character.SetFront();

		animeManager.Play(CharaAnime.Jump2);
		float time_a = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t_a = 0.0f;
		while(animeManager.IsPlaying())
		{
			// t is elapsed time over the Jump2 clip length, clamped to 1; with a 0.8-second clip,
			// 0.4 seconds gives t = 0.5. If the clip plays longer, the character holds at the exit
			// point, and it is snapped there after the loop.
			float t = Mathf.Clamp01(t_a / time_a);
			SetPosition(bezier_a.GetPointAtTime(t));
			t_a += Time.deltaTime;
			yield return null;
		}
		SetPosition(exitPosition);


		// キャラクター分けを正面にする
		SetDirection(false);
		character.SetFront();

		for(animeManager.Play(CharaAnime.Jump3); animeManager.IsPlaying(); ){ yield return null; }

		yield return null;

		// The lid closes and the pear is finished before the walk, so the decoration is reset
		// while the character is still walking away.
		pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");

		playing = false;

		if(this.decoparts != null)
		{
			var funassyiPear = ((FunassyiPear)(this.decoparts));
			funassyiPear.Finish();
		}

		// 燈子の前にトコトコ
		GotoWalkLinerNoNormalize(exitPosition);

		yield return null;
	}

	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			// 後ろ(左右)
			character.SetBack();
			if (this.objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
		else
		{
			// 前(左右)
			character.SetFront();
			if (this.objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
	}
}
