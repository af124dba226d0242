/*
 * Walks a character to a DroppedDharma, waits, then strikes it with a hammer up to three times.
 * Whether the attempt succeeds is decided once, before the first strike; on failure that strike
 * shatters the piece and the loop ends. OnFinished and OnDecopartsMoving both play the piece's
 * repair animation with that result. OnFinished also calls Finish with the routine's mask.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キャラ状態：デコレーション用 DroppedDharma
/// </summary>
public class CharacterState_Decoparts_DroppedDharma : CharacterState_DecopartsBase
{
	private DroppedDharma m_Deco = null;
	private DroppedDharma.RoutineParam m_Param = null;
	private DroppedDharma.DroppedDharmaType m_Type;

	/// <summary>
	/// Stays false until the roll after the two-second wait, so an earlier finish passes false to
	/// PlayRepairAnimation.
	/// </summary>
	private bool success;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_DroppedDharma (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.Decoparts_DroppedDharma)
	{
	}

	/// <summary>
	/// 終了した時に呼ばれる
	/// </summary>
	public override void OnFinished ()
	{
		base.OnFinished ();

		if (m_Deco != null && m_Param != null) {
			m_Deco.PlayRepairAnimation (success);
			m_Deco.Finish (m_Param.useMask);
		}
	}

	/// <summary>
	/// 移動専用処理
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		playing = false;

		if (m_Deco != null && m_Param != null) {
			m_Deco.PlayRepairAnimation (success);
		}

		return base.OnDecopartsMoving ();
	}

	/// <summary>
	/// DecopartsRoutine
	/// </summary>
	protected override IEnumerator DecopartsRoutine (object _param, bool resumed)
	{
		// Found with GetComponent, so m_Deco may be null; OnFinished and OnDecopartsMoving check
		// it.
		m_Deco = decoparts.GetComponent<DroppedDharma> ();
		m_Param = (DroppedDharma.RoutineParam)_param;

		// ---------------------------------------
		Vector3 basePosition = decoparts.transform.localPosition;

		Vector3 entryPoint = basePosition + m_Param.entryPoint;		// 開始座標
		Vector3 actionPoint = basePosition + m_Param.actionPoint;	// アクションする座標

		m_Type = m_Param.type;

		character.SetFront ();
		SetDirection (false);
		GotoWalkLinerNoNormalize (actionPoint);
		yield return null;

		playing = true;
		character.SetFront ();
		SetDirection (true);
		animeManager.PlayLoop (CharaAnime.Wait);

		yield return new WaitForSeconds (2f);
		
		// Random.value lies in [0,1], so a succeedRate of 0.3 succeeds about 30% of the time.
		success = Random.value < m_Param.succeedRate;
		int index = 1;
		while(index <= 3){
			if (RequestingAbort ()) {
				break;
			}

			// The lambda captures the index variable itself, not a copy, so PlayStrikeAnimation
			// receives whatever index holds when the callback fires; strikes are numbered 1 to 3.
			var callbacks = new CharacterAnimeManager.CALLBACK_INFO[] {
				new CharacterAnimeManager.CALLBACK_INFO (0, () => {
					if(success){
						m_Deco.PlayStrikeAnimation(index);
					}else{
						m_Deco.PlayBreakAllAnimation();
					}
				}),
			};
			PlayAnimeAsync (CharaAnime.StrikeWithHammer, callbacks);
			yield return null;

			PlayLoop (CharaAnime.Wait);
			{
				float now = 0f;
				// Pause of up to one second between strikes.
				float limit = Random.Range (0f, 1.0f);
				while (now < limit) {
					now += Time.deltaTime;
					yield return null;
				}
			}
			// On failure only one strike is made: PlayBreakAllAnimation has already run in the
			// callback.
			if (!success) {
				break;
			}

			// With probability restRate, a FarmCare animation plays between strikes.
			if (Random.value < m_Param.restRate) {
				PlayAnimeAsync (CharaAnime.FarmCare);
			}
			yield return null;
			index++;
		}
		// Reaction follows the result: a glad animation on success, an angry or heartbroken one on
		// failure, then a walk back to the entry.
		if (success) {
			PlayAnimeAsync (CharaAnime.GladMute2, 3);
			yield return null;
		}else{
			PlayAngryOrHeartBrokenAnimeAsync ();
			yield return null;
		}
		playing = false;

		GotoWalkLiner (entryPoint);
		yield return null;
	}
}
