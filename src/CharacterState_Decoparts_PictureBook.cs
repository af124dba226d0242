using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_PictureBook : CharacterState_DecopartsBase {
	#region variables
	private PictureBook m_Decoparts;

	private PictureBook.RoutineParam routineParam;
	private PictureBook.RouteParam routeParam;

	private PictureBook.RoutineParam changeRoutine;
	private PictureBook.RouteParam changeRoute;
	private PictureBook.ActionType actionType = PictureBook.ActionType.NUM;
	private PictureBook.ActionType changeAction = PictureBook.ActionType.NUM;
	#endregion

	#region constructor
	public CharacterState_Decoparts_PictureBook( Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base( chara, anime, CharacterState.Decoparts_PictureBook)
	{
	}
	#endregion

	#region ritual
	public override void OnFinished()
	{
		RestoreShadow();
		if( decoparts != null && routineParam != null)
			((PictureBook)decoparts).Finish( routineParam.useFlag, character, routineParam.index);

		base.OnFinished();
	}
	#endregion

	#region other
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if( decoparts != null){
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero);
		}

		RunAsyncAndBlockedResume( base.OnDecopartsMoving());
		yield return null;
	}
	#endregion

	#region public
	public void ChangePrivateState( PictureBook.ActionType type, PictureBook.SEASON season = PictureBook.SEASON.NUM)
	{
		if( season != PictureBook.SEASON.NUM)
		{
			if( routineParam.index == 0)
			{
				changeAction = PictureBook.ActionType.COVER_TREE_SPRING;
			}
			if( routineParam.index == 1)
			{
				changeAction = PictureBook.ActionType.COVER_TREE_SUMMER;
			}
			if( routineParam.index == 2)
			{
				changeAction = PictureBook.ActionType.COVER_TREE_WINTER;
			}
			if( routineParam.index == 3)
			{
				changeAction = PictureBook.ActionType.COVER_GROUND_1;
			}
			if( routineParam.index == 4)
			{
				changeAction = PictureBook.ActionType.COVER_GROUND_2;
			}
			if( routineParam.index == 5)
			{
				changeAction = PictureBook.ActionType.COVER_GROUND_3;
			}

			if( season == PictureBook.SEASON.SPRING)
			{
				if( routineParam.index == 0)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_SPRING;
				}
				if( routineParam.index == 1)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_SUMMER;
				}
				if( routineParam.index == 2)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_WINTER;
				}
				if( routineParam.index == 3)
				{
					changeAction = PictureBook.ActionType.SPRING_BENCH;
				}
				if( routineParam.index == 4)
				{
					changeAction = PictureBook.ActionType.SPRING_SHEET_1;
				}
				if( routineParam.index == 5)
				{
					changeAction = PictureBook.ActionType.SPRING_SHEET_2;
				}
			}
			if( season == PictureBook.SEASON.SUMMER)
			{
				if( routineParam.index == 0)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_SPRING;
				}
				if( routineParam.index == 1)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_SUMMER;
				}
				if( routineParam.index == 2)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_WINTER;
				}
				if( routineParam.index == 3)
				{
					changeAction = PictureBook.ActionType.SPRING_BENCH;
				}
				if( routineParam.index == 4)
				{
					changeAction = PictureBook.ActionType.SUMMER_POOL_1;
				}
				if( routineParam.index == 5)
				{
					changeAction = PictureBook.ActionType.SUMMER_POOL_2;
				}
			}
			if( season == PictureBook.SEASON.AUTUMN)
			{
				if( routineParam.index == 0)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_SPRING;
				}
				if( routineParam.index == 1)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_SUMMER;
				}
				if( routineParam.index == 2)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_WINTER;
				}
				if( routineParam.index == 3)
				{
					changeAction = PictureBook.ActionType.SPRING_BENCH;
				}
				if( routineParam.index == 4)
				{
					changeAction = PictureBook.ActionType.AUTUMN_POOL_1;
				}
				if( routineParam.index == 5)
				{
					changeAction = PictureBook.ActionType.AUTUMN_POOL_2;
				}
			}
			if( season == PictureBook.SEASON.WINTER)
			{
				if( routineParam.index == 0)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_SPRING;
				}
				if( routineParam.index == 1)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_SUMMER;
				}
				if( routineParam.index == 2)
				{
					changeAction = PictureBook.ActionType.COVER_TREE_WINTER;
				}
				if( routineParam.index == 3)
				{
					changeAction = PictureBook.ActionType.SPRING_BENCH;
				}
				if( routineParam.index == 4)
				{
					changeAction = PictureBook.ActionType.WINTER_IGLOO_1;
				}
				if( routineParam.index == 5)
				{
					changeAction = PictureBook.ActionType.WINTER_IGLOO_2;
				}
			}
		}

		if( type != PictureBook.ActionType.NUM)
		{
			changeAction = type;
		}

		PictureBook.RoutineParam param = new PictureBook.RoutineParam();
		param.season = season;
		param.index = routineParam.index;
		param.useFlag = routineParam.useFlag;
		param.entryPoint = m_Decoparts.GetEntryPoints()[param.index] + m_Decoparts.transform.localPosition;
		param.actionType = changeAction;
		changeRoutine = param;
		changeRoute = m_Decoparts.GetRouteParam(changeAction);
	}
	#endregion

	#region override from character state
	//メインルーチン
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
	{
		routineParam = (PictureBook.RoutineParam)param_;
		m_Decoparts  = decoparts.GetComponent<PictureBook>();

		PictureBook.ActionType t = routineParam.actionType;

		while(t != PictureBook.ActionType.NUM)
		{
			PictureBook.ActionType type = t;

			switch( type)
			{
			case PictureBook.ActionType.WAIT:  // お座りして待機
				RunAsyncAndBlockedResume( WaitRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.IN:  // 入る
				RunAsyncAndBlockedResume( InRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.OUT:  // 出る
				RunAsyncAndBlockedResume( OutRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.COVER_TREE_SPRING:  // 木をおおう：ローテーション
			case PictureBook.ActionType.COVER_TREE_SUMMER:  // 木をおおう：ローテーション
			case PictureBook.ActionType.COVER_TREE_WINTER:  // 木をおおう：ローテーション
				RunAsyncAndBlockedResume( TreeRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.COVER_GROUND_1:  // 地面をおおう：ローテーション
			case PictureBook.ActionType.COVER_GROUND_2:  // 地面をおおう：ローテーション
			case PictureBook.ActionType.COVER_GROUND_3:  // 地面をおおう：ローテーション
			case PictureBook.ActionType.COVER_GROUND_4:  // 地面をおおう：ローテーション
			case PictureBook.ActionType.COVER_GROUND_5:  // 地面をおおう：ローテーション
				RunAsyncAndBlockedResume( CoverRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.SPRING_TREE_1:  // 木でお空を見る：ローテーション
			case PictureBook.ActionType.SPRING_TREE_2:  // 木でお空を見る：ローテーション
			case PictureBook.ActionType.SPRING_TREE_3:  // 木でお空を見る：ローテーション
				RunAsyncAndBlockedResume( TreeRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.SPRING_SHEET_1:  // 敷物に座る：ローテーション
				RunAsyncAndBlockedResume( SpringSheet1Routine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.SPRING_SHEET_2:  // 敷物に座る：ローテーション
				RunAsyncAndBlockedResume( SpringSheet2Routine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.SPRING_BENCH:  // ベンチに座る：固定：もみ上げて座って眠っちゃう
				RunAsyncAndBlockedResume( SpringBenchRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.SUMMER_POOL_1:  // プールで水浴び：固定
				RunAsyncAndBlockedResume( SummerPoolRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.SUMMER_POOL_2:  // プールの足漬け：ローテーション
				RunAsyncAndBlockedResume( CoverRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.AUTUMN_POOL_1:  // 伝言板で足プラプラ：固定
				RunAsyncAndBlockedResume( AutumnPoolLeftRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.AUTUMN_POOL_2:  // 伝言板で足プラプラ：固定
				RunAsyncAndBlockedResume( AutumnPoolRightRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.WINTER_IGLOO_1:  // ニャンコかまくら：固定
				RunAsyncAndBlockedResume( WinterIglooRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.WINTER_IGLOO_2:  // ニャンコかまくらの穴をおおう：ローテーション
				RunAsyncAndBlockedResume( CoverRoutine( routineParam, resumed));
				yield return null;
				break;
			case PictureBook.ActionType.END:
				yield return null;
				break;
			}

			// 各シーズン中に切り替え対象が指定されたら終了
			if( changeAction != PictureBook.ActionType.NUM)
			{
				t = changeAction;
				routineParam = changeRoutine;
				routeParam = changeRoute;
				changeAction = PictureBook.ActionType.NUM;
				changeRoutine = null;
				changeRoute = null;
				if( t == PictureBook.ActionType.END)
				{
					yield return null;
					break;
				}
			}
		}
	}
	//=============================================
	//個別ルーチン
	//=============================================
	private IEnumerator WaitRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		// 起点にいたら出現
		GotoRunningLiner( param.entryPoint, false, true);
		yield return null;

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			//アニメーション：待機
			PlayLoop( CharaAnime.Wait);
			yield return null;
		}

		// アニメーション：待機
		PlayLoop( CharaAnime.Wait);
		yield return null;
	}
	private IEnumerator InRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		// 起点にいたら出現
		PlayJumpMotionAsync( param.entryPoint);
		yield return null;

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			//アニメーション：待機
			PlayLoop( CharaAnime.Wait);
			yield return null;
		}

		// アニメーション：待機
		PlayLoop( CharaAnime.Wait);
		yield return null;
	}
	private IEnumerator OutRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		// 起点にいたら出現
		PlayJumpMotionAsync( param.entryPoint);
		yield return null;

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			//アニメーション：待機
			PlayLoop( CharaAnime.Wait);
			yield return null;
		}

		// アニメーション：待機
		PlayLoop( CharaAnime.Wait);
		yield return null;
	}
	private IEnumerator CoverRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		// ルートパラメーターがあったら
		if( routeParam != null)
		{
			PlayJumpMotionAsync( TransformPoint( routeParam.path[0]));
			yield return null;
		}

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;

		for(int count = Random.Range( 1, 4); count > 0; count--)
		{
			if( Random.Range( 0, 100) <= 50)
			{
				//アニメーション：嬉しい
				PlayAnimeAsync( CharaAnime.Glad);
				yield return null;
			}

			//アニメーション：待機
			PlayLoop( CharaAnime.Wait);
			yield return null;
		}

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			if( Random.Range( 0, 100) <= 50)
			{
				//アニメーション：嬉しい
				PlayAnimeAsync( CharaAnime.Glad);
				yield return null;
			}

			//アニメーション：待機
			PlayLoop( CharaAnime.Wait);
			yield return null;
		}
	}
	private IEnumerator SpringBenchRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		float t = 0.0f;
		float time = 0.2f;

		int count = 1;
		bool sleep = false;
		Vector3 pos = Vector3.zero;

		// ルートパラメーターがあったら
		if( routeParam != null)
		{
			PlayJumpMotionAsync( TransformPoint( routeParam.path[0]));
			yield return null;

			while( routeParam.path.Length - 1 > count)
			{
				GotoRunningLinerNoNormalize( TransformPoint( routeParam.path[count]));
				yield return null;
				count++;
			}

			if( decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			yield return null;

			if( Random.Range( 0, 100) <= 50)
			{
				sleep = true;
				pos = new Vector3( 0.0f, 0.4f);
			}

			//アニメーション：座る
			animeManager.Play( CharaAnime.Sitdown);

			t = 0.0f;
			time = 0.2f;
			while( t < time)
			{
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[count - 1]), TransformPoint( routeParam.path[count] + pos), t / time));
				yield return null;
			}

			if( sleep)
			{
				if( decoparts.IsTurned())
				{
					character.Direction = Character.DIRECTION.Right;
				}
				else
				{
					character.Direction = Character.DIRECTION.Left;
				}
				yield return null;

				SetPosition( TransformPoint( routeParam.path[count] + pos));
				PlayAnimeAsync( CharaAnime.SleepChairBegin);
				yield return null;

				//アニメーション：寝﻿てねてる
				PlaySleepingAnimeWithRequestingAbort( Random.Range( 8.0f, 16.0f), null);
				yield return null;
			}
			else
			{
				//アニメーション：座って待機
				animeManager.PlayLoop( CharaAnime.Sit);

				SetPosition( TransformPoint( routeParam.path[count] + pos));
				yield return null;

				float time2 = 0.0f;
				float time3 = Random.Range( 8.0f, 16.0f);
				while( true)
				{
					// 一定以上経ったら
					time2 += Time.deltaTime;
					if( time2 >= time3)
					{
						break;
					}

					//アニメーション：座って待機
					animeManager.PlayLoop( CharaAnime.Sit);
					yield return null;
				}
			}
		}

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			if( sleep)
			{
				//アニメーション：無し
			}
			else
			{
				//アニメーション：座って待機
				animeManager.PlayLoop( CharaAnime.Sit);
			}

			yield return null;
		}

		if( sleep)
		{
			PlayAnimeAsync( CharaAnime.SleepChairEnd);
			yield return null;
		}

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;

		animeManager.Play( CharaAnime.Sitdown);

		if( routeParam == null)
			yield break;

		t = 0.0f;
		time = 0.2f;
		while( t < time)
		{
			t += Time.deltaTime;
			SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[count] + pos), TransformPoint( routeParam.path[count - 1]), t / time));
			yield return null;
		}

		count--;
		while(0 <= count)
		{
			GotoRunningLinerNoNormalize( TransformPoint( routeParam.path[count]));
			yield return null;
			count--;
		}

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;
	}
	private IEnumerator TreeRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		float t = 0.0f;
		float time = 0.2f;

		// ルートパラメーターがあったら
		if( routeParam != null)
		{
			PlayJumpMotionAsync( TransformPoint( routeParam.path[0]));
			yield return null;
		}

		if( routineParam.season == PictureBook.SEASON.SPRING && routeParam != null)
		{
			int count = 4;
			bool sleep = false;
			if( Random.Range( 0, 100) <= 50)
			{
				sleep = true;
			}

			if( sleep)
			{
				if( decoparts.IsTurned())
				{
					character.Direction = Character.DIRECTION.Left;
				}
				else
				{
					character.Direction = Character.DIRECTION.Right;
				}
				character.SetFront();
				yield return null;

				//アニメーション：寝﻿る
				animeManager.Play( CharaAnime.SleepBegin);

				t = 0.0f;
				time = 0.2f;
				while( t < time)
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[0]), TransformPoint( routeParam.path[0] - Vector3.up * 0.2f), t / time));
					yield return null;
				}

				SetPosition( TransformPoint( routeParam.path[0] - Vector3.up * 0.2f));
				yield return null;

				//アニメーション：寝﻿てる
				PlaySleepingAnimeWithRequestingAbort( 10.0f, null);
				yield return null;

				//アニメーション：起きる
				animeManager.Play( CharaAnime.SleepEnd);

				t = 0.0f;
				time = 0.2f;

				PlayAnimeAsync( CharaAnime.SleepEnd);
				yield return null;

				//アニメーション：立ち座り
				animeManager.Play( CharaAnime.Situp);

				while( t < time)
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[0] - Vector3.up * 0.2f), TransformPoint( routeParam.path[0]), t / time));
					yield return null;
				}

				SetPosition( TransformPoint( routeParam.path[0]));
				yield return null;
			}
			else
			{
				if( decoparts.IsTurned())
				{
					character.Direction = Character.DIRECTION.Left;
				}
				else
				{
					character.Direction = Character.DIRECTION.Right;
				}
				yield return null;

				//アニメーション：足をブラブラ
				animeManager.PlayLoop( CharaAnime.LegSwing);

				t = 0.0f;
				time = 0.2f;
				while( t < time)
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[0]), TransformPoint( routeParam.path[0] - Vector3.up * 0.2f), t / time));
					yield return null;
				}

				SetPosition( TransformPoint( routeParam.path[0] - Vector3.up * 0.2f));
				yield return null;

				while( count > 0)
				{
					//アニメーション：足をブラブラ
					animeManager.PlayLoop( CharaAnime.LegSwing);
					WaitForSecondWithRequestingAbort( Random.Range( 1.0f, 2.0f));
					yield return null;

					count--;
				}

				t = 0.0f;
				time = 0.2f;
				while( t < time)
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[0] - Vector3.up * 0.2f), TransformPoint( routeParam.path[0]), t / time));
					yield return null;
				}

				SetPosition( TransformPoint( routeParam.path[0]));
				yield return null;
			}
		}
		else if( routineParam.season == PictureBook.SEASON.SUMMER)
		{
			if( decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				character.Direction = Character.DIRECTION.Left;
			}
			character.SetFront();
			yield return null;

			int count = 4;
			bool sleep = false;
			if( Random.Range( 0, 100) <= 50)
			{
				sleep = true;
			}

			// 終了するまで繰り返し
			while( count > 0)
			{
				if( sleep)
				{
					//アニメーション：ヒップでダンス
					PlayAnimeAsync( CharaAnime.HipDance);
					yield return null;
				}
				else
				{
					//アニメーション：高速回転ダンス
					PlayAnimeAsync( CharaAnime.FastTurn);
					yield return null;

					//アニメーション：高速回転ダンス
					PlayAnimeAsync( CharaAnime.FastTurn);
					yield return null;

					//アニメーション：高速回転ダンス
					PlayAnimeAsync( CharaAnime.FastTurn);
					yield return null;
				}

				count--;
			}
		}
		else if( routineParam.season == PictureBook.SEASON.AUTUMN)
		{
			if( decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			character.SetFront();
			yield return null;

			bool sleep = false;
			if( Random.Range( 0, 100) <= 50)
			{
				sleep = true;
			}

			if( sleep && routeParam != null)
			{
				//アニメーション：寝﻿る
				animeManager.Play( CharaAnime.SleepBegin);

				t = 0.0f;
				time = 0.2f;
				while( t < time)
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[0]), TransformPoint( routeParam.path[0] - Vector3.up * 0.2f), t / time));
					yield return null;
				}

				SetPosition( TransformPoint( routeParam.path[0] - Vector3.up * 0.2f));
				yield return null;

				//アニメーション：寝﻿てる
				PlaySleepingAnimeWithRequestingAbort( 10.0f, null);
				yield return null;

				//アニメーション：起きる
				animeManager.Play( CharaAnime.SleepEnd);

				t = 0.0f;
				time = 0.2f;

				PlayAnimeAsync( CharaAnime.SleepEnd);
				yield return null;

				//アニメーション：立ち座り
				animeManager.Play( CharaAnime.Situp);

				while( t < time)
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[0] - Vector3.up * 0.2f), TransformPoint( routeParam.path[0]), t / time));
					yield return null;
				}

				SetPosition( TransformPoint( routeParam.path[0]));
				yield return null;
			}
			else
			{
				//アニメーション：歌う
				animeManager.PlayLoop( CharaAnime.Sing);

				WaitForSecondWithRequestingAbort( 10.0f);
				yield return null;
			}
		}
		else if( routineParam.season == PictureBook.SEASON.WINTER)
		{
			int count = 4;
			bool sleep = false;
			if( Random.Range( 0, 100) <= 50)
			{
				sleep = true;
			}

			// 終了するまで繰り返し
			while( count > 0)
			{
				if( sleep)
				{
					//アニメーション：ダンス
					PlayAnimeAsync( CharaAnime.Dance);
					yield return null;
				}
				else
				{
					//アニメーション：高速回転ダンス
					PlayAnimeAsync( CharaAnime.FastTurn);
					yield return null;

					//アニメーション：高速回転ダンス
					PlayAnimeAsync( CharaAnime.FastTurn);
					yield return null;

					//アニメーション：高速回転ダンス
					PlayAnimeAsync( CharaAnime.FastTurn);
					yield return null;

					//アニメーション：高速回転ダンス
					PlayAnimeAsync( CharaAnime.FastTurn);
					yield return null;
				}

				count--;
			}
		}
		else if( routineParam.season == default( PictureBook.SEASON))
		{
			// 終了するまで繰り返し
			for(int count = Random.Range( 1, 4); count > 0; count--)
			{
				//アニメーション：待機
				PlayLoop( CharaAnime.Wait);
				yield return null;
			}
		}

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		character.SetFront();
		yield return null;


		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			int rnd = Random.Range( 0, 100);
			if( rnd <= 20)  // 笑う
			{
				//アニメーション：嬉しい
				PlayAnimeAsync( CharaAnime.Glad);
				yield return null;
			}
			else if( rnd <= 40)  // レンズあっち向く
			{
				//アニメーション：こっち向く
				PlayAnimeAsync( CharaAnime.Turn);
				yield return null;
			}
			else  // 待機
			{
				//アニメーション：待機
				PlayAnimeAsync( CharaAnime.Wait);
				yield return null;
			}
		}
	}
	private IEnumerator SpringSheet1Routine( PictureBook.RoutineParam param, bool resumed)
	{
		float t = 0.0f;
		float time = 0.2f;

		int count = 1;

		// ルートパラメーターがあったら
		if( routeParam != null)
		{
			PlayJumpMotionAsync( TransformPoint( routeParam.path[0]));
			yield return null;

			while( routeParam.path.Length - 1 > count)
			{
				GotoRunningLinerNoNormalize( TransformPoint( routeParam.path[count]));
				yield return null;
				count++;
			}

			if( decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				character.Direction = Character.DIRECTION.Left;
			}
			yield return null;

			//アニメーション：座る
			animeManager.Play( CharaAnime.Sitdown);

			t = 0.0f;
			time = 0.2f;
			while( t < time)
			{
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[count - 1]), TransformPoint( routeParam.path[count]), t / time));
				yield return null;
			}

			//アニメーション：座って待機
			animeManager.PlayLoop( CharaAnime.Sit);

			SetPosition( TransformPoint( routeParam.path[count]));
			yield return null;

			float time2 = 0.0f;
			float time3 = Random.Range( 8.0f, 16.0f);

			animeManager.SetActiveShadow( false);

			while( true)
			{
				// 一定以上経ったら
				time2 += Time.deltaTime;
				if( time2 >= time3)
				{
					break;
				}

				//アニメーション：座りながら揺れる
				PlayAnimeAsync( CharaAnime.SitShake, 2);
				yield return null;

				//アニメーション：座って待機
				animeManager.PlayLoop( CharaAnime.Sit);
				WaitForSecondWithRequestingAbort( 1.0f);
				yield return null;

				time2 += 2.0f;
			}
		}

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			//アニメーション：座って待機
			animeManager.PlayLoop( CharaAnime.Sit);
			yield return null;
		}

		//アニメーション：座る
		animeManager.Play( CharaAnime.Sitdown);

		if( routeParam == null)
			yield break;

		t = 0.0f;
		time = 0.2f;
		while( t < time)
		{
			t += Time.deltaTime;
			SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[count]), TransformPoint( routeParam.path[count - 1]), t / time));
			yield return null;
		}

		count--;
		while(0 <= count)
		{
			GotoRunningLinerNoNormalize( TransformPoint( routeParam.path[count]));
			yield return null;
			count--;
		}
	}
	private IEnumerator SpringSheet2Routine( PictureBook.RoutineParam param, bool resumed)
	{
		float t = 0.0f;
		float time = 0.2f;

		int count = 1;

		// ルートパラメーターがあったら
		if( routeParam != null)
		{
			PlayJumpMotionAsync( TransformPoint( routeParam.path[0]));
			yield return null;

			while( routeParam.path.Length - 1 > count)
			{
				GotoRunningLinerNoNormalize( TransformPoint( routeParam.path[count]));
				yield return null;
				count++;
			}

			if( decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			yield return null;

			//アニメーション：座る
			animeManager.Play( CharaAnime.Sitdown);

			t = 0.0f;
			time = 0.2f;
			while( t < time)
			{
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[count - 1]), TransformPoint( routeParam.path[count]), t / time));
				yield return null;
			}

			//アニメーション：座って待機
			animeManager.PlayLoop( CharaAnime.Sit);

			SetPosition( TransformPoint( routeParam.path[count]));
			yield return null;

			float time2 = 0.0f;
			float time3 = Random.Range( 8.0f, 16.0f);

			animeManager.SetActiveShadow( false);

			while( true)
			{
				// 一定以上経ったら
				time2 += Time.deltaTime;
				if( time2 >= time3)
				{
					break;
				}

				//アニメーション：座りながら揺れる
				PlayAnimeAsync( CharaAnime.SitShake, 2);
				yield return null;

				//アニメーション：座って待機
				animeManager.PlayLoop( CharaAnime.Sit);
				WaitForSecondWithRequestingAbort( 1.0f);
				yield return null;

				time2 += 2.0f;
			}
		}

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			//アニメーション：座って待機
			animeManager.PlayLoop( CharaAnime.Sit);
			yield return null;
		}

		//アニメーション：座る
		animeManager.Play( CharaAnime.Sitdown);

		if( routeParam == null)
			yield break;

		t = 0.0f;
		time = 0.2f;
		while( t < time)
		{
			t += Time.deltaTime;
			SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[count]), TransformPoint( routeParam.path[count - 1]), t / time));
			yield return null;
		}

		count--;
		while(0 <= count)
		{
			GotoRunningLinerNoNormalize( TransformPoint( routeParam.path[count]));
			yield return null;
			count--;
		}

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;
	}
	private IEnumerator SummerPoolRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		// ルートパラメーターがあったら
		if( routeParam != null)
		{
			Bezier2 bezier = new Bezier2( routineParam.entryPoint, (routineParam.entryPoint + TransformPoint( routeParam.path[0])) * 0.5f + Character.JumpVector * 2.0f, TransformPoint( routeParam.path[0]));

			//アニメーション：ジャンプ
			animeManager.Play( CharaAnime.Jump1);
			while( animeManager.IsPlaying())
				yield return null;

			//アニメーション：ジャンプ
			animeManager.Play( CharaAnime.Jump2);
			float time = animeManager.GetAnimeLength( CharaAnime.Jump2);

			float t = 0.0f;
			while( animeManager.IsPlaying())
			{
				float rate = Mathf.Clamp01( t / time);
				SetPosition( bezier.GetPointAtTime( rate));

				t += Time.deltaTime;
				yield return null;
			}

			CreateRippleEffect( decoparts.RevisionTurn( routeParam.path[0]));

			if( decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				character.Direction = Character.DIRECTION.Left;
			}
			yield return null;

			if(  m_Decoparts != null)
				m_Decoparts.DecLockRefCount();

			int count = 0;
			int oldCount = -1;

			while(true)
			{
				if( changeAction != PictureBook.ActionType.NUM)
				{
					break;
				}

				//アニメーション：嬉しい
				animeManager.Play( CharaAnime.GladMute);
				exSpriteAnimation exAnime = animeManager.exSpriteAnime;

				while( animeManager.IsPlaying())
				{
					// 水没するタイミングで
					if( exAnime.GetCurFrameIndex() == 6 && oldCount != count)
					{
						CreateRippleEffect( decoparts.RevisionTurn( routeParam.path[0]));
						oldCount = count;
					}

					yield return null;
				}
				yield return null;

				count++;
			}
		}

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			//アニメーション：待機
			animeManager.PlayLoop( CharaAnime.Wait);
			yield return null;
		}
	}
	private IEnumerator AutumnPoolLeftRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		// ルートパラメーターがあったら
		if( routeParam != null)
		{
			PlayJumpMotionAsync( TransformPoint( routeParam.path[0]));
			yield return null;
		}

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;

		//アニメーション：足をブラブラ
		animeManager.PlayLoop( CharaAnime.LegSwing);
		yield return null;

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		if( m_Decoparts.leafParticleLeft != null)
		{
			m_Decoparts.leafParticleLeft.emit = true;
		}

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}

		//アニメーション：立ち座り
		animeManager.Play( CharaAnime.Situp);

		if( m_Decoparts.leafParticleLeft != null)
		{
			m_Decoparts.leafParticleLeft.emit = false;
		}
		yield return null;

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		character.SetFront();
		yield return null;
	}
	private IEnumerator AutumnPoolRightRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		// ルートパラメーターがあったら
		if( routeParam != null)
		{
			PlayJumpMotionAsync( TransformPoint( routeParam.path[0]));
			yield return null;
		}

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;

		//アニメーション：足をブラブラ
		animeManager.PlayLoop( CharaAnime.LegSwing);
		yield return null;

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		if( m_Decoparts.leafParticleRight != null)
		{
			m_Decoparts.leafParticleRight.emit = true;
		}

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}

		//アニメーション：立ち座り
		animeManager.Play( CharaAnime.Situp);

		if( m_Decoparts.leafParticleRight != null)
		{
			m_Decoparts.leafParticleRight.emit = false;
		}
		yield return null;

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		character.SetFront();
		yield return null;
	}
	private IEnumerator WinterIglooRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		// ルートパラメーターがあったら
		if( routeParam != null)
		{
			PlayJumpMotionAsync( TransformPoint( routeParam.path[0]));
			yield return null;
		}

		if( routeParam == null)
		{
			if(  m_Decoparts != null)
				m_Decoparts.DecLockRefCount();

			while( changeAction == PictureBook.ActionType.NUM)
				yield return null;
			yield break;
		}

		//アニメーション：後ずさり
		animeManager.PlayLoop( CharaAnime.CrawlBack);

		float t = 0.0f;
		float time = 1.0f;
		while( t < time)
		{
			t += Time.deltaTime;
			SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[0]), TransformPoint( routeParam.path[1]), t / time));
			yield return null;
		}

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		yield return null;

		t = 0.0f;
		time = 0.2f;
		while( t < time)
		{
			t += Time.deltaTime;
			SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[1]), TransformPoint( routeParam.path[2]), t / time));
			yield return null;
		}

		//アニメーション：前進
		animeManager.PlayLoop( CharaAnime.CrawlFront);

		if( decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;

		SetPosition( TransformPoint( routeParam.path[2]));

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}

		t = 0.0f;
		time = 1.0f;
		while( t < time)
		{
			t += Time.deltaTime;
			SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[2]), TransformPoint( routeParam.path[1]), t / time));
			yield return null;
		}

		SetPosition( TransformPoint( routeParam.path[1]));

		//アニメーション：前進
		animeManager.PlayLoop( CharaAnime.CrawlFront);

		t = 0.0f;
		time = 1.0f;
		while( t < time)
		{
			t += Time.deltaTime;
			SetPosition( Vector3.Lerp( TransformPoint( routeParam.path[1]), TransformPoint( routeParam.path[0]), t / time));
			yield return null;
		}
	}
	private IEnumerator ChangeRoutine( PictureBook.RoutineParam param, bool resumed)
	{
		// 起点にいたら出現
		PlayJumpMotionAsync( TransformPoint( param.actionPoint));
		yield return null;

		if(  m_Decoparts != null)
			m_Decoparts.DecLockRefCount();

		while(true)
		{
			if( changeAction != PictureBook.ActionType.NUM)
			{
				break;
			}

			//アニメーション：待機
			PlayLoop( CharaAnime.Wait);
			yield return null;
		}

		// アニメーション：待機
		PlayLoop( CharaAnime.Wait);
		yield return null;
	}

	private void CreateRippleEffect( Vector3 pos)
	{
		if( m_Decoparts.rippleEffect == null)
		{
			return;
		}

		pos.z -= 0.1f;
		GameObject firstRipple = Object.Instantiate( m_Decoparts.rippleEffect);
		GameObject secondRipple = Object.Instantiate( m_Decoparts.rippleEffect);

		if( firstRipple != null)
		{
			firstRipple.SetParent( m_Decoparts.transform);
			firstRipple.transform.localPosition = pos;
		}
		if( secondRipple != null)
		{
			secondRipple.SetParent( m_Decoparts.transform);
			secondRipple.transform.localPosition = pos;
		}

		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Ripple, -1);
	}
	#endregion
}
