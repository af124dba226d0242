/*
 * Makes a character walk up to the fishery, watch, and leave. Routine spawns it six cells along x
 * from the fishery entry and runs it through the entry, middle and action points. It waits while
 * the fishery is in CAT_REQ_WAIT and celebrates if fishing began. It then retraces the points in
 * reverse and runs to the entry cell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_WatchFishery : CharacterStateBase
{
	public class RoutineParam : object
	{
		public Vector3 offset;
		public Vector3 entryPoint;
		public List<Vector3> middlePoint;
		public Vector3 actionPoint;
		public int catIndex;
	}

	Character.DIRECTION defaultDirection = Character.DIRECTION.RIGHTBACK;

	RoutineParam fishery = null;

	public CharacterState_WatchFishery(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.WatchFishery, CharacterStateType.Free)
	{
	}
	
	public override IEnumerator Routine(object param_, bool resumed)
	{
		fishery = (RoutineParam)param_;

		// Each cat index adds 0.012 to z (index 2 adds 0.024), so watchers on the same points are
		// offset in depth.
		Vector3 basePosition = FisheryManager.sInstance.transform.parent.position + fishery.offset + new Vector3(0f, 0f, 0.012f) * fishery.catIndex;
		Vector3 entryPosition = basePosition + fishery.entryPoint;
		List<Vector3> middlePosition = new List<Vector3>();
		foreach (Vector3 position in fishery.middlePoint)
		{
			middlePosition.Add(basePosition + position);
		}
		Vector3 actionPosition = basePosition + fishery.actionPoint;

		SetPosition(MapController.sInstance.GetPositionByCoord(FisheryManager.sInstance.m_EntryCoord + new Vector2Int(6, 0)));
		yield return null;
			
		GotoRunningLiner(entryPosition);
		yield return null;
		
		foreach(Vector3 position in middlePosition)
		{
			GotoRunningLiner(position);
			yield return null;
		}

		GotoRunningLiner(actionPosition);
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Wait);
		
		while(FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.CAT_REQ_WAIT)
		{
			yield return null;
		}
		
		if(FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.FISHING)
		{
			animeManager.PlayLoop(CharaAnime.GladMute2);
			WaitForSecond(5.2f);
			yield return null;
			
			animeManager.PlayLoop(CharaAnime.Wait);
			// Departures are staggered by index: index 0 waits 2.7 s and index 2 waits 4.0 s.
			WaitForSecond(2.7f + 0.65f * fishery.catIndex);
			yield return null;
		}
		
		// The middle points are walked in reverse order to go back the way it came.
		for(int i = middlePosition.Count - 1; i >= 0; i--)
		{
			GotoRunningLiner(middlePosition[i]);
			yield return null;
		}
		GotoRunningLiner(entryPosition);
		yield return null;
		
		GotoRunning(FisheryManager.sInstance.m_EntryCoord);
		yield return null;

		yield break;
	}
}
