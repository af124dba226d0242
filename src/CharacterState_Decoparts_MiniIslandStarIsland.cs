/*
 * Runs a character's visit to a star island decoration, choosing a chair sequence or a glad
 * sequence by the parameter's action type. Both sequences move through points from routeParam.path
 * and end back at routineParam.entryPoint. When the decoration starts moving, its scale and
 * rotation are reset before the base moving routine. On finish the shadow is restored and the slot
 * is returned with the use flag and index.
 */
using System.Collections;
using UnityEngine;
using ex2D;

public class CharacterState_Decoparts_MiniIslandStarIsland
: CharacterState_DecopartsBase
{
	private MiniIslandStarIsland			m_Decoparts;
	private MiniIslandStarIsland.RoutineParam		routineParam;
	private MiniIslandStarIsland.RouteParam		routeParam;

	//------------------------------
	public CharacterState_Decoparts_MiniIslandStarIsland(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_MiniIslandStarIsland)
	{

	}

	//------------------------------
	public override void OnFinished()
	{
		RestoreShadow();
		// Skipped when DecopartsRoutine never stored its parameter.
		if (decoparts != null && routineParam != null) {
			((MiniIslandStarIsland)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	//------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		// 移動中っていうかデコパーツ出て行こうとしてるんだけどね
		RestoreShadow();
		if (decoparts != null) {
			(decoparts).transform.localScale = Vector3.one;
			(decoparts).transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	//------------------------------
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (MiniIslandStarIsland.RoutineParam)param_;
		m_Decoparts = (decoparts).GetComponent<MiniIslandStarIsland>();
		routeParam = routineParam.routeParam;

		// Action types other than CHAIR and GLAD end the routine without moving the character.
		switch (routineParam.actionType) {
		case MiniIslandStarIsland.ActionType.CHAIR:
			RunAsyncAndBlockedResume(ChairRoutine(routineParam, resumed));
			yield return null;
			break;
		case MiniIslandStarIsland.ActionType.GLAD:
			RunAsyncAndBlockedResume(GladRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	//------------------------------
	private IEnumerator ChairRoutine(MiniIslandStarIsland.RoutineParam param, bool resumed)
	{
		// 星形うなぎの上のイス
		if (decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Back;
		} else {
			character.Direction = Character.DIRECTION.BackRight;
		}

		PlayJumpMotionAsync(
			TransformPoint(routeParam.path[0]),
			DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		if (decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoopAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(routeParam.path[1]), -1);
		yield return null;
		PlayLoop(CharaAnime.Sit);
			yield return null;

		// カリカリ食う時間
		var time = Random.Range(6.0f, 12.0f);
		while (time > 0) {
			time -= Time.deltaTime;
			yield return null;
		}

		if (decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoopAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(routeParam.path[0]), -1);
		yield return null;

		PlayLoop(CharaAnime.Wait);
		yield return null;

		PlayJumpMotionAsync(
			routineParam.entryPoint,
			DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	//------------------------------
	private IEnumerator GladRoutine(MiniIslandStarIsland.RoutineParam param, bool resumed)
	{
		// 星形うなぎ前のもや
		int term_count = 0;
		// Random.Range(3, 3) returns 3, so there are three terms of three GladMute plays each.
		int term_playCount = Random.Range(3, 3);

		var basePos = TransformPoint(routeParam.path[0]);
		Vector3 zPos = character.transform.localPosition;
		// Copies the decoration's z onto the character before the run to path[0].
		zPos.z = m_Decoparts.transform.localPosition.z;
		character.transform.localPosition = zPos;

		GotoRunningLinerNoNormalize(basePos, true);
		yield return null;

		while (term_count < term_playCount && !RequestingAbort()) {
			int count = 0;
			int lastRippleCount = -1;
			int playCount = Random.Range(3, 3);
			while (count < playCount && !RequestingAbort()) {
				animeManager.Play(CharaAnime.GladMute);
				var anime = animeManager.exSpriteAnime;
				while (animeManager.IsPlaying()) {
					// The ripple pair and sound fire when the animation reaches frame 6;
					// lastRippleCount limits this to once per play even if frame 6 lasts several
					// game frames.
					if (anime.GetCurFrameIndex() == 6 && lastRippleCount != count) {
						var ripple = UnityEngine.Object.Instantiate(m_Decoparts.ripple);
						var ripple1 = UnityEngine.Object.Instantiate(m_Decoparts.ripple);
						ripple.SetParent(decoparts.transform);
						ripple1.SetParent(decoparts.transform);
						ripple.transform.position = basePos;
						ripple1.transform.position = basePos;
						EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
						lastRippleCount = count;
					}
					yield return null;
				}
				count++;
				yield return null;
			}
			// Each term ends with one full Wait animation.
			animeManager.Play(CharaAnime.Wait);
			while (animeManager.IsPlaying()) {
				yield return null;
			}
			term_count++;
			yield return null;
		}

		// An abort only cuts the loops short; the character still runs back to the entry point.
		GotoRunningLinerNoNormalize(routineParam.entryPoint, true);
		yield return null;
	}

}
