/*
 * Pairs two characters at a mortar and mallet. The Mallet side hides the decoration's mallet,
 * waits for the first kick, then pounds with Kine, whose callback kicks the Mortar side. The
 * Mortar side kicks once up front and answers each kick with Kone. The pair find each other
 * through mam.GetPartner after Assign. The Mallet side's countdown drives the mochi stages and
 * sets quit to end both loops, and the mallet is shown again after the loop and in OnFinished.
 */
using System.Collections;
using UnityEngine;
using ex2D;

public class CharacterState_Decoparts_MortarAndMallet
: CharacterState_DecopartsBase
{
	private MortarAndMallet	mam;
	private MortarAndMallet.RoutineParam	param;

	/// <summary>
	/// Set when an abort request breaks the main loop; the partner reads it to pick an angry
	/// ending.
	/// </summary>
	private bool	abort;
	/// <summary>
	/// Set by the Mallet side when its count runs out; the Mortar side's loop stops on seeing it.
	/// </summary>
	private bool	quit;
	/// <summary>
	/// Set by the partner's _KickPartnerAnime and polled by the waiting side.
	/// </summary>
	private bool	playAnime;

	//------------------------------
	public CharacterState_Decoparts_MortarAndMallet(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_MortarAndMallet)
	{
	}

	//------------------------------
	public override void OnFinished()
	{
		base.OnFinished();

		// Skipped if DecopartsRoutine never ran; for the Mallet side the mallet is shown again
		// before the slot is released.
		if (mam != null && param != null) {
			if (param.type == MortarAndMallet.ActionType.Mallet) {
				mam.SetMalletActive(true);
			}
			mam.Release(this, param);
			mam.Finish(param);
		}
	}

	//------------------------------
	private CharacterState_Decoparts_MortarAndMallet _GetPartner()
	{
		return mam.GetPartner(param);
	}

	//------------------------------
	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);

		float actionTimer = 0.0f;
		float limit = mam.maxWaitTime;
		// actionTimer starts at 0, so the idle action fires on the first frame and then every
		// waitActionInterval seconds.
		while (_GetPartner() == null && !RequestingAbort() && 0.0f < limit) {

			var dt = Time.deltaTime;

			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0.0f) {

				if (decoparts.GetGotoDecopartsChara() == 0) {
					character.GotoFreeCatToDecoparts(objManager, false, 1);
				} else {
					// actionTimer holds the negative overshoot here, so the limit shrinks by half
					// of it.
					limit += actionTimer * 0.5f;
				}

				var beforeDirection = character.Direction;
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
				actionTimer = mam.waitActionInterval;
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

		// E.g. decoration z 2 and edge length 0.5 give 1.5, so a character at 1.8 is moved to 1.4.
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
		param = (MortarAndMallet.RoutineParam)_param;
		mam = (MortarAndMallet)decoparts;
		playing = true;

		mam.Assign(this, param);
		_RevisionZ();

		// The first character to arrive finds no partner yet and resets the mochi animation; the
		// second leaves it as it is.
		if ( _GetPartner () == null )
		{
			mam.PlayAnimeMochiReset();
		}
		
		KeepGotoNoNormalize(param.actionPoint);
		yield return null;

		RunAsyncAndBlockedResume(_Wait());
		yield return null;

		if (!RequestingAbort() && _GetPartner() != null) {
			RunAsyncAndBlockedResume(_MainAction(param.type));
			yield return null;
		}

		mam.Release(this, param);
		playing = false;
		_RevisionZ();

		// 途中で逃げ出していたら初めからやり直し
		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
		yield return null;
	}

	//------------------------------
	private void _KickPartnerAnime()
	{
		CharacterState_Decoparts_MortarAndMallet partner;
		partner = _GetPartner();
		if (partner == null) return;
		partner.playAnime = true;
	}

	//------------------------------
	private IEnumerator _MainAction(MortarAndMallet.ActionType type)
	{
		CharacterState_Decoparts_MortarAndMallet partner = null;

		//キーネばあさんのじゃらじゃら
		if (type == MortarAndMallet.ActionType.Mallet) {
			// The Mallet side waits here until the Mortar side's opening kick sets playAnime.
			mam.SetMalletActive(false);
			animeManager.PlayLoop(CharaAnime.Wait);
			while (!playAnime && _GetPartner() != null && !RequestingAbort()) {
				yield return null;
			}
		}

		if (type == MortarAndMallet.ActionType.Mortar) {
			_KickPartnerAnime();
		}

		var callback = new CharacterAnimeManager.CALLBACK_INFO(0, _KickPartnerAnime);
		var callbacks = new CharacterAnimeManager.CALLBACK_INFO[]{ callback };

		SetLookDirection(mam.GetCenter());

		// The max is exclusive; the Mallet side runs actionCount + 1 Kine cycles, e.g. 5 gives six
		// cycles with mochi stages 0, 1 and 2 at counts 4, 2 and 0, while a start of 3 skips stage
		// 0.
		int actionCount = Random.Range(mam.minActionCount, mam.maxActionCount);
		while ((partner = _GetPartner()) != null && !partner.quit) {

			if (RequestingAbort()) {
				// デコパーツ撤収で abort したり、怒られたりした？
				abort = true;
				break;
			}
			
			if (type == MortarAndMallet.ActionType.Mallet) {


				PlayAnimeAsync(CharaAnime.Kine, callbacks);
				yield return null;

				if (actionCount == 4)
				{
					mam.PlayAnimeMochi0();
				}
				if (actionCount == 2)
				{
					mam.PlayAnimeMochi1();
				}
				if (actionCount == 0)
				{
					mam.PlayAnimeMochi2();
				}

				if (--actionCount < 0) {
					quit = true;
					break;
				}

			} else {

				// Mortar side: each kick sets playAnime, and the flag is cleared before each Kone.
				animeManager.PlayLoop(CharaAnime.Wait);
				while (!playAnime && !RequestingAbort() && _GetPartner() != null) {
					yield return null;
				}
				playAnime = false;
				if (!RequestingAbort() && _GetPartner() != null) {
					PlayAnimeAsync(CharaAnime.Kone);
					yield return null;
				}
			}
		}

		if (type == MortarAndMallet.ActionType.Mallet)mam.SetMalletActive(true);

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
