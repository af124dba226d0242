/*
 * Runs a character's visit to a BigMushroom decopart in one of two forms, chosen by the
 * parameter's anime type. SitOn walks to a landing point, crouches, settles onto the sit point,
 * then stands and walks back. SleepOn jumps along an arc to the sleep point, sleeps until a random
 * time passes or an abort is requested, and jumps back. DecopartsRoutine stores the part,
 * parameters, the Shadow child sprite and the entry position in fields. The shadow is faded out
 * for either form, OnFinished and OnDecopartsMoving fade it back in, and any other anime type only
 * toggles playing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 巨大キノコ
/// </summary>
public class CharacterState_Decoparts_BigMushroom : CharacterState_DecopartsBase
{
	BigMushroom m_Decoparts;
	BigMushroom.RoutineParam m_Param;
	/// <summary>
	/// Looked up when the routine starts and null before that, which is why both restore paths
	/// check it.
	/// </summary>
	exSprite m_Shadow = null;

	Vector3 m_DecoPos;
	Vector3 m_EntryPos;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_BigMushroom(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BigMushroom)
	{
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
		// 影
		if (m_Shadow != null)
		{
			m_Shadow.color = new Color(1, 1, 1, 1);	// 表示
		}
	}

	/// <summary>
	/// デカパーツが動くときの挙動
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Shadow != null)
		{
			m_Shadow.color = new Color(1, 1, 1, 1);	// 表示
		}

		if (m_Param != null)
		{
			// Snaps the character to the entry point once the routine has stored its parameters.
			SetPosition(m_EntryPos);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());	//参照先処理を実行
		yield return null;
	}

	/// <summary>
	/// ルーチン
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		m_Decoparts = decoparts as BigMushroom;
		m_Param = (BigMushroom.RoutineParam)_param;
		// transform.Find returns null when no child is named Shadow, so the character needs that
		// child with an exSprite on it.
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();
		m_DecoPos = decoparts.transform.localPosition;
		m_EntryPos = m_DecoPos + m_Param.entryPoint;
		playing = true;

		// 動作タイプで分岐
		switch (m_Param.animeType)
		{
			// 座る
			case CharaAnime.Sit:
				// Only alpha changes: 0 hides the shadow here, and the restore paths set it back
				// to 1.
				m_Shadow.color = new Color(1, 1, 1, 0);	// 非表示
				RunAsyncAndBlockedResume(SitOn());
				yield return null;
				break;
			// 寝る
			case CharaAnime.Sleeping:
				m_Shadow.color = new Color(1, 1, 1, 0);	// 非表示
				RunAsyncAndBlockedResume(SleepOn());
				yield return null;
				break;
		}

		playing = false;
	}

	/// <summary>
	/// キノコに座る
	/// </summary>
	/// <returns></returns>
	IEnumerator SitOn()
	{
		var sitPosition = m_DecoPos + m_Param.sitPoint;
		var sitLandPosition = m_DecoPos + m_Param.sitLandPoint;

		// キノコに移動入り
		GotoWalkLinerNoNormalize(sitLandPosition);	// デカパーツ入口まで移動
		yield return null;

		// 向きを指定する
		character.Direction = (sitPosition.x < m_EntryPos.x ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		// Facing was just set from sit versus entry x; e.g. sit x 1 with entry x 3 faces Left.
		animeManager.PlayLoop(CharaAnime.HalfSitting);	// しゃがみアニメを再生
		yield return null;
		WaitForSecond(0.2f);	// しゃがみモーション時間待つ
		yield return null;

		// 座るアニメ座る位置まで移動する
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));	// 座るアクションアニメ
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);	// 座るアニメ
		WaitForSecondWithRequestingAbort(Random.Range(m_Param.minSitTime, m_Param.maxSitTime));	// 指定時間座る
		yield return null;

		// 指定アニメーション時間で開始位置まで移動する
		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		PlayAnimeAsync(CharaAnime.Wait, false);
		yield return null;
		WaitForSecond(0.1f);	// 少し装着時点からはみ出すため
		yield return null;

		// 通常移動で開始位置まで移動する
		GotoWalkLinerNoNormalize(m_EntryPos);
		yield return null;
	}

	/// <summary>
	/// キノコで寝る
	/// </summary>
	/// <returns></returns>
	IEnumerator SleepOn()
	{
		var basePosition       = decoparts.transform.localPosition;
		var entryPosition      = basePosition + m_Param.entryPoint;
		var sleepPosition      = basePosition + m_Param.sleepPoint;

		// まず飛んでいく
		{
			var bezier = new Bezier2(entryPosition, 
			                         (entryPosition + sleepPosition) * 0.5f + Character.JumpVector * 2f, sleepPosition);

			// 向きを指定する
			character.Direction = (entryPosition.x < sleepPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION._TURN_OFF;

			// ジャンプアニメ1
			PlayAnimeAsync(CharaAnime.Jump1, false);
			yield return null;

			// 向きを指定する
			character.Direction = (entryPosition.x < sleepPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION._TURN_OFF;

			// ジャンプアニメ2
			animeManager.Play(CharaAnime.Jump2);
			{
				// あとはジャンプアニメにまかせる(アニメーションの長さで飛行時間が決まる)
				var limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				{
					float t = 0f;
					while (t < limit)
					{
						// Position is set before t grows, so the fraction stays below 1 inside the
						// loop and the snap afterwards puts the character on the arc's end.
						SetPosition(bezier.GetPointAtTime(t / limit));
						t += Time.deltaTime;
						yield return null;
					}
				}
			}
			SetPosition(bezier.GetPointAtTime(1f));
		}

		// メインに切り替える
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		// Yields a Unity WaitForSeconds directly rather than the WaitForSecond helper used in
		// SitOn.
		yield return new WaitForSeconds(0.2f);
		character.SetFront(); // 前向く
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		yield return new WaitForSeconds(0.2f);

		SetDirection(true);

		PlayAnimeAsync(CharaAnime.SleepBegin, false);
		yield return null;

		// 寝る
		animeManager.PlayLoop(CharaAnime.Sleeping);

		// 寝る時間を決める
		{
			float t = 0f;
			var limit = Random.Range(m_Param.minSleepTime, m_Param.maxSleepTime);
			while (t < limit)
			{
				// The sleep ends early on an abort request; otherwise it lasts the random limit,
				// e.g. min 3 and max 6 give somewhere in that span.
				if (RequestingAbort())	// 途中離脱要求があれば抜ける
				{
					break;
				}
				t += Time.deltaTime;
				yield return null;
			}
		}

		PlayAnimeAsync(CharaAnime.SleepEnd, false);
		yield return null;

		// 元に戻る
		{
			var bezier = new Bezier2(sleepPosition,
			                         (sleepPosition + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);
			
			SetDirection(true);
			character.SetFront(); // 前向く
			
			// ジャンプアニメ1
			PlayAnimeAsync(CharaAnime.Jump1, false);
			yield return null;

			SetDirection(true);
			character.SetFront(); // 前向く

			// ジャンプアニメ2
			animeManager.Play(CharaAnime.Jump2);
			{
				// あとはジャンプアニメにまかせる(アニメーションの長さで飛行時間が決まる)
				var limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				{
					float t = 0f;
					while (t < limit)
					{
						SetPosition(bezier.GetPointAtTime(t / limit));
						t += Time.deltaTime;
						yield return null;
					}
				}
			}
		}

		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3, false);
		yield return null;
	}
}
