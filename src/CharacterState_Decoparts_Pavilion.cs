/*
 * Drives a character through a scripted visit to a pavilion decoration part, as one character
 * state built on CharacterState_DecopartsBase. DecopartsRoutine stores the part and its routine
 * parameter in m_Decoparts and m_Param and runs the character to the entry point. After a wait it
 * hands one route coroutine, chosen by the parameter's action type, to RunAsyncAndBlockedResume,
 * then a random reaction. Each route moves the character by per-frame Lerp between points offset
 * from the part's local position, opens and closes the part's doors, and brackets its work with
 * RequestLockAnimation(true) and (false). m_Shudder, set during a shadow route, later turns the
 * reaction into anger. OnFinished and OnDecopartsMoving reset rotation, shadow and the part's door
 * and transform.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Pavilion : CharacterState_DecopartsBase
{
	/// <summary>
	/// Routine parameter of the current visit. It is set in DecopartsRoutine and again by each
	/// route coroutine, and read by OnFinished, which calls Finish only when it is non-null.
	/// </summary>
	private Pavilion.RoutineParam	m_Param;
	/// <summary>
	/// Offset added to the part's local position when OnDecopartsMoving places the character; it
	/// starts at zero.
	/// </summary>
	private	Vector3	m_EndPoint = Vector3.zero;
	private	Pavilion	m_Decoparts;
	/// <summary>
	/// Set to true when a shadow sprite action fires in _BackWardsRoutes; _RandomAnimation then
	/// plays Angry instead of a random pick.
	/// </summary>
	private bool		m_Shudder;
	/// <summary>
	/// Set to true when a route loop stops at a route marked End.
	/// </summary>
	private bool		ended = false;

    /// <summary>
    /// Only the character, the anime manager and the Decoparts_Pavilion state id are passed to the
    /// base; param and resume are not kept by this constructor.
    /// </summary>
    public CharacterState_Decoparts_Pavilion(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
        : base(chara, anime,CharacterState.Decoparts_Pavilion)
    {}
    
	/// <summary>
	/// 終了
	/// </summary>
	public override void	OnFinished()
	{
		// 影の補正を戻す
		RestoreShadow();
		
		// Shadow correction is restored before base.OnFinished, and rotation and shadow visibility
		// are reset after it.
		base.OnFinished();
		
        SetRotate(0);
        animeManager.SetActiveShadow(true);
		
		// m_Param is only assigned once DecopartsRoutine has run, so a state that ends before then
		// skips Finish; useFlag is passed through as it is.
		if( decoparts != null &&
			m_Param != null ){
			(decoparts as Pavilion).Finish(m_Param.useFlag);
		}
	}

	
	/// <summary>
	/// キャラクター移動の子ルーチン
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// 影の補正を戻す
		RestoreShadow();
		
		// 回転を初期化して移動を再開する
        SetRotate(0);
        animeManager.SetActiveShadow(true);
		// Scale and rotation of the part go back to identity, then the character is placed at the
		// part's local position plus m_EndPoint. With m_EndPoint at zero the character lands on
		// the part's own origin, and the door is reset afterwards.
		if( decoparts != null ) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			SetPosition(decoparts.transform.localPosition + m_EndPoint);
			(decoparts as Pavilion).ResetDoor();
		}
		// The base moving routine is returned only after this reset, so movement resumes from the
		// placed position.
		return base.OnDecopartsMoving();
	}

    /// <summary>
    /// 装飾パーツ内のルーチンを実行する関数
    /// </summary>
    protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
    {
		// 四阿ルーチンへ変換
		m_Decoparts = decoparts as Pavilion;
		
		// m_Param is read below without a null check, so param_ must be a Pavilion.RoutineParam.
		m_Param = param_ as Pavilion.RoutineParam;
		
		// 始点の座標
		Vector3 entryPoint = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		
		// 四阿の入口にいく
		GotoRunningLiner(entryPoint);
		
		// アニメーションを再生する
		animeManager.PlayLoop(CharaAnime.GladMute);
		
		// キャラが行くタイミングを決めます。
		yield return  new WaitForSeconds(m_Decoparts.WaitTimeOnTop * 2.0f);

		// The wait above is twice the part's WaitTimeOnTop; for example 1.5 becomes 3 seconds
		// before the action type is read.
		Pavilion.ActionType type = m_Param.actionType;
		
		// Exactly one route coroutine runs per visit; an action type not listed here runs no route
		// and goes straight to the random reaction.
		switch( type ){
			case Pavilion.ActionType.HOUSE_IN_SIT:
				RunAsyncAndBlockedResume(_HouseInSitRoutes(m_Param, m_Decoparts));
				yield return null;
				break;
			case Pavilion.ActionType.JUMP_PROOF_SLEEP:
				RunAsyncAndBlockedResume(_RoofSleepRoutes(m_Param, m_Decoparts));
				yield return null;
				break;
			case Pavilion.ActionType.HOUSE_BACKWARDS:
				RunAsyncAndBlockedResume(_BackWardsRoutes(m_Param, m_Decoparts));
				yield return null;
				break;
			case Pavilion.ActionType.WALK_UP_FLOOR:
				RunAsyncAndBlockedResume(_UpFloorRoutes(m_Param, m_Decoparts));
				yield return null;
				break;
			case Pavilion.ActionType.WALK_UP_THIRD_FLOOR_TO_ACTION:
				RunAsyncAndBlockedResume(_UpFloorThirdRoutes(m_Param, m_Decoparts));
				yield return null;
				break;
			case Pavilion.ActionType.HOUSE_IN_STAND:
				RunAsyncAndBlockedResume(_HouseInStandRoutes(m_Param, m_Decoparts));
				yield return null;
				break;
			case Pavilion.ActionType.WALK_AROUND_WATER_PLAY:
				RunAsyncAndBlockedResume(_WaterPlayRoutes(m_Param, m_Decoparts));
				yield return null;
				break;
			case Pavilion.ActionType.WALK_AROUND_RIPPLE_PLAY:
				RunAsyncAndBlockedResume(_RipplePlayRoutes(m_Param, m_Decoparts));
				yield return null;
				break;

		}

		// The reaction runs after any route, so an m_Shudder set by a shadow route is already
		// visible to it.
		RunAsyncAndBlockedResume(_RandomAnimation());

		yield return null;
    }

	#region ActionPavilion
	/// <summary>
	/// 四阿に入って、座る
	/// </summary>
	private IEnumerator	_HouseInSitRoutes(Pavilion.RoutineParam	pParam,
											Pavilion decoparts)
	{
		// Assigning the shared fields again keeps them pointing at the arguments of this call.
		m_Param = pParam;
		m_Decoparts = decoparts;

		// 座標系
		// 入る前
		Vector3	entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		// 戸口
		Vector3	thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
		// 中腹
		Vector3	middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;
		// 座る
		Vector3	stayPosition = m_Decoparts.transform.localPosition + m_Param.stayPoint;
		
		// 入口の前で座って待つ
		animeManager.PlayLoop(CharaAnime.Wait);

		// キャラの中入る
		//回転座標をあわせる
		SetLookDirection(thresholdPosition);
		// UpdateImage applies the new facing before the half-second pause, so the turn shows while
		// waiting.
		animeManager.UpdateImage();
		yield return new WaitForSeconds(0.5f);
		// Locking and then polling IsAnimating waits until the part's own animation has finished
		// before the door opens; the lock is released after the door closes again.
		m_Decoparts.RequestLockAnimation(true);

		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		
		animeManager.PlayLoop(CharaAnime.Run);
		
		// 入口に進む
		{
			// Each frame adds Time.deltaTime and lerps by now/limit. Vector3.Lerp clamps t to 1,
			// so the frame that passes limit lands exactly on the target. With limit 1.0 and 0.016
			// s frames this takes 63 frames, while a limit of 0 or less skips the loop and leaves
			// the position unchanged.
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( entryPosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;

		animeManager.PlayLoop(CharaAnime.Run);
		// 座る場所に進む
		{
			// The inward leg stops at middlePosition; stayPosition is reached afterwards by
			// GotoRunningLiner once the door is closed.
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, middlePosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}

		yield return null;

		// The door is closed and the lock released once the character is inside, before the stay.
		m_Decoparts.CloseDoor();
		

		m_Decoparts.RequestLockAnimation(false);
		
		// 座る位置の方に向く
		SetLookDirection(stayPosition);
		GotoRunningLiner(stayPosition);
		yield return null;

		// 座る処理中コールバックを呼び出す
		if(m_Param.stayCallback)
		{
			// OnStayCallback is called with true before sitting and with false after, only when
			// stayCallback is set.
			m_Decoparts.OnStayCallback(m_Param, true);
			yield return null;
		}

		// 座って滞在
		animeManager.PlayLoop(CharaAnime.Sit);

		// 座る
		WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		// The sit length comes from the part's GetPlayTime; one frame yield follows the wait call
		// before the stay callback is cleared.
		yield return null;

		if(m_Param.stayCallback)
		{
			m_Decoparts.OnStayCallback(m_Param, false);
			yield return null;
		}
		

		// 後ろ向く
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(middlePosition);
		// 後ろ向いて入口に戻ろうとする
		{
			// The way out uses stayPointReachTime for both inner legs and thresholdPointReachTime
			// for the last leg, mirroring the entry timing.
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( stayPosition, middlePosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}

		yield return null;

		// 入口に開けて戻る
		m_Decoparts.OpenDoor();
		// The door is opened again before the character runs back to the threshold.
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage();
		
		// 入口に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( middlePosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;

		// 入口の戸口まで戻る
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(entryPosition);
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, entryPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}

		yield return null;

		// The lock is released here as well, after the final door close.
		m_Decoparts.CloseDoor();
		
		m_Decoparts.RequestLockAnimation(false);
		
		yield return null;
	}


	/// <summary>
	/// 四阿に入って、立って待つ
	/// </summary>
	private IEnumerator	_HouseInStandRoutes(Pavilion.RoutineParam	pParam,
											Pavilion decoparts)
	{
		// Same entry as _HouseInSitRoutes. It differs in running from middlePosition to
		// stayPosition by Lerp, and in standing with LookAround instead of sitting.
		m_Param = pParam;
		m_Decoparts = decoparts;

		// 座標系
		// 入る前
		Vector3	entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		// 戸口
		Vector3	thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
		// 中腹
		Vector3	middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;
		// 座る
		Vector3	stayPosition = m_Decoparts.transform.localPosition + m_Param.stayPoint;
		
		// 入口の前で座って待つ
		animeManager.PlayLoop(CharaAnime.Wait);

		// キャラの中入る
		//回転座標をあわせる
		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage();
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);

		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		
		animeManager.PlayLoop(CharaAnime.Run);
		
		// 入口に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( entryPosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;

		// 座る場所に進む
		SetLookDirection(middlePosition);
		animeManager.PlayLoop(CharaAnime.Run);
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, middlePosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}

		yield return null;
		m_Decoparts.CloseDoor();
		

		m_Decoparts.RequestLockAnimation(false);
		
		// 座る位置の方に向く
		SetLookDirection(stayPosition);
		animeManager.PlayLoop(CharaAnime.Run);
		{
			// This leg uses stayPointReachTime like the threshold-to-middle leg, so both inner
			// legs take the same time whatever their lengths.
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( middlePosition, stayPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;

		// Two frame yields separate the arrival from the stay callback.
		yield return null;

		// ここに座る処理中コールバックを呼び出す
		if(m_Param.stayCallback)
		{
			m_Decoparts.OnStayCallback(m_Param, true);
			yield return null;
		}

		// 後ろ向いて滞在
		LookAround(m_Decoparts.GetPlayTime());
		
		// LookAround gets the part's play time as its length, in place of the sit wait used by
		// _HouseInSitRoutes.
		yield return null;

		if(m_Param.stayCallback)
		{
			m_Decoparts.OnStayCallback(m_Param, false);
			yield return null;
		}

		// 後ろ向く
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(middlePosition);

		// 後ろ向いて入口に戻ろうとする
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( stayPosition, middlePosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}

		yield return null;

		// 入口に開けて戻る
		m_Decoparts.OpenDoor();
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage();
		
		// 入口に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( middlePosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;

		// 入口の戸口まで戻る
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(entryPosition);
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, entryPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}

		yield return null;

		m_Decoparts.CloseDoor();
		
		m_Decoparts.RequestLockAnimation(false);
		
		yield return null;
	}

	/// <summary>
	/// 四阿の上を眠くなったら寝ちゃう
	/// </summary>
	/// <param name="pParam">P parameter.</param>
	/// <param name="decoparts">Decoparts.</param>
	private IEnumerator	_RoofSleepRoutes(Pavilion.RoutineParam	pParam,
											Pavilion decoparts)
	{
		// Jumps onto the roof at thresholdPosition and sleeps at stayPosition for the part's play
		// time. It then slides back and jumps down to entryPosition, and no door is opened.
		m_Param = pParam;
		m_Decoparts = decoparts;

		// 座標系
		// 入る前
		Vector3	entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		// 戸口
		Vector3	thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
		// 中腹
		Vector3	middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;
		// 座る
		Vector3	stayPosition = m_Decoparts.transform.localPosition + m_Param.stayPoint;
		
		// 入口の前で座って待つ
		animeManager.PlayLoop(CharaAnime.Wait);
		
		// キャラジャンプで四阿の屋根の上に乗る
		SetLookDirection(thresholdPosition);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		
		while( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}
		
		// ジャンプを呼び出す
		PlayJumpMotionAsync(thresholdPosition);
		yield return null;

		// 寝る向き
		Character.DIRECTION sitDirection = 
			(((middlePosition.x < stayPosition.x) ? Character.DIRECTION.RIGHT	: Character.DIRECTION.LEFT)	|
			 ((middlePosition.y < stayPosition.y+0.3f) ? Character.DIRECTION.FRONT	: Character.DIRECTION.REVERSE));
		
		// The facing ORs a horizontal and a vertical flag. It is RIGHT when stay is to the right
		// of middle, else LEFT, and FRONT when middle.y is below stay.y + 0.3, else REVERSE. With
		// middle (0, 0) and stay (1, -0.2) it is RIGHT | FRONT, since 0 < 0.1.
		character.Direction = sitDirection;

		// SleepBegin plays once while the slide runs, and Sleeping loops only after arrival.
		animeManager.Play(CharaAnime.SleepBegin);
		
		// 中腹から屋根に乗る
		{
			// The slide starts from middlePosition, not from where the jump left the character,
			// and takes thresholdPointReachTime.
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( middlePosition,
												 stayPosition,
												 now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		animeManager.PlayLoop(CharaAnime.Sleeping);

			
		// The position is set to stayPosition once more after the loop, exactly on the target.
		SetPosition(stayPosition);

		// 眠るアニメーションを指定した時間だけ再生する。外部への中断要求あり。
		WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		yield return null;
		
		// 起きる
		animeManager.Play(CharaAnime.SleepEnd);
		
		// 入口まで戻る
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( stayPosition, thresholdPosition, now / limit );
				SetPosition( position );
				
				yield return null;
			}
		}
		
		// Snaps to thresholdPosition after the slide back, as the starting point of the jump down.
		SetPosition( thresholdPosition );
		
		// 入口側をみて、そのままジャンプして入口に降りる
		SetLookDirection(entryPosition);

		// The jump down passes the default speed and height explicitly, while the jump up passed
		// only the target.
		PlayJumpMotionAsync(entryPosition,
							DEFAULT_JUMP_SPEED,
							DEFAULT_JUMP_HEIGHT);
		yield return null;

		yield return null;
	}

	/// <summary>
	/// 四阿から四阿の周りで遊ぶ
	/// </summary>
	/// <param name="pParam">P parameter.</param>
	/// <param name="decoparts">Decoparts.</param>
	private IEnumerator	_BackWardsRoutes(Pavilion.RoutineParam pParam,
											Pavilion decoparts)
	{
		// Walks the part's aroundRoute in order from the current position. It runs back to
		// entryPosition when a route is marked End or a shadow action fires.
		m_Param = pParam;
		m_Decoparts = decoparts;

		Pavilion.Route[]	routes = m_Param.aroundRoute;
		
		// 始点の座標
		Vector3	entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		
		// 座る
		animeManager.PlayLoop(CharaAnime.Wait);
		
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		
		while( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}
		
		int		index = 0;
		while(index < routes.Length)
		{
			// Route points are used as given, without adding the part's local position as the
			// entry point does.
			Pavilion.Route	curRoute = routes[index];
			
			Vector3		fromPosition = GetPosition();
			Vector3		toPosition = curRoute.Point;
			
			character.Direction = _GetDirection(fromPosition, toPosition);
			
			CharaAnime		anime = curRoute.SetWalk ? CharaAnime.Walk : CharaAnime.Run;
			
			// The value passed is the planar distance divided by thresholdPointReachTime, and the
			// cast to Vector2 drops z. With a distance of 3 and a reach time of 1.5 it is 2.
			PlayLoopAnimeAndTransformAsync(anime, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / m_Param.thresholdPointReachTime);
			yield return null;
			
			// The idle look and random animation run only when the route asks for a late action
			// and the part's CanLateAction allows it.
			if(curRoute.LateAction && m_Decoparts.CanLateAction())
			{
				LookAround(Random.Range(1.0f, 3.0f));
				RunAsyncAndBlockedResume(_AroundRandomAnimation());
				yield return null;
			}
	
			// A shadow reaction needs the route's SpriteAction flag, the part's shadow enabled and
			// a route type of Shadow. It sets m_Shudder, which makes the final reaction Angry, and
			// ends the walk.
			if(curRoute.SpriteAction && m_Decoparts.HasShadowEnabled() && curRoute.type == Pavilion.Route.SpriteActionType.Shadow)
			{
				Shudder(1.6f, 0.07f, 0.08f );
				m_Shudder = true;
				yield return null;
				
				// 入口側を向く
				SetLookDirection(entryPosition);
				
				// 入口まで走る
				GotoRunningLiner(entryPosition);
				
				yield return null;
				break;
			}
			
			// 終了ならループを抜ける
			if(curRoute.End)
			{
				// 入口側を向く
				SetLookDirection(entryPosition);
				
				// 入口まで走る
				GotoRunningLiner(entryPosition);

				yield return null;
				break;
			}
			
			// Without End or a shadow action the loop runs past the last route and leaves the
			// character at its point, with no run back to the entry.
			++index;
		}
		yield return null;
	}

	/// <summary>
	/// 四阿を上る
	/// </summary>
	/// <param name="pParam">P parameter.</param>
	/// <param name="decoparts">Decoparts.</param>
	private IEnumerator	_UpFloorRoutes(Pavilion.RoutineParam pParam,
										Pavilion decoparts)
	{
		// Enters through the door to middlePosition and walks aroundRoute. It then comes back to
		// stayPosition or middlePosition and leaves by the same door, and mask shop and high tower
		// parts get their own sub-door and idle handling.
		m_Param = pParam;
		m_Decoparts = decoparts;
		
		// 座標系
		// 入る前
		Vector3	entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		// 戸口
		Vector3	thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
		// 中腹
		Vector3	middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;
		// 座る
		Vector3	stayPosition = m_Decoparts.transform.localPosition + m_Param.stayPoint;
		
		// 入口の前で座って待つ
		animeManager.PlayLoop(CharaAnime.Wait);
		
		// 入口の方を向く
		SetLookDirection(thresholdPosition);
		
		// 方向変更を反映させる
		animeManager.UpdateImage();
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		
		while( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		
		animeManager.PlayLoop(CharaAnime.Run);
		
		// 入口に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( entryPosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Run);
		
		// 座る場所に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, middlePosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		m_Decoparts.CloseDoor();
		
		// ルールコース用の変数
		Pavilion.Route[]	routes = m_Param.aroundRoute;
		
		// 座る
		animeManager.PlayLoop(CharaAnime.Wait);
		// The high tower part waits one frame here instead of half a second before locking again.
		if(m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_HIGH_TOWER)
		{
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
		}
		m_Decoparts.RequestLockAnimation(true);
		
		while( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}
		
		int		index = 0;
		while(index < routes.Length)
		{
			// A null entry ends the whole coroutine at once, so the return walk, door close and
			// lock release below do not run for it.
			if( routes[index] == null ){
				yield break;
			}
			
			Pavilion.Route	curRoute = routes[index];
			
			Vector3		fromPosition = GetPosition();
			Vector3		toPosition = curRoute.Point;
			
			character.Direction = _GetDirection(fromPosition, toPosition);
			
			CharaAnime		anime = curRoute.SetWalk ? CharaAnime.Walk : CharaAnime.Run;
			
			// Walking halves thresholdPointReachTime and running doubles it, and the result
			// divides the distance. With a reach time of 1 and a distance of 3, a walk passes 6
			// and a run 1.5.
			float	speed = curRoute.SetWalk ?
								m_Param.thresholdPointReachTime / 2.0f :
								m_Param.thresholdPointReachTime * 2;
			// The sub door opens before the move for the End route of a mask shop or any route
			// with openSubDoor, and closes after it.
			if( curRoute.End &&
				m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP ){
				m_Decoparts.OpenSubDoor();
			}
			if( curRoute.openSubDoor ){
				m_Decoparts.OpenSubDoor();
			}			
			// The high tower also calls SetLookDirection toward each point after the _GetDirection
			// facing is set.
			if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_HIGH_TOWER ){
				SetLookDirection(toPosition);
			}			

			// warp moves the character in one step. The other two branches make the same call,
			// differing only in the anime and speed picked above.
			if(curRoute.warp)
			{
				
				SetPosition(toPosition);
				yield return null;
			}
			else if(curRoute.SetWalk == false)
			{
				PlayLoopAnimeAndTransformAsync(anime, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / speed);
				yield return null;
			}
			else
			{
				PlayLoopAnimeAndTransformAsync(anime, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / speed);
				yield return null;
			}
			
			if( curRoute.End &&
				m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP ){
				m_Decoparts.CloseSubDoor();
			}
			if( curRoute.openSubDoor ){
				m_Decoparts.CloseSubDoor();
			}			
			if(curRoute.LateAction && m_Decoparts.CanLateAction())
			{
				// 装飾パーツの動作が終わるまでアイドル状態の動きをする
				float 	lookTime = 0f;
				// For mask shop and high tower the idle lasts half the part's play time, measured
				// with Time.time. Each frame plays Wait, then with probability 0.7 starts a random
				// animation, otherwise LookAround for 1 to 3 seconds.
				if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP ||
					m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_HIGH_TOWER ){
					lookTime = m_Decoparts.GetPlayTime() / 2f;
					
					float	time = UnityEngine.Time.time;
					while( lookTime > UnityEngine.Time.time - time ){
						animeManager.PlayLoop(CharaAnime.Wait);
						// 7割の確率でランダムアニメ、3割で覗き込むと左右に首アニメ
						if( Random.Range( 0f, 1f ) <= 0.7f ){
							RunAsyncAndBlockedResume(_AroundRandomAnimation());
						}
						else{
							LookAround(Random.Range(1.0f, 3.0f));
						}
					yield return null;
					}
				}
				else
				{
					// 覗き込むと左右に首アニメして、その間にアニメを入れる
					lookTime = Random.Range(1.0f, 3.0f);
					// Other parts look around for a random 1 to 3 seconds and then start one
					// random animation.
					LookAround(lookTime);
					
					RunAsyncAndBlockedResume(_AroundRandomAnimation());
				}
				
				yield return null;
			}
			
			// 終了ならループを抜ける
			if(curRoute.End)
			{
				ended = true;
				yield return null;
				break;
			}
			
			++index;
		}

		// The way down starts from the last array entry, which is the point reached only when the
		// loop ran to the final route. It lerps to stayPosition over stayPointReachTime before the
		// snap to middlePosition.
		if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP ||
			m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_HIGH_TOWER ){
			// 中腹に降りる
			animeManager.PlayLoop(CharaAnime.Run);
			
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			
			SetLookDirection(stayPosition);
			if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP )
			{
				// 戸を開ける
				m_Decoparts.OpenSubDoor();
			}
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( routes[routes.Length-1].Point, stayPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
			if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP )
			{
				// 戸を閉める
				m_Decoparts.CloseSubDoor();
			}

			if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_HIGH_TOWER )
			{
				LookAround(Random.Range(1.0f, 3.0f));
				yield return null;
			}

			
			// This snap puts the character at middlePosition, where the return leg below starts.
			SetPosition(middlePosition);
			yield return null;
		}
		else{

			// 座る位置の方に向く
			SetLookDirection(stayPosition);
			// Other parts run to stayPosition, while the return leg below still lerps from
			// middlePosition.
			GotoRunningLiner(stayPosition);
		}
		yield return null;

		// The high tower already looked around on the way down, so only other types look around
		// here.
		if( m_Decoparts.D_Type != Pavilion.DecoType.WATER_SIDE_HIGH_TOWER )
		{
			LookAround(Random.Range(1.0f, 3.0f));
			yield return null;
		}
		
		// 後ろ向く
		SetLookDirection(middlePosition);
		
		yield return null;
		
		// 入口に開けて戻る
		m_Decoparts.OpenDoor();
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(thresholdPosition);
		
		// 入口に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( middlePosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		// 入口の戸口まで戻る
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(entryPosition);
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, entryPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		m_Decoparts.CloseDoor();
		
		// The lock release after the final door close ends the visit.
		m_Decoparts.RequestLockAnimation(false);
		
		yield return null;
	}

	/// <summary>
	/// 四阿3層に上る
	/// </summary>
	/// <param name="pParam">P parameter.</param>
	/// <param name="decoparts">Decoparts.</param>
	private IEnumerator	_UpFloorThirdRoutes(Pavilion.RoutineParam pParam,
											Pavilion decoparts)
	{
		// Enters to middlePosition, is then placed at upperPosition and walks aroundRoute on the
		// upper floor. It returns via middlePosition and thresholdPosition to endPosition rather
		// than entryPosition.
		m_Param = pParam;
		m_Decoparts = decoparts;
		
		// 座標系
		// 入る前
		Vector3	entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		// 戸口
		Vector3	thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
		// 中腹
		Vector3	middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;
		// 上層部
		Vector3	upperPosition = m_Decoparts.transform.localPosition + m_Param.upperPoint;
		// 終点
		Vector3	endPosition = m_Decoparts.transform.localPosition + m_Param.upperEndPoint;
		
		// 入口の前で座って待つ
		animeManager.PlayLoop(CharaAnime.Wait);
		
		// 入口の方を向く
		SetLookDirection(thresholdPosition);
		
		// 方向変更を反映させる
		animeManager.UpdateImage();
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		
		while( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		
		animeManager.PlayLoop(CharaAnime.Run);
		
		// 入口に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( entryPosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Run);
		
		// 座る場所に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, middlePosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		m_Decoparts.CloseDoor();
		// After the door closes the character is moved straight to upperPosition with no travel.
		SetPosition( upperPosition );
		yield return null;
		
		// ルールコース用の変数
		Pavilion.Route[]	routes = m_Param.aroundRoute;
		
		// 座る
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		
		while( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}
		
		int		index = 0;
		while(index < routes.Length)
		{
			if( routes[index] == null ){
				yield break;
			}
			
			Pavilion.Route	curRoute = routes[index];
			
			Vector3		fromPosition = GetPosition();
			Vector3		toPosition = curRoute.Point;
			
			// 塔の場合は移動先の方を向く
			if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_TOWER )
			{
				// Towers face the target through SetLookDirection; other types get the
				// _GetDirection flags.
				SetLookDirection( toPosition );
			}
			else
			{
				character.Direction = _GetDirection(fromPosition, toPosition);
			}
			
			CharaAnime		anime = curRoute.SetWalk ? CharaAnime.Walk : CharaAnime.Run;

			animeManager.UpdateImage();
			
			float	speed = curRoute.SetWalk ?
								m_Param.thresholdPointReachTime / 2.0f :
								m_Param.thresholdPointReachTime * 2;
			
			// A jump first shifts the character by the part's ThirdProofOffset, waits a frame,
			// then jumps from there to the route point.
			if(curRoute.routeJump)
			{
				// ジャンプで移動する
				SetPosition(GetPosition()+m_Decoparts.ThirdProofOffset);
				yield return null;
				PlayJumpMotionAsync(toPosition);
				yield return null;
			}
			else if(curRoute.warp)
			{
				SetPosition(toPosition);
				yield return null;
			}
			else
			{
				PlayLoopAnimeAndTransformAsync(anime, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / speed);
				yield return null;
			}
			
			// Unlike _UpFloorRoutes, the late action here does not check CanLateAction.
			if(curRoute.LateAction)
			{
				
				LookAround(Random.Range(1.0f, 3.0f));
				RunAsyncAndBlockedResume(_AroundRandomAnimation());
				yield return null;
			}
			
			// LongAction hands the part's play time, the route and thresholdPointReachTime to
			// _LongRandomAction, which uses the last as its slide time.
			if(curRoute.LongAction)
			{
				RunAsyncAndBlockedResume(_LongRandomAction(m_Decoparts.GetPlayTime(), curRoute, m_Param.thresholdPointReachTime));
				yield return null;
			}
			
			// 終了ならループを抜ける
			if(curRoute.End)
			{
				ended = true;
				yield return null;
				break;
			}
			
			++index;
		}

		// ここから入口に戻る
		LookAround(Random.Range(1.0f, 3.0f));
		yield return null;
		
		// 中腹の方に向く
		SetLookDirection(middlePosition);
		// GotoRunningLiner brings the character to middlePosition from wherever the route ended.
		GotoRunningLiner(middlePosition);
		yield return null;
		
		// 入口に開けて戻る
		Character.DIRECTION	beforeDirection = character.Direction;

		// The direction from before SetLookDirection is kept, so UpdateImage runs after the leg
		// only when the facing actually changed.
		m_Decoparts.OpenDoor();
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(thresholdPosition);
		// 入口に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( middlePosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		if (beforeDirection != character.Direction) {
			animeManager.UpdateImage();
		}

		yield return null;
		
		// 入口側に向く
		animeManager.PlayLoop(CharaAnime.Run);
		// The last leg ends at endPosition, where the door closes and the lock is released.
		SetLookDirection(endPosition);
		beforeDirection = character.Direction;
		// 入口の戸口まで戻る
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, endPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		if (beforeDirection != character.Direction) {
			animeManager.UpdateImage();
		}

		yield return null;
		
		m_Decoparts.CloseDoor();
		
		m_Decoparts.RequestLockAnimation(false);
		
		yield return null;
	}

	/// <summary>
	/// ひとしきり鳴いたらランダムで一つアニメーションをします
	/// </summary>
	/// <returns>The random animation.</returns>
	private IEnumerator		_RandomAnimation()
	{
		// 影の揺れが発生したら怒る
		if( m_Shudder )
		{
			// Angry depends on m_Shudder, which is set only in _BackWardsRoutes.
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
		}
		else
		{
			// Random.Range with ints excludes the upper bound, so 0, 1 and 2 are picked with equal
			// chance.
			switch(Random.Range(0, 3))
			{
				case 0:
					PlayAnimeAsync(CharaAnime.Glad);
					yield return null;
					break;
				case 1:
					PlayAnimeAsync(CharaAnime.FarmCare);
					yield return null;
					break;
				case 2:
					PlayAnimeAsync(CharaAnime.Surprise);
					yield return null;
					break;
			}
		}
		yield return null;
	}

	/// <summary>
	/// 周りにいると遊びます
	/// ランダム入れ
	/// </summary>
	/// <returns></returns>
	private IEnumerator		_AroundRandomAnimation()
	{
		// Range(0, 4) gives 0 to 3. Case 3 plays nothing, so one pick in four adds no animation.
		switch(Random.Range(0, 4))
		{
			case 0:
				PlayAnimeAsync(CharaAnime.DrumNoTool, 6);
				yield return null;
				break;
			case 1:
				PlayAnimeAsync(CharaAnime.Glad, 4);
				yield return null;
				break;
			case 2:
				PlayAnimeAsync(CharaAnime.Dance, 6);
				yield return null;
				break;
			case 3:
				yield return null;
				break;
		}
		yield return null;
	}

	/// <summary>
	/// 長い時間滞在して何かをする
	/// </summary>
	/// <returns></returns>
	private IEnumerator		_LongRandomAction(float totalTime, Pavilion.Route pRoute, float interval)
	{
		// The target is the route point plus the part's RevisionTurn of roofOffset, and the start
		// is remembered so the character returns there.
		Vector3		toPosition = pRoute.Point + m_Decoparts.RevisionTurn(m_Param.roofOffset);
		Vector3		nowPosition = GetPosition();
		switch(pRoute.actionType)
		{
			case Pavilion.Route.LongActionType.Sleep:
				// Same flag rule as the roof sleep: RIGHT or LEFT by x, and FRONT when the start's
				// y is below the target's y + 0.3.
				Character.DIRECTION	sitDirection = 
					(((nowPosition.x < toPosition.x) ? Character.DIRECTION.RIGHT	: Character.DIRECTION.LEFT)	|
					 ((nowPosition.y < toPosition.y+0.3f) ? Character.DIRECTION.FRONT	: Character.DIRECTION.REVERSE));
				
				character.Direction = sitDirection;
				animeManager.Play(CharaAnime.SleepBegin);
			{
				// Both slides take interval seconds, and each ends with an exact SetPosition on
				// its end point.
				float		now = 0.0f;
				
				float	limit = interval;
				while( now < limit )
				{
					now += Time.deltaTime;
					Vector3	position = Vector3.Lerp( nowPosition,
													 toPosition,
													 now / limit );
					SetPosition(position);
					
					yield return null;
				}
			}
				animeManager.PlayLoop(CharaAnime.Sleeping);
				SetPosition(toPosition);
			
				
				// The sleep lasts totalTime, which the caller gives as the part's play time.
				WaitForSecondWithRequestingAbort(totalTime);
				yield return null;
				
				animeManager.Play(CharaAnime.SleepEnd);
				
			{
				float		now = 0.0f;
				
				float	limit = interval;
				while( now < limit )
				{
					now += Time.deltaTime;
					Vector3	position = Vector3.Lerp( toPosition,
													 nowPosition,
													 now / limit );
					SetPosition(position);
					
					yield return null;
				}
			}
				
				SetPosition(nowPosition);
				
				yield return null;
				break;
			
			
			// Rundom only spends a frame; no action is played.
			case Pavilion.Route.LongActionType.Rundom:
				
				yield return null;
				break;
		}
		
		yield return null;
	}

	#endregion
	/// <summary>
	/// 四阿に入って、池の周りで遊ぶ
	/// </summary>
	/// <param name="pParam">P parameter.</param>
	/// <param name="decoparts">Decoparts.</param>
	private IEnumerator	_WaterPlayRoutes(Pavilion.RoutineParam	pParam,
											Pavilion decoparts)
	{
		// Follows the same sequence as _UpFloorRoutes, except that routes have no warp case and
		// the high tower does not turn toward each point.
		m_Param = pParam;
		m_Decoparts = decoparts;
		
		// 座標系
		// 入る前
		Vector3	entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		// 戸口
		Vector3	thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
		// 中腹
		Vector3	middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;
		// 座る
		Vector3	stayPosition = m_Decoparts.transform.localPosition + m_Param.stayPoint;
		
		// 入口の前で座って待つ
		animeManager.PlayLoop(CharaAnime.Wait);
		
		// キャラの中入る
		//回転座標をあわせる
		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage();
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		
		while( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		
		animeManager.PlayLoop(CharaAnime.Run);
		
		// 入口に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( entryPosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Run);
		
		// 座る場所に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, middlePosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		m_Decoparts.CloseDoor();
		
		// ルールコース用の変数
		Pavilion.Route[]	routes = m_Param.aroundRoute;
		
		// 座る
		animeManager.PlayLoop(CharaAnime.Wait);
		if(m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_HIGH_TOWER)
		{
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
		}
		m_Decoparts.RequestLockAnimation(true);
		
		while( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}
		
		int		index = 0;
		while(index < routes.Length)
		{
			if( routes[index] == null ){
				yield break;
			}
			
			Pavilion.Route	curRoute = routes[index];
			
			Vector3		fromPosition = GetPosition();
			Vector3		toPosition = curRoute.Point;
			
			character.Direction = _GetDirection(fromPosition, toPosition);
			
			CharaAnime		anime = curRoute.SetWalk ? CharaAnime.Walk : CharaAnime.Run;
			
			float	speed = curRoute.SetWalk ?
				m_Param.thresholdPointReachTime / 2.0f :
				m_Param.thresholdPointReachTime * 2;
			if( curRoute.End &&
				m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP ){
				m_Decoparts.OpenSubDoor();
			}
			if( curRoute.openSubDoor ){
				m_Decoparts.OpenSubDoor();
			}			

			if(curRoute.SetWalk == false)
			{
				PlayLoopAnimeAndTransformAsync(anime, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / speed);
				yield return null;
			}
			else
			{
				PlayLoopAnimeAndTransformAsync(anime, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / speed);
				yield return null;
			}
			
			if( curRoute.End &&
				m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP ){
				m_Decoparts.CloseSubDoor();
			}
			if( curRoute.openSubDoor ){
				m_Decoparts.CloseSubDoor();
			}			
			if(curRoute.LateAction && m_Decoparts.CanLateAction())
			{
				// 装飾パーツの動作が終わるまでアイドル状態の動きをする
				float 	lookTime = 0f;
				if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP ||
					m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_HIGH_TOWER ){
					lookTime = m_Decoparts.GetPlayTime() / 2f;
					
					float	time = UnityEngine.Time.time;
					while( lookTime > UnityEngine.Time.time - time ){
						animeManager.PlayLoop(CharaAnime.Wait);
						// 7割の確率でランダムアニメ、3割で覗き込むと左右に首アニメ
						if( Random.Range( 0f, 1f ) <= 0.7f ){
							RunAsyncAndBlockedResume(_AroundRandomAnimation());
						}
						else{
							LookAround(Random.Range(1.0f, 3.0f));
						}
					yield return null;
					}
				}
				else
				{
					// 覗き込むと左右に首アニメして、その間にアニメを入れる
					lookTime = Random.Range(1.0f, 3.0f);
					LookAround(lookTime);
					
					RunAsyncAndBlockedResume(_AroundRandomAnimation());
				}
				
				yield return null;
			}
			
			// 終了ならループを抜ける
			if(curRoute.End)
			{
				ended = true;
				yield return null;
				break;
			}
			
			++index;
		}
		
		if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP ||
			m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_HIGH_TOWER ){
			// 中腹に降りる
			animeManager.PlayLoop(CharaAnime.Run);
			
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			
			SetLookDirection(stayPosition);
			if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP )
			{
				// 戸を開ける
				m_Decoparts.OpenSubDoor();
			}
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( routes[routes.Length-1].Point, stayPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
			if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_MASK_SHOP )
			{
				// 戸を閉める
				m_Decoparts.CloseSubDoor();
			}
			
			if( m_Decoparts.D_Type == Pavilion.DecoType.WATER_SIDE_HIGH_TOWER )
			{
				LookAround(Random.Range(1.0f, 3.0f));
				yield return null;
			}
			
			
			SetPosition(middlePosition);
			yield return null;
		}
		else{
			
			// 座る位置の方に向く
			SetLookDirection(stayPosition);
			GotoRunningLiner(stayPosition);
		}
		yield return null;
		
		if( m_Decoparts.D_Type != Pavilion.DecoType.WATER_SIDE_HIGH_TOWER )
		{
			LookAround(Random.Range(1.0f, 3.0f));
			yield return null;
		}
		
		// 後ろ向く
		SetLookDirection(middlePosition);
		
		yield return null;
		
		// 入口に開けて戻る
		m_Decoparts.OpenDoor();
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(thresholdPosition);
		
		// 入口に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( middlePosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		// 入口の戸口まで戻る
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(entryPosition);
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, entryPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		m_Decoparts.CloseDoor();
		
		m_Decoparts.RequestLockAnimation(false);
		
		yield return null;
	}

	/// <summary>
	/// 四阿に入って、池の周りで遊ぶ
	/// </summary>
	/// <param name="pParam">P parameter.</param>
	/// <param name="decoparts">Decoparts.</param>
	private IEnumerator	_RipplePlayRoutes(Pavilion.RoutineParam	pParam,
											Pavilion decoparts)
	{
		// Enters to middlePosition, is placed at upperPosition and walks aroundRoute with crawl,
		// jump, warp and ripple actions. It finally runs to endPosition, with no door or lock call
		// after the loop.
		m_Param = pParam;
		m_Decoparts = decoparts;
		
		// 座標系
		// 入る前
		Vector3	entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		// 戸口
		Vector3	thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
		// 中腹
		Vector3	middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;
		// 上層部
		Vector3	upperPosition = m_Decoparts.transform.localPosition + m_Param.upperPoint;
		// 終点
		Vector3	endPosition = m_Decoparts.transform.localPosition + m_Param.upperEndPoint;
		
		// 入口の前で座って待つ
		animeManager.PlayLoop(CharaAnime.Wait);
		
		// 入口の方を向く
		SetLookDirection(thresholdPosition);
		
		// 方向変更を反映させる
		animeManager.UpdateImage();
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		
		while( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		
		animeManager.PlayLoop(CharaAnime.Run);
		
		// 入口に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.thresholdPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( entryPosition, thresholdPosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Run);
		
		// 座る場所に進む
		{
			float		now = 0.0f;
			float	limit = m_Param.stayPointReachTime;
			while( now < limit )
			{
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( thresholdPosition, middlePosition, now / limit );
				SetPosition(position);
				
				yield return null;
			}
		}
		
		yield return null;
		
		m_Decoparts.CloseDoor();
		SetPosition( upperPosition );
		yield return null;
		
		// ルールコース用の変数
		Pavilion.Route[]	routes = m_Param.aroundRoute;
		
		// 座る
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		
		while( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}
		
		int		index = 0;
		while(index < routes.Length)
		{
			if( routes[index] == null ){
				yield break;
			}
			
			Pavilion.Route	curRoute = routes[index];
			
			Vector3		fromPosition = GetPosition();
			Vector3		toPosition = curRoute.Point;
			
			character.Direction = _GetDirection(fromPosition, toPosition);
			
			CharaAnime		anime = curRoute.SetWalk ? CharaAnime.Walk : CharaAnime.Run;
			
			// Crawls share the walking speed of thresholdPointReachTime / 2, and other moves use
			// twice the reach time.
			float	speed = (curRoute.SetWalk || curRoute.setCrawlBack || curRoute.setCrawlFront) ?
				m_Param.thresholdPointReachTime / 2.0f :
				m_Param.thresholdPointReachTime * 2;
			if( curRoute.openSubDoor ){
				m_Decoparts.OpenSubDoor();
			}			
			
			// The branches are checked in order, so a route with several flags takes only the
			// first: crawl front, crawl back, obstacle jump, long action, jump, warp, else a
			// straight run.
			if(curRoute.setCrawlFront)
			{
				anime = CharaAnime.CrawlFront;
				// 匍匐前進移動
				PlayLoopAnimeAndTransformAsync(anime, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / speed);
				yield return null;
			}
			else if(curRoute.setCrawlBack)
			{
				anime = CharaAnime.CrawlBack;
				// 匍匐後退移動
				PlayLoopAnimeAndTransformAsync(anime, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / speed);
				yield return null;
			}
			else if(curRoute.avoidObstacle)
			{
				// Obstacle avoidance moves the same way as routeJump: offset by ThirdProofOffset,
				// one frame, then a jump to the point.
				SetPosition(GetPosition()+m_Decoparts.ThirdProofOffset);
				yield return null;
				
				PlayJumpMotionAsync(toPosition);
				yield return null;
			}
			else if(curRoute.LongAction)
			{
				// A long action first moves to the point, then runs _WaitAction for the part's
				// play time, which makes ripples there.
				PlayLoopAnimeAndTransformAsync(anime, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / speed);
				yield return null;
				
				// 入水に向けて悩む
				RunAsyncAndBlockedResume(_WaitAction(m_Decoparts.GetPlayTime()));
				yield return null;
			}
			else if(curRoute.routeJump)
			{
				// ジャンプで移動する
				SetPosition(GetPosition()+m_Decoparts.ThirdProofOffset);
				yield return null;
				PlayJumpMotionAsync(toPosition);
				yield return null;
			}
			else if(curRoute.warp)
			{
				// ワープ
				SetPosition(toPosition);
				yield return null;
			}
			else
			{
				// 四阿のブリッジに直進
				SetLookDirection(toPosition);
				animeManager.UpdateImage();
				animeManager.PlayLoop(CharaAnime.Run);
				// The straight run ignores speed and takes stayPointReachTime whatever the
				// distance.
				float		now = 0.0f;
				float	limit = m_Param.stayPointReachTime;
				while( now < limit )
				{
					now += Time.deltaTime;
					Vector3	position = Vector3.Lerp( fromPosition, toPosition, now / limit );
					SetPosition(position);
					
					yield return null;
				}
				yield return null;
			}
			if( curRoute.openSubDoor ){
				m_Decoparts.CloseSubDoor();
			}			
			
			// 終了ならループを抜ける
			if(curRoute.End)
			{
				ended = true;
				yield return null;
				break;
			}
			
			++index;
		}
		
		// 終点に向かう
		SetLookDirection(endPosition);
		// endPosition is the part's upperEndPoint offset by its local position.
		GotoRunningLiner(endPosition);
		yield return null;
	}
	
	// 水のなかをうながすアニメーションを再生する
	private IEnumerator	_WaitAction(float pInterval)
	{
		// Keeps three timers: total elapsed time against pInterval, time in the current action
		// against its interval, and time since the last ripple.
		float		_playTime = pInterval;
		float		_nowTime = 0;
		
		float		_actionTime = 0;
		float		_actionInterval = 0;
		
		float		_rippleTimer = 0;
		float		_rippleTotalTimer = 0;
		
		while(_nowTime < _playTime)
		{
			// A new action is chosen whenever _actionTime is zero, that is on the first frame and
			// after each reset; its interval is four loops of its animation.
			if(_actionTime == 0)
			{
				switch(Random.Range(0, 3))
				{
					case 0:
					{
						_actionInterval = animeManager.GetAnimeLength(CharaAnime.GladMute) * 4;
						// ふり向きダンス
						animeManager.PlayLoop(CharaAnime.GladMute);
					}
						break;
					case 1:
					{
						_actionInterval = animeManager.GetAnimeLength(CharaAnime.Turn) * 4;
						// ターン
						animeManager.PlayLoop(CharaAnime.Turn);
					}
						break;
					case 2:
					{
						_actionInterval = animeManager.GetAnimeLength(CharaAnime.Dance) * 4;
						// ダンス
						animeManager.PlayLoop(CharaAnime.Dance);
					}
						break;
				}
			}
			if(_rippleTimer == 0)
			{
				// The ripple period is one animation length. For example, a Turn of 0.5 s gives an
				// action interval of 2 s and a ripple about every 0.5 s.
				_rippleTotalTimer = _actionInterval / 4;
			}
			
			_nowTime += Time.deltaTime;
			
			_actionTime += Time.deltaTime;
			
			_rippleTimer += Time.deltaTime;
			
			// Resetting to zero makes the next frame pick a new action.
			if(_actionInterval < _actionTime)
			{
				_actionTime = 0;
			}
			
			// Each ripple is created at the character's current position with the route action
			// type; the Ripple sound plays and the ripple timer restarts.
			if(_rippleTotalTimer < _rippleTimer)
			{
				Vector3	pos = GetPosition();
				
				m_Decoparts.RippeCreate(pos, m_Param.actionType);
				
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
				_rippleTimer = 0;
			}
			yield return null;
		}
		yield return null;
	}

	#region privateMethod
	/// <summary>
	/// 向いている方の取得
	/// </summary>
	/// <returns>The direction.</returns>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	private Character.DIRECTION		_GetDirection(Vector3 from, Vector3 to)
	{
		// RIGHT when to.x is greater, else LEFT, and REVERSE when from.y is below to.y + 0.3, else
		// FRONT. From (0, 0) to (2, -0.5) gives RIGHT | FRONT because 0 is not below -0.2. The
		// vertical mapping differs from the sleep facing, which picks FRONT for the same test.
		Character.DIRECTION	direction =
			(((from.x < to.x) ? Character.DIRECTION.RIGHT	: Character.DIRECTION.LEFT)	|
				((from.y < to.y+0.3f) ? Character.DIRECTION.REVERSE: Character.DIRECTION.FRONT));
		return direction;
	}

	#endregion
}
