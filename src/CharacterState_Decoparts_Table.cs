/*
 * Seats a cat at one of four table seats. It goes to the seat's start point, sits facing along the
 * seat-to-start direction, waits, stands and leaves for the entry point. With teaPourFlag set,
 * seats 0 and 1 only start and end their tea animation around the wait. Seats 2 and 3 also drive
 * the left or right teapot and then loop random shaking and resting. Waits use
 * WaitForSecondWithRequestingAbort and the shake loop checks RequestingAbort, so an abort shortens
 * the stay.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Table : CharacterState_DecopartsBase
{
	/// <summary>
	/// The number of seat tea animations that ResetTable returns to default, indices 0 to 3.
	/// </summary>
	private const int	SEATCOUNT = 4;
	private Table		table = null;
	private Table.RoutineParam param = null;
	
	public CharacterState_Decoparts_Table(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Table)
	{
	}
	
	public override void OnFinished()
	{
		// Both fields stay null until DecopartsRoutine runs, so a state finished before then skips
		// Finish.
		if(table != null && param != null)
		{
			//席をフリーに
			table.Finish(param);
		}
		
		//影を戻す
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		
		base.OnFinished();
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		//お茶を戻す
		if(param != null && param.teaPourFlag)
		{
			// This resets the tea animations of all four seats, not just this cat's seat.
			ResetTable();
		}
		
		//影を戻す
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		
		//とにかくハンドリングは外れてもらわないと困るでー
		if(table != null && param != null)
		{
			//席をフリーに
			table.Finish(param);
		}
		
		// This is not an iterator, so the cleanup above runs at the call, before the base moving
		// routine's enumerator is returned.
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Resets the table.
	/// </summary>
	public void ResetTable()
	{
		for(int i = 0; i < SEATCOUNT; ++i)
		{
			table.PlayTeaAnimationDefault(i);
		}
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		//デコパーツ側の実装
		param = (Table.RoutineParam)param_;
		table = (Table)decoparts;
		
		//idle0 -> 現在位置
		KeepGotoNoNormalize(param.sitStartPoint);
		yield return null;
		
		//座る方向を決める
		character.Direction = character.GetDirectionByVector(param.sitStartPoint-param.sitPoint);
		// The direction comes from the vector seat → start point; for example, a start at x 2 and
		// a seat at x 0 give (2, 0, 0).
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, param.sitPoint, (float)table.sittingTime);
		yield return null; 
		
		SetLookDirection(param.lookPoint);
		
		//影を消す
		animeManager.SetActiveShadow(false);
		
		//お茶を入れる
		if(param.teaPourFlag)
		{
			// An index outside 0 to 3 matches no case, so the routine ends with the cat still
			// seated.
			switch(param.index)
			{
				//お茶を注ぐのはインデックス２，３とする！
			case 0:
				
				//まずはSit2をループ
				PlayLoop(CharaAnime.Sit2);
				
				//お茶の湯気を再生
				table.PlayTeaAnimationBegin(0);
				
				//時間待ち
				float sitTime0 = Random.Range(table.minSitTime, table.maxSitTime);				
				// Seats 0 and 1 do no pouring. They only steam their cup for a random stay between
				// minSitTime and maxSitTime.
				WaitForSecondWithRequestingAbort(sitTime0);
				yield return null;
				
				//億度方向を向く
				SetLookDirection(param.sitStartPoint);
				
				//立つ
				PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, (float)table.sittingTime);
				yield return null;
				
				//とある場所にRUNNING
				GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
				
				//お茶が空になった
				table.PlayTeaAnimationEnd(0);
				yield return null;
				break;
				
			case 1:
				
				//まずはSit2をループ
				PlayLoop(CharaAnime.Sit2);
				
				//お茶の湯気を再生
				table.PlayTeaAnimationBegin(1);
				
				//時間待ち
				float sitTime1 = Random.Range(table.minSitTime, table.maxSitTime);				
				WaitForSecondWithRequestingAbort(sitTime1);
				yield return null;
				
				//億度方向を向く
				SetLookDirection(param.sitStartPoint);
				
				//立つ
				PlayAnimeAndMoveAsync (CharaAnime.Situp2, param.sitStartPoint, (float)table.sittingTime);
				yield return null;
				
				//とある場所にRUNNING
				GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
				
				//お茶が空になった
				table.PlayTeaAnimationEnd(1);
				yield return null;
				break;
				
			case 2:
				PlayLoop(CharaAnime.Sit2);
				
				//少しまってから
				WaitForSecondWithRequestingAbort(1.0f);
				yield return null;
				
				//注ぎはじめ
				PlayLoopOnlyOnce(CharaAnime.TeaPourBegin);
				
				//ポットでお茶を浸ぎる
				table.PlayTeapotBeginAnimationL();
				yield return null;
				
				//早速時間待ち
				WaitForSecondWithRequestingAbort(0.25f);
				yield return null;
				
				//注ぎ中
				PlayLoopOnlyOnce(CharaAnime.TeaPourMiddle);				
				// Seat 2 drives the left teapot (the …L calls) and pours for 3 s. Seat 3 drives
				// the right teapot and pours for 2 s.
				table.PlayTeapotMiddleAnimationL();
				
				//お茶の湯気を再生する
				table.PlayTeaAnimationBegin(2);				
				yield return null;
				
				//しばらく時間待ち
				WaitForSecondWithRequestingAbort(3.0f);
				yield return null;
				
				//注ぎ終了
				PlayLoopOnlyOnce(CharaAnime.TeaPourEnd);
				table.PlayTeapotEndAnimationL();
				yield return null;
				
				WaitForSecondWithRequestingAbort(0.25f);
				yield return null;
				
				//ベロベロ（ここだけSeatでしびれる待ちしたいが無理だぞう・・・）
				do
				{	
					//まずは高確率でシビレアニメ
					if(Random.Range(0,100) > 25)
					{
						// The int overload of Random.Range excludes the upper bound, so SitShake
						// repeats 1 to 4 times. This branch is taken on draws of 26 to 99, 74% of
						// the time.
						int repeat = Random.Range(1,5);
						//感電アニメ
						PlayAnimeAsync(CharaAnime.SitShake, repeat);
						yield return null;
					}
					else
					{
						//次に低確率でウェイト
						PlayLoop(CharaAnime.Sit2);
						
						//時間待ち
						var sitTime = Random.Range(2.0f, 10f);
						
						// The float overload includes both ends, so the rest lasts 2 to 10 s.
						WaitForSecondWithRequestingAbort(sitTime);
						yield return null;
					}
				}while(Random.Range(0,100) > 10 && !RequestingAbort());
				
				//ベロから抜ける前に立ち位置をちゃんと get off the table!を取らないと次が困る
				PlayLoop(CharaAnime.Sit2);
				
				// The do/while above always runs at least once. It repeats on draws of 11 to 99
				// (89%), about nine passes on average, and stops early once an abort is requested.
				float lastSitTime1 = Random.Range(table.minSitTime, table.maxSitTime);				
				WaitForSecondWithRequestingAbort(lastSitTime1);
				yield return null;
				
				//億度方向を向く
				SetLookDirection(param.sitStartPoint);
				
				//立つ
				PlayAnimeAndMoveAsync (CharaAnime.Situp2, param.sitStartPoint, (float)table.sittingTime);
				yield return null;
								
				//とある場所にRUNNING
				GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
				
				//お茶が空になった
				table.PlayTeaAnimationEnd(2);
				yield return null;
				break;
				
			case 3:
				PlayLoop(CharaAnime.Sit2);
				
				//少しまってから
				WaitForSecondWithRequestingAbort(1.0f);
				yield return null;
				
				//注ぎはじめ
				PlayLoopOnlyOnce(CharaAnime.TeaPourBegin);
				
				//ポットでお茶を浸ぎる
				table.PlayTeapotBeginAnimationR();
				yield return null;
				
				//早速時間待ち
				WaitForSecondWithRequestingAbort(0.25f);
				yield return null;
				
				//注ぎ中
				PlayLoopOnlyOnce(CharaAnime.TeaPourMiddle);
				table.PlayTeapotMiddleAnimationR();
				
				//お茶の湯気を再生する
				table.PlayTeaAnimationBegin(3);				
				yield return null;
				
				//しばらく時間待ち
				WaitForSecondWithRequestingAbort(2.0f);
				yield return null;
				
				//注ぎ終了
				PlayLoopOnlyOnce(CharaAnime.TeaPourEnd);
				table.PlayTeapotEndAnimationR();
				yield return null;
				
				//時間待ち
				WaitForSecondWithRequestingAbort(0.25f);
				yield return null;
				
				//ベロベロ
				do
				{	
					//まずは高確率でシビレアニメ
					if(Random.Range(0,100) > 25)
					{
						// Same shake loop and odds as seat 2.
						int repeat = Random.Range(1,5);
						//感電アニメ
						PlayAnimeAsync(CharaAnime.SitShake, repeat);
						yield return null;
					}
					else
					{
						//次に低確率でウェイト
						PlayLoop(CharaAnime.Sit2);
						
						//時間待ち
						var sitTime = Random.Range(2.0f, 10f);
						
						WaitForSecondWithRequestingAbort(sitTime);
						yield return null;
					}
				}while(Random.Range(0,100) > 10 && !RequestingAbort());
				
				//ベロから抜ける前に立ち位置をちゃんと get off the table!を取らないと次が困るかもしれない
				PlayLoop(CharaAnime.Sit2);
				
				float lastSitTime2 = Random.Range(table.minSitTime, table.maxSitTime);				
				WaitForSecondWithRequestingAbort(lastSitTime2);
				yield return null;
				
				//億度方向を向く
				SetLookDirection(param.sitStartPoint);
				
				//立つ
				PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, (float)table.sittingTime);
				yield return null;
								
				//とある場所にRUNNING
				GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
				
				//お茶が空になった
				table.PlayTeaAnimationEnd(3);
				yield return null;				
				break;
			}
		}
		else
		{
			//まずはSit2をループ
			PlayLoop(CharaAnime.Sit2);
			
			//基本時間待ち
			float sitTime = Random.Range(table.minSitTime, table.maxSitTime);			
			WaitForSecondWithRequestingAbort(sitTime);
			yield return null;
			
			//億度方向を向く
			SetLookDirection(param.sitStartPoint);
			
			//立つ
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, (float)table.sittingTime);
			// Only this branch turns the shadow back on before leaving. The tea branches leave it
			// off until OnFinished or OnDecopartsMoving restores it.
			yield return null;
			
			//影を出す
			animeManager.SetActiveShadow(true);
			
			//とある場所にRUNNING
			GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
			yield return null;
		}
	}
}
