/*
 * Runs one cat's use of a two-seat seesaw. DecopartsRoutine registers use, may call a free cat,
 * walks to the seat start point, and, while alone, idles for a random time flipping direction. It
 * plays through _Rowed if a partner has arrived or a 20% roll succeeds. _Rowed boards the cat,
 * then steps each frame through Sit, Situp, WaitJump and Jumped, kept in step with the partner's
 * mode read from the seesaw, while _Jump simulates the hop. Because the board moves, positions are
 * rebuilt each frame from the board transform plus a sit or stand offset.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Seesaw : CharacterState_DecopartsBase {
	private Seesaw.RoutineParam routineParam;
	private Seesaw seesaw;
	/// <summary>
	/// Counts this cat's jumps. _Jump reads it together with the partner's count to detect the
	/// pair's first jump.
	/// </summary>
	private int jumpCount = 0;
	private PlayMode mode = PlayMode.None;
	private bool rowed;

	public CharacterState_Decoparts_Seesaw(Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_Seesaw) {
	}

	/**
	 * キャラ座標の取得
	 */
	public Vector3 GetCharaPosition() {
		return GetPosition();
	}

	/**
	 * 終了処理
	 */
	public override void OnFinished() {
		base.OnFinished();
		RestoreShadow();
		SetRotate(0.0f);

		// The seesaw is cleaned up in this order: GetOff, EndUsed, then Finish. The calls that
		// need routineParam are skipped when it is null.
		if(seesaw != null) {
			if(routineParam != null) seesaw.GetOff(routineParam);
			seesaw.EndUsed();
			if(routineParam != null) seesaw.Finish(routineParam);
		}
	}

	protected override IEnumerator OnDecopartsMoving() {
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		SetRotate(0.0f);
		// An interrupted cat is put back at the entry point with shadow and rotation reset before
		// the base movement.
		if(routineParam != null) SetPosition(routineParam.entryPoint);
		return base.OnDecopartsMoving();
	}

	/**
	 * シーソーの乗る位置を返す
	 */
	private SeesawBoard.CharaTransform _GetTransform() {
		return seesaw.GetCatTransform(routineParam);
	}

	/**
	 * 遊び状態に入った時の方向の決定
	 */
	private void _SetDirectionByGetOn() {
		SetLookDirection(seesaw.GetBoardCenter());
	}

	/**
	 * シーソーにのる
	 */
	private IEnumerator _GetOn() {
		while(seesaw.IsStoped() == false) yield return null;
		// The seat target is read only after the board stops, so the jump lands on a still board.
		SeesawBoard.CharaTransform target = _GetTransform();
		SetLookDirection(target.position);

		// The landing point is the seat position plus the stand offset plus getonOffset.
		PlayJumpMotionAsync(target.position + seesaw.GetStandOffset(routineParam) + seesaw.getonOffset,
			DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;

		// 遊び状態に入る前向きかたを取得する
		_SetDirectionByGetOn();
		// 遊び開始
		seesaw.GetOn(this, routineParam);
		// 座る
		_PlayAnimeAndTransformOnBoardAsync(CharaAnime.Sitdown2, seesaw.GetSitOffset(routineParam));
		yield return null;
	}

	/**
	 * 相方のジャンプ回数を取得
	 */
	private int _GetPartnerJumpCount() {
		// Returns 0 without a seesaw, which _Jump treats as no partner jumps.
		if(seesaw != null) return seesaw.GetPartnerJumpCount(routineParam);
		return 0;
	}

	/**
	 * 自分のジャンプ回数を返す
	 */
	public int GetJumpCount() {
		return jumpCount;
	}

	/**
	 * 相方のモードを返す
	 */
	PlayMode _GetPartnerMode() {
		// 両方が遊んでいない場合はなにもない
		PlayMode partnerMode = PlayMode.None;
		// 相手を特定してモードを得る
		if(seesaw != null) partnerMode = seesaw.GetPartnerMode(routineParam);
		return partnerMode;
	}

	/**
	 * 自分の状態を返す
	 */
	public PlayMode GetMode() {
		return mode;
	}

	/**
	 * シーソーから降りる
	 */
	IEnumerator _GetOff() {
		// A sitting cat stands up first, so the jump always starts from the stand offset.
		if(mode == PlayMode.Sit) {
			_PlayAnimeAndTransformOnBoardAsync(CharaAnime.Situp2, seesaw.GetStandOffset(routineParam), 0.0f);
			yield return null;
		}

		// Jumps back to the point the cat walked to before boarding.
		_PlayJumpMotionFromBoardAsync(routineParam.sitStartPoint, DEFAULT_JUMP_SPEED, 1.0f);
		yield return null;
	}

	/**
	 * ジャンプ中かを返す
	 */
	public bool Jumping { get; private set; }

	/**
	 * ジャンプしたかを返す
	 */
	public bool Jumped { get { return mode == PlayMode.Jumped; } }

	/**
	 * シーソーで遊ぶ
	 */
	private IEnumerator _Rowed() {
		playing = true;
		// 乗る
		RunAsyncAndBlockedResume(_GetOn());
		yield return null;

		// 乗ったので座り始める
		mode = PlayMode.Sit;

		// 遊ぶパーセントを取得する
		bool jumpModeActived = Random.Range(0, 100) < seesaw.jumpModeParsent;

		// 遊んでいるかのフラグ
		rowed = false;

		float time = 0.0f;
		float rowedTime = Random.Range(seesaw.minPlayTime, seesaw.maxPlayTime);
		float oneTime = 0.0f;
		bool getoff = false;

		// まだ一人で遊んでいる場合は他のねこを呼び出しておく
		if(seesaw.ExistPartner(routineParam) == false) {
			character.GotoFreeCatToDecoparts(objManager, false, 1);
		}

		/**
		 * 遊び開始ーーーーーーーー
		 */
		while(RequestingAbort() == false && time < rowedTime && oneTime < 7.0f && getoff == false) {
			float dt = Time.deltaTime;

			// 座り状態にすぐ飛ぶ
			if (jumpModeActived && mode == PlayMode.Sit && time > 10.0f) {
				mode = PlayMode.Situp;
				jumpModeActived = false;
			}

			// While no partner has joined yet, time is held at 0 and only oneTime runs. Once a
			// partner has been present, losing it sets getoff.
			if (seesaw.ExistPartner(routineParam)) {
				rowed = true;

			} else if (!rowed) {
				// まだ遊んでない状態
				oneTime += dt;
				time = 0.0f;


			} else {
				//2人三脚で抜けたダメ
				getoff = true;
			}

			SeesawBoard.CharaTransform trans = _GetTransform();

			if(mode == PlayMode.Sit) {
				// シーソーに乗っている
				SetPosition(trans.position + seesaw.GetSitOffset(routineParam));
				SetRotate(trans.rotate);

				// 相方と状態が同じになったら立ち上がる
				if(_GetPartnerMode() == PlayMode.WaitJump) {
					mode = PlayMode.Situp;
				}

			} else if(mode == PlayMode.Situp) {
				// 立ち上がる
				_PlayAnimeAndTransformOnBoardAsync(CharaAnime.Situp2, seesaw.GetStandOffset(routineParam), 0.0f);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Wait, false);

				// ジャンプ待機状態へ
				mode = PlayMode.WaitJump;
			} else if(mode == PlayMode.WaitJump) {
				// ジャンプ待機状態
				SetPosition(trans.position + seesaw.GetStandOffset(routineParam));

				// 相方もジャンプする状態になっており、自分のジャンプ位置についたらジャンプする
				if(_GetPartnerMode() == PlayMode.WaitJump && seesaw.OnTop(routineParam)) {
					animeManager.SetActiveShadow(false);
					RunAsyncAndBlockedResume(_Jump());
					yield return null;
					animeManager.SetActiveShadow(true);
					mode = PlayMode.Jumped;
				}
			} else if(mode == PlayMode.Jumped) {
				// ジャンプしている状態
				SetPosition(trans.position + seesaw.GetStandOffset(routineParam));
				// 着地したら
				if(seesaw.OnBottom(routineParam)) {
					mode = PlayMode.WaitJump;
					// 常時はジャンプしない
					if (Random.Range(0, 100) < 40) {
						animeManager.Play(CharaAnime.GladMute2, 2, delegate() {
							if(RequestingAbort() == false) {
								animeManager.PlayLoop(CharaAnime.Wait, false);
							}
						}, false);
					}
				}
			}

			time += dt;

			yield return null;
		}
		/**
		 * ーーーーーーーー遊びおわり
		 */
		rowed = time > rowedTime * 0.25f;

		// シーソーから降りる
		RunAsyncAndBlockedResume(_GetOff());
		yield return null;

		playing = false;
	}

	/**
	 * ジャンプ
	 */
	private IEnumerator _Jump() {
		Jumping = true;

		// ジャンプの始まりの座標のセット
		Vector3 firstPosition = GetPosition();

		// Only the pair's very first jump uses the fixed firstJumpSpeed. Later jumps draw a random
		// speed.
		bool firstJump = _GetPartnerJumpCount() == 0 && jumpCount == 0;

		//ジャンプカウントを増らす
		jumpCount++;

		// ジャンプの動き生成
		animeManager.Play(CharaAnime.Jump1, delegate() {
			animeManager.PlayLoop(CharaAnime.Jump2, false);
		}, false);

		// Height is measured above firstPosition and starts slightly above zero.
		float height = 0.01f;
		float gravity = seesaw.gravity;
		float endHeight = seesaw.jumpEndHeight;
		float velocity;
		if (firstJump) {
			velocity = seesaw.firstJumpSpeed;
		} else {
			velocity = Random.Range(seesaw.minJumpSpeed, seesaw.maxJumpSpeed);
		}

/********************
* ジャンプ 開始
* キャラのジャンプ処理はここ
*******************/
		bool landed = false;
		while(true) {
			const int partition = 8;
			// Each frame is split into 8 substeps that update velocity first, then height. At 60
			// fps each substep is about 0.0021 s. The cat has landed once it is falling and at or
			// below endHeight.
			float dt = Time.deltaTime/partition;
			for(int i=0; i<partition; i++) {
				if(height <= endHeight && velocity < 0.0f) {
					landed = true;
					break;
				}
				velocity += gravity*dt;
				height += velocity*dt;
			}
			if(landed) break;

			// Only the vertical offset from the start point changes, so the cat does not follow
			// the board during the hop.
			SetPosition(new Vector3(0.0f, height, 0.0f) + firstPosition);

			yield return null;
		}

		SetPosition(new Vector3(0.0f, height, 0.0f) + firstPosition);
		animeManager.Play(CharaAnime.Jump3, delegate() {
			if(RequestingAbort() == false) {
				animeManager.PlayLoop(CharaAnime.Wait, false);
			}
		}, false);

		Jumping = false;
	}

	/// <summary>
	/// デコパーツ処理
	/// </summary>
	/// <param name="param_"></param>
	/// <param name="resumed"></param>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		// シーソーを取得する
		seesaw = (Seesaw) decoparts;

		// パラメータをシーソー用に変更する
		routineParam = (Seesaw.RoutineParam) param_;

		// 遊ぶ
		seesaw.BeginUsed();

		// これからシーソーに乗るが、今だれも乗っていなかったら
		// 呼び出して2人乗りを実行する
		if (seesaw.GetUsedCount () == 1 && decoparts.GetGotoDecopartsChara () == 0) {
			// This calls a partner only when this cat is the sole user and no other character is
			// already heading to the decoration.
			character.GotoFreeCatToDecoparts (objManager, false, 1);
		}

		// シーソーのポジションへ移動
		KeepGotoNoNormalize(routineParam.sitStartPoint);
		yield return null;

		// 遊ぶ
		rowed = false;
		// Two users means play starts at once. Otherwise the cat waits alone.
		if (seesaw.GetUsedCount() <= 1) {
			// 一人で遊ぶ
			float time = Random.Range (seesaw.minWaitTime, seesaw.maxWaitTime);

			// 指定時間の数秒ごとにフリップアクションをおこなうように
			float flipCount = 0;
			
			animeManager.PlayLoop (CharaAnime.Wait, false);
			character.SetFront ();
			while (time > 0.0f && seesaw.GetUsedCount () <= 1) {
				// 0.8秒ごとにフリップアクション
				if (flipCount > 0.8f) {
					Character.DIRECTION beforeDirection = character.Direction;
					character.SetLeftOrRight (Random.Range (0, 2) == 0);
					flipCount = 0;
					if (character.Direction != beforeDirection) {
						animeManager.UpdateImage ();
					}
				}

				float dt = Time.deltaTime;
				flipCount += dt;
				time -= dt;
				yield return null;
			}

			// 暇だったのでシーソーで遊ぶにきめた
			rowed = seesaw.GetUsedCount () > 1 || Random.Range(0, 100) < 20;
		} else {
			// 已に2人乗りなので遊ぶ
			rowed = true;
		}

		// 乗って遊んでみる
		if (rowed) {
			// After _Rowed, rowed tells whether play lasted over a quarter of the planned time,
			// and that picks the farewell animation below.
			RunAsyncAndBlockedResume (_Rowed ());
			yield return null;
		}

		// 満足した
		if (rowed == false) {
			// 遊ばない
			PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);
			yield return null;
		} else if (RequestingAbort () == false) {
			// 喜んで返る
			PlayAnimeAsync(CharaAnime.GladMute, 3, false);
			yield return null;
		} else {
			// 怒ってかえる
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}

		// Walks back to the entry point, running or walking depending on whether an abort was
		// requested.
		GotoRunningOrWalkNoNormalizeIfAbort(routineParam.entryPoint);
		yield return null;
	}

	//============================================================
	// シーソー上の座標処理群
	// 移動する最中のトランスフォーム群に

	/// <summary>
	/// シーソーに合わせて座標を変える つながっていない
	/// </summary>
	/// <param name="anime"></param>
	/// <param name="toOffset"></param>
	/// <param name="toRotate"></param>
	/// <param name="time"></param>
	private void _PlayAnimeAndTransformOnBoardAsync(CharaAnime anime, Vector3 toOffset, float? toRotate=null, float time=-1.0f) {
		RunAsyncAndBlockedResume(_PlayAnimeAndTransformOnBoard(anime, toOffset, toRotate, time));
	}

	/// <summary>
	/// シーソーに合わせて座標を変える つながっていない
	/// </summary>
	/// <param name="anime"></param>
	/// <param name="toOffset"></param>
	/// <param name="toRotate"></param>
	/// <param name="time"></param>
	private IEnumerator _PlayAnimeAndTransformOnBoard(CharaAnime anime, Vector3 toOffset, float? toRotate, float time) {
		// 再生時間を取得する
		if (time == -1.0f) {
			// A time of -1 means the duration is taken from the animation length.
			time = animeManager.GetAnimeLength(anime);
		}

		// 開始情報を保持する
		Vector3 currentPosition = _GetTransform().position;
		// The start offset is relative to the board, so the blend stays attached to the board
		// while it moves.
		Vector3 fromOffset = GetPosition() - currentPosition;
		float currentRotate = GetRotate();

		// 動画開始
		animeManager.Play(anime);

		// 座標を移動する
		float t = 0;
		while(t < time) {
			t += Time.deltaTime;
			float r = t/time;
			SeesawBoard.CharaTransform trans = _GetTransform();
			// r is t/time. At the halfway point the offset is midway between the start offset and
			// toOffset, and Lerp clamps r once t passes time.
			SetPosition(trans.position + Vector3.Lerp(fromOffset, toOffset, r));
			if (toRotate != null) {
				// With a target angle, the blend goes from the board's angle to that angle.
				// Without one, it goes from the cat's starting angle to the board's angle.
				SetRotate(Mathf.LerpAngle(trans.rotate, (float)toRotate, r));
			} else {
				SetRotate(Mathf.LerpAngle(currentRotate, trans.rotate, r));
			}

			yield return null;
		}

		SeesawBoard.CharaTransform trans2 = _GetTransform();
		// Snaps to the exact final offset and angle in case the last frame stopped short.
		SetPosition(trans2.position + toOffset);
		if (toRotate != null) {
			SetRotate((float)toRotate);
		} else {
			SetRotate(trans2.rotate);
		}
	}

	/// <summary>
	///  シーソーからジャンプする動きを呼ぶ つながっていない
	/// </summary>
	/// <param name="toPosition"></param>
	/// <param name="moveSpeed"></param>
	/// <param name="jumpHeight"></param>
	private void _PlayJumpMotionFromBoardAsync(Vector3 toPosition, float moveSpeed = 7.2f, float jumpHeight = 1.0f) {
		Vector3 fromPosition = GetPosition();

		Vector3 middlePosition = (fromPosition + toPosition)*0.5f;
		// The curve's control point is raised jumpHeight above the higher end. For example, going
		// from y=1 to y=0 with height 1 puts it at y=2.
		middlePosition.y = Mathf.Max(fromPosition.y, toPosition.y) + jumpHeight;
		RunAsyncAndBlockedResume(_PlayJumpMotionFromBoard(fromPosition, middlePosition, toPosition, moveSpeed));
	}

	/// <summary>
	/// シーソーからジャンプする動き つながっていない
	/// </summary>
	/// <param name="fromPosition"></param>
	/// <param name="middlePosition"></param>
	/// <param name="toPosition"></param>
	/// <param name="moveSpeed"></param>
	private IEnumerator _PlayJumpMotionFromBoard(Vector3 fromPosition, Vector3 middlePosition, Vector3 toPosition, float moveSpeed) {
		// 軌道を読み込む
		Bezier2 path = new Bezier2(fromPosition, middlePosition, toPosition);

		// 動きを作る
		_PlayAnimeAndTransformOnBoardAsync(CharaAnime.Jump1, Vector3.zero, 0.0f);
		yield return null;

		// ジャンプ開始
		seesaw.GetOff(routineParam);
		// The cat is released from the seesaw only after the take-off animation, then turns toward
		// where it will land.
		SetLookDirection(toPosition);

		// ジャンプアニメを始める
		animeManager.PlayLoop(CharaAnime.Jump2, false);

		// 動きを指定する=moveSpeedから移動時間を決める
		float time = path.GetLength()/moveSpeed;
		// The flight time is the curve length divided by moveSpeed. A length of 3.6 at 7.2 gives
		// 0.5 s.
		float invTime = 1.0f/time;
		float t = 0.0f;

		// 影
		Transform shadowTransform = animeManager.shadow.transform;
		exSprite sprite = shadowTransform.GetComponent<exSprite>();
		bool shadowActived = shadowTransform.gameObject.activeSelf;
		Vector3 beginShadow = character.transform.position + DEFAULT_SHADOW_LOCALPOSITION;
		Vector3 endShadow = beginShadow + toPosition - fromPosition;

		// 移動開始
		float r = 0.2f;	// 影の表示レンジ
		while(t < time) {
			float a = Mathf.Clamp01(t*invTime);

			// 影の表示アクティブ
			bool active = false;
			// The shadow fades out over the first 20% of the flight and fades back in over the
			// last 20%, and is hidden in between. At a=0.1 and at a=0.9 its alpha is 0.5.
			if (a < r) {
				active = true;
				sprite.color = new Color(1, 1, 1, 1.0f-a/r);
			} else if (a > 1.0f-r) {
				active = true;
				sprite.color = new Color(1, 1, 1, (a-1.0f+r)/r);
			} else {
				active = false;
			}
			if (shadowActived != active) {
				shadowActived = active;
				shadowTransform.gameObject.SetActive(active);
			}
			shadowTransform.position = Vector3.Lerp(beginShadow, endShadow, a);

			// 移動
			SetPosition (path.GetPointAtTime (a));

			// カウント
			t += Time.deltaTime;

			// まち
			yield return null;
		}
		// Restores full shadow alpha and its default position, and places the cat exactly on the
		// target.
		sprite.color = new Color(1, 1, 1, 1);
		shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
		SetPosition(toPosition);
		PlayAnimeAsync(CharaAnime.Jump3, false);
		yield return null;
	}

	/// <summary>
	/// The modes _Rowed steps through, with None before boarding. The partner's mode is read
	/// through the seesaw to keep the two cats in step.
	/// </summary>
	public enum PlayMode {
		None,
		Sit,
		Situp,
		WaitJump,
		Jumping,
		Jumped,
	};
}
