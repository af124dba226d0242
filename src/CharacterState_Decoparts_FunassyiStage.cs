/*
 * Makes the character an audience member at a stage decoration. It takes a visitor slot from the
 * stage, runs to that slot, and reacts while the performer is entering or performing. This
 * continues until an abort is requested, the performer aborts, or Quit is called. Action lets
 * other code queue a reaction with a game-time deadline, which the routine plays only if it is at
 * its slot before that time. On leaving, it may show disappointment if the performer aborted, then
 * _Exit picks the nearest point on a three-segment exit path and runs there. OnFinished hands the
 * visitor back to the stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// ふなっしーの演奏会
public class CharacterState_Decoparts_FunassyiStage : CharacterState_DecopartsBase
{
	//-------------------------
	/// メンバ

	FunassyiStage			stage;			///< デコパーツ
	FunassyiStage.RoutineParam	param;		///< ルーチンパラメタ

	FunassyiStage.Visitor			visitor;	///< 演奏者( 客)
	FunassyiStage.VisitorAction		action;		///< 反応
	/// <summary>
	/// Game-time deadline for the pending action, compared against GameController.GetNowTime.
	/// </summary>
	long					period;				///< ぴりおど

	/// <summary>
	/// Set by Quit and checked once per round of the main loop.
	/// </summary>
	bool					quit = false;

	//-------------------------
	/// メソッド

	//---------------------------------------------------

	public CharacterState_Decoparts_FunassyiStage(
		Character chara,
		CharacterAnimeManager anime,
		System.Object param,
		bool resume)
		: base(chara, anime, CharacterState.Decoparts_FunassyiStage)
	{
	}

	//---------------------------------------------------

	public override void OnFinished()
	{
		playing = false;

		if(this.stage !=null)
		{
			stage.ReleaseVisitor(this.visitor);
		}

		SetNormalizePosition();

		base.OnFinished();
	}

	public void Action(
		FunassyiStage.VisitorAction action_,
		long period_ = -1L)
	{
		// A value of -1 means no deadline was given, so a default half a second ahead is used.
		if (period_ == -1L)
		{
			period_ = GameController.GetAfterTime(0.5f);   // 刻を外さないように未来から
		}

		this.action = action_;
		this.period = period_;
	}

	//---------------------------------------------------

	private Vector3 _TransformPoint(Vector3 p)
	{
		return stage.TransformPoint(p);
	}

	//---------------------------------------------------

	public void Quit()
	{
		this.quit = true;
	}

	//---------------------------------------------------

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		//-------------------------
		// メンバ
		this.stage = (FunassyiStage)this.decoparts;
		this.param = (FunassyiStage.RoutineParam)param_;

		// When the stage assigns no visitor, the character plays Angry and asks to quit the
		// current state.
		this.visitor = this.stage.AssignVisitor(this.character, this);
		if (this.visitor == null)
		{
			// 配置できない場合
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			QuitCurrentState();
			yield return null;
		}

		// Countdown between performance reactions; it decreases only while the character is at its
		// slot with no pending action and no performer entering, and it is re-rolled after each
		// reaction.
		float actionInterval = Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
		playing = true;

		while (!(RequestingAbort() || stage.IsPerformerAbort() || quit))
		{
			var target = stage.GetVisitorPosition(this.visitor);
			// The target is re-read every round, so the character follows it if the slot position
			// changes. A squared distance under 0.001 means within about 0.032 units.
			if ((target - GetPosition()).sqrMagnitude < 0.001f)
			{
				// 目的地に到着

				if(action != FunassyiStage.VisitorAction.None)
				{
					// 反応待ち
					if (GameController.GetNowTime() < period)
					{
						// The reaction plays only before the deadline, but the action is cleared
						// either way, so a late action is dropped unplayed.
						RunAsyncAndBlockedResume(_Action());
						yield return null;
					}

					// 針の刻み過ぎ
					this.action = FunassyiStage.VisitorAction.None;
				}
				else if(stage.EntryPerformer)
				{
					// 奏者登壇中なので、客を盛り上げる。
					stage.PlayCheerSE();
					PlayAnimeAsync( CharaAnime.GladMute2, Random.Range(1, 4));
					yield return null;
					WaitAsync( Random.Range(0.1f, 0.4f), true);
					yield return null;
				}
				else
				{
					// 演奏中
					actionInterval -= Time.deltaTime;
					if (stage.NowPerformance && actionInterval < 0)
					{
						actionInterval = Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);

						PlayAnimeAsync(CharaAnime.GladMute2);
						yield return null;
						PlayLoop(CharaAnime.Wait);
					}
				}

				WaitAsync( Random.Range(0.1f, 0.4f));
				yield return null;
			}
			else
			{
				// 目的地は空いていたのでそこに向かう
				GotoRunningLinerNoNormalize(target, false);
				yield return null;
				// After running, the character faces the stage's look point and idles; the next
				// round re-checks arrival.
				SetLookDirection(stage.GetLookPoint());
				animeManager.PlayLoop(CharaAnime.Wait);

			}
		}

		// 奏者の演奏が抜けたら客は撤収する


		playing = false;

		// 奏者がすでにどっか逝ってる場合
		if (stage.IsPerformerAbort())
		{
			// random is 0..99: below 80 plays Heartbroken eight times, 80 to 89 plays Angry, and
			// 90 to 99 plays nothing.
			int random = UnityEngine.Random.Range(0, 100);

			if (random < 80)
			{
				// いっぱい喜んでた子は涙目
				PlayAnimeAsync(CharaAnime.Heartbroken, 8);
				yield return null;
			}
			else if (random < 90)
			{
				PlayAnimeAsync(CharaAnime.Angry);
				yield return null;
			}
		}

		// 撤収
		RunAsyncAndBlockedResume(_Exit());
		yield return null;
	}

	//------------------------------------------------------------------
	// 反応

	private IEnumerator _Action()
	{
		// Only Glad and AngryOrHeartBroken play an animation; any other value goes straight to the
		// Wait loop.
		switch (action) {
		case FunassyiStage.VisitorAction.Glad:
			PlayAnimeAsync( CharaAnime.GladMute2, Random.Range(2, 4));
			yield return null;
			break;
		case FunassyiStage.VisitorAction.AngryOrHeartBroken:
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			break;
		}

		PlayLoop(CharaAnime.Wait);

		yield break;
	}

	//------------------------------------------------------------------
	// 撤収

	private IEnumerator _Exit()
	{
		// 演出


		Vector3	decoBasePosition = decoparts.transform.localPosition;
		// The character's offset from the decoration is converted with stage.RevisionTurn, and the
		// chosen point goes back through the same call before being offset again.
		Vector2	charaPosition = stage.RevisionTurn(this.GetPosition() - decoBasePosition);

		// Each row describes one exit segment: x = dot(d[i], pos) + t[i] must lie within limit[i],
		// and then y = c[i,0]*x + c[i,1]. For pos (1, 0), row 0 gives x = 0.5 and point (0.5,
		// 0.25) at squared distance 0.3125. Row 1 is out of range. Row 2 gives (-5.5, 3.25) at
		// about 52.8, so row 0 wins.
		Vector2[]	d = new Vector2[]
		{
			new Vector2(0.5f, 1.0f),
			new Vector2(0.5f, -1.0f),
			new Vector2(0.5f, 1.0f),
		};

		float	[]t = new float []
		{
			0.0f,
			0.0f,
			-6.0f,
		};

		float	eps = 0.001f;
		float	[,]limit = new float[,]
		{
			{ 0.0f-eps,  2.5f+eps},
			{-6.0f-eps,  0.0f+eps},
			{-6.0f-eps, -4.5f+eps},
		};

		float	[,]c = new float[,]
		{
			{0.5f, 0.0f},
			{-0.5f, 0.0f},
			{0.5f, 6.0f},
		};

		// If no row is in range, the exit point stays at zero, the decoration's own position. On
		// equal distances a later row replaces an earlier one.
		Vector2	nearExitPoint = Vector3.zero;
		float distance = float.MaxValue;
		for (int i = 0; i < d.Length; ++i)
		{
			float	x = Vector2.Dot(d[i], charaPosition) + t[i];
			if (x < limit[i, 0] || limit[i, 1] < x)
			{
				continue;
			}

			float y = c[i, 0] * x + c[i, 1];
			Vector2 p = new Vector2(x, y);

			float newDistance = (p - charaPosition).sqrMagnitude;
			if (newDistance > distance)
			{
				continue;
			}
			nearExitPoint = p;
			distance = newDistance;
		}

		Vector3	exitPoint = stage.RevisionTurn(nearExitPoint);
		exitPoint += decoBasePosition;
		exitPoint.z = exitPoint.y - 0.2f;

		GotoRunningOrWalkNoNormalizeIfAbort(exitPoint);
		yield return null;
	}
}
