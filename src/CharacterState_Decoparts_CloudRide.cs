/*
 * Drives a character through a ride on a cloud decoration: it jumps from an entry point onto the
 * cloud, sits and bounces there once or twice, jumps back down and walks to the entry point.
 * DecopartsRoutine works out every point from the cloud's local position plus offsets in the
 * routine parameters. It then runs _JumpTo, _MainRoutine and _JumpFrom in that order. The jump
 * arcs follow a Bezier curve timed by the Jump2 animation, and each bounce in _Jump is a small
 * spring simulation. The shadow transform, its saved local position and the bounce velocity and
 * height are fields shared by DecopartsRoutine and _Jump.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_CloudRide : CharacterState_DecopartsBase
{
	CloudRide					m_Deco;
	CloudRide.RoutineParam		m_Param;
	Vector3						m_BasePos;
	Vector3						m_EntryPos;
	Vector3						m_ActionPos;
	Vector3						m_SitPos;

	/// <summary>
	/// When the cloud is moved mid-ride, this runs the base handling, clears playing, turns the
	/// shadow back on and calls RestoreShadow, because the ride had hidden and shifted the shadow.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		animeManager.SetActiveShadow( true );
		RestoreShadow();
		yield return null;
	}

	// 取得直後に呼ばれます。
	public CharacterState_Decoparts_CloudRide( Character chara, CharacterAnimeManager anime, System.Object param, bool resume ) : base ( chara, anime, CharacterState.Decoparts_CloudRide )
	{
	}

	// StateDataBufにデータのコピーが行われる直前に呼ばれます。
	public override void OnFinished()
	{
		// Does the same shadow recovery as OnDecopartsMoving; m_Deco stays null until
		// DecopartsRoutine starts, so Finish is sent only once the cloud was taken.
		base.OnFinished();
		animeManager.SetActiveShadow( true );
		RestoreShadow();
		if ( m_Deco != null ) {
			m_Deco.Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed )
	{
		m_Deco			= (CloudRide)decoparts;
		m_Param			= (CloudRide.RoutineParam)param_;
		m_BasePos		= decoparts.transform.localPosition;
		m_EntryPos		= m_BasePos + m_Param.entryPoint;
		m_ActionPos		= m_BasePos + m_Param.stepPoint;
		m_SitPos		= m_BasePos + m_Param.sitPoint;

		// The shadow child is looked up by name and its resting local position saved, because
		// _Jump shifts it against each bounce.
		shadow = character.transform.Find( "Shadow" );
		shadowLocalPosition = shadow.localPosition;

		SetDirection ( false );
		animeManager.PlayLoop( CharaAnime.Wait, false );

		yield return null;
		animeManager.SetActiveShadow( false );
		playing = true;

		// ジャンプして雲に乗る
		RunAsyncAndBlockedResume(_JumpTo());
		yield return null;

		// 雲に乗った状態でメインの処理を行う
		RunAsyncAndBlockedResume(_MainRoutine());
		yield return null;

		// ジャンプして戻ってくる
		RunAsyncAndBlockedResume(_JumpFrom());
		yield return null;

		playing = false;
		animeManager.SetActiveShadow( true );
		// 開始地点に戻って元気に去る
		GotoWalkLinerNoNormalize( m_EntryPos );
		yield return null;
	}

	private IEnumerator _MainRoutine()
	{
		// The integer overload of Random.Range excludes its upper bound, so the ride repeats once
		// or twice, and an abort stops further rounds.
		int loop = Random.Range( 1, 3 );
		for ( ; loop > 0 && RequestingAbort() == false; loop-- ) {
			// しばらく移動
			PlayLoop( CharaAnime.Wait );
			yield return null;
			WaitForSecondWithRequestingAbort( 1.0f );
			yield return null;

			// 座る
			SetDirection( true );
			Vector3		basePos		= m_EntryPos;
			Vector3		actionPos	= m_ActionPos;
			// Facing while seated is always BACK, with RIGHT when the entry lies left of the
			// action point and LEFT otherwise; for example, entry x 0 and action x 2 give
			// RIGHT|BACK.
			CharacterStateBase.DIRECTION sitDirection	= (( basePos.x < actionPos.x )? CharacterStateBase.DIRECTION.RIGHT : CharacterStateBase.DIRECTION.LEFT) |
														  CharacterStateBase.DIRECTION.BACK;
			character.Direction = (Character.DIRECTION) sitDirection;
			PlayAnimeAndMoveAsync( CharaAnime.Sitdown, m_SitPos, -1.0f );
			WaitForSecond( m_Param.stayAnimTime );
			yield return null;

			// ジャンプする
			for ( int jumpCount = Random.Range( 3, 5 ); jumpCount > 0 && RequestingAbort() == false; jumpCount-- ) {
				RunAsyncAndBlockedResume(_Jump());
				yield return null;
			}

			// 立つ
			PlayAnimeAndMoveAsync( CharaAnime.Situp, m_ActionPos, -1.0f );
			yield return null;
		}
	}
	
	private IEnumerator _JumpTo()
	{
		RunAsyncAndBlockedResume( _FirstStayAnimation( m_Param.stayAnimTime ) );
		yield return null;

		// 初期位置から雲の座る場所へ移動
		Bezier2		bezier		= new Bezier2( m_EntryPos, (m_EntryPos + m_ActionPos) / 2.0f + Character.JumpVector * 2.0f, m_ActionPos );
		// Facing for the jump: on an unturned cloud, an entry left of the action point gives
		// RIGHT|FRONT and otherwise LEFT|BACK; a turned cloud mirrors this to LEFT|FRONT when the
		// entry is right of the action point and RIGHT|BACK otherwise.
		if ( m_Deco.IsTurned() ) {
			character.Direction = (Character.DIRECTION) (((m_EntryPos.x > m_ActionPos.x)? CharacterStateBase.DIRECTION.LEFT : CharacterStateBase.DIRECTION.RIGHT) |
														   ((m_EntryPos.x > m_ActionPos.x)? CharacterStateBase.DIRECTION.FRONT : CharacterStateBase.DIRECTION.BACK));
		}
		else {
			character.Direction = (Character.DIRECTION) (((m_EntryPos.x < m_ActionPos.x)? CharacterStateBase.DIRECTION.RIGHT : CharacterStateBase.DIRECTION.LEFT) |
														   ((m_EntryPos.x < m_ActionPos.x)? CharacterStateBase.DIRECTION.FRONT : CharacterStateBase.DIRECTION.BACK));
		}
		PlayAnimeAsync( CharaAnime.Jump1, false );
		yield return null;
		
		// ジャンプ移動開始
		if ( m_Deco.IsTurned() ) {
			character.Direction = (Character.DIRECTION) (((m_EntryPos.x > m_ActionPos.x)? CharacterStateBase.DIRECTION.LEFT : CharacterStateBase.DIRECTION.RIGHT) |
														   ((m_EntryPos.x > m_ActionPos.x)? CharacterStateBase.DIRECTION.FRONT : CharacterStateBase.DIRECTION.BACK));
		}
		else {
			character.Direction = (Character.DIRECTION) (((m_EntryPos.x < m_ActionPos.x)? CharacterStateBase.DIRECTION.RIGHT : CharacterStateBase.DIRECTION.LEFT) |
														   ((m_EntryPos.x < m_ActionPos.x)? CharacterStateBase.DIRECTION.FRONT : CharacterStateBase.DIRECTION.BACK));
		}
		animeManager.Play( CharaAnime.Jump2 );
		
		// Progress is elapsed time over the Jump2 length, so the arc lasts one play of that
		// animation; the last sample inside the loop is below 1, which is why the position is set
		// to t = 1 after it.
		float	limit	= animeManager.GetAnimeLength( CharaAnime.Jump2 );
		float	now		= 0.0f;
		while ( now < limit ) {
			SetPosition( bezier.GetPointAtTime( now / limit ) );
			now += Time.deltaTime;
			yield return null;
		}
		SetPosition( bezier.GetPointAtTime( 1.0f ) );
		m_Deco.PlayAnimationByCharacter();
		WaitForSecond( m_Param.stayAnimTime );
		yield return null;
		animeManager.PlayLoop( CharaAnime.HalfSitting, false );
		yield return null;
	}

	private IEnumerator _JumpFrom()
	{
		// 雲に座る場所から初期位置の上へ移動
		SetPosition( m_ActionPos );
		Bezier2		bezier		= new Bezier2( m_ActionPos, (m_ActionPos + m_EntryPos) / 2.0f + Character.JumpVector * 2.0f, m_EntryPos );
		if ( m_Deco.IsTurned() ) {
			character.Direction = (Character.DIRECTION) (((m_EntryPos.x > m_ActionPos.x)? CharacterStateBase.DIRECTION.RIGHT : CharacterStateBase.DIRECTION.LEFT) |
														 ((m_EntryPos.x > m_ActionPos.x)? CharacterStateBase.DIRECTION.BACK : CharacterStateBase.DIRECTION.FRONT));
		}
		else {
			character.Direction = (Character.DIRECTION) (((m_EntryPos.x < m_ActionPos.x)? CharacterStateBase.DIRECTION.LEFT : CharacterStateBase.DIRECTION.RIGHT) |
													   ((m_EntryPos.x < m_ActionPos.x)? CharacterStateBase.DIRECTION.BACK : CharacterStateBase.DIRECTION.FRONT));
		}
		PlayAnimeAsync( CharaAnime.Jump1, false );

		m_Deco.PlayAnimationByCharacter();
		WaitForSecond( m_Param.stayAnimTime );
		yield return null;

		// ジャンプ移動開始
		if ( m_Deco.IsTurned() ) {
			character.Direction = (Character.DIRECTION) (((m_EntryPos.x > m_ActionPos.x)? CharacterStateBase.DIRECTION.RIGHT : CharacterStateBase.DIRECTION.LEFT) |
														 ((m_EntryPos.x > m_ActionPos.x)? CharacterStateBase.DIRECTION.BACK : CharacterStateBase.DIRECTION.FRONT));
		}
		else {
			character.Direction = (Character.DIRECTION) (((m_EntryPos.x < m_ActionPos.x)? CharacterStateBase.DIRECTION.LEFT : CharacterStateBase.DIRECTION.RIGHT) |
													   ((m_EntryPos.x < m_ActionPos.x)? CharacterStateBase.DIRECTION.BACK : CharacterStateBase.DIRECTION.FRONT));
		}
		animeManager.Play( CharaAnime.Jump2 );

		float	limit	= animeManager.GetAnimeLength( CharaAnime.Jump2 );
		float	now		= 0.0f;
		while ( now < limit ) {
			SetPosition( bezier.GetPointAtTime( now / limit ) );
			now += Time.deltaTime;
			yield return null;
		}
		SetPosition( m_EntryPos );
		PlayAnimeAsync( CharaAnime.Jump3, false );
		yield return null;
	}

	public IEnumerator _Jump()
	{
		RunAsyncAndBlockedResume(_Jump( m_Deco.Param2, m_Deco.Param3 ));
		yield return null;
	}
	
	public IEnumerator _Jump( float upParam, float downParam )
	{
		// Simulates one bounce in 16 substeps per frame, all sized from the first frame's
		// deltaTime. positionY starts at 0, rising at 2.3. At or below zero, param3 acts while
		// rising, and param1 plus positionY times param2 acts while falling; above zero only
		// param1 acts. quit1 records that the character has been above zero, and quit2 that it
		// rose again from below zero after that. The coroutine ends at the first substep above
		// zero once both are set, that is, after going up, down into the cloud and back up.
		bool				quit1		= false;
		bool				quit2		= false;
		positionY	= 0.0f;
		velocity	= 2.3f;
		float				param1		= m_Deco.Param1;
		float				param4		= m_Deco.Param4;
		float				param5		= m_Deco.Param5;
		float				param6		= m_Deco.Param6;
		float				param2		= upParam * Random.Range( 1.5f, 1.7f );
		float				param3		= downParam * Random.Range( 1.5f, 1.7f );
		float				dt			= Time.deltaTime;
		Vector3				defaultPosition	= GetPosition();
		while ( true ) {
			int			partition	= 16;
			float		dt2			= dt / partition;
			for ( int loop = 0; loop < partition; loop++ ) {
				if ( positionY > 0.0f ) {
					velocity += param1 * dt2;
					quit1 = true;
					if ( quit2 ) {
						yield break;
					}
				}
				else {
					if ( velocity <= 0.0f ) {
						velocity += (param1 + positionY * param2) * dt2;
					}
					else {
						velocity += param3 * dt2;
						if ( quit1 ) {
							quit2 = true;
						}
					}
				}
				positionY += velocity * dt2;
			}

			Vector3		jump		= Character.JumpVector;
			// Above zero the cloud's scale is one. At or below zero it is squashed: r is positionY
			// over param4, capped at param5, and the scale becomes (1 − r·param6, 1 − r, 1), so r
			// = 0.1 with param6 = 0.5 gives (0.95, 0.9, 1). The offset also drops its z part
			// there.
			if ( positionY > 0.0f ) {
				decoparts.transform.localScale = Vector3.one;
			}
			else {
				float		r			= Mathf.Min( positionY / param4, param5 );
				decoparts.transform.localScale = new Vector3( 1.0f - r * param6, 1.0f - r, 1.0f );
				jump.z = 0.0f;
			}
			// The character is offset from where the bounce began and the shadow child by the
			// opposite amount, so the shadow does not follow the bounce.
			Vector3		pos			= jump * positionY;
			SetPosition( pos + defaultPosition );
			shadow.localPosition = shadowLocalPosition - pos;
			yield return null;
		}
	}
	
	protected IEnumerator _FirstStayAnimation( float animTime )
	{
		CloudRide	decoRide		= (CloudRide)decoparts;
		float		now				= 0.0f;
		float		limit			= animTime;
		decoRide.PlayTapAnimation();
		while ( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}
		yield return null;
	}

	Vector3		shadowLocalPosition;
	Transform	shadow;
	float		velocity;
	float		positionY;
}
