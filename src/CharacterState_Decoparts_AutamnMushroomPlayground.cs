/*
 * Walks a character through an AutamnMushroomPlayground deco part as one coroutine. The character
 * goes to the entry point, crawls backwards past the threshold to the middle point, jumps to the
 * stay point and runs the route in _InnerRoute. It then jumps and crawls back out and plays a
 * random closing animation. The parameter and the starting position are kept in fields so
 * OnFinished can call Finish with useFlag and OnDecopartsMoving can put the character and part
 * back to rest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// CharacterState_Decoparts_AutamnMushroomPlayground の概要説明です
/// </summary>
public class CharacterState_Decoparts_AutamnMushroomPlayground : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set when DecopartsRoutine begins; while it is null, OnFinished skips the part's Finish call.
	/// </summary>
	AutamnMushroomPlayground.RoutineParam routineParam;

	/// <summary>
	/// Captured at routine start and written back by OnDecopartsMoving; stays Vector3.zero if the
	/// routine never ran.
	/// </summary>
	Vector3	defaultPosition = Vector3.zero;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_AutamnMushroomPlayground( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.Decoparts_AutamnMushroomPlayground )
	{
	}


	/// <summary>
	/// このステートの動作が終了した時の処理
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();

		base.OnFinished();

		// routineParam only exists once DecopartsRoutine has begun, so both checks are needed
		// before calling Finish.
		if( decoparts!=null && routineParam!=null ) {
			((AutamnMushroomPlayground)decoparts).Finish( routineParam.useFlag );
		}
	}

	/// <summary>
	/// もし、ステートを抜けたときにアニメーションやインタラクション等の処理が動いている場合は
	/// NotChangeAtMovingNowに書かれたステートに移り、処理が終了してから次のステートに移行する。
	/// movingの処理はreturnで処理を抜ければ完了。
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		// Undoes any route movement by returning the character to the position it had when the
		// routine started.
		SetPosition( defaultPosition );

		// Resets the part to unit scale and zero rotation.
		if( decoparts!=null ) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	/// <summary>
	/// 部品毎のルーチンをオーバーライドして実装します。
	/// </summary>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// An invalid cast exception is thrown if the state is started with another parameter type.
		routineParam = (AutamnMushroomPlayground.RoutineParam)param_;
		AutamnMushroomPlayground decoHouse = (AutamnMushroomPlayground)decoparts;

		defaultPosition = GetPosition();

		// 入口ポイント
		Vector3	entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		// 敷居ポイント
		Vector3	thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		// A separate exit point, so the crawl out can follow a different line from the crawl in.
		Vector3	reversePosition = decoparts.transform.localPosition + routineParam.thresholdReversePoint;
		// 滞在ポイント
		Vector3	stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		Vector3	middlePosition = decoparts.transform.localPosition + routineParam.middlePoint;

		// 入口ポイントまで移動
		GotoRunningLiner( entryPosition, false, true );
		yield return null;

		// 立ち待機
		PlayLoop( CharaAnime.Wait );

		// 注視を敷居ポイントに向ける
		SetLookDirection( thresholdPosition );

		// ちょっと待ち
		yield return new WaitForSeconds( 0.5f );

		// アニメ全体を止める指定をしておく
		decoHouse.RequestLockAnimation( true );
		// 部分アニメーションが終了するまで待つ
		while( decoHouse.IsAnimating() ) {
			// Waits frame by frame until the part has no partial animation running; if IsAnimating
			// never turns false, the routine stays here.
			yield return null;
		}

		// 後送りアニメ
		SetLookDirection( thresholdPosition );
		animeManager.PlayLoop( CharaAnime.CrawlBack, false );
		// Each leg lasts thresholdPointReachTime seconds. now/limit passes 1 on the last frame,
		// but Vector3.Lerp clamps t, so the character ends exactly on the target; a limit of 1.0
		// at 60 fps takes about 60 frames. A limit of zero or less skips the loop and leaves the
		// character where it was.
		for (float now = 0.0f, limit = routineParam.thresholdPointReachTime; now < limit; ) {
			now += Time.deltaTime;
			Vector3	position = Vector3.Lerp( entryPosition, thresholdPosition, (now / limit) );
			SetPosition( position );
			yield return null;
		}
		yield return null;

		// 移動再生
		animeManager.PlayLoop( CharaAnime.CrawlBack, false );
		// This leg reuses thresholdPointReachTime, so it takes as long as the first leg whatever
		// the distance.
		for (float now = 0.0f, limit = routineParam.thresholdPointReachTime; now < limit; ) {
			now += Time.deltaTime;
			Vector3	position = Vector3.Lerp( thresholdPosition, middlePosition, (now / limit) );
			SetPosition( position );
			yield return null;
		}
		yield return null;

		// 注視を滞在ポイントに
		SetLookDirection( stayPosition );
		this.PlayJumpMotionAsync( stayPosition, DEFAULT_JUMP_SPEED, decoHouse.jumpHeight );
		yield return null;

		// アニメーションを止めていたら解除する。

		decoHouse.RequestLockAnimation( false );
		// ここから滞在アニメ

		playing = true;
		// _InnerRoute receives the same object this field holds; playing is true only around this
		// stay section.
		this.RunAsyncAndBlockedResume( _InnerRoute( decoHouse, routineParam ) );
		yield return null;

		playing = false;

		SetLookDirection( middlePosition );
		this.PlayJumpMotionAsync( middlePosition, DEFAULT_JUMP_SPEED, decoHouse.jumpHeight );
		yield return null;

		// 注視を敷居ポイントに向ける
		SetLookDirection( thresholdPosition );
		
		// 移動再生
		animeManager.PlayLoop( CharaAnime.CrawlFront, false );
		// The way out runs forward through thresholdReversePoint instead of thresholdPoint.
		for (float now = 0.0f, limit = routineParam.thresholdPointReachTime; now < limit; ) {
			now += Time.deltaTime;
			Vector3	position = Vector3.Lerp( middlePosition, reversePosition, (now / limit) );
			SetPosition( position );
			yield return null;
		}
		yield return null;

		// 注視を入口ポイントに
		SetLookDirection( entryPosition );
		
		// 移動再生
		animeManager.PlayLoop( CharaAnime.CrawlFront, false );
		for (float now = 0.0f, limit = routineParam.thresholdPointReachTime; now < limit; ) {
			now += Time.deltaTime;
			Vector3	position = Vector3.Lerp( reversePosition, entryPosition, (now / limit) );
			SetPosition( position );
			yield return null;
		}
		yield return null;

		// アニメ全体を止める指定を解除する
		decoHouse.RequestLockAnimation( false );

		// The integer Random.Range excludes its upper bound, so rand is 0 to 3; each case below
		// has a 1 in 4 chance, and 3 plays nothing.
		int	rand = Random.Range(0, 4);
		if( rand == 0 ) {
			PlayAnimeAsync( CharaAnime.Glad, false );
			yield return null;
		}
		else
		if( rand == 1 ) {
			PlayAnimeAsync( CharaAnime.FarmCare, false );
			yield return null;
		}
		else
		if( rand == 2 ) {
			PlayAnimeAsync( CharaAnime.Tumble, false );
			yield return null;
			PlayAnimeAsync( CharaAnime.Surprise, false );
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// Starts the part's tap animation and lets animTime seconds pass by summing Time.deltaTime,
	/// then calls WaitForSecondWithRequestingAbort for one second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime) {
		AutamnMushroomPlayground decoHouse = (AutamnMushroomPlayground)decoparts;

		float now = 0.0f;
		float limit = animTime;

		decoHouse.PlayTapAnimation();
		while( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}

		WaitForSecondWithRequestingAbort( 1.0f );
		yield return null;
	}
	/// <summary>
	/// Entering sets back and left when objManager.HasTurned, otherwise right; leaving sets front
	/// with the sides swapped.
	/// </summary>
	private void UpdateCharacterDivision( bool IsEnteringRoom ) {
		if( IsEnteringRoom ) {
			character.SetBack();
			if( objManager.HasTurned ) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		} else {
			character.SetFront();
			if( objManager.HasTurned ) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		}
	}

	/// <summary>
	/// After animTime seconds, adds a random pause of 0.1 to 0.5 seconds; the float Random.Range
	/// includes both ends.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime) {
		AutamnMushroomPlayground decoHouse = (AutamnMushroomPlayground)decoparts;

		float now = 0.0f;
		float limit = animTime;

		decoHouse.PlayAnimation();
		while( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f ) );
	}

	/// <summary>
	/// The decoparts parameter hides the inherited field here. The leg time is read from the
	/// routineParam field, not from param, though DecopartsRoutine passes the same object.
	/// </summary>
	protected IEnumerator _InnerRoute( AutamnMushroomPlayground decoparts, AutamnMushroomPlayground.RoutineParam param ) {
		float	t = 0;
		// Sits for twenty lengths of the HalfSitting clip; a 0.5 s clip gives 10 s.
		float	firstTime = animeManager.GetAnimeLength(CharaAnime.HalfSitting) * 20;
		// 後向いてる
		character.Direction = (decoparts.IsTurned()==false) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
		animeManager.PlayLoop( CharaAnime.HalfSitting, false );
		while( t < firstTime ) {
			t += Time.deltaTime;
			yield return null;
		}
		yield return null;

		int	index;
		for( index=0; index<param.route.Length; ++index ) {
			AutamnMushroomPlayground.ActionRoute	routes = param.route[ index ];
			// Each leg starts from the character's current position, so the points chain together;
			// route points are used as given, without adding the part's position.
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = routes.point;
			CharaAnime	anime = (routes.front==true)?CharaAnime.CrawlFront:CharaAnime.CrawlBack;

			SetLookDirection( toPosition );
			animeManager.PlayLoop( anime, false );

			// 対象点に向かって進ませる
			for (float now = 0.0f, limit = routineParam.thresholdPointReachTime; now < limit; ) {
				now += Time.deltaTime;
				Vector3	position = Vector3.Lerp( fromPosition, toPosition, (now / limit) );
				SetPosition( position );
				yield return null;
			}
			yield return null;


			// 待ってる時間
			if(	routes.action == true ) {
				// The wait is drawn between minTime and maxTime; when action is false, the
				// character goes straight on to the next point.
				float	totalTime = Random.Range(routes.minTime, routes.maxTime);
				float	n_time = 0;
				float	actionTime = 0;
				float	interval = 0;
				// One action, 0 to 3, is chosen per point and kept for the whole wait.
				int	type = Random.Range(0,4);

				while( n_time < totalTime ) {
					// アニメタイミング
					if( actionTime == 0 ) {
						// The clip restarts whenever actionTime is zero, which happens on the
						// first frame and after each reset. With a 0.4 s Sing clip the interval is
						// 4 s, so Sing restarts about every 4 s until totalTime runs out.
						switch( type ) {
						case 0:
							// 歌う
							interval = animeManager.GetAnimeLength(CharaAnime.Sing)*10;
							animeManager.PlayLoop( CharaAnime.Sing, false );
							break;
						case 1:
							// 太鼓叩く
							interval = animeManager.GetAnimeLength(CharaAnime.DrumNoTool)*10;
							animeManager.PlayLoop( CharaAnime.DrumNoTool, false );
							break;
						case 2:
							interval = animeManager.GetAnimeLength(CharaAnime.FishingSuccessWait)*10;
							animeManager.PlayLoop( CharaAnime.FishingSuccessWait, false );
							break;
						case 3:
							interval = animeManager.GetAnimeLength(CharaAnime.FishingSuccess)*10;
							animeManager.PlayLoop( CharaAnime.FishingSuccess, false );
							break;
						}
					}

					n_time += Time.deltaTime;
					actionTime += Time.deltaTime;
					if( interval<actionTime ) {
						actionTime = 0;
					}

					yield return null;
				}
			}
		}

		yield return null;
	}
}
