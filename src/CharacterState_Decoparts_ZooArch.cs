/*
 * Drives a character through one scripted interaction with a ZooArch deco part, using the part's
 * routine parameter. DecopartsRoutine casts the parameter and runs to the entry point. It waits,
 * then picks one route coroutine by actionType and hands it to RunAsyncAndBlockedResume, then
 * starts a random solo animation. Every target position is the part's local position plus an
 * offset from the parameter. Most routes lock the part's animation and wait until IsAnimating
 * turns false before moving the character. _ArchRoute registers this state with the part, which
 * can then call SyncAnime and OnWait.
 */
using UnityEngine;
using System.Collections;
using System;

//--------------------------------------------------------------------------------
//  zooアーチ
//--------------------------------------------------------------------------------
public class CharacterState_Decoparts_ZooArch : CharacterState_DecopartsBase
{
	/// <summary>
	/// Routine parameter, set by DecopartsRoutine and again by each route. OnFinished uses it only
	/// if it is non-null.
	/// </summary>
	ZooArch.RoutineParam    m_Param;

	/// <summary>
	/// The deco part cast to ZooArch. It is assigned before any route runs and is read by
	/// SyncAnime, _GetPartner and _Wait.
	/// </summary>
	ZooArch                 m_Decoparts;

	/// <summary>
	/// When true, _RandomAnimation plays Angry instead of picking one of three animations.
	/// </summary>
	bool m_Angry;


	/// <summary>
	/// Set by _ArchRoute and required by the wait loop in _Wait, which clears it when the loop
	/// ends.
	/// </summary>
	bool m_SyncInitialize;


    /// <summary>
    /// ルーチン外から指定する移動先
    /// </summary>
    private Vector3 m_EndPoint = Vector3.zero;


    /// <summary>
    /// Only passes the Decoparts_ZooArch state id to the base. The routine parameter arrives later
    /// through DecopartsRoutine.
    /// </summary>
    public CharacterState_Decoparts_ZooArch(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ZooArch) { }
	
    /// <summary>
    /// Puts the shadow, rotation and shadow visibility back before the part's own finish step.
    /// </summary>
    public override void OnFinished()
    {
		//	シャドウを戻しておく
		RestoreShadow();
		base.OnFinished();

		SetRotate(0);
		animeManager.SetActiveShadow(true);


		// m_Param stays null if DecopartsRoutine never ran, so Finish is skipped in that case.
		if (decoparts != null && m_Param != null) ((ZooArch)decoparts).Finish(m_Param.useFlag, m_Param);
	}

	/// <summary>
	/// This method contains no yield, so all of these resets run at once when it is called. It
	/// returns the base class's enumerator unchanged.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
    {
		//	シャドウを戻しておく
		RestoreShadow();

		SetRotate(0);

		animeManager.SetActiveShadow(true);

		if (decoparts != null)
        {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            // Places the character at the part's new local position plus m_EndPoint. With the
            // default zero offset, this is exactly the part's position.
            SetPosition(decoparts.transform.localPosition + m_EndPoint);

			((ZooArch)decoparts).DecopartsMoved ();
        }
		return base.OnDecopartsMoving ();
	}
	
	/// <summary>
	/// Entry coroutine for the state. It stores the cast part and parameter in the fields first,
	/// because every later step reads them.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts			= (ZooArch)decoparts;
		m_Param				= (ZooArch.RoutineParam)param_;
		
        Vector3 entryPoint = m_Decoparts.transform.localPosition + m_Param.entryPoint;

		ZooArch.ActionType type = m_Param.actionType;

        // A box action starts the part's box state one frame before the character heads to the
        // entry point.
        if (type == ZooArch.ActionType.BOX_ACT)
		{
			m_Decoparts.InaboxStart(true);
			
			yield return null;
		}

		// Entry position
        GotoRunningLiner(entryPoint);

		animeManager.PlayLoop (CharaAnime.Wait);

		// The idle pause is twice the part's WaitTimeOnTop. For example, 1.5 gives a 3-second
		// wait.
		yield return new WaitForSeconds (m_Decoparts.WaitTimeOnTop * 2); 

		// Exactly one route runs for a known actionType. For any other value, no case matches and
		// control falls through to the random animation.
		switch(type)
		{
			case ZooArch.ActionType.IN_HOUSE_ACT:
				//	家入るタイプ

				RunAsyncAndBlockedResume(_HouseInSitRoutes(m_Param, m_Decoparts));
				yield return null;
				break;

			case ZooArch.ActionType.UPPER_TREE_ACT:
				//	タワータイプ（Type3と共通のアクション）
				RunAsyncAndBlockedResume(_UpperTreeRoute(m_Param, m_Decoparts));

				yield return null;
				break;

			case ZooArch.ActionType.SIDE_ACT:
				//	四阿タイプ
				RunAsyncAndBlockedResume(_SideTreeRoute(m_Param, m_Decoparts));

				yield return null;
				break;

			case ZooArch.ActionType.BED_ACT:
				//	寝るタイプ
				RunAsyncAndBlockedResume(_BedRoute(m_Param, m_Decoparts));

				yield return null;
				break;

			case ZooArch.ActionType.CYCLE_ACT:
				//	自転車に乗るタイプ（前進）
				RunAsyncAndBlockedResume(_CycleRoute(m_Param, m_Decoparts));

				yield return null;
				break;

			case ZooArch.ActionType.CYCLE_BACKWARD_ACT:
				//	自転車に乗るタイプ（バック）
				RunAsyncAndBlockedResume(_CycleBackWardRoute(m_Param, m_Decoparts));

				yield return null;
				break;

			case ZooArch.ActionType.ARCH_ACT:
				//	アーチタイプ
				RunAsyncAndBlockedResume(_ArchRoute(m_Param, m_Decoparts));

				yield return null;
				break;

			case ZooArch.ActionType.BOX_ACT:
				//	BOXタイプ
                RunAsyncAndBlockedResume(_BoxRoute(m_Param, m_Decoparts));
				
				yield return null;
				break;
		}

        // 普通の待機ではなく単独デコパーツ用のアニメーションを開始
        RunAsyncAndBlockedResume(_RandomAnimation());

		yield return null;
	}

	//	ZooArchが家に入る
	IEnumerator _HouseInSitRoutes(ZooArch.RoutineParam pParam, ZooArch decoparts)
	{
		// Offsets from the parameter are turned into positions relative to where the part
		// currently sits. If the part moves, all four points move with it.
		m_Param			= pParam;
		m_Decoparts		= decoparts;
		Vector3 entryPosition		= m_Decoparts.transform.localPosition + m_Param.entryPoint;		//	通常待機座標

		Vector3 thresholdPosition	= m_Decoparts.transform.localPosition + m_Param.thresholdPoint;	//	居間まで歩いて入る座標
		Vector3 middlePosition		= m_Decoparts.transform.localPosition + m_Param.middlePoint;	//	家の真ん中
		Vector3 stayPosition		= m_Decoparts.transform.localPosition + m_Param.stayPoint;		//	家に入って待機してる座標

		
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(thresholdPosition);

		yield return new WaitForSeconds (0.5f);

		//	アニメーションをロック
		m_Decoparts.RequestLockAnimation(true);

		//	Decopartsのアニメーションが終わったら
		while (m_Decoparts.IsAnimating ())
			yield return null;

		//	居間までジャンプ移動
		PlayJumpMotionAsync (thresholdPosition, DEFAULT_JUMP_SPEED, 1.7f);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Wait);

		//	家の中央あたりを見る
		SetLookDirection(middlePosition);

		yield return new WaitForSeconds (0.5f);

		//	ドアを開ける
		m_Decoparts.OpenDoor();

		//	家の中に歩いて入る
		animeManager.PlayLoop(CharaAnime.Run);
		{
			// Manual linear walk. The fraction now/limit grows by deltaTime each frame, and
			// Vector3.Lerp clamps it at 1. If limit is 1 at 60 fps, this takes about 60 frames. If
			// limit is zero, no position is set here.
			float now = 0.0f, limit = m_Param.stayPointReachTime;

			while(now < limit)
			{
				now += Time.deltaTime;
				var pos = Vector3.Lerp(thresholdPosition, middlePosition, now / limit);
				SetPosition(pos);
				yield return null;
			}
		}
		yield return null;

		//	ドアを閉める
		m_Decoparts.CloseDoor();

		//	アニメーションロック解除
		m_Decoparts.RequestLockAnimation(false);


		//	家の中へぐお
		SetLookDirection(stayPosition);
		GotoRunningLiner (stayPosition);
		yield return null;

		//	座る
		animeManager.PlayLoop(CharaAnime.Sit);

		//	playTime秒待って
		WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		yield return null;

		//	ドア開けて、家の外にでる
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(middlePosition);

		{
			float now = 0.0f, limit = m_Param.stayPointReachTime;

			while(now < limit)
			{
				now += Time.deltaTime;
				var pos = Vector3.Lerp(stayPosition, middlePosition, now / limit);
				SetPosition(pos);
				yield return null;
			}
		}
		yield return null;

		//	ドアを開けて
		m_Decoparts.OpenDoor();

		//	ドア向こうのもうちょい外側まで行ってから、Wait座標を見ながら戻る
		Vector3 nearPoint = thresholdPosition + m_Decoparts.RevisionTurn(m_Decoparts.ThresholdPointReverseOffset);

		// Leaves through a point past the threshold. RevisionTurn applies the part's turned state
		// to the reverse offset before it is added.
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(thresholdPosition);
		{
			float now = 0.0f, limit = m_Param.stayPointReachTime;

			while(now < limit)
			{
				now += Time.deltaTime;
				var pos = Vector3.Lerp(middlePosition, nearPoint, now / limit);

				SetPosition(pos);
				yield return null;
			}
		}
		
		yield return null;

		//　待機座標を見て
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(entryPosition);

		yield return new WaitForSeconds (0.5f);

		//	ジャンプで戻り
		PlayJumpMotionAsync (entryPosition, DEFAULT_JUMP_SPEED, 1.7f);
		yield return null;

		//	ドアを閉める
		m_Decoparts.CloseDoor();

		//	アニメーションロック解除
		m_Decoparts.RequestLockAnimation(false);
        yield return null;
	}
	
	//	ZooArchが通常のタワーから降りてくる
	IEnumerator _UpperTreeRoute(ZooArch.RoutineParam pParam, ZooArch decoparts)
	{
    	// Same positions as the house route, but all are taken from one basePosition read.
    	m_Param			= pParam;
		m_Decoparts		= decoparts;

		Vector3 basePosition		= m_Decoparts.transform.localPosition;
		Vector3 entryPosition		= basePosition + m_Param.entryPoint;		//	通常待機座標
		Vector3 thresholdPosition	= basePosition + m_Param.thresholdPoint;	//	滑ってくところ
		Vector3 middlePosition		= basePosition + m_Param.middlePoint;		//	真ん中
		Vector3 stayPosition		= basePosition + m_Param.stayPoint;			//	途中で待機する座標

		animeManager.PlayLoop(CharaAnime.Wait);

		SetLookDirection(thresholdPosition);

		yield return new WaitForSeconds (0.5f);

		//	アニメーションをロック
		m_Decoparts.RequestLockAnimation(true);

		//	Decopartsのアニメーションが終わったら
		while (m_Decoparts.IsAnimating ())
			yield return null;

		//	thresholdPointまでジャンプ移動
		PlayJumpMotionAsync(thresholdPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;



		// Faces right when the part is not turned and left when it is. The bed route below uses
		// the opposite mapping.
		Character.DIRECTION sitDirection = (m_Decoparts.IsTurned() == false ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);

		// Random.Range with integer bounds excludes the maximum, so rand is 0 or 1. The two
		// branches are equally likely: slide and sleep, or sit down.
		int rand = UnityEngine.Random.Range(0, 2);

		if (rand == 0)
		{
			//	滑る
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.SleepBegin);

			{
				// Both branches move from middlePosition, not from the jump target. A final
				// SetPosition after each loop pins the exact end point, because the last Lerp step
				// may stop short.
				float t = 0.0f, time = m_Param.thresholdPointReachTime;
				
				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(middlePosition, stayPosition, t / time));
					yield return null;
				}
			}

			animeManager.PlayLoop(CharaAnime.Sleeping);

			SetPosition(stayPosition);
			WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());

			yield return null;

			animeManager.Play(CharaAnime.SleepEnd);


			//	上まで上がる

			{
				float t = 0.0f, time = m_Param.thresholdPointReachTime;
				
				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(stayPosition, thresholdPosition, t / time));
					yield return null;
				}
			}

			SetPosition(thresholdPosition);
		} else
		{
			//	椅子に座ってポットも飲む
			Vector3 sitPosition = stayPosition + m_Decoparts.RevisionTurn(m_Decoparts.SitOffset);

			// sitPosition is the stay point shifted by SitOffset, adjusted for the part's turn.
			// The later climb back starts from this shifted point.
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown);

			{
				float t = 0.0f, time = m_Param.thresholdPointReachTime;
				
				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(middlePosition, sitPosition, t / time));
					yield return null;
				}
			}

			animeManager.PlayLoop(CharaAnime.Sit);

			SetPosition(sitPosition);
			WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());

			yield return null;

			animeManager.Play(CharaAnime.Situp);


			//	上まで上がる

			{
				float t = 0.0f, time = m_Param.thresholdPointReachTime;
				
				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(sitPosition, thresholdPosition, t / time));
					yield return null;
				}
			}

			SetPosition(thresholdPosition);
		}
		yield return null;

		//	ジャンプ移動して
		SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	//	ZooArchが夏のタワー仕様で降りてくる
	IEnumerator _SideTreeRoute(ZooArch.RoutineParam pParam, ZooArch decoparts)
	{
		// This route uses walking, not jumps, and has no middle point.
		m_Param			= pParam;
		m_Decoparts		= decoparts;
		Vector3 entryPosition		= m_Decoparts.transform.localPosition + m_Param.entryPoint;		//	歩いてくる座標
		
		Vector3 thresholdPosition	= m_Decoparts.transform.localPosition + m_Param.thresholdPoint;	//	ジャンプで上がる座標
		Vector3 stayPosition		= m_Decoparts.transform.localPosition + m_Param.stayPoint;		//	ジャンプで上がったあと待機して座る場所

		
		animeManager.PlayLoop(CharaAnime.Wait);

		SetLookDirection(thresholdPosition);

		yield return new WaitForSeconds (0.5f);

		//	アニメーションをロック
		m_Decoparts.RequestLockAnimation(true);

		//	Decopartsのアニメーションが終わったら
		while (m_Decoparts.IsAnimating ())
			yield return null;


		//	歩いていく
		GotoWalkLiner (thresholdPosition);
		yield return null;

		SetLookDirection(stayPosition);
		yield return null;


		//	こしかけて顔挙げ

		character.SetBack ();

		//	2秒くらいアニメさせて
		{
			// HalfSitting loops for a fixed two seconds, counted in frame time. SetBack is called
			// again afterwards.
			float time = 2.0f, _t = 0f;

			animeManager.PlayLoop(CharaAnime.HalfSitting);

			while(_t < time)
			{
				_t += Time.deltaTime;

				yield return null;
			}
		}

		character.SetBack ();

		// The sitting idle runs for the part's play time, cycling the random actions chosen in
		// _WaitAction.
		RunAsyncAndBlockedResume (_WaitAction (m_Decoparts.GetPlayTime()));

		yield return null;

		//	上まで行って
		SetLookDirection(thresholdPosition);
		GotoWalkLiner (thresholdPosition);
		yield return null;

		//	降りて待機
		SetLookDirection(entryPosition);
		GotoWalkLiner (entryPosition);

		yield return null;
	}


	/// <summary>
	/// Jumps to the threshold, slides into bed at the stay point and sleeps for the play time. It
	/// then rises to the middle point and jumps back to the entry point.
	/// </summary>
	IEnumerator _BedRoute(ZooArch.RoutineParam pParam, ZooArch decoparts)
	{

		m_Param			= pParam;
		m_Decoparts		= decoparts;

		Vector3 basePosition		= m_Decoparts.transform.localPosition;
		Vector3 entryPosition		= basePosition + m_Param.entryPoint;		//	通常待機座標

		Vector3 thresholdPosition	= basePosition + m_Param.thresholdPoint;	//	ジャンプで飛び降りる座標
		Vector3 middlePosition		= basePosition + m_Param.middlePoint;		//	真ん中
		Vector3 stayPosition		= basePosition + m_Param.stayPoint;			//	ベッドで寝る位置


		//	飛び降りてくる座標に行く
		//	ここではしご見たり
		//	ジャンプで飛び降りて
		
		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage ();
		animeManager.PlayLoop(CharaAnime.Wait);

		yield return new WaitForSeconds (0.5f);

		//	アニメーションをロック
		m_Decoparts.RequestLockAnimation(true);

		//	Decopartsのアニメーションが終わったら
		while (m_Decoparts.IsAnimating ())
			yield return null;


		PlayJumpMotionAsync (thresholdPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		{
			// This mapping is reversed from the other routes: LEFT when the part is not turned,
			// RIGHT when it is.
			Character.DIRECTION sitDirection = (m_Decoparts.IsTurned() == false ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);


			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.SleepBegin);

			{
				float t = 0.0f, time = m_Param.thresholdPointReachTime;
				
				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(thresholdPosition, stayPosition, t / time));
					yield return null;
				}
			}

			animeManager.PlayLoop(CharaAnime.Sleeping);

			SetPosition(stayPosition);
			WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());

			yield return null;

			animeManager.Play(CharaAnime.SleepEnd);

			//	上まで上がる
			{
				float t = 0.0f, time = m_Param.thresholdPointReachTime;
				
				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(stayPosition, middlePosition, t / time));
					yield return null;
				}
			}

			SetPosition(middlePosition);
		}
		//	ジャンプ移動して

		SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	//	ZooArchが自転車に乗って登場
	IEnumerator _CycleRoute(ZooArch.RoutineParam pParam, ZooArch decoparts)
	{

		// Forward cycling: ride from the threshold to the stay point, loop CycleMove for the play
		// time, then jump back.
		m_Param			= pParam;
		m_Decoparts		= decoparts;

		Vector3 basePosition		= m_Decoparts.transform.localPosition;
		Vector3 entryPosition		= basePosition + m_Param.entryPoint;		//	通常待機座標

		Vector3 thresholdPosition	= basePosition + m_Param.thresholdPoint;	//	ジャンプで飛び降りる座標
		Vector3 stayPosition		= basePosition + m_Param.stayPoint;			//	自転車こいでくる

		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage ();
		animeManager.PlayLoop(CharaAnime.Wait);

		yield return new WaitForSeconds (0.5f);

		//	アニメーションをロック
		m_Decoparts.RequestLockAnimation(true);

		//	Decopartsのアニメーションが終わったら
		while (m_Decoparts.IsAnimating ())
			yield return null;


		PlayJumpMotionAsync (thresholdPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		{
			Character.DIRECTION sitDirection = (m_Decoparts.IsTurned() == false ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);

			character.Direction = sitDirection;

			animeManager.Play(CharaAnime.CycleBegin);

			{
				float  t = 0.0f , time = m_Param.thresholdPointReachTime;

				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(thresholdPosition, stayPosition, t / time));
					yield return null;
				}
			}

			animeManager.PlayLoop(CharaAnime.CycleMove);

			// キープパーツ用自転車の表示/退避
			m_Decoparts.SetCycleAnimation(true);

			// The part's bicycle is switched on just before the wait. It is switched off after the
			// wait, before the jump home.
			SetPosition(stayPosition);
			WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		}

		yield return null;

		// キープパーツ用自転車の表示/退避
		m_Decoparts.SetCycleAnimation(false);

		//	ジャンプ移動して

		SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	//	ZooArchが自転車に乗って登場
	IEnumerator _CycleBackWardRoute(ZooArch.RoutineParam pParam, ZooArch decoparts)
	{
		
		// Backward variant: the character sits at the stay point and later stands and returns to
		// the threshold, reusing the same sitDirection both ways.
		m_Param			= pParam;
		m_Decoparts		= decoparts;
		
		Vector3 basePosition		= m_Decoparts.transform.localPosition;
		Vector3 entryPosition		= basePosition + m_Param.entryPoint;		//	通常待機座標
		
		Vector3 thresholdPosition	= basePosition + m_Param.thresholdPoint;	//	ジャンプで飛び降りる座標
		Vector3 stayPosition		= basePosition + m_Param.stayPoint;			//	自転車こいでくる

		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage ();
		animeManager.PlayLoop(CharaAnime.Wait);

		yield return new WaitForSeconds (0.5f);

		//	アニメーションをロック
		m_Decoparts.RequestLockAnimation(true);

		//	Decopartsのアニメーションが終わったら
		while (m_Decoparts.IsAnimating ())
			yield return null;


		PlayJumpMotionAsync (thresholdPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// sitDirection is computed once, so both halves use the same facing even if the part turns
		// in between.
		Character.DIRECTION sitDirection = (m_Decoparts.IsTurned() == false ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);

		{
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown);

			{
				float  t = 0.0f , time = m_Param.thresholdPointReachTime;
				
				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(thresholdPosition, stayPosition, t / time));
					yield return null;
				}
			}

			animeManager.PlayLoop(CharaAnime.Sit);

			SetPosition(stayPosition);
			WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		}

		yield return null;

		{
			character.Direction = sitDirection;

			animeManager.Play(CharaAnime.Situp);

			{
				float  t = 0.0f , time = m_Param.thresholdPointReachTime;

				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(stayPosition, thresholdPosition, t / time));
					yield return null;
				}
			}
			SetPosition(thresholdPosition);
		}

		yield return null;

		//	ジャンプ移動して

		SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	//	ZooArchがアーチ歩いて何かして去る
	IEnumerator _ArchRoute(ZooArch.RoutineParam pParam, ZooArch decoparts)
	{

		// Group route. It registers this state with the part, sets the part running, then walks
		// the parameter's route points before running to the middle and end positions.
		m_Param			= pParam;
		m_Decoparts		= decoparts;

		Vector3 basePosition		= m_Decoparts.transform.localPosition;
		Vector3 middlePosition		= basePosition + m_Param.middlePoint;		//	真ん中
		Vector3 endPosition			= basePosition + m_Param.stayPoint;
		
		// Assign gives the part a reference to this state. m_SyncInitialize then marks this
		// character as taking part in the synchronised start.
		m_Decoparts.Assign (this, m_Param);

		m_SyncInitialize = true;

		LookAround (UnityEngine.Random.Range (0.5f, 2.0f), true, 0.5f);

		yield return null;

		m_Decoparts.SetRunMode (m_Param);

		yield return null;

		m_Decoparts.Playing = true;

		WaitForSecondWithRequestingAbort(2);

		yield return null;

		//	たぷによるタップ受付停止とかは2秒に含まれてないけど多分大丈夫なんじゃないかな

		ZooArch.Route[] routes = m_Param.aroundRoute;

		float totalTime = 0.0f;

		// Only the character with index 0 reads the play time and stores it on the part. The
		// LateAction wait below reads that shared value, so every character uses the first one's
		// total.
		if (m_Param.index == 0) {
			totalTime = m_Decoparts.GetPlayTime ();
			m_Decoparts.SetTotalTime = totalTime;
		}


		if (routes.Length > 0)
		{
			for (int i = 0; i < routes.Length; i ++)
			{
				// A null entry ends the whole coroutine at once, so the middle and end moves below
				// are skipped.
				if (routes [i] == null)
				{
					yield break;
				}

				ZooArch.Route route = routes [i];

				Vector3 fromPosition = GetPosition ();
				Vector3 toPosition = route.Point;

				// speed is half the threshold reach time. The walk time is the 2D distance divided
				// by speed. For example, reach time 2 gives speed 1, so a point 3 units away takes
				// 3 seconds. The Vector2 cast ignores z.
				float speed = m_Param.thresholdPointReachTime / 2;

				//	@note 横方向にはみ出るかも
				character.Direction = _GetDirection (fromPosition, toPosition);

				m_Decoparts.ActionAnime = m_Decoparts.GetRandomAnime ();

				// The part's ActionAnime is rerolled for each segment before walking. SyncAnime
				// replays whatever value is current.
				PlayLoopAnimeAndTransformAsync (CharaAnime.Walk, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / speed);

				yield return null;

				if (route.LateAction)
				{

					SetPosition (GetPosition ());

					animeManager.PlayLoop(CharaAnime.Wait);
					WaitForSecondWithRequestingAbort(1);

					animeManager.PlayLoop(m_Decoparts.ActionAnime);
					// Each late action lasts the shared total divided by the route count. For
					// example, 12 seconds over 4 routes gives 3 seconds.
					WaitForSecondWithRequestingAbort(m_Decoparts.SetTotalTime / routes.Length);

					yield return null;
				}

				// An End route stops the loop early, but unlike a null entry, the middle and end
				// moves still run.
				if (route.End)
				{
					yield return null;
					break;
                }
            }

			yield return null;
		}


		//	3にの位置ばでいったら

		//	まず真ん中へ。着いたらアニメーション再生
		SetLookDirection(middlePosition);
		// After the route points, the character runs to the middle position and then to the stay
		// point.
		GotoRunningLiner (middlePosition);

		yield return null;

		//	あとは決められた数だけアニメーションして、最後に終了処理をして、終わり

		SetLookDirection(endPosition);
		GotoRunningLiner (endPosition);

		yield return null;
        yield return null;
    }


	/// <summary>
	/// Walks to the front of the box, crouches, then opens it with a reaction animation. It closes
	/// the box and walks back to the threshold.
	/// </summary>
	IEnumerator _BoxRoute(ZooArch.RoutineParam pParam, ZooArch decoparts)
	{

		m_Param			= pParam;
		m_Decoparts		= decoparts;

		Vector3 thresholdPosition	= m_Decoparts.transform.localPosition + m_Param.thresholdPoint;	//	ボックス前に行く座標
		Vector3 middlePosition		= m_Decoparts.transform.localPosition + m_Param.middlePoint;		//	中覗きあがる

		//	ボックス前に行く
		SetLookDirection(thresholdPosition);
		GotoRunningLiner (thresholdPosition);
		animeManager.UpdateImage ();

		yield return null;

		//	なんかしらアクション
		SetLookDirection(middlePosition);
		animeManager.UpdateImage ();

		yield return null;

		character.SetBack ();

        {
            // The crouch is held for a fixed 1.6 seconds before the box opens.
            float _t = 0f, time = 1.6f;

            animeManager.PlayLoop(CharaAnime.HalfSitting);

            while(_t < time)
            {
                _t += Time.deltaTime;

                yield return null;
            }
            
        }
 
		// Range(0, 2) yields only 0 or 1, so the current animation read here is always replaced by
		// Surprise or Glad.
		CharaAnime anime = animeManager.CurrentAnime;

		switch (UnityEngine.Random.Range (0, 2))
		{
			case 0:
				anime = CharaAnime.Surprise;

				break;

			case 1:
				anime = CharaAnime.Glad;

				break;
		}

		//	Openオブジェクト
		m_Decoparts.InaboxOpen(true, () =>
		{
			//	Celebration
			m_Decoparts.InaboxEffect ();
		});

		animeManager.PlayLoop(anime);

        {
            // The reaction plays for its clip length scaled by the part's DelayTime. For example,
            // a 1-second clip with DelayTime 2 plays for 2 seconds.
            float _t = 0f, time = animeManager.GetAnimeLength(anime) * m_Decoparts.DelayTime;

            while(_t < time)
            {
                _t += Time.deltaTime;

                yield return null;
            }

        }

		//	あとで向く
		SetLookDirection(thresholdPosition);
		animeManager.PlayLoop(CharaAnime.FarmCare);
		WaitForSecondWithRequestingAbort(1.0f);

		m_Decoparts.InaboxClose(true);
    	//	帰る

		yield return null;

		SetLookDirection(thresholdPosition);
		//	歩いて帰る
		GotoWalkLinerNoNormalize (thresholdPosition, null, 1.0f);

    	yield return null;
	}


	/// <summary>
	/// Runs for pInterval seconds. Whenever _actionTime is zero it loops one of GladMute,
	/// DrumNoTool or Dance, which Range(0, 3) picks with equal odds.
	/// </summary>
	IEnumerator _WaitAction(float pInterval)
	{
		float _playTime = pInterval;
		float _nowTime = 0.0f;
		float _actionTime = 0.0f;
		float _actionInterval = 0.0f;

		while (_nowTime < _playTime)
		{
			// _actionTime is zero on the first frame and after each reset, so a new animation is
			// chosen only then.
			if (_actionTime == 0.0f)
				switch (UnityEngine.Random.Range(0, 3))
				{
					case 0:

						_actionInterval = animeManager.GetAnimeLength (CharaAnime.GladMute) * 4;

						animeManager.PlayLoop(CharaAnime.GladMute);

						break;

					case 1:

						_actionInterval = animeManager.GetAnimeLength (CharaAnime.DrumNoTool) * 4;

						animeManager.PlayLoop(CharaAnime.DrumNoTool);

						break;


					case 2:

						_actionInterval = animeManager.GetAnimeLength (CharaAnime.Dance) * 4;

						animeManager.PlayLoop(CharaAnime.Dance);

						break;
				}


			_nowTime += Time.deltaTime;
			_actionTime += Time.deltaTime;
		
			// Each pick lasts four clip lengths. For example, a 0.5-second clip holds for about 2
			// seconds, and the next frame picks again.
			if (_actionInterval < _actionTime)
				_actionTime = 0.0f;

			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// Loops the part's current ActionAnime, which _ArchRoute rerolls for each route segment.
	/// </summary>
	void _SyncAnime()
	{
		animeManager.PlayLoop (m_Decoparts.ActionAnime);
	}
			
	/// <summary>
	/// Public entry to _SyncAnime. It needs m_Decoparts to be set, which happens in
	/// DecopartsRoutine.
	/// </summary>
	public void SyncAnime()
	{
		_SyncAnime ();
	}

	/// <summary>
	/// Switches to the Wait loop and re-sets the position to its current value.
	/// </summary>
	public void OnWait ()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		SetPosition (GetPosition ());

	}

    /// <summary>
    /// デコパーツの単独再生アニメーション
    /// </summary>
    /// <returns></returns>
    IEnumerator _RandomAnimation()
    {
        // A single PlayAnimeAsync call: Angry when m_Angry is set, otherwise Glad, FarmCare or
        // Surprise with equal odds.
        if (m_Angry)
        {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
        }
        else
        switch (UnityEngine.Random.Range (0, 3))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;

			break;

		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;

			break;

		case 2:
			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;

			break;
		}


		yield return null;
	}

	/// <summary>
	/// Builds a combined facing from two tests, merged with a bitwise OR. From (0, 1) to (2, 0.8):
	/// 0 &lt; 2 gives LEFT, and 1 &lt; 1.1 gives FRONT.
	/// </summary>
	Character.DIRECTION _GetDirection (Vector3 from, Vector3 to)
	{
		Character.DIRECTION horizontalDirection = (from.x < to.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
		// The 0.3 margin keeps FRONT unless the target sits more than 0.3 below the start. A
		// target 0.2 lower still counts as FRONT.
		Character.DIRECTION verticalDirection	= (from.y < to.y + 0.3f ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK);

		return horizontalDirection | verticalDirection;
	}

	/// <summary>
	/// Asks the part for the partner state linked to m_Param. A null result means no partner yet.
	/// </summary>
	CharacterState_Decoparts_ZooArch	_GetPartner()
	{
		return m_Decoparts.GetPartner (m_Param);
	}

	/// <summary>
	/// Waits for a partner. It stays in this loop until sync ends, a partner is found, an abort is
	/// requested, the part's MaxWaitTimeSecond runs out, or the partner's state becomes RUN.
	/// </summary>
	IEnumerator _Wait ()
	{
		animeManager.PlayLoop (CharaAnime.Wait);

		float actionTimer = 0.0f;
		float limit = m_Decoparts.MaxWaitTimeSecond;

		// All five conditions are checked every frame. The loop exits as soon as any one of them
		// fails.
		while (m_SyncInitialize && _GetPartner () == null && ! RequestingAbort () && limit > 0.0f && m_Decoparts.GetPartnerState (m_Param) != ZooArch.CharaState.RUN)
		{
			float dt = Time.deltaTime;

			// actionTimer starts at zero, so the first frame already makes it negative and
			// triggers an action.
			actionTimer -= dt;

			limit -= dt;

			// If GetGotoDecopartsChara returns zero, a free cat is sent toward the part.
			// Otherwise, limit drops by half the overshoot: a timer of -0.02 removes 0.01 seconds.
			if (actionTimer < 0)
			{

				//	こっちが合流先じゃなければ、自分の方に来てもらう（それで回収して独りで終わる。）
				if (decoparts.GetGotoDecopartsChara () == 0)
				{

					character.GotoFreeCatToDecoparts (objManager, false, 1);

				} else
				//	ここに来たら、今デコパーツが見つからないときは猶予時間が減る（よう努力するが減らないケースがある。）
				{
					//	強制的に猶予時間を長くしてしまうと、ずっと今の子待機してしまうから、急ぐのでしばらく様子見
					limit += actionTimer * 0.5f;
				}

				// Saves the old facing so the image is redrawn only when the random left/right and
				// front/back choice actually changed it.
				Character.DIRECTION beforeDirection = character.Direction;


				//	左右の向き
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);

				//	おもてうら
				character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);

				// The next random turn comes after the parameter's waitActionInterval seconds.
				actionTimer = m_Param.waitActionInterval;

				//	変わったら。。
				if (character.Direction != beforeDirection) animeManager.UpdateImage();
			}

			yield return null;
		}

		// Clears the sync flag in every exit path. Heartbroken then plays only if no partner was
		// found.
		m_SyncInitialize = false;

		//	居なかった。なんで？
		if (_GetPartner () == null)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken,3);

			yield return null;
		}
	}
	
}
