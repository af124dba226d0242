/*
 * Moves a character past a crawl decoration: it walks to the middle point, crawls in a straight
 * line to the crawl point over crawlTime, then walks to the exit point. All points are offsets
 * from the part's local position. Finish(useMask) frees the part when the state ends.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Crawl : CharacterState_DecopartsBase
{
	Crawl							m_Decoparts;
	Crawl.RoutineParam				m_Param;

	// 取得直後に呼ばれます。
	public CharacterState_Decoparts_Crawl( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
	: base ( chara, anime, CharacterState.Decoparts_Crawl )
	{
	}

	// StateDataBufにデータのコピーが行われる直前に呼ばれます。
	public override void OnFinished()
	{
		base.OnFinished();
		if ( m_Decoparts != null && m_Param != null ) {
			m_Decoparts.Finish( m_Param.useMask );
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if ( m_Decoparts != null ) {
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed )
	{
		m_Decoparts		= (Crawl)decoparts;
		m_Param			= (Crawl.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + m_Param.entryPoint;
		Vector3 middlePosition = basePosition + m_Param.middlePoint;
		Vector3 toPosition = basePosition + m_Param.crawlPoint;
		Vector3 exitPosition = basePosition + m_Param.exitPoint;

		// 向きをセット
		character.Direction = ( fromPosition.x < middlePosition.x ) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
		// 入口から真ん中へ移動
		GotoWalkLinerNoNormalize( middlePosition );
		yield return null;

		// The crawl animation depends only on height: an entry below the middle point uses
		// CrawlBack and otherwise CrawlFront, and both branches move the same way.
		if ( fromPosition.y < middlePosition.y ) {
			// 離れるときはCrawlBack
			animeManager.PlayLoop( CharaAnime.CrawlBack, false );
			float		t		= 0.0f;
			float		time	= m_Param.crawlTime;
			while ( t < time ) {
				t += Time.deltaTime;
				// Vector3.Lerp clamps its t, so the last frame, where t/time reaches 1 or more,
				// lands exactly on the crawl point; a crawlTime of zero or less skips the crawl.
				SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
				yield return null;
			}
		}
		else {
			// 近づくときはCrawlFront
			animeManager.PlayLoop( CharaAnime.CrawlFront, false );
			float		t		= 0.0f;
			float		time	= m_Param.crawlTime;
			while ( t < time ) {
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
				yield return null;
			}
		}

		// 出口に移動
		GotoWalkLinerNoNormalize( exitPosition );
		yield return null;
	}
}
