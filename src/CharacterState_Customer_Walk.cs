/*
 * Random grid walk for customers. The routine snaps the character back to its nearest cell if it
 * has drifted. It then picks a random neighbouring cell inside a fixed coordinate box without
 * turning straight back, walks there, and now and then pauses with Wait. Update runs alongside and
 * calls TryUseDecoparts on a staggered frame or while ForceTryUseDcopartsFrame is positive,
 * provided the character is in Wait or a walk animation.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Customer_Walk : CharacterStateBase
{
	private const int tryUseDecopartsFreq = 3;
	/// <summary>
	/// Frame offset from 0 to 2, drawn once per state, so customers test decoparts on different
	/// frames.
	/// </summary>
	private int random = -1;
	/// <summary>
	/// Index in DirectionGridOffset4 of the last chosen step, -1 before the first; used to find the
	/// reverse direction.
	/// </summary>
	private int beforeDirectionIndex = -1;



	public CharacterState_Customer_Walk(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_Walk, CharacterStateType.Free)
	{
		DefaultTapReaction = TapReactionContext.CreateImmediate(()=>{
			chara.TapOpenShop();
		});

		// 毎回分岐するよりキャラを散らせるだけで十分
		random = UnityEngine.Random.Range(0,tryUseDecopartsFreq);
	}
	
	// 行動。ステートが進んでいると動かないでくれ
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		while (true) {
			character.Escaping = false;

			// 移動フレーム数が設定されているなら待つ。
			while(character.ForceTryUseDcopartsFrame>0){
				yield return null;
			}

			Vector3 currentPosition = GetPosition();
			Vector2Int currentCord = MapController.sInstance.Position2NearCoord(currentPosition);
			// A squared distance above 0.01, that is more than 0.1 units from the cell, triggers a
			// walk back before the next step.
			Vector3 currentGridPosition = GetPositionByCoord(currentCord);
			// グリッド位置からずれていればグリッド位置へ戻す
			if( (currentGridPosition - currentPosition).sqrMagnitude > 0.01f)
			{
				GotoCustomerWalkLiner(currentGridPosition, Customer.TapDisableFlag);
				yield return null;
			}

			// 移動したい位置を適当に決めて
			bool jump;
			Vector2Int nextCoord = _GetRandomAdjustGrid(currentCord, out jump);
			if(nextCoord == Vector2Int.minValue)
			{
				// 歩ける場所がないので次のフレームで再試行
				yield return null;
				continue;
			}
			Vector3 position = GetPositionByCoord(nextCoord);

			// 歩いていけ
			if(!jump)
			{
				GotoCustomerWalkLiner(position, Customer.TapDisableFlag);
			}
			else
			{
				Jump(position, true, true);
			}
			yield return null;

			// たまに足さばき
			int per = UnityEngine.Random.Range(0, 100);
			// per runs from 0 to 99, so the Param values act as stacked percentage bands; only the
			// Wait band acts here, playing Wait for 2 to 9 loops.
			if (per < Param.TumbleInWalking) {
				// コケ
			} else if (per < Param.TumbleInWalking + Param.SleepInWalking) {
				// 寝る
			} else if (per < Param.TumbleInWalking + Param.SleepInWalking + Param.WaitInWalking) {
				// 待機
				PlayAnimeAsync (CharaAnime.Wait, UnityEngine.Random.Range(2, 10));
				yield return null;
			} else if (per < Param.TumbleInWalking + Param.SleepInWalking + Param.WaitInWalking + Param.AccessoryMotionInWalking) {
				//モーション
			}
		}
	}

	public override void Update()
	{
		// With random 1, the modulo check passes on frames 2, 5, 8 and so on.
		if(character.ForceTryUseDcopartsFrame > 0 || (Time.frameCount+random)%tryUseDecopartsFreq == 0)
		{
			if (character.ForceTryUseDcopartsFrame > 0 || animeManager.CurrentAnime == CharaAnime.Wait 
			                                           || CharacterAnimeManager.IsWalkAnime(animeManager.CurrentAnime))
			{
				character.ForceTryUseDcopartsFrame--;
				TryUseDecoparts();
			}
		}
	}

	// キー位置に歩かせる
	private Vector2Int _GetRandomAdjustGrid(Vector2Int currentCoord, out bool outJump)
	{
		Vector2Int[] coordOffsetArray = DirectionGridOffset4;
		int[] dirIndexArray = new int[coordOffsetArray.Length];
		int dirIndexCount = 0;
		bool[] jumpArray = new bool[coordOffsetArray.Length];

		int oppsiteIndex = -1;
		for (int i = 0; i < coordOffsetArray.Length; i++) {
			// The reverse of the last step is set aside, so it is used only when no other
			// neighbour is in bounds.
			if( beforeDirectionIndex == OppsiteDirectionIndex[i])
			{
				oppsiteIndex = i;
				continue;
			}

			Vector2Int nextCoord = currentCoord + coordOffsetArray[i];
			bool jump = false;

			// Cells outside x 11 to 16 or y 7 to 12 are rejected, which keeps walkers inside that
			// box.
			if( nextCoord.x < 11 || nextCoord.x > 16 || 
			    nextCoord.y < 7 || nextCoord.y > 12) {
				continue;
			}
			
			jumpArray[dirIndexCount] = jump;
			dirIndexArray[dirIndexCount] = i;
			dirIndexCount++;
		}
		
		if (dirIndexCount == 0) {
			// もし反対戻りしか道は無い
			if( oppsiteIndex != -1 )
			{
				jumpArray[dirIndexCount] = false;
				dirIndexArray[dirIndexCount] = oppsiteIndex;
				dirIndexCount++;
			}
			else
			{
				outJump = false;
				// This sentinel makes Routine yield a frame and try again.
				return Vector2Int.minValue;
			}
		}

		int randomIndex = UnityEngine.Random.Range (0, dirIndexCount);
		beforeDirectionIndex = dirIndexArray[randomIndex];
		outJump = jumpArray[randomIndex];
		return currentCoord + coordOffsetArray[beforeDirectionIndex];
	}
}
