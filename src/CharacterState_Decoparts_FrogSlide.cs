/*
 * Moves a character through a slide decoration as a series of route segments. DecopartsRoutine
 * casts the parameters, runs the opening routes, then loops: it waits for the slide's semaphore,
 * picks one of three route arrays by weighted lottery and runs it through _GoRoutes. _GoRoutes
 * reports back only through the exit, goReversePath and reverseSuccess fields, which the loop
 * reads after each run to choose between another round, a reverse path, leaving the loop or
 * sending the character out of the hole. The semaphore is released at the end of each repeated
 * round and again after the loop, and OnFinished and OnDecopartsMoving give the slide's index and
 * semaphore back when the state ends or the decoration moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_FrogSlide : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set in DecopartsRoutine; its index shifts every route target in _GoRoutes and is handed back
	/// to the slide in OnFinished, and its offsetZ fixes the depth during jumps.
	/// </summary>
	private FrogSlide.RoutineParam routineParam = null;
	private FrogSlide slide = null;
	/// <summary>
	/// Never reset, so it carries over between _GoRoutes calls: the sit-down, tumble-start and
	/// get-up transitions compare against the last completed segment, even when that segment came
	/// from an earlier route array.
	/// </summary>
	private FrogSlide.MoveType beforeMoveType;
	/// <summary>
	/// These three flags are written by _GoRoutes and read by DecopartsRoutine after each route
	/// run; DecopartsRoutine clears goReversePath and reverseSuccess once it has acted on them.
	/// </summary>
	public bool exit = false;
	public bool goReversePath = false;
	public bool reverseSuccess = false;

	public CharacterState_Decoparts_FrogSlide(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FrogSlide)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		SetRotate(0);
		// The index is released only if DecopartsRoutine got far enough to store routineParam, but
		// the slide is finished whenever decoparts is set.
		if(decoparts != null){
			if(routineParam != null){
				((FrogSlide)decoparts).SetNotUsingIndex(routineParam.index);
			}
			((FrogSlide)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Moving the decoration interrupts any run, so the semaphore and all using indexes are
		// cleared before the shadow and rotation are put back and the base handling runs.
		if(decoparts != null){
			((FrogSlide)decoparts).TrySetSemaphore (false);
			((FrogSlide)decoparts).SetResetIsUsingIndex();
		}
		RestoreShadow();
		SetRotate(0);
		animeManager.SetActiveShadow(true);
		return base.OnDecopartsMoving();
	}


	/// <summary>
	/// Walks the given routes in order, choosing a motion per segment from its move type and the
	/// previous segment's type, then rolls the segment's reverse and end chances; reverse skips the
	/// final shadow restore, while end and normal completion reach it.
	/// </summary>
	private IEnumerator _GoRoutes(FrogSlide.Route[] routes, bool reverse = false)
	{
		//スライド時の移動アニメーションを走る、転がる、スライディングの中から選別
		FrogSlide.MoveType slideConvertTo = FrogSlide.MoveType.Slide;
		// The int overload excludes 6, so this yields 0 to 5: Slide on 3 of 6 (50%), Tumble on 2
		// of 6, Running on 1 of 6, chosen once per call for every Slide segment.
		switch(Random.Range(0,6)){
		case 0:
		case 1:
		case 2:
			slideConvertTo = FrogSlide.MoveType.Slide;
			break;
		case 3:
		case 4:
			slideConvertTo = FrogSlide.MoveType.Tumble;
			break;
		case 5:
			slideConvertTo = FrogSlide.MoveType.Running;
			break;
		}

		for(int i = 0; i < routes.Length; ++i){
			FrogSlide.Route route = routes[i];
			Vector3 fromPosition = GetPosition();
			// Each user index gets a parallel track, e.g. index 2 targets route.p + 2 × baseOffset
			// + baseOffset2.
			Vector3 toPosition = route.p + slide.baseOffset * routineParam.index + slide.baseOffset2;

			float charaRotate = decoparts.IsTurned() ? -route.charaRotate : route.charaRotate;
			float moveSpeed = character.WalkSpeed;
			CharaAnime animeType = CharaAnime.Walk;

			Character.DIRECTION beforeDirection = character.Direction;
			// Relational operators bind tighter than ^, so this is (from.x > to.x) XOR
			// route.reverseLR: the side follows the travel direction unless the route flips it.
			character.SetLeftOrRight(fromPosition.x > toPosition.x ^ route.reverseLR);
			character.SetFrontOrBack(route.front);
			Character.DIRECTION currentDirection = character.Direction;

			FrogSlide.MoveType moveType = route.moveType == FrogSlide.MoveType.Slide ? slideConvertTo : route.moveType;
			switch(moveType){
			case FrogSlide.MoveType.Running:
				moveSpeed = character.RunningSpeed * route.runningSpeed;
				animeType = CharaAnime.Run;
				// Running reuses the Walk branch below, with the run speed scaled by
				// route.runningSpeed and the Run animation.
				goto case FrogSlide.MoveType.Walk;
			case FrogSlide.MoveType.Jump:
				PlayJumpMotionAsync(toPosition, slide.jumpSpeed);
				yield return null;
				break;
			case FrogSlide.MoveType.LawJump:
				PlayLawJumpMotionAsync(toPosition, 0.0f, slide.jumpSpeed);
				yield return null;
				break;
			case FrogSlide.MoveType.Tumble:
				// The tumble start is played only when entering a tumble; consecutive tumble
				// segments just keep sliding on frame 2 of Tumble1. On reverse runs the start
				// offset is zero.
				if(beforeMoveType != FrogSlide.MoveType.Tumble){
					Vector3 offset = reverse ? Vector3.zero : slide.RevisionTurn(slide.tumbleOffset);
					PlayAnimeAndTransformAsync(CharaAnime.Tumble1, fromPosition + offset, charaRotate, slide.tumbleTime);
					yield return null;
					animeManager.SetFrame(CharaAnime.Tumble1, 2);
				}

				MoveRotateLinearAsync(toPosition, charaRotate, route.slideSpeed);
				yield return null;
				break;
			case FrogSlide.MoveType.Slide:
				// The sit-down plays with the facing from before this segment, then switches to
				// the new one; the shadow stays hidden until a Walk or WaitMove segment gets up.
				if(beforeMoveType != FrogSlide.MoveType.Slide){
					character.Direction = beforeDirection;
					animeManager.SetActiveShadow(false);
					PlayAnimeAndTransformAsync(CharaAnime.Sitdown, fromPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, slide.sitdownTime);
					yield return null;
					character.Direction = currentDirection;
				}

				// Duration is the 2D distance over slideSpeed, ignoring z: a 3-unit move at
				// slideSpeed 1.5 takes 2 seconds.
				PlayAnimeAndTransformAsync(CharaAnime.Sit, toPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
				yield return null;
				break;
			case FrogSlide.MoveType.WaitMove:
				// Getting up is needed only after Slide or Tumble: the Situp frame or the Tumble2
				// animation is shown with the old facing before turning and showing the shadow.
				if(beforeMoveType == FrogSlide.MoveType.Slide || beforeMoveType == FrogSlide.MoveType.Tumble){
					character.Direction = beforeDirection;
					switch(beforeMoveType){
					case FrogSlide.MoveType.Slide:
						animeManager.SetFrame(CharaAnime.Situp, 1);
						yield return null;
						break;
					case FrogSlide.MoveType.Tumble:
						PlayAnimeAndTransformAsync(CharaAnime.Tumble2, GetPosition(), charaRotate, -1);
						yield return null;
						break;
					}
					character.Direction = currentDirection;
					animeManager.SetActiveShadow (true);
				}

				PlayLoopAnimeAndMoveAsync(CharaAnime.Wait, toPosition + slide.RevisionTurn(slide.sitdownOffset), ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
				yield return null;
				break;
			case FrogSlide.MoveType.Walk:
			default:
				if(beforeMoveType == FrogSlide.MoveType.Slide || beforeMoveType == FrogSlide.MoveType.Tumble){
					character.Direction = beforeDirection;
					switch(beforeMoveType){
					case FrogSlide.MoveType.Slide:
						animeManager.SetFrame(CharaAnime.Situp, 1);
						yield return null;
						break;
					case FrogSlide.MoveType.Tumble:
						PlayAnimeAndTransformAsync(CharaAnime.Tumble2, GetPosition(), charaRotate, -1);
						yield return null;
						break;
					}
					character.Direction = currentDirection;
					animeManager.SetActiveShadow(true);
				}

				// Walk uses WalkSpeed, Running uses RunningSpeed × runningSpeed; e.g. 4 units at
				// speed 2 take 2 seconds.
				PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
				yield return null;
				break;
			}

			// Range(0, 100) gives 0 to 99, so a reverseParsent of 30 triggers on 30% of reverse
			// points. Reverse takes priority, and exit is only rolled when reverse did not fire.
			if(route.reversePoint && Random.Range(0, 100) < slide.reverseParsent){
				goReversePath = true;
				yield break;
			}else if(route.end && Random.Range(0, 100) < slide.endParsent){
				exit = true;
				break;
			}

			//スライド中の移動アニメーションの切り替えの為ここに
			//アニメーション開始のぶん先に処理する
			beforeMoveType = moveType;
			// Only segments that finish without reversing or ending update this, so after a
			// reverse run it reflects the last segment walked.
			reverseSuccess = route.reverseSuccess;
		}
		animeManager.SetActiveShadow(true);
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Both fields must be set before any _GoRoutes call, which reads slide and routineParam.
		slide = (FrogSlide)decoparts;
		routineParam = (FrogSlide.RoutineParam)param_;

		// The opening routes run without checking the flags afterwards.
		RunAsyncAndBlockedResume(_GoRoutes(routineParam.routes), null);
		yield return null;

		bool aborted = false;
		while(true){
			animeManager.PlayLoop(CharaAnime.Wait);

			//排他処理
			while(!slide.TrySetSemaphore(true)){
				yield return null;
			}

			//経路乱数計算
			Hashtable routes = new Hashtable();
			// Keys are the route arrays themselves, so two paths sharing one array instance would
			// make Add throw.
			routes.Add(routineParam.jumpPath1, slide.jumpPath1Parsent);
			routes.Add(routineParam.jumpPath2, slide.jumpPath2Parsent);
			routes.Add(routineParam.slide, slide.slideParsent);

			//パーセントの合計値を算出する
			float allPercentage = 0.0f;
			foreach(float parsent in routes.Values){
				allPercentage += parsent;
			}

			// Hashtable order is not insertion order, so the bands are laid out in whatever order
			// the keys enumerate; with weights 20, 30 and 50, a roll of 45 lands in the second
			// band. If the roll equals the total, or all weights are 0, no band matches and the
			// slide default stays.
			float lotValue =  Random.Range(0.0f, allPercentage);
			float baseValue = 0.0f;

			//デフォルトはスライド
			FrogSlide.Route[] route = routineParam.slide;
			foreach(FrogSlide.Route[] r in routes.Keys){
				if(lotValue < baseValue + (float)routes[r]){
					route = r;
					break;
				}else{
					baseValue += (float)routes[r];
				}
			}

			RunAsyncAndBlockedResume(_GoRoutes(route), null);
			// Kept so the FarmCare after a successful reverse is played facing the way recorded
			// here.
			Character.DIRECTION directionOnTop = character.Direction;
			yield return null;

			// An abort skips all exit animations; the semaphore is still released after the loop.
			if(this.RequestingAbort()){
				aborted = true;
				break;
			}else if(goReversePath){
				goReversePath = false;

				FrogSlide.Route[][] reverseRoutes = new FrogSlide.Route[][]{routineParam.reverse, routineParam.reverse2};
				// Either reverse array is chosen with equal chance; true zeroes the tumble start
				// offset.
				RunAsyncAndBlockedResume(_GoRoutes(reverseRoutes[Random.Range(0, reverseRoutes.Length)], true), null);
				yield return null;

				// Only a successful reverse keeps the loop going, releasing the semaphore and
				// drawing a new path; a failed one leaves the loop like a normal finish.
				if(reverseSuccess){
					reverseSuccess = false;
					character.Direction = directionOnTop;
					PlayAnimeAsync(CharaAnime.FarmCare); //耕すアニメーションを再生する（固定）
					yield return null;
				}else{
					break;
				}
			}else{
				break;
			}

			//排他処理開放
			slide.TrySetSemaphore(false);
		}

		if(!aborted){
			//穴を出る
			if(!exit){
				character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager, null), false);
				yield return null;
				Exit();
				yield return null;
			}

			//穴の中のアニメーションからランダムで再生
			switch(Random.Range(0,2)){
			case 0:
				PlayAnimeAsync(CharaAnime.Glad, 3);
				yield return null;
				break;
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;
			}
		}

		//終了処理
		slide.TrySetSemaphore(false);
		yield return null;
	}

	/// <summary>
	/// The control point sits between the ends, lifted to the higher end plus jumpHeight; e.g. from
	/// y 1 to y 3 with height 0 it sits at y 3.
	/// </summary>
	private void PlayLawJumpMotionAsync(Vector3 toPosition, float jumpHeight, float moveSpeed = 7.2f)
	{
		Vector3 fromPosition = GetPosition();
		Vector3 middlePosition = (fromPosition + toPosition) * 0.5f;
		middlePosition.y = Mathf.Max(fromPosition.y, toPosition.y) + jumpHeight;

		RunAsyncAndBlockedResume(_PlayJumpMotion(fromPosition, middlePosition, toPosition, moveSpeed), null);
	}

	private IEnumerator _PlayJumpMotion(Vector3 fromPosition, Vector3 middlePosition, Vector3 toPosition, float moveSpeed)
	{
		Bezier2 path = new Bezier2(fromPosition, middlePosition, toPosition);

		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Jump2);
		// If the path length is 0, time is 0, the loop is skipped and the character snaps to the
		// target.
		float time = path.GetLength()/moveSpeed;
		float invTime = 1.0f/time;
		float t = 0.0f;

		Transform shadowTransform = animeManager.shadow.transform;
		exSprite sprite = shadowTransform.GetComponent<exSprite>();
		bool shadowActived = shadowTransform.gameObject.activeSelf;
		bool beginShadowActived = shadowActived;
		Vector3 beginShadow = character.transform.position + CharacterStateBase.DEFAULT_SHADOW_LOCALPOSITION;
		Vector3 endShadow = beginShadow + toPosition - fromPosition;
		float shadowRange = 0.2f;

		while(t < time){
			// a is the normalized progress. The shadow fades out over the first 20% (a = 0.1 gives
			// alpha 0.5) and in over the last 20% (a = 0.9 gives alpha 0.5), and is hidden in
			// between.
			float a = Mathf.Clamp01(t * invTime);

			bool active = false;
			if(a < shadowRange){
				active = true;
				sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - a/shadowRange);
			}
			else if(a > 1.0f - shadowRange){
				active = true;
				sprite.color = new Color(1.0f, 1.0f, 1.0f, (a-1.0f+shadowRange)/shadowRange);
			}
			else{
				active = false;
			}
			// The shadow is toggled only if it was active when the jump began, so a hidden shadow
			// stays hidden.
			if(beginShadowActived && shadowActived != active){
				shadowActived = active;
				shadowTransform.gameObject.SetActive(active);
			}

			shadowTransform.position = Vector3.Lerp(beginShadow, endShadow, a);

			SetPosition(path.GetPointAtTime(a));
			Vector3 p = GetPosition();
			// Depth is pinned to the target's z minus offsetZ each frame instead of following the
			// curve's z.
			p.z = toPosition.z - routineParam.offsetZ;
			SetPosition(p);
			t += Time.deltaTime;
			yield return null;
		}

		// Full alpha and the default local position are restored, since the loop may end mid-fade.
		sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		shadowTransform.localPosition = CharacterStateBase.DEFAULT_SHADOW_LOCALPOSITION;

		SetPosition(toPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
