/*
 * Makes a character stand by a fishing point and watch. It registers with the point, runs to the
 * spot, and waits, looking at the point's watch position and now and then dozing off. The fishing
 * point drives it through StartGlad, EndGlad and Abort, which only set flags. The glad flag fires
 * an interrupt running _Glad, and the abort flag ends the watch loop. OnFinished unregisters the
 * watcher.
 */
using System;
using UnityEngine;
using System.Collections;

public class CharacterState_WatchFishing : CharacterStateBase
{
	public class RoutineParam : object
	{
		public Vector3 position;
		public Vector3 route;
		public FishingPoint fishingPoint;
		public Character.DIRECTION direction;
	}

	Character.DIRECTION defaultDirection = Character.DIRECTION.RIGHTBACK;

	FishingPoint fishingPoint = null;		

	bool arrival = false;	
	float sleepTimeCount = 0f;
	bool kickGlad = false;
	bool superGlad = false;
	bool kickedGlad = false;
	bool endGlad = false;
	bool abort = false;
	
	public CharacterState_WatchFishing(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.WatchFishing, CharacterStateType.Free)
	{
		// Before arrival, an abort quits at once. After arrival it is left to the loop, so the
		// character walks back out.
		RegisterInterruptImmediateAction(_IsAbort, QuitCurrentState);
		RegisterInterrupt(_IsGlad, _Glad);
	}
	
	public override IEnumerator Routine(object param_, bool resumed)
	{
		RoutineParam param = (RoutineParam)param_;

		fishingPoint = param.fishingPoint;
		defaultDirection = param.direction;
		
		// Registered before moving; OnFinished unregisters it whichever way the state ends.
		fishingPoint.RegisterWatcher(this);

		Vector2Int coord = MapController.sInstance.GetNearCoord(param.position);
		GotoRunning(coord);
		yield return null;

		if(!RequestingAbort())
		{
			arrival = true;
			
			GotoRunningLiner(param.route, false, true);
			yield return null;

			GotoRunningLiner(param.position, false, true);
			yield return null;

			character.SetLeftOrRight(true);
			animeManager.PlayLoop(CharaAnime.Wait);

			sleepTimeCount = 0f;
			
			while( !abort && !RequestingAbort() )
			{
				sleepTimeCount += Time.deltaTime;
					
				bool kickSleep = false;
				if(sleepTimeCount > 1.0f)
				{
					if(fishingPoint != null)
					{
						// Rolled once a second: 2 in 100 while the point is fighting, 2 in 10
						// otherwise.
						kickSleep = (UnityEngine.Random.Range(0, (fishingPoint.IsFighting() ? 100 : 10)) < 2);
					}
					sleepTimeCount = 0;
				}
	
				if( animeManager.CurrentAnime == CharaAnime.Wait && kickSleep == true )
				{
					character.SetLeftOrRight(kickSleep);
				
					yield return new WaitForSeconds(0.5f);

					PlayAnimeAsync(CharaAnime.SleepBegin);
					yield return null;

                    if (!kickedGlad)
                    {
                        animeManager.PlayLoop(CharaAnime.Sleeping);
                        float sleepTime = UnityEngine.Random.Range(3f, 8f);
                        // A glad that ran during sleep sets kickedGlad and cuts the nap short; the
                        // wake-up anime is then skipped.
                        while (sleepTime > 0f && !kickedGlad)
                        {
                            sleepTime -= Time.deltaTime;
                            yield return null;
                        }
                    }

					if(!kickedGlad)
					{
						PlayAnimeAsync(CharaAnime.SleepEnd);
						yield return null;
					}

					// Cleared so the next nap is not cut short.
					kickedGlad = false;

					animeManager.PlayLoop(CharaAnime.Wait);
				}
				else if(fishingPoint != null)
				{
					SetLookDirection(fishingPoint.GetWatchPoint());
				}
				
				yield return null;
			}

			// An abort request makes it run back; a normal end walks.
			if(RequestingAbort())
				GotoRunningLiner(param.route, false, true);
			else
				GotoWalkLiner(param.route);
			
			yield return null;
		}

		Vector3 p = GetPositionByCoord(coord);

		if(RequestingAbort())
			GotoRunningLiner(p, false, true);
		else
			GotoWalkLiner(p);

		yield return null;
	}

	bool _IsGlad()
	{
		return kickGlad;
	}

	IEnumerator _Glad()
	{
		// Flags are read and cleared first, so a new StartGlad during the celebration is seen
		// again.
		bool super = superGlad;
		kickGlad = false;
		superGlad = false;
		endGlad = false;

		if(!super)
		{
			animeManager.PlayLoop(CharaAnime.GladMute);
			
			while(!endGlad)
			{
				yield return null;
			}
		}
		else
		{
			character.SetFront();
			
			// endGlad is checked after each step, so the celebration stops within one step of
			// EndGlad.
			while(!endGlad)
			{
				bool turn = UnityEngine.Random.Range(0,2) == 0;

				character.SetLeftOrRight(turn);
				PlayAnimeAsync(CharaAnime.DrumNoTool, 3);
				yield return null;
				if(endGlad) break;

				character.SetLeftOrRight(!turn);
				PlayAnimeAsync(CharaAnime.DrumNoTool, 3);
				yield return null;
				if(endGlad) break;

				PlayAnimeAsync(CharaAnime.Turn);
				yield return null;
				if(endGlad) break;

				PlayAnimeAsync(CharaAnime.GladMute);
				yield return null;
			}
		}

		animeManager.PlayLoop(CharaAnime.Wait);
		character.Direction = defaultDirection;

		// Tells a sleep in progress that it was interrupted.
		kickedGlad = true;
	}

	public void EndGlad()
	{
		endGlad = true;
	}

	public void StartGlad(bool super)
	{
		kickGlad = true;
		superGlad = super;
	}

	public override void OnFinished()
	{
		if(fishingPoint != null)
		{
			fishingPoint.UnregisterWatcher(this);
		}
	}

	public void Abort()
	{
		abort = true;
	}

	bool _IsAbort()
	{
		return abort && !arrival;
	}
}
