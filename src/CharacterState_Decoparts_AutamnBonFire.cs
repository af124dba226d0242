/*
 * Runs a character through the autumn bonfire decoration. DecopartsRoutine stores the routine
 * parameter and, for the BONFIRE deco type, runs _RouteBonFire. That route walks the character in
 * through entry, middle and stay points, plays behaviour chosen by ActionType, and walks back out.
 * The decoration's Playing flag is shared: the ACTION branch sets it before arriving and clears it
 * after its timed stay, while the other branches wait as long as it is true. OnFinished uses the
 * stored parameter to call Finish, and OnDecopartsMoving resets the decoration before handing over
 * to the base move.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 秋_焚き火動作
/// </summary>
public class CharacterState_Decoparts_AutamnBonFire : CharacterState_DecopartsBase
{
	/// <summary>
	/// パラメータ
	/// </summary>
	private object	m_Param;

	/// <summary>
	/// The param and resume arguments are not passed on; the routine parameter arrives later
	/// through DecopartsRoutine.
	/// </summary>
	public CharacterState_Decoparts_AutamnBonFire(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_AutamnBonFire){}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		// m_Param is set only by DecopartsRoutine, so if no routine ran, the type test fails and
		// the decoration is left as it is.
		if (decoparts != null)
		{
			if(m_Param is AutamnBonfire.RoutineParam) {
				var param = (AutamnBonfire.RoutineParam)m_Param;
				if(param != null) {
					((AutamnBonfire)decoparts).Finish(param.useFlag);
					// Only the routine with index 0 resets the bonfire; routines with any other
					// index just call Finish.
					if(param.index==0) {
						((AutamnBonfire)decoparts).ResetBonfire();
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
			// Scale and rotation are forced back to identity before the base move, so the
			// decoration travels in its neutral pose.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			if(decoparts is AutamnBonfire) {
				((AutamnBonfire)decoparts).ResetBonfire();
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
		if(m_Param is AutamnBonfire.RoutineParam) {
			AutamnBonfire.RoutineParam     param = (AutamnBonfire.RoutineParam)param_;
			AutamnBonfire m_Decoparts_ = (AutamnBonfire)decoparts;
			// Only the BONFIRE deco type starts a route; any other type makes this coroutine end
			// after one frame with nothing run.
			switch(m_Decoparts_.m_DecoType) {
			case AutamnBonfire.DECO_TYPE.BONFIRE:
				RunAsyncAndBlockedResume(_RouteBonFire(m_Decoparts_, param));
				break;
			default:
				break;
			}
		}
		yield return null;
	}
//---------------------------------------------------------------------------------
	/// <summary>
	/// 焚き火ルーチン
	/// </summary>
	/// <returns>コルーチン</returns>
	protected IEnumerator _RouteBonFire(
									  AutamnBonfire decoparts,
									  AutamnBonfire.RoutineParam param_)
	{
		var 			   param = param_;
		var m_Decoparts = decoparts;
		// Each point is an offset from the decoration's local position; for example, localPosition
		// (2,0,0) plus entryPoint (-1,0,0) gives (1,0,0).
		var 	entryPoint = decoparts.transform.localPosition + param.entryPoint;
		var  middlePoint = decoparts.transform.localPosition + param.middlePoint;
		var  actionPoint = decoparts.transform.localPosition + param.stayPoint;
		// Float Random.Range picks one stay time between m_MinTime and m_MaxTime, and it stays
		// fixed for the whole route.
		var 	     time = Random.Range(m_Decoparts.m_MinTime, m_Decoparts.m_MaxTime);

		if (param.type == AutamnBonfire.ActionType.ACTION)
		{
			// Playing is set before the walk-in so that the RANDOM and other branches, which wait
			// on Playing, stay blocked until this ACTION route clears it.
			m_Decoparts.Playing		= true;
		}


		SetLookDirection( entryPoint );
		GotoRunningLiner( entryPoint,false,true);
		animeManager.PlayLoop( CharaAnime.Wait,false );

		// The character waits for twice waitTimeOnTop at the entry point before heading on to the
		// middle point.
		yield return new WaitForSeconds( m_Decoparts.waitTimeOnTop * 2f);
		SetLookDirection( middlePoint );
		GotoRunningLiner( middlePoint,false,true);
		yield return null;
		KeepGotoNoNormalize( actionPoint);
		yield return null;

		playing = true;
		if (param.type == AutamnBonfire.ActionType.RANDOM)
		{
			animeManager.PlayLoop( CharaAnime.Wait,false );
			bool is_surprised = false;
			// t grows by frame time and the loop stops early on an abort request; while Playing is
			// true, the inner wait holds t still, so the stay time counts only frames where
			// Playing is false.
			for (float t = 0; t < time && !RequestingAbort(); t += Time.deltaTime)
			{
				if(Random.Range (0, 99)<AutamnBonfire.m_BonfirePercent)
				{
					if( Random.Range( m_Decoparts.m_MinTime/2f, m_Decoparts.m_MinTime * 2f) * Random.Range(0, 1) < t && 
						is_surprised == false &&
						m_Decoparts.Playing == true)
					{
						PlayAnimeAsync( CharaAnime.SurpriseMute,false);
						// is_surprised limits the surprise animation to one play per route.
						is_surprised = true;
						yield return null;
						animeManager.PlayLoop( CharaAnime.Wait,false );
					}
				}
				while(m_Decoparts.Playing )
				{
					yield return null;
				}
			}
		}
		else if(param.type == AutamnBonfire.ActionType.ACTION) {
			m_Decoparts.HidePotate();
			m_Decoparts.FireHandleEvent(true);

			animeManager.PlayLoop( CharaAnime.BBQPotate, false);
			// The character keeps the BBQPotate loop for the stay time, so a time of 5 gives about
			// 5 seconds of frames, unless an abort comes first. Clearing Playing afterwards
			// releases the waiting branches.
			for (float t = 0; t < time && !RequestingAbort(); t += Time.deltaTime)
			{
				yield return null;
			}
			m_Decoparts.Playing = false;
			yield return null;
		}
		else {
			animeManager.PlayLoop(CharaAnime.Crouch, false);
			while( m_Decoparts.Playing ) {
				yield return null;
			}
		}
		playing = false;
		PlayAnimeAsync( CharaAnime.Glad,2,false);
		yield return null;

		if(param.type == AutamnBonfire.ActionType.ACTION){
			exSprite fire   = m_Decoparts.m_Fire.GetComponent<exSprite>();
			exSprite potate = m_Decoparts.m_Potato.GetComponent<exSprite>();
			float fadeTime = 2.0f;
			// Over the 2-second fadeTime the potato fades in; at t = 1 its colour is halfway from
			// transparent to white. The fire then fades out and is disabled.
			for (float t = 0; t < fadeTime ; t += Time.deltaTime)
			{
				potate.color =  Color.Lerp( m_Decoparts.transparent, Color.white , ( t / fadeTime ));
				potate.enabled		= true;
				yield return null;
			}
			for (float t = 0; t < fadeTime ; t += Time.deltaTime)
			{
				fire.color = Color.Lerp (Color.white  , m_Decoparts.transparent , ( t / fadeTime ));
				yield return null;
			}
			fire.enabled  = false;
			m_Decoparts.StopSE();

			yield return null;
		}
		yield return null;

		// The route leaves through the middle point to the entry point, which reverses the
		// walk-in.
		SetLookDirection( entryPoint );
		GotoRunningLiner(middlePoint, false, true);
		yield return null;
		SetLookDirection( entryPoint );
		GotoRunningLiner(entryPoint, false, true);
		yield return null;

	}

	/// <summary>
	/// Random.Range on ints (0, 4) yields 0 to 3, so each case can be picked and exactly one
	/// one-shot reaction plays.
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
