/*
 * Moves a character across an iceberg decoration. It jumps through jumpPoints, walks to the slide
 * start and slides seated, with its shadow hidden, to slideEndPos. It then jumps to endPoint. On
 * finishing or on decoration moves, it clears rotation, restores the shadow and calls Finish with
 * the param's index, but only once the routine has stored m_deco and m_param.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Iceberg : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_Iceberg(
		Character chara, CharacterAnimeManager anime, object param, bool resume
	)
		: base(chara, anime, CharacterState.Decoparts_Iceberg)
	{
	}

	IceBerg.RoutineParam m_param;
	IceBerg m_deco;

	public override void OnFinished()
	{
		RestoreShadow();

		base.OnFinished();

		SetRotate(0.0f);

		if (m_deco != null && m_param != null)
		{
			m_deco.Finish(m_param.index);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0.0f);
		animeManager.SetActiveShadow(true);
		if (m_deco != null && m_param != null)
		{
			m_deco.Finish(m_param.index);
		}

		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = (IceBerg)decoparts;
		m_param = (IceBerg.RoutineParam)param_;

		for (int i = 0; i < m_param.jumpPoints.Length; i++)
		{
			Vector3 p = m_param.jumpPoints[i];
			// The first jump faces away from entryPoint. Each later jump faces away from the
			// previous jump point.
			if (i == 0)
			{
				character.SetDirectionByVector(p - m_param.entryPoint);
			}
			else
			{
				character.SetDirectionByVector(p - m_param.jumpPoints[i - 1]);
			}
			PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}

		Vector3 jumpEndPos = m_param.jumpPoints[m_param.jumpPoints.Length - 1];

		GotoWalkLinerNoNormalize(m_param.slideStartPos, null, 1.0f);
		yield return null;

		// The shadow stays off only during the seated slide and is turned back on before the final
		// jump.
		animeManager.SetActiveShadow(false);
		PlayAnimeAndTransformAsync(CharaAnime.Sitdown, m_param.slideEndPos, 0f, 1.0f);
		yield return null;

		animeManager.SetActiveShadow(true);
		PlayAnimeAndTransformAsync(CharaAnime.Jump2, m_param.endPoint, 0f, 0.8f);
		yield return null;

		PlayAnimeAsync(CharaAnime.Jump3, false);
		yield return null;
	}
}
