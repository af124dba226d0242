/*
 * Drives a cat through a Halloween coffin decoration. The cat hops in, plays one of five randomly
 * weighted scenes, jumps out along a curve, and then either walks off or escapes. DecopartsRoutine
 * reads the decoration's RoutineParam once. It turns the offset points into room positions and
 * caches the lid, whole-coffin and ghost Animation components in fields the scene coroutines
 * share. Each scene runs inside the routine through RunAsyncAndBlockedResume. OnDecopartsMoving
 * ends a scene from outside by halting the three animations and finishing the decoration, and
 * OnFinished walks the cat back to where the routine found it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_HalloweenCoffin : CharacterState_DecopartsBase
{
	/// <summary>
	/// Parameters taken from the routine argument: the point offsets, the five scene weights and
	/// the sleep time ranges read by the scene coroutines.
	/// </summary>
	HalloweenCoffin.RoutineParam m_Param = null;
	HalloweenCoffin m_Decoparts = null;
	
	/// <summary>
	/// These three Animation components come from the RoutineParam and stay null until
	/// DecopartsRoutine runs, which is why OnDecopartsMoving checks each one before stopping it.
	/// </summary>
	Animation m_CoffinLib = null;       //棺桶蓋
	Animation m_CoffinParent = null;    //棺桶全体
	Animation m_CoffinGhost = null;     //幽霊
	
	/// <summary>
	/// Where the cat stood when the routine started; OnFinished walks it back here, and an escape
	/// ending passes it to BackToHomeOrEscape.
	/// </summary>
	Vector3 m_BasePosition = Vector3.zero;
	/// <summary>
	/// Each point below is the decoration's local position plus an offset from the RoutineParam, so
	/// the points follow the coffin wherever it is placed.
	/// </summary>
	Vector3 m_EntryPosition = Vector3.zero;
	Vector3 m_JumpPosition = Vector3.zero;
	Vector3 m_SleepPosition = Vector3.zero;
	Vector3 m_PeepPosition = Vector3.zero;
	Vector3 m_ExitPosition = Vector3.zero;
	
	public CharacterState_Decoparts_HalloweenCoffin( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base(chara, anime, CharacterState.Decoparts_HalloweenCoffin)
    {

    }

	/// <summary>
	/// Walks the cat back to its starting point and gives the shadow back; m_BasePosition keeps its
	/// Vector3.zero default if DecopartsRoutine never ran.
	/// </summary>
	public override void OnFinished()
	{
		base.GotoWalkLiner(m_BasePosition); // 初期位置に移動同じ
		
		RestoreShadow();
		
		base.OnFinished();
	}

	/// <summary>
	/// Called when the coffin is moved mid-scene: after the base move, playing is cleared, each
	/// coffin animation is halted where it stands, the decoration is finished and the shadow that a
	/// jump may have hidden is turned back on.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		base.RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		
		playing = false;
		
		if( m_CoffinLib != null )
		{
			m_CoffinLib.Stop();
		}
		if( m_CoffinParent != null )
		{
			m_CoffinParent.Stop();
		}
		if( m_CoffinGhost != null )
		{
			m_CoffinGhost.Stop();
		}
		
		if( decoparts != null ){
			((HalloweenCoffin)decoparts).Finish();
		}
		
		animeManager.SetActiveShadow(true);
		
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param, bool resumed )
	{
		// Set only by the surprise scene; it makes the ending use BackToHomeOrEscape instead of a
		// plain walk from the exit point.
		bool isEscapeEnding = false;
		
		//API基本解析
		{
			m_Param = (HalloweenCoffin.RoutineParam)param;
			m_Decoparts = (HalloweenCoffin)decoparts;
			
			m_BasePosition = GetPosition();
			
			m_EntryPosition = decoparts.transform.localPosition + m_Param.entryPoint;
			m_JumpPosition = decoparts.transform.localPosition + m_Param.jumpPoint;
			m_SleepPosition = decoparts.transform.localPosition + m_Param.sleepPoint;
			m_PeepPosition = decoparts.transform.localPosition + m_Param.peepPoint;
			m_ExitPosition = decoparts.transform.localPosition + m_Param.exitPoint;
			
			m_CoffinLib = m_Param.coffinLib;
			m_CoffinParent = m_Param.parent;
			m_CoffinGhost = m_Param.ghost;

			playing = true;
		}
		
		//待機ルーチン
		{
			//待機表示
			{
				UpdateCharacterDivision( true );
			}
			
			//待機モーション
			{
				// The lid opens while the cat waits, before it hops in.
				m_CoffinLib.Play("CoffinLid_open");
			}
		}
		
		yield return null;
		
		//フェーズ１：お部屋に入る
		{
			SetDirection(true);
			character.SetBack();
			
// The hop lands on m_JumpPosition, which is also where the exit curve in phase 3 starts.
PlayJumpMotionAsync( m_JumpPosition );
		}

		yield return null;
		
		//フェーズ２：元気なだし気だるい棺桶
		{
			// Integer Random.Range excludes the upper bound, so the roll runs from 0 to total
			// minus 1, and each scene wins with its weight over the total. With weights 10, 20,
			// 30, 20, 20, a roll of 35 passes the cumulative limits 10 and 30 and falls under 60,
			// which picks the closed-lid sleep. If every weight is 0 the roll is 0, no branch
			// matches and phase 3 starts at once.
			int actionRate = Random.Range(0,
			    m_Param.jumpStateRate
					+ m_Param.openSleepStateRate
					+ m_Param.closeSleepStateRate
			    + m_Param.peepStateRate
			    + m_Param.surpliseStateRate
			    );
			
			if( actionRate < m_Param.jumpStateRate ){
				//  元気なひと
				base.RunAsyncAndBlockedResume( _JumpMode() );
			}else if(actionRate < m_Param.jumpStateRate + m_Param.openSleepStateRate){
				// 眠っていて、幽霊が見えるひと
				base.RunAsyncAndBlockedResume( _OpenSleepMode() );
			}else if(actionRate < m_Param.jumpStateRate + m_Param.openSleepStateRate + m_Param.closeSleepStateRate){
				//  眠っていて、幽霊が見えないひと
				base.RunAsyncAndBlockedResume( _CloseSleepMode() );
			}
			else if(actionRate < m_Param.jumpStateRate + m_Param.openSleepStateRate + m_Param.closeSleepStateRate + m_Param.peepStateRate){
				// 眠っていて、こっそりねそべったひと
				base.RunAsyncAndBlockedResume( _PeepMode() );
			}else if(actionRate < m_Param.jumpStateRate + m_Param.openSleepStateRate + m_Param.closeSleepStateRate + m_Param.peepStateRate + m_Param.surpliseStateRate){
				// 驚かせます
				base.RunAsyncAndBlockedResume( _SurpriseMode() );
				isEscapeEnding = true;
			}
			
			yield return null;
		}

		//フェーズ３：お部屋から出る
		{
			// The shadow stays hidden for the whole jump out and is restored only after Jump3
			// ends.
			animeManager.SetActiveShadow(false);
			
			//キャラの座標移動
			Bezier2 bezier = null;
			{
				// A curve from the jump point to the exit whose middle point is their midpoint
				// raised by twice Character.JumpVector, which gives the jump its arc.
				bezier = new Bezier2(m_JumpPosition,
		                        (m_JumpPosition + m_ExitPosition) * 0.5f + Character.JumpVector * 2.0f,
		                        m_ExitPosition
		                        );

				SetDirection( false );
				character.SetFront();
				
				animeManager.Play( CharaAnime.Jump1 );
				while( animeManager.IsPlaying() ) yield return null;
				
				SetDirection( false );
				character.SetFront();
				
				animeManager.Play( CharaAnime.Jump2 );
			
				// Progress is elapsed time over Jump2's clip length, clamped to 0..1; with a 0.6 s
				// clip, 0.3 s in puts the cat at curve parameter 0.5.
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				float now = 0;
				while( animeManager.IsPlaying() )
				{
					float progress = Mathf.Clamp01(now / limit);
					SetPosition(
				            bezier.GetPointAtTime(progress)
					);
					
					now += Time.deltaTime;
					
					yield return null;
				}
				
				// The last loop pass can stop with progress below 1, so the cat is snapped onto
				// the exit point here.
				SetPosition( m_ExitPosition );
				
				SetDirection( false );
				character.SetFront();
				
				animeManager.Play( CharaAnime.Jump3 );
				while( animeManager.IsPlaying() ) yield return null;
				
				animeManager.SetActiveShadow(true);
			}

			yield return null;
		}
		
		//閉棺モーション
		{
			// The lid closes once the cat is out.
			m_CoffinLib.Play("CoffinLid_close");
		}

		//終了ルーチン
		{
			playing = false;
			
			if( decoparts != null ){
				((HalloweenCoffin)decoparts).Finish();
			}
			
			if( isEscapeEnding ){
				// The surprise scene ends by returning home or escaping from the starting
				// position; every other scene walks on from the exit point.
				BackToHomeOrEscape( m_BasePosition, 5 );
			}else{
				GotoWalkLinerNoNormalize( m_ExitPosition );
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Lid-bounce scene: the cat falls asleep in the coffin, the lid closes and stays shut for 3–6
	/// s, then the lid's jump clip carries the cat up and down; the cat sleeps again, wakes once
	/// the lid reopens, and does the FarmCare motion.
	/// </summary>
	protected IEnumerator _JumpMode()
	{
		//座標移動
		{
			SetPosition( m_SleepPosition );
			
			SetDirection( true );
			character.SetFront();

			animeManager.Play( CharaAnime.SleepBegin );
			while( animeManager.IsPlaying() ) yield return null;
			
			animeManager.PlayLoop( CharaAnime.Sleeping );
		}
		
		//蓋がしまってから待つ
		m_CoffinLib.Play("CoffinLid_close");
		while(m_CoffinLib.IsPlaying("CoffinLid_close"))
		{
			yield return null;
		}
		
		//Wait
		{
			float limit = Random.Range(3.0f,6.0f);
			float now = 0;
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		
		//ジャンプ
		animeManager.SetActiveShadow(false);
		m_CoffinLib.Play("CoffinLid_jump");
		
		SetDirection( false );
		character.SetFront();

		animeManager.Play(CharaAnime.Jump2);
		
		bool hasRequestedSleepBegin = false;
		// The cat's height follows the lid at 3.5 units below it, but never below the cat's own
		// starting height or above the lid. With the lid at y 5 and a start of 0 the cat is at
		// 1.5; with the lid at 2 it stays at 0.
		float nyankodefaultpos = character.transform.localPosition.y;
		float timeJump = 0;
		while(m_CoffinLib.IsPlaying("CoffinLid_jump"))
		{
			timeJump += Time.deltaTime;
			
			float nyankoypos = Mathf.Clamp(
			m_CoffinLib.transform.position.y - 3.5f,
			nyankodefaultpos,
			m_CoffinLib.transform.position.y
				);
			
			Vector3 pos = new Vector3(
		                                 character.transform.localPosition.x,
		                                 nyankoypos,
			character.transform.localPosition.z
		                                 );
			
			SetPosition(pos);
			
			// Once the cat is back at its starting height and more than a second has passed, it is
			// put in the sleep position. SleepBegin plays only the first time, guarded by
			// hasRequestedSleepBegin, and later frames only reissue the Sleeping loop.
			if(nyankoypos == nyankodefaultpos && timeJump > 1f){
				SetPosition( m_SleepPosition );
				SetDirection(true);
				character.SetFront();
				if(!hasRequestedSleepBegin)
				{
					animeManager.Play(CharaAnime.SleepBegin);
					while(animeManager.IsPlaying()) yield return null;
					hasRequestedSleepBegin = true;
				}
				animeManager.PlayLoop( CharaAnime.Sleeping );
			}
			yield return null;
		}
		
		//しばらく揺れる
		{
			float limit = Random.Range(2.0f,4.0f);
			float now = 0;
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		
		//蓋ひらく
		m_CoffinLib.Play("CoffinLid_open");
		// This wait checks whether any clip is playing on the lid, not only the open clip.
		while(m_CoffinLib.isPlaying)
		{
			yield return null;
		}
		
		//目覚め
		animeManager.Play( CharaAnime.SleepEnd );
		while( animeManager.IsPlaying() ) yield return null;
		
		//花
		SetDirection( false );
		animeManager.Play(CharaAnime.FarmCare);
		while( animeManager.IsPlaying() ) yield return null;
		yield return null;
	}

	/// <summary>
	/// Ghost scene with the lid open: the cat sleeps while the ghost appears, floats for a random
	/// time between closeSleepMinTime and closeSleepMaxTime, and disappears, and only then does the
	/// cat wake.
	/// </summary>
	protected IEnumerator _OpenSleepMode()
	{
		//座標移動
		{
			SetPosition( m_SleepPosition );
			
			SetDirection( true );
			character.SetFront();

			animeManager.Play( CharaAnime.SleepBegin );
			while( animeManager.IsPlaying() ) yield return null;
			
			animeManager.PlayLoop( CharaAnime.Sleeping );
		}
		
		//幽霊登場
		m_CoffinGhost.Play("CoffinGhostAppear");
		while(m_CoffinGhost.IsPlaying("CoffinGhostAppear"))
		{
			yield return null;
		}
		m_CoffinGhost.Play("CoffinGhostFloat");
		
		//暫く眠る
		{
			float limit = Random.Range(m_Param.closeSleepMinTime,m_Param.closeSleepMaxTime);
			float now = 0;
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		
		// Stopping first ends the looping float clip before the disappear clip is played and
		// waited on.
		m_CoffinGhost.Stop();
		m_CoffinGhost.Play("CoffinGhostDisappear");
		while(m_CoffinGhost.IsPlaying("CoffinGhostDisappear"))
		{
			yield return null;
		}

		//目覚め
		animeManager.Play( CharaAnime.SleepEnd );
		while( animeManager.IsPlaying() ) yield return null;
	}

	/// <summary>
	/// Ghost scene with the lid shut: the lid closes and the whole-coffin clip plays while the
	/// ghost appears and floats for a time between openSleepMinTime and openSleepMaxTime.
	/// </summary>
	protected IEnumerator _CloseSleepMode()
	{
		//座標移動
		{
			SetPosition( m_SleepPosition );
			
			SetDirection( true );
			character.SetFront();

			animeManager.Play( CharaAnime.SleepBegin );
			while( animeManager.IsPlaying() ) yield return null;
			
			animeManager.PlayLoop( CharaAnime.Sleeping );
		}
		
		//フタしめる
		m_CoffinLib.Play("CoffinLid_close");
		//演出で箱見えないようにするため
		m_CoffinParent.Play("HalloweenCoffin");
		//幽霊登場
		m_CoffinGhost.Play("CoffinGhostAppear");
		while(m_CoffinGhost.IsPlaying("CoffinGhostAppear"))
		{
			yield return null;
		}
		m_CoffinGhost.Play("CoffinGhostFloat");
		
		//暫く眠る
		{
			float limit = Random.Range(m_Param.openSleepMinTime,m_Param.openSleepMaxTime);
			float now = 0;
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		
		m_CoffinGhost.Stop();
		m_CoffinGhost.Play("CoffinGhostDisappear");
		while(m_CoffinGhost.IsPlaying("CoffinGhostDisappear"))
		{
			yield return null;
		}
		//演出で箱見えないようにするため:終了
		m_CoffinParent.Stop();

		//蓋ひらく
		m_CoffinLib.Play("CoffinLid_open");
		// The lid reopens only after the ghost is gone and the whole-coffin clip is stopped, and
		// the cat wakes only once the lid has finished opening.
		while(m_CoffinLib.IsPlaying("CoffinLid_open")){
			yield return null;
		}

		//目覚め
		animeManager.Play( CharaAnime.SleepEnd );
		while( animeManager.IsPlaying() ) yield return null;
		
		yield return null;
 	}
	
	/// <summary>
	/// Peeping scene: the cat lies with open eyes, the lid shuts for 3–6 s, then the lid peeps a
	/// few times before it opens and the cat wakes.
	/// </summary>
	protected IEnumerator _PeepMode()
	{
		//座標移動
		{
			SetPosition( m_SleepPosition );
			
			SetDirection( true );
			character.SetFront();

			animeManager.Play( CharaAnime.SleepBegin );
			while( animeManager.IsPlaying() ) yield return null;
			
			animeManager.PlayLoop( CharaAnime.SleepingOpenEye );
		}
		
		//暫く眠る
		{
			m_CoffinLib.Play("CoffinLid_close");
			while(m_CoffinLib.IsPlaying("CoffinLid_close"))
			{
				yield return null;
			}
			
			//Wait
			{
				float limit = Random.Range(3.0f,6.0f);
				float now = 0;
				while(now < limit)
				{
					now += Time.deltaTime;
					yield return null;
				}
			}
		}
		
		// With int arguments, Random.Range(2, 3) returns 2 on every check, so the lid peeps
		// exactly twice, each time followed by a 2–3 s pause.
		for(int i = 0 ; i < Random.Range(2, 3) ; i++)
		{
			//覗く
			m_CoffinLib.Play("CoffinLid_peep");
			while(m_CoffinLib.IsPlaying("CoffinLid_peep"))
			{
				yield return null;
			}
			
			//Wait
			{
				float limit = Random.Range(2.0f,3.0f);
				float now = 0;
				while(now < limit)
				{
					now += Time.deltaTime;
					yield return null;
				}
			}
		}

		m_CoffinLib.Play("CoffinLid_open");
		while(m_CoffinLib.IsPlaying("CoffinLid_open")){
			yield return null;
		}
		
		//目覚め
		animeManager.Play( CharaAnime.SleepEnd );
		while( animeManager.IsPlaying() ) yield return null;
		
		yield return null;
	}
	
	/// <summary>
	/// Surprise scene: the cat stays where the entry hop left it and crouches while the ghost
	/// appears. It turns side to side twice, 0.75 s one way and 1 s the other (3.5 s in all), then
	/// stands, turns its back and sees the ghost stopped. After a cat voice it jumps out while the
	/// ghost disappears.
	/// </summary>
	protected IEnumerator _SurpriseMode()
	{
		//座標移動
		animeManager.PlayLoop( CharaAnime.Crouch );
		
		//幽霊登場
		m_CoffinGhost.Play("CoffinGhostAppear");
		while(m_CoffinGhost.IsPlaying("CoffinGhostAppear"))
		{
			yield return null;
		}
		m_CoffinGhost.Play("CoffinGhostFloat");
		
		//おどろかす
		for(int i = 0 ; i < 2 ; i++){
			SetDirection( false );
			animeManager.UpdateImage();
			//Wait
			{
				float limit = 0.75f;
				float now = 0;
				while(now < limit)
				{
					now += Time.deltaTime;
					yield return null;
				}
			}
			
			SetDirection( true );
			animeManager.UpdateImage();
			//Wait
			{
				float limit = 1.0f;
				float now = 0;
				while(now < limit)
				{
					now += Time.deltaTime;
					yield return null;
				}
			}
		}
		
		//おどろいて後ろを向く
		animeManager.PlayLoop( CharaAnime.Wait );
		
		//Wait
		{
			float limit = 1.0f;
			float now = 0;
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		
		character.SetBack();
		
		//Wait
		{
			float limit = 0.5f;
			float now = 0;
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		
		m_CoffinGhost.Stop();
		
		//Wait
		{
			float limit = 1f;
			float now = 0;
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		SoundManager.GetInstance().Play( SoundManager.SE.CatVoice5, -1 );
		
		//そとにでる
		PlayAnimeAsync( CharaAnime.Jump1 );
		yield return null;
		
		//Wait
		animeManager.Play( CharaAnime.Jump2 );
		{
			// Jump2 runs for only half its clip length before Jump3 is started.
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2) / 2f;
			float now = 0;
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		
		PlayAnimeAsync( CharaAnime.Jump3 );
		yield return null;
		
		animeManager.PlayLoop( CharaAnime.Wait );
		
		m_CoffinGhost.Play("CoffinGhostDisappear");
		while(m_CoffinGhost.IsPlaying("CoffinGhostDisappear"))
		{
			yield return null;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Entering shows the cat's back, on the right when objManager.HasTurned and on the left
	/// otherwise; leaving shows the front with the sides swapped.
	/// </summary>
	void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		if( IsEnteringRoom ){
			character.SetBack();
			if(objManager.HasTurned){
				character.SetRight();
			}else{
				character.SetLeft();
			}
		}else{
			character.SetFront();
			if(objManager.HasTurned){
				character.SetLeft();
			}else{
				character.SetRight();
			}
		}
	}
}
