/*
 * Pairs two characters on a mini stage. Each assigns itself to the stage, walks to its action
 * point, and waits for stage.GetPartner to return the other state. In _MainAction the Funny side
 * leads: it sings and kicks the partner through its playAnime flag, while the Straight side waits
 * for each kick and dances. The leader counts down its actions and sets quit, which ends the
 * partner's loop; abort and quit are read across the pair.
 */
using System.Collections;
using UnityEngine;
using ex2D;

public class CharacterState_Decoparts_MiniStage
: CharacterState_DecopartsBase
{
	private MiniStage	stage;
	private MiniStage.RoutineParam	param;

	/// <summary>
	/// Set when an abort request breaks the main loop; the partner reads it to pick an angry
	/// ending.
	/// </summary>
	private bool	abort;
	/// <summary>
	/// Set by the leading side when its count runs out; the partner's loop stops on seeing it.
	/// </summary>
	private bool	quit;
	/// <summary>
	/// Set by the partner's _KickPartnerAnime; the Straight side waits on it and clears it before
	/// each dance.
	/// </summary>
	private bool	playAnime;

	//------------------------------
	public CharacterState_Decoparts_MiniStage(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_MiniStage)
	{
	}

	//------------------------------
	public override void OnFinished()
	{
		base.OnFinished();

		if (stage != null && param != null) {
			stage.Release(this, param);
			stage.Finish(param);
		}
	}

	//------------------------------
	private CharacterState_Decoparts_MiniStage _GetPartner()
	{
		return stage.GetPartner(param);
	}

	//------------------------------
	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);

		float actionTimer = 0.0f;
		float limit = stage.maxWaitTime;
		// actionTimer starts at 0, so the first frame already fires the idle action; after that it
		// fires every waitActionInterval seconds.
		while (_GetPartner() == null && !RequestingAbort() && 0.0f < limit) {

			var dt = Time.deltaTime;

			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0.0f) {

				if (decoparts.GetGotoDecopartsChara() == 0) {
					character.GotoFreeCatToDecoparts(objManager, false, 1);
				} else {
					// actionTimer is the small negative overshoot here, so the limit shrinks by
					// half of it, e.g. -0.02 takes 0.01 off.
					limit += actionTimer * 0.5f;
				}
				
				var beforeDirection = character.Direction;
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
				actionTimer = stage.waitActionInterval;
				if (character.Direction != beforeDirection) {
					animeManager.UpdateImage();
				}
			}
			
			yield return null;
		}

		if (_GetPartner() == null) {
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
		}
	}

	//------------------------------
	private void _RevisionZ()
	{
		Vector3 position = GetPosition();

		// The allowed z is the decoration's z minus the edge length, e.g. decoration z 5 and edge
		// 1 give 4, so a character at 4.3 is moved to 3.9.
		float z = decoparts.transform.localPosition.z - objManager.EdgeLength();

		if (z < position.z) {

			// キャラクタの Z 座標はデコパーツの子供として設置した状態から更に調整可能になっている
			// 座標を予定外に前後に動くと約束の場所に行かんくなる
			// 約束したZ座標以上になったら、補正してあげる
			position.z = z - 0.1f;

			SetPosition(position);
		}
	}


	//------------------------------
	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (MiniStage.RoutineParam)_param;
		stage = (MiniStage)decoparts;
		playing = true;

		stage.Assign(this, param);
		_RevisionZ();

		KeepGotoNoNormalize(param.actionPoint);
		yield return null;

		RunAsyncAndBlockedResume(_Wait());
		yield return null;

		if (!RequestingAbort() && _GetPartner() != null) {
			RunAsyncAndBlockedResume(_MainAction(param.type));
			yield return null;
		}

		// Frees the pairing as soon as play ends; OnFinished also releases, which covers a state
		// cut short before this point.
		stage.Release(this, param);
		playing = false;
		_RevisionZ();

		// 途中で逃げ出していたら初めからやり直し
		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
		yield return null;
	}

	//------------------------------
	private void _KickPartnerAnime()
	{
		CharacterState_Decoparts_MiniStage partner;
		partner = _GetPartner();
		if (partner == null) return;
		partner.playAnime = true;
	}

	//------------------------------
	private IEnumerator _MainAction(MiniStage.ActionType type)
	{
		CharacterState_Decoparts_MiniStage partner = null;

		if (type == MiniStage.ActionType.Straight) {
			animeManager.PlayLoop(CharaAnime.Wait);
			while (!playAnime && _GetPartner() != null && !RequestingAbort()) {
				yield return null;
			}
		}

		if (type == MiniStage.ActionType.Funny) {
			_KickPartnerAnime();
		}

		// Passed with the final Sing of each Funny cycle so the partner is kicked from within that
		// animation.
		var callback = new CharacterAnimeManager.CALLBACK_INFO(0, _KickPartnerAnime);
		var callbacks = new CharacterAnimeManager.CALLBACK_INFO[]{ callback };

		SetLookDirection(stage.GetCenter());

		// The max is exclusive; the leader runs actionCount + 1 cycles, e.g. 2 gives cycles at 2,
		// 1 and 0 and quits when the count drops to -1.
		int actionCount = Random.Range(stage.minActionCount, stage.maxActionCount);
		while ((partner = _GetPartner()) != null && !partner.quit) {

			if (RequestingAbort()) {
				// デコパーツ撤収で abort したり、怒られたりした？
				abort = true;
				break;
			}
			
			if (type == MiniStage.ActionType.Funny) {

				// chatCount from 1 to 6 gives 0 to 5 extra sings before the kicking one.
				for (int chatCount = Random.Range(1, 7), chatIndex = 1; chatIndex < chatCount; ++chatIndex) {
					// 待ってる人が回って回って居る時に、会話代わりにニャーナー
					stage.PlayFunnySE(chatIndex);
					PlayAnimeAsync(CharaAnime.Sing);

					yield return null;
				}

				yield return null;

				PlayAnimeAsync(CharaAnime.Sing, callbacks);

				yield return null;

				if (--actionCount < 0) {
					quit = true;
					break;
				}

			} else {

				// Straight side: the flag set during the pre-loop wait is still set on the first
				// pass, so the first dance starts at once.
				animeManager.PlayLoop(CharaAnime.Wait);
				while (!playAnime && !RequestingAbort() && _GetPartner() != null) {
					yield return null;
				}
				playAnime = false;
				if (!RequestingAbort() && _GetPartner() != null) {
					stage.PlayRandomStraightSE();
					PlayAnimeAsync(CharaAnime.Dance);
					yield return null;
				}
			}
		}

		// Angry or heartbroken if this side aborted, the partner is gone or the partner aborted;
		// otherwise 60% GladMute three times and 40% FarmCare.
		if (RequestingAbort() || partner == null || partner.abort) {
			// 迎えがこないとか怒られるとかそういう系統
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

		} else {
			
			if (Random.Range(0, 100) < 60) {
				PlayAnimeAsync(CharaAnime.GladMute, 3);
				yield return null;
			} else {
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			}
		}
		
	}


}
