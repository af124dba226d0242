/*
 * Runs a paired balloon ride, which proceeds only if the BalloonAnimation clip isn't already
 * playing. The character goes to jumpPoint, is assigned to the balloon, and _Wait idles until a
 * partner appears, an abort arrives or maxWaitTime runs out. It then boards at ridePoint, starts
 * the clip and follows the rising balloon objects each frame until the clip stops, before jumping
 * off and walking to entryPoint. OnFinished and OnDecopartsMoving release the character and finish
 * the param.
 */
using System;
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Balloon : CharacterState_DecopartsBase
{
	private Balloon bal;
	private Balloon.RoutineParam param;
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_Balloon(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Balloon)
	{

	}

	public override void OnFinished()
	{
		//pairがいたら、合流する。もしくは、通知する
		base.OnFinished();
		if (null != bal && null != param) {
			bal.Release(this, param);
			bal.Finish(param);
		}
	}

	private CharacterState_Decoparts_Balloon _GetPartner()
	{
		// A null result means no partner is assigned for this param yet; _Wait uses it as its exit
		// test.
		return bal.GetPartner(param);
	}

	private IEnumerator _Wait() {
		animeManager.PlayLoop(CharaAnime.Wait);
		// actionTimer starts at 0, so the first frame already runs a look-around, and later ones
		// follow every waitActionInterval seconds.
		float actionTimer = 0f;
		float limit = bal.maxWaitTime;
		while (null == _GetPartner() && !RequestingAbort() && 0f < limit) {
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0f) {
				if (actionTimer < 0f) {
					if (decoparts.GetGotoDecopartsChara() == 0) {
						character.GotoFreeCatToDecoparts(objManager, false, 1);
					}
					else {
						// If a character is already heading to the decoration, the remaining wait
						// shrinks by half the overshoot, because actionTimer is negative here.
						limit += actionTimer * 0.5f;
					}

					Character.DIRECTION beforeDirection = character.Direction;
					character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
					character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);

					actionTimer = bal.waitActionInterval;

					if (character.Direction != beforeDirection) {
						animeManager.UpdateImage();
					}
				}
			}
			yield return null;
		}
		// A timeout or abort without a partner ends with a heartbroken clip.
		if (null == _GetPartner()) {
			PlayAnimeAsync(CharaAnime.Heartbroken,3);
			yield return null;
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (Balloon.RoutineParam)param_;
		bal = (Balloon)decoparts;
		playing = true;
		defaultPosition = GetPosition();
		Animation balloonAnimation = param.balloonAnimation;
		Transform balloonObjects = param.balloonObjects;

		//アニメーション再生中の接続を無視する
		if (!balloonAnimation.IsPlaying("BalloonAnimation") && !RequestingAbort()) {
			KeepGotoNoNormalize(param.jumpPoint);
			yield return null;
			bal.Assign(this, param);
			RunAsyncAndBlockedResume(_Wait());
			yield return null;
			if (!RequestingAbort()) {
				character.SetFront();
				SetLookDirection(decoparts.GetCenter());
				PlayJumpMotionAsync(param.ridePoint);
				yield return null;
				SetPosition(param.ridePoint);
				PlayLoop(CharaAnime.Wait);
				balloonAnimation.Play("BalloonAnimation");
				Vector3 charadefaultPosition = GetPosition();

				// 風船が開くまで風船のBalloonAnimation.IsPlayingで判定
				float actionTimer = 0f;
				float gladTimer = 10f;
				// The ride has about a 29% chance (71..99 of 0..99) of a single cheer after 10 s.
				bool gladFlag = UnityEngine.Random.Range(0,100) > 70;
				exSprite balSprite = bal.GetComponent<exSprite>();
				while (balloonAnimation.IsPlaying("BalloonAnimation")) {
					// Height follows balloonObjects plus charaOffset, clamped between the boarding
					// height and 3 units above the balloon objects; x and z stay fixed.
					Vector3 newPosition = new Vector3(charadefaultPosition.x, Mathf.Clamp(balloonObjects.position.y + param.charaOffset, charadefaultPosition.y, balloonObjects.position.y + 3), charadefaultPosition.z);
					if(balSprite!=null)
						balSprite.offset = new Vector2(0,balloonObjects.localPosition.y+1);
					SetPosition(newPosition);
					float dt = Time.deltaTime;
					actionTimer -= dt;
					gladTimer -= dt;
					if (actionTimer < 0f) {
						Character.DIRECTION beforeDirection = character.Direction;
						character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
						character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);

						actionTimer = bal.waitActionInterval+1;

						if (character.Direction != beforeDirection) {
							animeManager.UpdateImage();
						}
					}
					if (gladFlag && gladTimer < 0f) {
						PlayAnimeAsync(CharaAnime.GladMute,5);
						gladFlag = false;
						yield return null;
						PlayLoop(CharaAnime.Wait);
					}
					yield return null;
				}
				
				SetLookDirection(param.jumpPoint);
				character.SetBack();
				PlayJumpMotionAsync(param.jumpPoint);
				yield return null;
			}
			playing = false;
			if (null != bal) {
				bal.LidSetDefault();
			}
			GotoWalkLinerNoNormalize(param.entryPoint);
			yield return null;
		}
		else {
			// Arriving while the clip plays ends straight away with a heartbroken clip and a walk
			// back.
			playing = false;
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
			//走らずに戻る
			GotoWalkLinerNoNormalize(param.entryPoint);
			yield return null;
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// ギブしてもオブジェクトを消せないので１アニメーション完了まで待つ必要あり
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		if (null != bal) {
			bal.Release(this,param);
			bal.Finish(param);
			bal.LidSetDefault();
		}
		yield return null;
	}
}
