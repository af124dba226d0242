/*
 * Runs a character on three autumn decorations: the leaves bed, the leaf waterfall and the saury.
 * The route is picked from the runtime type of the routine parameter and from the decoration's
 * m_DecoType. Each route builds entry, middle and stay points from the decoration's local position
 * and picks a random stay time. It then moves the character in, plays a pose or loop chosen by
 * ActionType, and returns to the entry point. The stored m_Param later tells OnFinished which
 * decoration's Finish to call. The saury's Playing flag links its ACTION routine to the routines
 * that wait on it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 秋_落ち葉ベット動作
/// </summary>
public class CharacterState_Decoparts_AutamnLeavesBed : CharacterState_DecopartsBase
{

	/// <summary>
	/// パラメータ
	/// </summary>
	private object	m_Param;

	public CharacterState_Decoparts_AutamnLeavesBed(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_AutamnLeavesBed)	{}
	
	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		if (decoparts != null)
		{
			// The two type tests are independent; a parameter matches at most one of them, which
			// picks the cast used for the decoration.
			if(m_Param is AutamnLeavesBed.RoutineParam) {
				var param = (AutamnLeavesBed.RoutineParam)m_Param;
				if(param != null) {
					((AutamnLeavesBed)decoparts).Finish(param.useFlag);
				}
			}
			if(m_Param is AutamnSaries.RoutineParam) {
				var param = (AutamnSaries.RoutineParam)m_Param;
				if(param != null) {
					((AutamnSaries)decoparts).Finish(param.useFlag);
					// Only the saury routine with index 0 resets the saury after Finish.
					if(param.index==0) {
						((AutamnSaries)decoparts).ResetSaury();
					}
				}
			}
		}
	}

	/// <summary>
	/// デコパーツ移動中呼び出し
	/// </summary>
	/// 
	/// <returns>コルーチン</param>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if(decoparts!=null) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			// The reset follows the decoration's runtime type: leaf particles for the leaves bed,
			// the saury state for the saury.
			if(decoparts is AutamnLeavesBed) {
				((AutamnLeavesBed)decoparts).ParticleReset();
			}
			if(decoparts is AutamnSaries) {
				((AutamnSaries)decoparts).ResetSaury();
			}
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}
	
	/// <summary>
	/// デコパーツ到着中呼び出し
	/// </summary>
	/// 
	/// <returns>コルーチン</param>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;
		if(m_Param is AutamnLeavesBed.RoutineParam) {
			AutamnLeavesBed.RoutineParam     param = (AutamnLeavesBed.RoutineParam)param_;
			AutamnLeavesBed m_Decoparts = (AutamnLeavesBed)decoparts;
			// LEAVES_BED and WATER_FALL share one parameter type but run different routes; any
			// other deco type runs nothing.
			switch(m_Decoparts.m_DecoType) {
			case AutamnLeavesBed.DECO_TYPE.LEAVES_BED:
				RunAsyncAndBlockedResume(_RouteBed(m_Decoparts, param));
				break;
			case AutamnLeavesBed.DECO_TYPE.WATER_FALL:
				RunAsyncAndBlockedResume(_RouteWaterFall(m_Decoparts, param));
				break;
			default:
				break;
			}
		}
		// Both type checks run one after the other, but m_Param can match only one, so at most one
		// route starts.
		if(m_Param is AutamnSaries.RoutineParam) {
			AutamnSaries.RoutineParam     param = (AutamnSaries.RoutineParam)param_;
			AutamnSaries m_Decoparts = (AutamnSaries)decoparts;
			switch(m_Decoparts.m_DecoType) {
			case AutamnSaries.DECO_TYPE.SAURY:
				RunAsyncAndBlockedResume(_RouteSaury(m_Decoparts, param));
				break;
			default:
				break;
			}
		}
		yield return null;
	}

//---------------------------------------------------------------------------------
	/// <summary>
	/// 落ち葉ベットルーチン
	/// </summary>
	/// <returns>コルーチン</returns>
	protected IEnumerator _RouteBed(
									  AutamnLeavesBed decoparts,
									  AutamnLeavesBed.RoutineParam param_)
	{
		var 			   param = param_;
		var m_Decoparts = decoparts;
		var 	entryPoint = decoparts.transform.localPosition + param.entryPoint;
		var  middlePoint = decoparts.transform.localPosition + param.middlePoint;
		var  actionPoint = decoparts.transform.localPosition + param.stayPoint;
		// The stay time is drawn once per route from the inclusive range m_MinTime to m_MaxTime.
		var 	     time = Random.Range(m_Decoparts.m_MinTime, m_Decoparts.m_MaxTime);

		GotoRunningLiner( entryPoint,false,true);

		animeManager.PlayLoop( CharaAnime.Wait,false );

		yield return new WaitForSeconds( m_Decoparts.waitTimeOnTop * 2f);
		SetLookDirection( middlePoint );
		
		// The character jumps onto the bed at the middle point instead of running there.
		PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		playing = true;
		if(param.type == AutamnLeavesBed.ActionType.RANDOM)
		{
			// CanSleep picks between lying down (Kneel, Sleep, KneelUp, ending at actionPoint) and
			// sitting (Sitdown, LegSwing, Situp, ending at actionPoint minus sitOffset).
			var  can_sleep = m_Decoparts.CanSleep();
			animeManager.Play(can_sleep ? CharaAnime.Kneel : CharaAnime.Sitdown);
			if( !can_sleep)
			{
				// Leaf particles start only in the sitting case, and they run for the chosen stay
				// time.
				m_Decoparts.AnimationLeafParticles( param.index, time);
			}
			// Each frame moves from the current position toward the target by t /
			// thresholdPointReachTime. With 0.5 s, at t = 0.25 the character covers half the
			// remaining distance; once t reaches 0.5 the factor is at least 1, so it lands exactly
			// on the target.
			for (float t = 0; t < param.thresholdPointReachTime ; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), can_sleep ? actionPoint : (actionPoint - param.sitOffset ), t / param.thresholdPointReachTime));
				yield return null;
			}
			animeManager.PlayLoop(can_sleep ? CharaAnime.Sleep : CharaAnime.LegSwing  );
			WaitForSecondWithRequestingAbort(time);
			yield return null;
			animeManager.Play(can_sleep ? CharaAnime.KneelUp : CharaAnime.Situp);
			for (float t = 0; t < param.thresholdPointReachTime ; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), middlePoint, t / param.thresholdPointReachTime));
				yield return null;
			}
			yield return null;
		}
		else
		{
			animeManager.Play( CharaAnime.Sitdown);

			for (float t = 0; t < param.thresholdPointReachTime ; )
			{
				t += Time.deltaTime;
				// Outside RANDOM the sit offset is added to actionPoint, while the RANDOM sitting
				// case subtracts it.
				SetPosition(Vector3.Lerp(GetPosition(), actionPoint + param.sitOffset, t / param.thresholdPointReachTime));
				yield return null;
			}

			animeManager.PlayLoop(CharaAnime.LegSwing);
			m_Decoparts.AnimationLeafParticles( param.index, time);
			WaitForSecondWithRequestingAbort(time);
			yield return null;
			animeManager.Play(CharaAnime.Situp);
			for (float t = 0; t < param.thresholdPointReachTime ; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), middlePoint, t / param.thresholdPointReachTime));
				yield return null;
			}
			// The particles started before the stay are stopped only after the character is back
			// at the middle point.
			m_Decoparts.StopAnimationLeafParticles(param.index);
			yield return null;
		}
		playing = false;
		SetLookDirection( entryPoint );

		PlayJumpMotionAsync( entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		// After the jump back to the entry point, one random reaction animation plays.
		RunAsyncAndBlockedResume( _RandomAnimation());
		yield return null;
	}

	/// <summary>
	/// 落ち葉滝ルーチン
	/// </summary>
	/// <returns>コルーチン</returns>
	protected IEnumerator _RouteWaterFall(
									  AutamnLeavesBed decoparts,
									  AutamnLeavesBed.RoutineParam param_)
	{
		var 			   param = param_;
		var m_Decoparts = decoparts;
		var 	entryPoint = decoparts.transform.localPosition + param.entryPoint;
		var  middlePoint = decoparts.transform.localPosition + param.middlePoint;
		var  actionPoint = decoparts.transform.localPosition + param.stayPoint;
		var 	     time = Random.Range(m_Decoparts.m_MinTime, m_Decoparts.m_MaxTime);
		GotoRunningLiner( entryPoint,false,true);
		SetLookDirection( entryPoint );

		animeManager.PlayLoop( CharaAnime.Wait,false );

		yield return new WaitForSeconds( m_Decoparts.waitTimeOnTop*2f );
		SetLookDirection( middlePoint );
		PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		playing = true;
		if(param.type == AutamnLeavesBed.ActionType.RANDOM)
		{
			var  can_sleep = m_Decoparts.CanSleep();
			animeManager.Play(can_sleep ? CharaAnime.Kneel : CharaAnime.Sitdown);
			for (float t = 0; t < param.thresholdPointReachTime ; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), can_sleep ? actionPoint : (actionPoint - param.sitOffset ), t / param.thresholdPointReachTime));
				yield return null;
			}
			// At the waterfall the sitting case loops Sit rather than LegSwing, and no leaf
			// particles are started.
			animeManager.PlayLoop(can_sleep ? CharaAnime.Sleep : CharaAnime.Sit  );
			WaitForSecondWithRequestingAbort(time);
			yield return null;
			animeManager.Play(can_sleep ? CharaAnime.KneelUp : CharaAnime.Situp);
			for (float t = 0; t < param.thresholdPointReachTime ; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), middlePoint, t / param.thresholdPointReachTime));
				yield return null;
			}
			yield return null;

		}
		else if(param.type == AutamnLeavesBed.ActionType.ACTION)
		{
			animeManager.PlayLoop( CharaAnime.Walk, false);
			for (float t = 0; t < param.thresholdPointReachTime ; )
			{
				t += Time.deltaTime;
				// The character walks to actionPoint with the same frame-lerp easing before the
				// dance loop begins.
				SetPosition(Vector3.Lerp(GetPosition(), actionPoint, t / param.thresholdPointReachTime));
				yield return null;
			}
			yield return null;
			float n_time = 0f;
			float action_time = 0;
			float interval= 0;
			// The animation type is drawn once, so every restart of the loop replays the same
			// clip.
			int type = Random.Range(0,4);
			// The loop runs until n_time reaches the stay time or an abort is requested.
			while(n_time < time && !RequestingAbort()) {
				if(action_time == 0) {
					switch(type)
					{
						case 0:
							// interval is ten times the clip length; for example, a 0.8 s clip
							// gives 8 s before action_time resets.
							interval = animeManager.GetAnimeLength(CharaAnime.Turn)*10;
							animeManager.PlayLoop(CharaAnime.Turn );
							break;
						case 1:
							interval = animeManager.GetAnimeLength(CharaAnime.SigPose)*10;
							animeManager.PlayLoop(CharaAnime.SigPose);
							break;
						case 2:
							interval = animeManager.GetAnimeLength(CharaAnime.FishingSuccess)*10;
							animeManager.PlayLoop(CharaAnime.FishingSuccess);
							break;
						case 3:
							interval = animeManager.GetAnimeLength(CharaAnime.Dance)*10;
							animeManager.PlayLoop(CharaAnime.Dance);
							break;
					}
				}
				n_time += Time.deltaTime;
				action_time += Time.deltaTime;
				// Resetting action_time to 0 makes the next frame issue PlayLoop again;
				// action_time is exactly 0 only at the start and after such a reset.
				if(interval < action_time)
				{
					action_time = 0;
				}
				yield return null;
			}
		}
		else
		{
			animeManager.Play( CharaAnime.Sitdown);
			for (float t = 0; t < param.thresholdPointReachTime ; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), actionPoint - param.sitOffset, t / param.thresholdPointReachTime));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
			WaitForSecondWithRequestingAbort(time);
			yield return null;
			animeManager.Play(CharaAnime.Situp);
			for (float t = 0; t < param.thresholdPointReachTime ; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), middlePoint, t / param.thresholdPointReachTime));
				yield return null;
			}
			yield return null;
		}
		playing = false;
		SetLookDirection( entryPoint );

		PlayJumpMotionAsync( entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		RunAsyncAndBlockedResume( _RandomAnimation());
		yield return null;
	}

	/// <summary>
	/// 落ち葉サウリールーチン
	/// </summary>
	/// <returns>コルーチン</returns>
	protected IEnumerator _RouteSaury(
									  AutamnSaries decoparts,
									  AutamnSaries.RoutineParam param_)
	{
		var 			   param = param_;
		var m_Decoparts = decoparts;
		var 	entryPoint = decoparts.transform.localPosition + param.entryPoint;
		var  middlePoint = decoparts.transform.localPosition + param.middlePoint;
		var  actionPoint = decoparts.transform.localPosition + param.stayPoint;
		var 	     time = Random.Range(m_Decoparts.m_MinTime, m_Decoparts.m_MaxTime);

		// Playing is raised before the walk-in so that non-ACTION saury routines keep crouching
		// until this route's stay ends.
		if (param.type == AutamnSaries.ActionType.ACTION)
		{
			m_Decoparts.Playing		= true;
		}


		SetLookDirection( entryPoint );
		GotoRunningLiner( entryPoint,false,true);
		animeManager.PlayLoop( CharaAnime.Wait,false );

		yield return new WaitForSeconds( m_Decoparts.waitTimeOnTop * 2f);
		SetLookDirection( middlePoint );
		GotoRunningLiner( middlePoint,false,true);
		yield return null;
		KeepGotoNoNormalize( actionPoint);
		yield return null;

		playing = true;
		if(param.type == AutamnSaries.ActionType.ACTION) {
			m_Decoparts.HideFish();
			m_Decoparts.SauryHandleEvent(true);

			// The character faces left or right to match whether the decoration is turned.
			character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
			animeManager.PlayLoop( CharaAnime.Smoked, false);

			// The Smoked loop lasts for the stay time or until an abort; clearing Playing
			// afterwards releases the waiting routines.
			for (float t = 0; t < time && !RequestingAbort(); t += Time.deltaTime)
			{
				yield return null;
			}
			m_Decoparts.Playing = false;
			yield return null;
		}
		else {
			animeManager.PlayLoop(CharaAnime.Crouch, false);
			// Non-ACTION routines crouch until Playing is false.
			while( m_Decoparts.Playing ) {
				yield return null;
			}
		}
		playing = false;
		PlayAnimeAsync( CharaAnime.Glad,2,false);
		yield return null;

		if(param.type == AutamnSaries.ActionType.ACTION){
			exSprite fire      = m_Decoparts.m_Fire.GetComponent<exSprite>();
			exSprite rightFish = m_Decoparts.m_RightFish.GetComponent<exSprite>();
			exSprite netOff    = m_Decoparts.m_LeftNetOff.GetComponent<exSprite>();
			exSprite netOn     = m_Decoparts.m_LeftNetOn.GetComponent<exSprite>();
			float fadeTime = 2.0f;
			// The first 2-second fade hides the lit net and the fire, and both are disabled at the
			// end. The second fade brings in the right fish and the unlit net, going from
			// transparent to white.
			for (float t = 0; t < fadeTime ; t += Time.deltaTime)
			{
				netOn.color = Color.Lerp (Color.white  , m_Decoparts.transparent , ( t / fadeTime ));
				fire.color  = Color.Lerp (Color.white  , m_Decoparts.transparent , ( t / fadeTime ));
				yield return null;
			}
			netOn.enabled = false;
			fire.enabled  = false;
			for (float t = 0; t < fadeTime ; t += Time.deltaTime)
			{
				rightFish.color =  Color.Lerp( m_Decoparts.transparent, Color.white, ( t / fadeTime ));
				netOff.color =  Color.Lerp( m_Decoparts.transparent, Color.white , ( t / fadeTime ));
				rightFish.enabled = true;
				netOff.enabled = true;			
				yield return null;
			}
			m_Decoparts.StopSE();

			yield return null;
		}

		// Unlike the leaves routes, the saury route runs straight back to the entry point with no
		// jump or reaction animation.
		SetLookDirection( entryPoint );
		GotoRunningLiner(entryPoint, false, true);
		yield return null;
	}


	/// <summary>
	/// Random.Range on ints (0, 4) yields 0 to 3, so exactly one of the four one-shot reactions
	/// plays.
	/// </summary>
	private IEnumerator _RandomAnimation()
	{
		switch (Random.Range(0, 4))
		{
			// so glad!
			case 0:
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				break;
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;
			case 2:
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				break;
			case 3:
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
		}
		yield return null;
	}

}
