/// <summary>
/// Drives a character through a pool decoration from a list of scripted steps. DecopartsRoutine
/// stores the RoutineParam, pool, ripple prefab and water z offset in fields. It then walks
/// action.actionParams and hands each step to the nested routine matching its ACTION_TYPE; those
/// routines read the fields, so they depend on that setup. On a diving index the character first
/// queues for the shared pool board in _DiveWait. It frees the board with poolBoard.Complete after
/// a dive or in OnFinished, and resets it when the decoration moves. The pool's Swimming flag
/// pauses leg swings in _Spray, and Update alternates the swim ripple sound.
/// </summary>
public class CharacterState_Decoparts_HugePool : CharacterState_DecopartsBase
{
	private UnityEngine.GameObject ripple = null;
	private HugePool.RoutineParam routineParam = null;
	private HugePool pool = null;
	/// <summary>
	/// Copied from action.waterZOffset and added to the water's z in _Jump and _Swim to set the
	/// character's depth.
	/// </summary>
	private float offset = 0;
	/// <summary>
	/// Swim speed, picked per run in DecopartsRoutine and read only by _Swim.
	/// </summary>
	private float speed = 0;
	/// <summary>
	/// Flipped by Update on each frame-1 hit of the swim loop, so the ripple sound plays on every
	/// other hit.
	/// </summary>
	private bool soundEnable = false;
	
	public CharacterState_Decoparts_HugePool(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HugePool)
	{
	}

	public override void OnFinished()
	{
		// Releases what this character held on the pool: the board slot on a diving index and the
		// Swimming flag on the swim index.
		if(decoparts != null)
		{
			HugePool hugePool = decoparts as HugePool;

			if(hugePool != null && routineParam != null)
			{
				hugePool.Finish(routineParam.usemask);

				if(routineParam.index == hugePool.SWIM_INDEX)
				{
					hugePool.Swimming = false;
				}

				if(hugePool.IsDiving(routineParam.index))
				{
					// Complete frees the board for the next queued character.
					hugePool.poolBoard.Complete(character.GetInstanceID());
				}
			}
		}

		base.OnFinished();
		playing = false;
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		HugePool _pool = decoparts as HugePool;
		
		if(_pool != null && routineParam != null)
		{
			if(routineParam.index == _pool.SWIM_INDEX)
			{
				_pool.Swimming = false;
			}
			
			// Unlike OnFinished, a moving decoration resets the whole board with Initialize rather
			// than completing this character's turn.
			if(_pool.IsDiving(routineParam.index))
			{
				_pool.poolBoard.Initialize();
			}
		}

		// The base moving routine runs nested before playing is cleared.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		yield return null;
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// These fields are read by the nested routines below, so they are set before the step loop
		// starts.
		routineParam = (HugePool.RoutineParam)param_;
		
		pool = (HugePool)decoparts;
		HugePool.Action action = routineParam.action;
		offset = action.waterZOffset;
		ripple = routineParam.ripple;
		
		playing = true;
		
		UnityEngine.GameObject water = action.water;
		PlayLoop(CharaAnime.Wait);

		if(pool.IsTurned())
		{
			// Mirrors the ripple offset horizontally for a turned pool.
			action.rippleOffset.x *= -1.0f;
		}
		
		if(routineParam.index == pool.SWIM_INDEX)
		{
			// Marks a swimmer in the pool, which suppresses leg swings in _Spray.
			pool.Swimming = true;
		}

		// The float overload of Random.Range gives a value from 0.5 to 1.5, which _Swim uses as
		// movement speed.
		speed = UnityEngine.Random.Range(0.5f, 1.5f);
	
		for(int i = 0; i < action.actionParams.Length; ++i)
		{
			// After an abort request the speed is fixed at 1.6, above the random range, so any
			// swim still to come runs faster.
			if(RequestingAbort())
			{
				speed = 1.6f;
			}
			//アクションタイプを取得
			HugePool.ACTION_TYPE _nextActionType = action.actionParams[i].actionType;
			HugePool.ActionParam _actionParam = action.actionParams[i];
			// Step points are relative to the pool: a pool at (10,0,5) and a nextPoint of (2,1,0)
			// give (12,1,5).
			UnityEngine.Vector3 _nextPoint = pool.CacheTrans.localPosition + _actionParam.nextPoint;
			UnityEngine.Vector3 _nextOffset = _actionParam.nextPointOffset;
			
			if(pool.IsTurned())
			{
				// Only the z part is used below, so a turned pool flips the depth offset, turning
				// 0.2 into -0.2.
				_nextOffset *= -1.0f;
			}

			//z位置修正
			if(!UnityEngine.Mathf.Approximately(_nextOffset.z, 0.0f))
			{
				_nextPoint.z += _nextOffset.z;
			}

			// Only before the first step, and only on a diving index with a board, does the
			// character queue for its turn.
			if(pool.IsDiving(routineParam.index) && pool.poolBoard != null && i == 0)
			{
				RunAsyncAndBlockedResume(_DiveWait());
				yield return null;

				// Aborted while queueing: the character runs back to the entry point and leaves
				// the pool.
				if(RequestingAbort())
				{
					if(decoparts != null)
					{
						GotoRunningLiner(action.EntryPoint + decoparts.transform.localPosition);
					}

					yield return null;

					Exit();
					yield return null;
				}
			}
			
			// Each step matches at most one of these types, and a step whose type has no branch is
			// skipped.
			if(_nextActionType == HugePool.ACTION_TYPE.MOVE)
			{
				RunAsyncAndBlockedResume(_Move(_actionParam, _nextPoint));
				yield return null;
			}
			
			if(_nextActionType == HugePool.ACTION_TYPE.DIVE)
			{
				RunAsyncAndBlockedResume(_Dive(_actionParam, action.rippleOffset, action));
				yield return null;
			}
			
			if(_nextActionType == HugePool.ACTION_TYPE.LEG_SWING)
			{
				RunAsyncAndBlockedResume(_Spray(_actionParam, action.rippleOffset));
				yield return null;
			}
			
			if(_nextActionType == HugePool.ACTION_TYPE.SWIM)
			{
				RunAsyncAndBlockedResume(_Swim(_actionParam, action.water_end, action.rippleOffset));
				yield return null;
			}
			
			if(_nextActionType == HugePool.ACTION_TYPE.EXIT)
			{
				RunAsyncAndBlockedResume(_Exit(_actionParam));
				yield return null;
			}
			
			if(_nextActionType == HugePool.ACTION_TYPE.SWIM_START)
			{
				RunAsyncAndBlockedResume(_SwimStart(_actionParam, water, action.rippleOffset));
				yield return null;
			}
			
			if(_nextActionType == HugePool.ACTION_TYPE.CLIMB)
			{
				RunAsyncAndBlockedResume(_Climb(_actionParam, _nextPoint));
				yield return null;
			}
			
			if(_nextActionType == HugePool.ACTION_TYPE.GLAD)
			{
				RunAsyncAndBlockedResume(_Glad());
				yield return null;
			}
		}
		yield return null;
	}
	
	private System.Collections.IEnumerator _DiveWait()
	{
		HugePoolBoard board = pool.poolBoard;

		// index counts the places between this character and the board; 0 with a usable board
		// means it can go on at once.
		int index = board.GetNextIndex();
		int currentChara = -1;

		if(board.IsUsable() && index == 0)
		{
			board.SetChara(character.GetInstanceID());
			yield break;
		}
		else
		{
			board.AddWaitChara(character.GetInstanceID());
			animeManager.PlayLoop(CharaAnime.Wait, false);

			while(!RequestingAbort())
			{
				PlayLoop(CharaAnime.Wait);
				
				// A current user different from the one last seen means the queue moved, so this
				// character steps one place forward.
				int useChara = board.GetCurrentCharacter();

				// The same user as last time means nobody new got on, so the character cheers and
				// keeps waiting.
				if(useChara == currentChara && currentChara != -1)
				{
					PlayAnimeAsync(CharaAnime.GladMute, false);
					WaitForSecond(animeManager.GetAnimeLength(CharaAnime.GladMute));
					yield return null;
					
					PlayLoop(CharaAnime.Wait);
					WaitForSecond(0.03f);
					yield return null;
				}
				else
				{
					// Pauses 4 seconds before stepping up unless this is the first pass, this
					// character is next, or it already stands at the front.
					if(currentChara != -1 && board.GetNextChara() != character.GetInstanceID() && index != 0)
					{
						PlayLoop(CharaAnime.Wait);
						WaitForSecond(4);
						yield return null;
					}
					
					// The first pass always steps forward once because currentChara starts at -1;
					// from index 2 the character moves to point 1, and a later change of user
					// moves it to point 0.
					currentChara = useChara;
					--index;
					
					UnityEngine.Vector3 pos = board.GetNextPoint(index);
					
					RunAsyncAndBlockedResume(_Move(pos, true));
					yield return null;
					
					character.SetFront();
					
					this.SetNormalizePosition();
					
					PlayAnimeAsync(CharaAnime.GladMute, false);
					WaitForSecond(animeManager.GetAnimeLength(CharaAnime.GladMute));
					yield return null;
					
					PlayLoop(CharaAnime.Wait);
					yield return null;

					// The loop ends only at the front of the queue, when the board is usable and
					// names this character as next.
					if(index <= 0 && board.IsUsable())
					{
						if(board.GetNextChara() == character.GetInstanceID())
						{
							break;
						}
						else
						{
							yield return null;
						}
					}
				}
			}
		}
		
		yield return null;
	}

	private System.Collections.IEnumerator _Dive(HugePool.ActionParam param, UnityEngine.Vector3 rippleOffset, HugePool.Action action)
	{
		PlayLoop(CharaAnime.Wait);
		character.Direction = pool.IsTurned() ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
		yield return null;
		
		WaitForSecond(2.0f);
		yield return null;
		
		PlayAnimeAsync(CharaAnime.FarmCare, false);
		yield return null;
		
		UnityEngine.Vector3 diveStartPoint = GetPosition();
		UnityEngine.Vector3 nextPoint = pool.CacheTrans.localPosition + param.nextPoint;
		
		// Quadratic Bezier from the start to the landing point, with the control point at the
		// midpoint lifted by two jump vectors to form the arc.
		Bezier2 bezier = new Bezier2(diveStartPoint, (diveStartPoint + nextPoint) * 0.5f + Character.JumpVector * 2.0f, nextPoint);
		
		PlayAnimeAsync(CharaAnime.Jump1, false);
		yield return null;
		
		animeManager.Play(CharaAnime.Jump2);
		
		pool.BoardAnimation.Play();
		
		float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t = 0.0f;
		HideShadow();

		while(animeManager.IsPlaying())
		{
			// Progress is elapsed time over the Jump2 length, clamped to 1, so 0.4 s into a 0.8 s
			// jump puts the character halfway along the curve.
			float progress = UnityEngine.Mathf.Clamp01(t / time);
			SetPosition(bezier.GetPointAtTime(progress));
			t += UnityEngine.Time.deltaTime;
			yield return null;
		}
		
		PlayLoop(CharaAnime.Wait);
		SetPosition(nextPoint);
		
		UnityEngine.GameObject water = action.water;
		
		// The landing depth becomes the water's z plus waterZOffset.
		if(water != null)
		{
			UnityEngine.Vector3 p = character.transform.position;
			float pZ = water.transform.position.z;
			pZ += action.waterZOffset;
			p.z = pZ;
			character.transform.position = p;
		}
		RestoreShadow();
		
		UnityEngine.Vector3 charaPosition = character.transform.position;
		UnityEngine.Vector3 effectPosition = charaPosition + rippleOffset;
		
		SoundManager.GetInstance().Play(SoundManager.SE.pool, -1);
		
		if(ripple != null)
		{
			// Four ripples are spawned together for the splash.
			for(int i = 0; i < 4; i++)
			{
				InstantiateRipple(effectPosition);
			}
		}
		
		WaitForSecond(3.0f);
		yield return null;
		
		effectPosition = character.transform.position + rippleOffset;
		//脱力モーション(複数回再生)
		{
			int i = 0;		
			// With integers Random.Range returns 1, 2 or 3 here.
			int loop = UnityEngine.Random.Range(1,4);
			
			while(i < loop)
			{
				if(RequestingAbort())
				{
					break;
				}

				animeManager.Play(CharaAnime.GladMute);
				
				exSpriteAnimation anime = animeManager.exSpriteAnime;
				
				while(animeManager.IsPlaying())
				{				
					// A ripple and a sound are made while the GladMute sprite shows frame index 6.
					if(anime.GetCurFrameIndex() == 6)
					{
						InstantiateRipple(effectPosition);
						SoundManager.GetInstance().Play(SoundManager.SE.Ripple, -1);
					}
					
					yield return null;
				}
				
				yield return null;
				i++;
			}
		}
		
		WaitForSecond(0.5f);
		yield return null;
		
		// Hands the board on to the next queued character.
		pool.poolBoard.Complete(character.GetInstanceID());
		yield return null;
	}
	
	private System.Collections.IEnumerator _Spray(HugePool.ActionParam param, UnityEngine.Vector3 rippleOffset)
	{
		// The sit point keeps the step's z offset but not its x or y offset.
		UnityEngine.Vector3 nextPoint = pool.CacheTrans.localPosition + param.nextPoint;
		nextPoint.z += param.nextPointOffset.z;
			
		GotoRunningLinerNoNormalize(nextPoint, false, 1f, false);
		yield return null;
		
		// A local y offset, separate from the water z field of the same name; sitting lowers the
		// character by it and swinging raises it back.
		float offset = param.nextPointOffset.y;
		
		SetCharacterDirection();
		SetPosition(nextPoint);
		// SetCharacterPosition starts from the current position, so sit and swing calls cancel in
		// pairs: with offset 0.1, y 1.0 drops to 0.9 and returns to 1.0 on the swing.
		SetCharacterPosition(true, offset);
		
		animeManager.Play(CharaAnime.Sitdown2);
		SetCharacterDirection();
		
		float timer = animeManager.GetAnimeLength(CharaAnime.Sitdown2);
		float t = 0.0f;
		
		while(t < timer)
		{
			t += UnityEngine.Time.deltaTime;
			SetCharacterDirection();
			yield return null;
		}
		

		SetCharacterDirection();
		PlayLoop(CharaAnime.Sit2);
		
		timer = 1.0f;
		t = 0.0f;
		
		while(t < timer)
		{
			SetCharacterDirection();
			t += UnityEngine.Time.deltaTime;
			yield return null;
		}
		
		// Three to five rounds, since the integer upper bound is excluded.
		int repeat = UnityEngine.Random.Range(3, 6);
		int i = 0;
		
		while(i < repeat)
		{
			if(RequestingAbort())
			{
				break;
			}

			// While someone swims the swing is skipped and the round only idles.
			if(!pool.Swimming)
			{
				// The swing faces the opposite way to sitting.
				SetCharacterDirection(false);
				SetCharacterPosition(false, offset);
				animeManager.Play(param.nextAnime);
				
				timer = animeManager.GetAnimeLength(param.nextAnime);
				t = 0.0f;
				
				// A ripple follows the first frame and then every 0.3 s, at t just past 0, 0.3,
				// 0.6 and so on.
				float nextRippleTime = 0.0f;
				while(t < timer)
				{
					SetCharacterDirection(false);
					t += UnityEngine.Time.deltaTime;
					
					if(ripple != null && t > nextRippleTime)
					{
						UnityEngine.Vector3 charaPosition = character.transform.position;
						UnityEngine.Vector3 effectPosition = charaPosition + rippleOffset;
						
						InstantiateRipple(effectPosition);
						
						SoundManager.GetInstance().Play(SoundManager.SE.Ripple, -1);
						
						nextRippleTime += 0.3f;
					}
					yield return null;
				}
				
				
				SetCharacterDirection();
				SetCharacterPosition(true, offset);
				PlayLoop(CharaAnime.Sit2);
			}
			
			t = 0.0f;
			timer = 2.0f;
			
			// The idle lasts 5 seconds while someone swims, 2 seconds otherwise.
			if(pool.Swimming)
			{
				timer = 5.0f;
			}
			
			while(t < timer)
			{
				SetCharacterDirection();
				t += UnityEngine.Time.deltaTime;
				yield return null;
			}
			
			yield return null;

			i++;
		}
	}

	private System.Collections.IEnumerator _Jump(HugePool.ActionParam param, UnityEngine.Vector3 jumpPosition)
	{
		UnityEngine.Vector3 exitPosition = param.nextPoint + pool.CacheTrans.localPosition;
		
		// The arc is 1.5 jump vectors high, played as take-off, flight and landing with the shadow
		// hidden during flight.
		Bezier2 bezier_a = new Bezier2(jumpPosition, (jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 1.5f, exitPosition);
		
		animeManager.Play(CharaAnime.Jump1);
		while(animeManager.IsPlaying())
		{
			yield return null;
		}

		animeManager.Play(CharaAnime.Jump2);

		float time_a = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t_a = 0.0f;
		
		HideShadow();


		while(animeManager.IsPlaying())
		{
			float progress = UnityEngine.Mathf.Clamp01(t_a / time_a);
			SetPosition(bezier_a.GetPointAtTime(progress));
			t_a += UnityEngine.Time.deltaTime;
			yield return null;
		}

		SetPosition(exitPosition);
		animeManager.Play(CharaAnime.Jump3);

		RestoreShadow();

		while(animeManager.IsPlaying())
		{
			yield return null;
		}
		
		yield return null;
	}
	
	private System.Collections.IEnumerator _Jump(HugePool.ActionParam param, UnityEngine.Vector3 jumpPosition, UnityEngine.GameObject water, UnityEngine.Vector3 rippleOffset)
	{
		UnityEngine.Vector3 exitPosition = param.nextPoint + pool.CacheTrans.localPosition;
		
		SetLookDirection(exitPosition);
		// A higher arc of two jump vectors for the water entry.
		Bezier2 bezier_a = new Bezier2(jumpPosition, (jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 2.0f, exitPosition);
		
		animeManager.Play(CharaAnime.Jump1);
		while(animeManager.IsPlaying())
		{
			yield return null;
		}
		
		animeManager.Play(CharaAnime.Jump2);
		
		float time_a = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t_a = 0.0f;
		
		HideShadow();
		
		
		while(animeManager.IsPlaying())
		{
			float progress = UnityEngine.Mathf.Clamp01(t_a / time_a);
			SetPosition(bezier_a.GetPointAtTime(progress));
			t_a += UnityEngine.Time.deltaTime;
			yield return null;
		}

		SetPosition(exitPosition);

		// The character lands at the water's z plus the field offset.
		if(water != null)
		{
			UnityEngine.Vector3 p = character.transform.position;
			float z = water.transform.position.z + this.offset;
			p.z = z; 
			character.transform.position = p;
		}

		animeManager.Play(CharaAnime.Jump3);
		
		if(ripple != null)
		{
			UnityEngine.Vector3 charaPosition = character.transform.position;
			UnityEngine.Vector3 effectPosition = charaPosition + rippleOffset;
			
			SoundManager.GetInstance().Play(SoundManager.SE.pool, -1);

			// Ripples are built inline so each local z can be set to NORMALIZE_POSITION_REVISION,
			// which InstantiateRipple does not do.
			for(int i = 0; i < 3; ++i)
			{
				UnityEngine.GameObject rip = UnityEngine.Object.Instantiate(ripple) as UnityEngine.GameObject;
				rip.transform.position = effectPosition;
				UnityEngine.Vector3 p = rip.transform.localPosition;
				p.z = NORMALIZE_POSITION_REVISION;
				rip.transform.localPosition = p;
				rip.transform.rotation = UnityEngine.Quaternion.identity;
				
				rip.SetParent(pool.CacheTrans);
				rip.SetActive(true);
			}
		}

		// A swim start keeps the shadow hidden because the character stays in the water.
		if(param.actionType != HugePool.ACTION_TYPE.SWIM_START)
		{
			RestoreShadow();
		}

		while(animeManager.IsPlaying())
		{
			yield return null;
		}

		// The one-second rest is skipped when an abort is pending.
		if(!RequestingAbort())
		{
			PlayLoop(CharaAnime.Wait);
			WaitForSecond(1);
			yield return null;
		}
	}
	
	private System.Collections.IEnumerator _Swim(HugePool.ActionParam param, UnityEngine.GameObject water, UnityEngine.Vector3 rippleOffset)
	{
		HideShadow();
		pool.Swimming = true;

		// The character is placed at the water's depth, and the target keeps that z, so the swim
		// moves only in x and y.
		UnityEngine.Vector3 position = character.transform.position;
		position.z = water.transform.position.z + offset;
		character.transform.position = position;
		
		UnityEngine.Vector3 currentPosition = GetPosition();
		UnityEngine.Vector3 nextPosition = param.nextPoint + pool.CacheTrans.localPosition;
		nextPosition.z = currentPosition.z;
		
		bool complete = false;

		PlayAnimeAsync(CharaAnime.SwimStart, false);
		yield return null;

		// Swims to the target at the run's speed using the SwimLoop animation.
		GotoLinerAssignedCharaAnime(nextPosition, speed, CharaAnime.SwimLoop, true, false);
		yield return null;
		complete = true;
		
		if(complete)
		{
			PlayAnimeAsync(CharaAnime.SwimEnd, false);
			UnityEngine.Vector3 p = character.transform.position;
			UnityEngine.Vector3 waterPos = water.transform.position;
			p.z = waterPos.z + offset;
			character.transform.position = p;
			yield return null;

			PlayAnimeAsync(CharaAnime.Wait, false);
			yield return null;
		}

		PlayLoop(CharaAnime.Wait);
		// The swim is over, so leg swings in _Spray may resume.
		pool.Swimming = false;

		WaitForSecond(1.0f);
		yield return null;

		UnityEngine.Vector3 effectPosition = character.transform.position + rippleOffset;
		// The ripples for the cheer are shifted 0.05 lower in z than the character.
		effectPosition.z -= 0.05f;

		//脱力モーション(複数回再生)
		{
			int i = 0;		
			int loop = UnityEngine.Random.Range(1,4);
			
			while(i < loop)
			{
				if(RequestingAbort())
				{
					break;
				}

				animeManager.Play(CharaAnime.GladMute);
				
				exSpriteAnimation anime = animeManager.exSpriteAnime;
				
				while(animeManager.IsPlaying())
				{				
					if(anime.GetCurFrameIndex() == 6)
					{
						InstantiateRipple(effectPosition);
						
						SoundManager.GetInstance().Play(SoundManager.SE.Ripple, -1);
					}
					
					yield return null;
				}
				
				yield return null;
				i++;
			}
		}
		yield return null;
	}
	
	private System.Collections.IEnumerator _Exit(HugePool.ActionParam param)
	{
		UnityEngine.Vector3 nextPoint = param.nextPoint + pool.CacheTrans.localPosition;
		// Jump1 as the next animation means jumping out; otherwise the character walks out, or
		// runs when an abort is pending.
		if(param.nextAnime == CharaAnime.Jump1)
		{
			HideShadow();
			Jump(nextPoint, true, true);
			yield return null;
		}
		else
		{
			RestoreShadow();

			if(!RequestingAbort())
			{
				GotoWalkLinerNoNormalize(nextPoint);
				yield return null;
				
				if(param.nextAnime == CharaAnime.Glad)
				{
					PlayAnimeAsync(CharaAnime.Glad, false);
					yield return null;
				}
			}
			else
			{
				GotoRunningLinerNoNormalize(nextPoint, false, 1f, false);
				yield return null;
			}
		}
	}
	
	private System.Collections.IEnumerator _SwimStart(HugePool.ActionParam param, UnityEngine.GameObject water, UnityEngine.Vector3 rippleOffset)
	{
		//ここから飛び込み
		UnityEngine.Vector3 charaPosition = GetPosition();
		RunAsyncAndBlockedResume(_Jump(param, charaPosition, water, rippleOffset));
		yield return null;
	}

	private System.Collections.IEnumerator _Move(HugePool.ActionParam param, UnityEngine.Vector3 nextPoint, bool stop = false)
	{
		// Climb steps use GotoRunningLinerNoDirection, and other steps run along a one-point path.
		if(param.actionType == HugePool.ACTION_TYPE.CLIMB)
		{
			GotoRunningLinerNoDirection(nextPoint, false, false, true);
		}
		else
		{
			GotoRunningLinerNoNormalize(new UnityEngine.Vector3[] { nextPoint }, false, 1f, false);
		}
		yield return null;
		
		// With stop, the Wait animation plays once and the routine waits out its full length.
		if(stop)
		{
			animeManager.Play(CharaAnime.Wait);
			WaitForSecond(animeManager.GetAnimeLength(CharaAnime.Wait));
			yield return null;
		}
	}

	private System.Collections.IEnumerator _Move(UnityEngine.Vector3 nextPoint, bool stop = false)
	{
		GotoRunningLinerNoNormalize(new UnityEngine.Vector3[] { nextPoint }, false, 1f, false);
		yield return null;
		
		if(stop)
		{
			// This overload loops Wait instead of waiting out one play.
			animeManager.PlayLoop(CharaAnime.Wait, false);
			yield return null;
		}
	}

	private System.Collections.IEnumerator _Climb(HugePool.ActionParam param, UnityEngine.Vector3 nextPoint)
	{
		character.SetFront();
		// The character faces front, toward the right on an unturned pool and the left on a turned
		// one.
		character.Direction = decoparts.IsTurned() ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
		
		if(param.nextAnime == CharaAnime.Jump1)
		{
			RunAsyncAndBlockedResume(_Jump(param, GetPosition()));
			yield return null;
		}
		else
		{
			RunAsyncAndBlockedResume(_Move(param, nextPoint, false));
			yield return null;
		}
	}

	/// <summary>
	/// By default the character faces left on an unturned pool and right on a turned one; passing
	/// false reverses both.
	/// </summary>
	private void SetCharacterDirection(bool defaultLeft = true)
	{
		if(!decoparts.IsTurned())
		{
			character.Direction = defaultLeft ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
		}
		else
		{
			character.Direction = defaultLeft ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;
		}
	}
	
	private void SetCharacterPosition(bool sit, float _offset)
	{
		UnityEngine.Vector3 currentPosition = GetPosition();
		
		if(sit)
		{
			currentPosition.y -= _offset;
		}
		else
		{
			currentPosition.y += _offset;
		}
		
		character.transform.localPosition = currentPosition;
	}

	/// <summary>
	/// Clones the ripple prefab at a world position with no rotation and parents it to the pool;
	/// ripple has to be set.
	/// </summary>
	private UnityEngine.GameObject InstantiateRipple(UnityEngine.Vector3 effectPosition)
	{
		UnityEngine.GameObject rip = UnityEngine.Object.Instantiate(ripple) as UnityEngine.GameObject;
		rip.transform.position = effectPosition;
		rip.transform.rotation = UnityEngine.Quaternion.identity;
		
		rip.SetParent(pool.CacheTrans);
		rip.SetActive(true);

		return rip;
	}
	private System.Collections.IEnumerator _Glad()
	{
		PlayLoop(CharaAnime.Wait);
		// Random.Range(10, 20) gives 10 to 19 cheers, each followed by a 0.05 s Wait unless an
		// abort is pending.
		for(int i = 0, loop = UnityEngine.Random.Range(10, 20); i < loop; i++)
		{
			if(RequestingAbort())
			{
				break;
			}

			PlayAnimeAsync(CharaAnime.GladMute, false);
			WaitForSecond(animeManager.GetAnimeLength(CharaAnime.GladMute));
			yield return null;
			
			if(!RequestingAbort())
			{
				PlayLoop(CharaAnime.Wait);
				WaitForSecond(0.05f);
				yield return null;
			}
		}
	}

	public override void Update ()
	{
		base.Update();
		
		// While the swim loop plays, the sound fires on every second hit of frame index 1:
		// soundEnable starts false, so the first hit only flips it and the next one plays.
		if(animeManager.CurrentAnime == CharaAnime.SwimLoop)
		{
			exSpriteAnimation anime = animeManager.exSpriteAnime;
			
			if(anime.GetCurFrameIndex() == 1)
			{
				if(soundEnable)
				{
					SoundManager.GetInstance().Play(SoundManager.SE.Ripple, -1);
				}
				
				soundEnable ^= true;
			}
		}
	}
}
