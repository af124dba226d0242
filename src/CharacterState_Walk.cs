/*
 * Handles free wandering. Routine loops forever: it snaps the character onto the nearest grid
 * cell, steps or jumps to a random neighbouring cell, then rolls a random idle action. Update runs
 * alongside, trying to start a decoration use every third frame, or every frame while a forced
 * count is positive. Routine pauses while that count is positive. beforeDirectionIndex links the
 * steps so the character avoids turning straight back, and the jump interrupt resets it.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Walk : CharacterStateBase
{
	/// <summary>
	/// Update tries once every three frames; the random phase below spreads characters over
	/// different frames.
	/// </summary>
	private const int tryUseDecopartsFreq = 3;

	int random = -1;
	int beforeDirectionIndex = -1;

	public CharacterState_Walk(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Walk, CharacterStateType.Free)
	{
		DefaultTapReaction = TapReactionContext.CreateImmediate(() =>
		{
			// With the shop ready, a tap moves to Focus unless a next state is already pending.
			if(AccessoryUtil.IsShopReady() == true)
			{
				if(!chara.IsNextStateWorking())
					ChangeState(CharacterState.Focus);
			}
			else
			{
				RunAsyncAndBlockedResume(WalkTapReaction());
			}
		});

		RegisterInterrupt(IsNotMovableLight, _JumpToSpaceRoutine);
		
		// Phase is 0 to 2; with 1, the check fires on frames 2, 5, 8 and so on.
		random = Random.Range(0,tryUseDecopartsFreq);
	}
	
	/// <summary>
	/// Shared scratch buffers for candidate directions, filled and read within one call that does
	/// not yield.
	/// </summary>
	static int[] s_Indecies		= new int[9];
	static bool[] s_Jumps		= new bool[9];

	override public IEnumerator Routine(object param, bool resumed)
	{
		while(true)
		{
			character.Escaping = false;

			Vector3 currentPosition = GetPosition();
			
			// A free character far off screen (margin 10) stops animating and idles a frame at a
			// time.
			if(CatController.IsFree(character) && GameCamera.OutOfScreen(currentPosition, 10f))
			{
				animeManager.Stop();
				yield return null;
			}
			else
			{
				while(character.ForceTryUseDcopartsFrame > 0)
				{
					yield return null;
				}
				
				Vector2Int currentCord = MapController.sInstance.Position2NearCoord(currentPosition);
				Vector3 currentGridPosition = GetPositionByCoord(currentCord);
				
				// A character more than 0.1 units from the cell center (squared, 0.01) walks to
				// the center first.
				if( (currentGridPosition - currentPosition).sqrMagnitude > 0.01f )
				{
					GotoWalkLiner(currentGridPosition);
					yield return null;
				}
				
				bool jump;
				Vector2Int nextCoord = _GetRandomAdjustGrid(currentCord, out jump);
				
				// minValue is the no-move result; the routine waits a frame and retries.
				if( nextCoord == Vector2Int.minValue )
				{
					yield return null;
				}
				else
				{
					Vector3 position = GetPositionByCoord(nextCoord);

					if(!jump)
						GotoWalkLiner(position);
					else
					{
						Jump(position, true);
					}

					yield return null;
					
					// per is 0 to 99, checked against cumulative bands. With TumbleInWalking 5 and
					// SleepInWalking 3, 0-4 tries a tumble and 5-7 tries sleep; the wait and
					// accessory bands follow, and higher values do nothing.
					int per = Random.Range(0, 100);
				
					if(per < Param.TumbleInWalking)
					{
						if(_DoesPossibleTumble())
						{
							PlayAnimeAsync(CharaAnime.Tumble);
							yield return null;
							PlayAnimeAsync(CharaAnime.Wait);
							yield return null;
						}
					}
				
					else if(per < Param.TumbleInWalking + Param.SleepInWalking)
					{
						if(DoesPossiableSleep())
						{
							ChangeState(CharacterState.Sleep);
							yield return null;
						}
					}
					
					else if(per < Param.TumbleInWalking + Param.SleepInWalking + Param.WaitInWalking)
					{
						PlayAnimeAsync(CharaAnime.Wait, Random.Range(2, 10));
						yield return null;
					}
					
					else if(per < Param.TumbleInWalking + Param.SleepInWalking + Param.WaitInWalking + Param.AccessoryMotionInWalking)
					{
						if(DoesPossiableAccessoryPose() && character.m_AccessoryManager.HasSpecialMotion())
						{
							ChangeState(CharacterState.AccessoryPose);
							yield return null;
						}
					}
				}
			}
		}
	}

	bool _DoesPossibleTumble()
	{
		// These are half-cell steps toward the facing. Right-front gives (0.5, -0.5), so the
		// checks are (1.5, 0) and (0.5, -1).
		float directionX = Character.IsRight(character.Direction) ? +0.5f : -0.5f;
		float directionY = Character.IsFront(character.Direction) ? -0.5f : +0.5f;
		
		Vector3[] checks = new Vector3[2]{new Vector3(directionX + directionX - directionY, directionY + directionX, 0), new Vector3(directionX + directionX + directionY, directionY - directionX, 0)};
		
		foreach(Vector2Int? coord in MapController.sInstance.GetUniqueCoord(GetPosition(), checks))
		{
			// Checks without a cell are skipped; any other cell that isn't pass-through blocks the
			// tumble.
			if(!coord.HasValue){
				continue;
			}
			
			var target = MapController.sInstance.GetMapGrid(coord.Value);
			
			if(!MapController.sInstance.IsThroughObject(target))
			{
				return false;
			}
		}
		return true;
	}
	
	IEnumerator _JumpToSpaceRoutine()
	{
		RunAsyncAndBlockedResume(JumpToSpaceRoutine());
		yield return null;
		// After a jump there is no previous direction, so every neighbour is allowed.
		beforeDirectionIndex = -1;
	}

	public override void Update()
	{
		// While the forced count is positive, it tries every frame regardless of anime and counts
		// down. Otherwise it tries only on its phase frames while waiting or walking.
		if(character.ForceTryUseDcopartsFrame > 0 || (Time.frameCount + random) % tryUseDecopartsFreq  == 0)
		{
			if(character.ForceTryUseDcopartsFrame > 0 || animeManager.CurrentAnime == CharaAnime.Wait || CharacterAnimeManager.IsWalkAnime(animeManager.CurrentAnime))
			{
				character.ForceTryUseDcopartsFrame--;
				TryUseDecoparts();
			}
		}
	}
	
	
	Vector2Int _GetRandomAdjustGrid(Vector2Int currentCoord, out bool outJump)
	{
		var offsets = DirectionGridOffset4;
		
		int count = 0;

		var indecies = s_Indecies;
		var jumps = s_Jumps;
		
		int oppositeIndex = -1;
		
		for(int i=0; i<offsets.Length; i++)
		{
			// The direction that reverses the last step is held back, so the character won't
			// backtrack while another way is open.
			if(beforeDirectionIndex == OppsiteDirectionIndex[i])
				oppositeIndex = i;
			else
			{
				Vector2Int nextCoord = currentCoord + offsets[i];

				bool isJump, isBlocked;
				if(!MapController.sInstance.IsMovable(currentCoord, nextCoord, out isJump, out isBlocked) || isBlocked)
					continue;
				
				jumps[count] = isJump;
				indecies[count] = i;
				count++;
			}
		}
		
		if(count == 0)
		{
			// Only when nothing else is open does it reverse, without a movability check and never
			// as a jump.
			if(oppositeIndex != -1)
			{
				jumps[count] = false;
				indecies[count] = oppositeIndex;
				count++;
			}
			else
			{
				// Nothing is open and there is no previous direction.
				outJump = false;
				return Vector2Int.minValue;
			}
		}
		
		int newIndex = UnityEngine.Random.Range(0,count);
		
		// Remembered so the next call can exclude the reverse direction.
		beforeDirectionIndex = indecies[newIndex];
		
		outJump = jumps[newIndex];
		
		return currentCoord + offsets[beforeDirectionIndex];
	}
	
}
