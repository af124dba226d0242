/*
 * Has a character paint on a Canvas deco part. It goes to the middle action point, clears any
 * existing picture, paints a random picture step by step and reacts, then walks back to the entry
 * point. OnDecopartsMoving and OnFinished pass the param's useFlag to the part once the param is
 * set.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Canvas : CharacterState_DecopartsBase
{
	private Canvas m_Deco;

	private Canvas.RoutineParam m_Param;

	private Vector3 m_BasePos;

	private Vector3 m_EntryPos;

	private Vector3[] m_ActionPos;

	private Vector3 m_ActionCenterPos;

	public CharacterState_Decoparts_Canvas(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Canvas)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		if (decoparts != null && m_Param != null)
		{
			((Canvas)decoparts).OnDecopartsMoving(m_Param.useFlag);
		}
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && m_Param != null)
		{
			((Canvas)decoparts).Finish(m_Param.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Deco = decoparts.GetComponent<Canvas>();
		m_Param = (Canvas.RoutineParam)param_;
		m_BasePos = decoparts.transform.localPosition;
		m_EntryPos = m_BasePos + m_Param.entryPoint;
		m_ActionPos = new Vector3[m_Param.actionPoints.Length];
		for (int i = 0; i < m_Param.actionPoints.Length; i++)
		{
			m_ActionPos[i] = m_BasePos + m_Param.actionPoints[i];
		}
		// The center is the second action point, so actionPoints needs at least two entries or
		// this index throws.
		m_ActionCenterPos = m_ActionPos[1];
		if (m_Deco.IsPainted())
		{
			m_Deco.ErasePicture();
		}
		KeepGotoNoNormalize(m_ActionCenterPos);
		yield return null;
		playing = true;
		while (!RequestingAbort())
		{
			SetDirection(true);
			character.SetBack();
			PlayLoop(CharaAnime.Wait);
			yield return null;
			WaitForSecondWithRequestingAbort(1f);
			yield return null;
			float paintCount = 0f;
			// Integer Random.Range excludes its upper bound, so the picture index is 0, 1 or 2.
			int pictureIndex = UnityEngine.Random.Range(0, 3);
			while (!RequestingAbort())
			{
				// Progress passed to Paint runs from 0 to 1 inclusive. With a paintCount of 3 the
				// ratios are 0, 1/3, 2/3 and 1, and the loop breaks when the counter reaches 4.
				if (m_Param.paintCount < paintCount)
				{
					break;
				}
				PlayAnimeAsync(CharaAnime.Paint);
				yield return null;
				m_Deco.Paint(pictureIndex, paintCount / m_Param.paintCount);
				paintCount += 1f;
			}
			SetDirection(true);
			character.SetBack();
			PlayLoop(CharaAnime.Wait);
			yield return null;
			WaitForSecondWithRequestingAbort(1f);
			yield return null;
			if (!RequestingAbort())
			{
				// On a roll of 0 to 89 the character turns front, plays FarmCare if a second roll
				// is 51 to 99 or Glad otherwise, and leaves. On 90 to 99 it gets angry, erases the
				// picture and paints again.
				if (UnityEngine.Random.Range(0, 100) < 90)
				{
					character.SetFront();
					SetDirection(false);
					if (50 < UnityEngine.Random.Range(0, 100))
					{
						PlayAnimeAsync(CharaAnime.FarmCare);
					}
					else
					{
						PlayAnimeAsync(CharaAnime.Glad, 2);
					}
					yield return null;
					break;
				}
				character.SetFront();
				SetDirection(false);
				PlayAnimeAsync(CharaAnime.Angry);
				m_Deco.ErasePicture();
				yield return null;
			}
		}
		playing = false;
		GotoWalkLinerNoNormalize(m_EntryPos);
		yield return null;
	}
}
