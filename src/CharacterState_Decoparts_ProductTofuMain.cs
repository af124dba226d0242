/*
 * Takes a character through one use of a tofu deco part: it runs to the routine's entry point and
 * then to path[0], jumps onto path[1], and either sleeps there for 10 to 15 seconds or sits for 4
 * to 6 seconds before jumping back to path[0]. Every facing is mirrored when the part reports
 * IsTurned. The routine parameter is kept in a field so OnFinished can release the part with its
 * useFlag and index. The shadow is hidden while seated and is restored when the state finishes or
 * the part is moved.
 */
using UnityEngine;
using System.Collections;
using Tofu;
using BrainDsl;

public class CharacterState_Decoparts_ProductTofuMain : CharacterState_DecopartsBase {

	//----------------------------------------------------------------------
	// Public:

	public CharacterState_Decoparts_ProductTofuMain(Character chara ,CharacterAnimeManager anime ,object param ,bool resume) : base(chara ,anime ,CharacterState.Decoparts_ProductTofuMain)
	{
	}

	// 破棄時処理
   	public override void OnFinished()
   	{
		// The shadow is restored first because a sit can end while it is hidden. Finish runs only
		// once DecopartsRoutine has stored routineParam, and the base handler runs last.
		RestoreShadow();

		// デコパーツ使用状態を解除.
		if(decoparts!=null && routineParam!=null) {
			((ProductTofuMain)decoparts).Finish(routineParam.useFlag ,character ,routineParam.index);
		}

		base.OnFinished();
   	}

	//----------------------------------------------------------------------
	// override methods:

	protected override IEnumerator OnDecopartsMoving()
	{
		// Before the base move handler runs, the shadow comes back and the part's scale and
		// rotation return to identity.
		RestoreShadow();
		if(null != decoparts) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_ ,bool resumed)
	{
		routineParam = (ProductTofuMain.RoutineParam)param_;
		// m_Decoparts supplies IsTurned to both routines, so it must be set before either of them
		// starts.
		m_Decoparts = decoparts.GetComponent<ProductTofuMain>();

		// Only SLEEP and SIT start a routine; any other action type ends DecopartsRoutine without
		// moving the character.
		switch(routineParam.actionType) {
		case ProductTofuMain.ActionType.SLEEP:
			RunAsyncAndBlockedResume(SleepRoutine(routineParam, resumed));
			yield return null;
			break;
		case ProductTofuMain.ActionType.SIT:
			RunAsyncAndBlockedResume(SitRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	/// <summary>
	/// 寝る
	/// </summary>
	private IEnumerator SleepRoutine(ProductTofuMain.RoutineParam param ,bool resumed)
	{
		// entryPoint is used as given, while the path points are passed through TransformPoint
		// before use.
		GotoRunningLiner(param.entryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]));
		yield return null;

		// キャラの表示を頭を上に向ける
		if(!m_Decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.BackRight;
		} else {
			character.Direction = Character.DIRECTION.Back;
		}

		// ジャンプして布団に移動
		PlayJumpMotionAsync(TransformPoint(param.param.path[1]));
		yield return null;
		if(!m_Decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}

		// 高さを調整しつつ寝る
		PlayAnimeAndMoveAsync(
			CharaAnime.SleepBegin,
			TransformPoint(param.param.path[1] - Vector3.up*0.1f),
			0.1f);
		yield return null;

		// 寝る
		animeManager.PlayLoop(CharaAnime.Sleeping);
		yield return null;

		// The sleep lasts a random 10 to 15 seconds, counted down by each frame's delta time.
		float time = Random.Range(10f ,15f);
		while(time > 0) {
			time -= Time.deltaTime;
			yield return null;
		}

		// 高さを戻しつつ起きる
		PlayAnimeAndMoveAsync(
			CharaAnime.SleepEnd,
			TransformPoint(param.param.path[1]),
			0.1f);
		yield return null;

		// ジャンプしてゴールに移動
		if(!m_Decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
		yield return null;
	}

	/// <summary>
	/// 座っているところに来る
	/// </summary>
	private IEnumerator SitRoutine(ProductTofuMain.RoutineParam param ,bool resumed)
	{
		GotoRunningLiner(param.entryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]));
		yield return null;

		// キャラの表示を頭を上に向ける
		if(!m_Decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Back;
		} else {
			character.Direction = Character.DIRECTION.BackRight;
		}

		// ジャンプして椅子に移動
		PlayJumpMotionAsync(TransformPoint(param.param.path[1]));
		yield return null;
		// The shadow stays hidden from landing on the seat until standing up, and HideShadow is
		// repeated before each sit or shake animation.
		HideShadow();

		// 高さを調整しつつ座る
		PlayAnimeAndMoveAsync(
			CharaAnime.Sitdown,
			TransformPoint(param.param.path[1] - Vector3.up*0.2f),
			0.1f);
		yield return null;

		// キャラの表示を横を向く
		if(!m_Decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}

		// 座る
		HideShadow();
		animeManager.PlayLoop(CharaAnime.Sit);
		yield return null;

		// On each frame of the sit, a roll of 0 to 10 out of 0 to 99 (11 in 100) plays a leg shake
		// and also takes 0.5 seconds off the timer, so four shakes remove 2 seconds from a 5
		// second sit.
		float time = Random.Range(4f, 6f);
		while(time > 0) {
			time -= Time.deltaTime;

			// ドンと足を振る
			if(Random.Range(0, 100) <= 10) {
				time -= 0.5f;
				HideShadow();
				PlayAnimeAsync(CharaAnime.SitShake, 3);
				yield return null;
			}

			HideShadow();
			animeManager.PlayLoop(CharaAnime.Sit);
			yield return null;
		}

		// 高さを戻しつつ起きる
		PlayAnimeAndMoveAsync(
			CharaAnime.Situp,
			TransformPoint(param.param.path[1]),
			0.1f);
		yield return null;
		RestoreShadow();

		// ジャンプしてゴールに移動
		if(!m_Decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
		yield return null;
	}

	// データ
	private ProductTofuMain m_Decoparts;
	private ProductTofuMain.RoutineParam routineParam;
	private ProductTofuMain.RouteParam routeParam;
	private ProductTofuMain.ActionType actionType = ProductTofuMain.ActionType.NUM;
}
