/*
 * Drives a character through visits to decoration buildings as coroutine states. The character
 * waits, has the building lock its own animation and open its door, and moves along entry,
 * threshold and stay points offset from the building's local position. It then sits while the
 * building plays a tap animation and a random number of idle animations, walks back out, and may
 * play a random reaction. A chimney-house parameter in stay mode takes a jump, sit and jump-back
 * route instead, with the shadow hidden. DecopartsRoutine stores the parameter and shadow in
 * fields that OnFinished and OnDecopartsMoving later read to choose the building's Finish or
 * ResetDoor call.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// State for DecoHouse3 and Halloween15ClockTower visits. Movement between points is a per-frame
/// linear interpolation written out in the routine.
/// </summary>
public class CharacterState_Decoparts_DecoHouse3 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Parameter kept from DecopartsRoutine. Its runtime type decides which Finish call OnFinished
	/// makes and whether OnDecopartsMoving snaps to the chimney entry point. It is null until the
	/// routine has run.
	/// </summary>
	private object m_Param;
	/// <summary>
	/// Shadow sprite on the character's child named "Shadow". Chimney stay mode makes it
	/// transparent and OnFinished makes it opaque again.
	/// </summary>
	private exSprite m_Shadow;
	/// <summary>
	/// Position captured when a walk-in route starts; OnDecopartsMoving moves the character back
	/// here. The chimney stay route never sets it, so it stays Vector3.zero in that case.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_DecoHouse3(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DecoHouse3)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// Skipped when no building is attached, so Finish is only called on a live building.
		if (decoparts != null)
		{
			// Tests the stored parameter rather than the building for the chimney case, because
			// that Finish call needs the seat index carried by the parameter.
			if(m_Param is DecoHouseWithChimney.RoutineParam)
			{
				DecoHouseWithChimney.RoutineParam param = m_Param as DecoHouseWithChimney.RoutineParam;
				if (param != null)
				{
					((DecoHouseWithChimney)decoparts).Finish(param.sitIndex);
				}
			}
			else if(decoparts is Halloween15ClockTower)
			{
				((Halloween15ClockTower)decoparts).Finish();
			}
			else
			{
				((DecoHouse3)decoparts).Finish();
			}
		}
		
		// Undoes the zero alpha set in stay mode. It runs whatever the route was, so a shadow that
		// was never hidden is also set to full opacity.
		if (m_Shadow != null)
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The character is put back at the recorded start before the building is touched, so a
		// move of the building does not leave it partway along a route.
		SetPosition(defaultPosition);

		if (decoparts != null)
		{
			// Scale and rotation are reset to identity before the base move runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		if (decoparts != null)
		{
			if(decoparts is DecoHouseWithChimney)
			{
				((DecoHouseWithChimney)decoparts).ResetDoor();
				// For a chimney stay, the character is placed at the chimney entry point instead,
				// computed from the building's current local position, so it follows the building.
				if (m_Param != null)
				{
					if (m_Param is DecoHouseWithChimney.RoutineParam)
					{
						Vector3 basePosition = decoparts.transform.localPosition;
						SetPosition(basePosition + ((DecoHouseWithChimney.RoutineParam)m_Param).entryPoint);
					}
				}
			}
			else if (decoparts is Halloween15ClockTower)
			{
				((Halloween15ClockTower)decoparts).DecoPartsMove();
			}
			else
			{
				((DecoHouse3)decoparts).ResetDoor();
			}
		}

		// The base class move runs only after these resets, and control yields one frame
		// afterwards.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

		// Only a chimney parameter with isStayMode set takes the jump route. Every other parameter
		// reaches the walk-in branch or the clock-tower branch.
		if (param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode)
		{
			m_Shadow.color = new Color(1f, 1f, 1f, 0f);
			RunAsyncAndBlockedResume(_WithChimneyStayAnimation((DecoHouseWithChimney.RoutineParam)param_));
			yield return null;
		}
		else if (param_ is Halloween15ClockTower.RoutineParam)
		{
			RunAsyncAndBlockedResume(_HalloweenCloclTowerRoute((Halloween15ClockTower.RoutineParam)param_));
		}
		else
		{
			DecoHouse3.RoutineParam param = param_ as DecoHouse3.RoutineParam;
			DecoHouse3 decoHouse = decoparts as DecoHouse3;

			// Captured before any movement, so OnDecopartsMoving can return the character to where
			// it stood before entering.
			defaultPosition = GetPosition();

			// All three points are offsets from the building's local position. Example: building
			// at (4,0,0) with entryPoint (1,0,0) gives entryPosition (5,0,0).
			Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
			Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
			Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;

			bool isAutoDirection = param.isAutoDirection;

			UpdateCharacterDivision(true);

			// Auto direction overrides the facing chosen by UpdateCharacterDivision. Example:
			// entry x 3 and threshold x 1 give direction -2, so the character faces left. A
			// difference of exactly 0 faces right.
			if (isAutoDirection)
			{
				float direction = thresholdPosition.x - entryPosition.x;
				if (direction < 0)
					character.SetLeft();
				else
					character.SetRight();
			}

			PlayLoop(CharaAnime.Wait);
			yield return new WaitForSeconds(0.5f);

			// The building's own animation is locked and finished before the door opens, so the
			// door animation does not overlap it.
			decoHouse.RequestLockAnimation(true);
			while (decoHouse.IsAnimating())
				yield return null;
			decoHouse.OpenDoor();

			animeManager.Play(CharaAnime.Run);

			// Time is added before interpolating, and Vector3.Lerp clamps t to 1. Example: limit
			// 1.0 with frames of 0.3 s samples 0.3, 0.6, 0.9 and 1.0, ending exactly on the
			// threshold. A limit of 0 or less skips the loop and leaves the character where it is.
			for (float now = 0f, limit = param.thresholdPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
				SetPosition(position);
				yield return null;

			}
			yield return null;


			animeManager.Play(CharaAnime.Run);
			for (float now = 0f, limit = param.stayPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
				SetPosition(position);
				yield return null;
			}
			yield return null;

			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);

			// playing is true only while the character is seated inside, from the door closing
			// behind it until just before it stands up.
			playing = true;

			animeManager.Play(CharaAnime.Sit);
			// セットした時点では掛かっていないので作業用に確保
			Vector3 sitDownPosition = character.transform.localPosition;
			// 座りながらのアニメであるなら、座っている時の基礎座標にしたほうが良い。Vector3.back * 0.1fで暫定調整
			sitDownPosition += Vector3.forward * 0.1f;
			// The sit-down nudge of +0.1 on z is cancelled by the -0.1 applied at stand-up, so the
			// depth is the same when the character walks out.
			SetPosition (sitDownPosition);

			// 置換式で描画ソートを設定する			
			UpdateCharacterDivision(false);

			// 特殊起動アニメーション
			RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));
			yield return null;

			// Unity's integer Random.Range excludes the upper bound. Example: minStayCount 2 and
			// maxStayCount 5 give 2, 3 or 4 idle cycles. An abort request stops the loop between
			// cycles.
			for (int stayCount = Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
			{
				RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));
				yield return null;
			}

			decoHouse.RequestLockAnimation(true);
			// Exit waits both for the building's animation to end and for the building to report
			// that the room may be left.
			while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
				yield return null;

			// セットした時点では掛かっていないので作業用に確保
			Vector3 sitUpPosition = character.transform.localPosition;
			// 座りながらのアニメであるなら、座っている時の基礎座標にしたほうが良い。Vector3.back * 0.1fで暫定調整
			sitUpPosition += Vector3.back * 0.1f;
			SetPosition(sitUpPosition);

			if (isAutoDirection)
			{
				// Facing on the way out is computed from the stay point toward the threshold, the
				// reverse leg of the entry.
				float direction = thresholdPosition.x - stayPosition.x;
				if (direction < 0)
					character.SetLeft();
				else
					character.SetRight();
			}

			playing = false;

			decoHouse.OpenDoor();

			animeManager.Play(CharaAnime.Run);

			for (float now = 0f, limit = param.stayPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);
				SetPosition(position);
				yield return null;
			}
			yield return null;

			// The position is normalized once between the inner and outer legs of the walk out,
			// and nowhere on the way in.
			SetNormalizePosition();

			animeManager.Play(CharaAnime.Run);
			for (float now = 0f, limit = param.thresholdPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
				SetPosition(position);
				yield return null;
			}
			yield return null;

			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);

			// The integer range 0 to 3 has four outcomes. A result of 3 matches no case, so about
			// one exit in four plays no reaction.
			switch(UnityEngine.Random.Range(0,4))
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
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
			}
		}
	}

	/// <summary>
	/// Starts the building's tap animation and waits about animTime seconds of frames, then
	/// requests the abortable one-second wait before its final frame.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		DecoHouse3 decoHouse = decoparts as DecoHouse3;

		decoHouse.PlayTapAnimation();
		// Time is counted after each yielded frame, so the wait lasts at least animTime. A zero or
		// negative animTime waits no frames.
		for (float now = 0f, limit = animTime; now < limit; now += Time.deltaTime)
		{
			yield return null;
		}

		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;
	}

	/// <summary>
	/// One idle cycle: the building animation plays for animTime, then a random pause between 0.1
	/// and 0.5 seconds follows.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		DecoHouse3 decoHouse = decoparts as DecoHouse3;

		decoHouse.PlayAnimation();
		for (float now = 0f, limit = animTime; now < limit; now += Time.deltaTime)
		{
			yield return null;
		}

		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	// 独自座標変更
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// Entering puts the character behind the building and leaving puts it in front. The facing
		// is mirrored when objManager.HasTurned is set, so the pair stays consistent with the
		// layout.
		if (IsEnteringRoom)
		{
			character.SetBack();

			if (objManager.HasTurned)
				character.SetLeft();
			else
				character.SetRight();

		}
		else
		{
			character.SetFront();

			if (objManager.HasTurned)
				character.SetRight();
			else
				character.SetLeft();
		}
	}

	/// <summary>
	/// Chimney stay route: an arced jump to the landing point, two half-sitting steps, a move to
	/// the rotate point, a sit-down to the seat, a random sit time, then a stand-up and a jump back
	/// to the entry point.
	/// </summary>
	private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
	{
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
		Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
		Vector3 sitPosition = basePosition + m_Param.sitPoint;

		{
			// Quadratic curve whose control point is the midpoint raised by twice
			// Character.JumpVector. Example: entry (0,0,0) and landing (2,0,0) give a control
			// point of (1,0,0) plus 2 × JumpVector.
			Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2, sitLandPosition);

			// The JAM_NO_MATTER flag is combined with LEFT when the landing point has a greater x
			// than the entry, and with RIGHT otherwise.
			character.Direction = Character.DIRECTION.JAM_NO_MATTER | (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
			// ジャンプ入り
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;


			// コールバック内で再度Directionをセットしていたのでこっち側にも追加
			character.Direction = Character.DIRECTION.JAM_NO_MATTER | (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
			// ジャンプ
			animeManager.Play(CharaAnime.Jump2);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);

			// The loop stops before t reaches limit, so its last sample is short of the end. The
			// following line places the character exactly on the landing point.
			for (float t = 0f; t < limit; t += Time.deltaTime)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1f));
		}

		// ハーフ
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);

		yield return null;
		character.SetFront();

		// ハーフ2
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);

		yield return null;

		// ハーフ3
		character.Direction = (sitLandPosition.x < sitPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
		SetPosition(sitRotatePosition);
		WaitForSecond(0.4f);

		yield return null;

		// 座る
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;

		// 座りっぱなし
		animeManager.PlayLoop(CharaAnime.Sit);
		// Sit time is a random float between minSitTime and maxSitTime, and the wait can be cut
		// short by an abort request.
		WaitForSecondWithRequestingAbort(Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
		yield return null;

		// 立ち上がり
		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;

		{
			// The return arc mirrors the outbound one. The direction test is reversed so the
			// character faces back toward the entry.
			Bezier2 bezier = new Bezier2(sitLandPosition, (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2, entryPosition);
			// ジャンプ入り
			character.Direction = (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			// コールバック内で再度Directionをセットしていたのでこっち側にも追加
			character.Direction = (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);
			character.SetFront();

			animeManager.Play(CharaAnime.Jump2);

			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			for (float t = 0f; t < limit; t += Time.deltaTime)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				yield return null;
			}
		}

		// The return loop also stops short of t = 1, so the entry point is set explicitly before
		// the landing animation.
		SetPosition(entryPosition);

		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}

	/// <summary>
	/// Clock-tower version of the walk-in route. The tap and idle animations are written inline
	/// against the Halloween15ClockTower object, and there is no auto-direction step.
	/// </summary>
	private IEnumerator _HalloweenCloclTowerRoute(Halloween15ClockTower.RoutineParam param_)
	{
		Halloween15ClockTower.RoutineParam param = param_;
		Halloween15ClockTower decoHouse = decoparts as Halloween15ClockTower;

		defaultPosition = GetPosition();

		Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;
		

		UpdateCharacterDivision(true);

		PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);

		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating())
			yield return null;
		decoHouse.OpenDoor();

		animeManager.Play(CharaAnime.Run);

		for (float now = 0f, limit = param.thresholdPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
			SetPosition(position);
			yield return null;

		}
		yield return null;


		animeManager.Play(CharaAnime.Run);
		for (float now = 0f, limit = param.stayPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
			SetPosition(position);
			yield return null;
		}
		yield return null;

		// The door is closed with false on entry and with true at the end of the exit, the only
		// difference from DecoHouse3 in the door calls.
		decoHouse.CloseDoor(false);
		decoHouse.RequestLockAnimation(false);

		playing = true;

		animeManager.Play(CharaAnime.Sit);
		// セットした時点では掛かっていないので作業用に確保
		Vector3 sitDownPosition = character.transform.localPosition;
		// 座りながらのアニメであるなら、座っている時の基礎座標にしたほうが良い。Vector3.back * 0.1fで暫定調整
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);

		// 置換式で描画ソートを設定する			
		UpdateCharacterDivision(false);

		// 特殊起動アニメーション
		decoHouse.PlayTapAnimation();
		// Same frame-counted wait as _FirstStayAnimation, applied to the clock tower.
		for (float now = 0f, limit = param.stayAnimTime; now < limit; now += Time.deltaTime)
		{
			yield return null;
		}

		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;

		// Same random cycle count as the house route. Example: min 1 and max 3 give 1 or 2 cycles.
		for (int stayCount = Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
		{
			decoHouse.PlayAnimation();
			for (float now = 0f, limit = param.stayAnimTime; now < limit; now += Time.deltaTime)
			{
				yield return null;
			}

			yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
			yield return null;
		}

		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
			yield return null;

		// セットした時点では掛かっていないので作業用に確保
		Vector3 sitUpPosition = character.transform.localPosition;
		// 座りながらのアニメであるなら、座っている時の基礎座標にしたほうが良い。Vector3.back * 0.1fで暫定調整
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);

		playing = false;

		decoHouse.OpenDoor();

		animeManager.Play(CharaAnime.Run);

		for (float now = 0f, limit = param.stayPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);
			SetPosition(position);
			yield return null;
		}
		yield return null;

		SetNormalizePosition();

		animeManager.Play(CharaAnime.Run);
		for (float now = 0f, limit = param.thresholdPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
			SetPosition(position);
			yield return null;
		}
		yield return null;

		decoHouse.CloseDoor(true);
		decoHouse.RequestLockAnimation(false);

		// The integer range 0 to 3 again leaves the result 3 with no reaction.
		switch (UnityEngine.Random.Range(0, 4))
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
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
		}
		yield return null;
	}
}

/// <summary>
/// State for DecoHouse visits. It has the same route shape, but each leg is handed to
/// GotoRunningLinerNoNormalize instead of an interpolation loop, and there is no auto-direction or
/// clock-tower branch.
/// </summary>
public class CharacterState_Decoparts_DecoHouseRunning : CharacterState_DecopartsBase
{
	/// <summary>
	/// Parameter stored by DecopartsRoutine and read by OnFinished and OnDecopartsMoving to choose
	/// between the chimney and DecoHouse calls.
	/// </summary>
	private object m_Param;
	private exSprite m_Shadow;
	
	/// <summary>
	/// Captured at the start of the walk-in branch. It stays zero for the chimney stay route.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_DecoHouseRunning(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DecoHouseRunning)
	{
	}
	
	public override void OnFinished()
	{
		base.OnFinished();
		
		if (decoparts != null)
		{
			// Any parameter other than a chimney one is treated as a DecoHouse visit when
			// finishing.
			if(m_Param is DecoHouseWithChimney.RoutineParam)
			{
				DecoHouseWithChimney.RoutineParam param = m_Param as DecoHouseWithChimney.RoutineParam;
				if (param != null)
				{
					((DecoHouseWithChimney)decoparts).Finish(param.sitIndex);
				}
			}
			else
			{
				((DecoHouse)decoparts).Finish();
			}
		}
		
		if (m_Shadow != null)
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		// Same reset order as the DecoHouse3 state: position, then transform, then door, then the
		// base move.
		SetPosition(defaultPosition);
		
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		
		if (decoparts != null)
		{
			if(decoparts is DecoHouseWithChimney)
			{
				((DecoHouseWithChimney)decoparts).ResetDoor();
				if (m_Param != null)
				{
					if (m_Param is DecoHouseWithChimney.RoutineParam)
					{
						Vector3 basePosition = decoparts.transform.localPosition;
						SetPosition(basePosition + ((DecoHouseWithChimney.RoutineParam)m_Param).entryPoint);
					}
				}
			}
			else
			{
				((DecoHouse)decoparts).ResetDoor();
			}
		}
		
		// The base move runs only after the resets above.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();
		
		// Chimney stay mode hides the shadow and runs this class's own copy of the jump route.
		if (param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode)
		{
			m_Shadow.color = new Color(1f, 1f, 1f, 0f);
			RunAsyncAndBlockedResume(_WithChimneyStayAnimation((DecoHouseWithChimney.RoutineParam)param_));
			yield return null;
		}
		else
		{
			DecoHouse.RoutineParam param = param_ as DecoHouse.RoutineParam;
			DecoHouse decoHouse = decoparts as DecoHouse;
			
			// Recorded before any movement so OnDecopartsMoving can restore it.
			defaultPosition = GetPosition();
			
			Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
			Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
			Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;
			
			UpdateCharacterDivision(true);
			
			animeManager.Play(CharaAnime.Wait);
			yield return new WaitForSeconds(0.5f);

			decoHouse.RequestLockAnimation(true);
			while (decoHouse.IsAnimating())
				yield return null;
            decoHouse.OpenDoor();

			// Each leg uses the same arguments, going entry to threshold to stay on the way in and
			// stay to threshold to entry on the way out. Unlike the DecoHouse3 route, there is no
			// SetNormalizePosition between the exit legs.
			GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f, false);
			yield return null;

			GotoRunningLinerNoNormalize(stayPosition, false, 1.0f, false);
			yield return null;
			
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);
			
			playing = true;
			
			animeManager.Play(CharaAnime.Sit);
			// セットした時点では掛かっていないので作業用に確保
			Vector3 sitDownPosition = character.transform.localPosition;
			// Offsets z by +0.1 while seated. The -0.1 applied before standing restores the
			// original depth.
			sitDownPosition += Vector3.forward * 0.1f;
			SetPosition(sitDownPosition);
			
			// 置換式で描画ソートを設定する			
			UpdateCharacterDivision(false);
			// 特殊起動アニメーション
			RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));
			yield return null;

			// Random.Range on ints excludes maxStayCount. Example: min 2 and max 4 give 2 or 3
			// cycles, and an abort request ends the loop early.
			for (int stayCount = Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
			{
				RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));
				yield return null;
			}
			
			decoHouse.RequestLockAnimation(true);
			// Leaving waits until the building's animation has stopped and it allows exit.
			while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
				yield return null;

			// セットした時点では掛かっていないので作業用に確保
			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition += Vector3.back * 0.1f;
			SetPosition(sitUpPosition);
						
			playing = false;

			decoHouse.OpenDoor();
			
			GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f, false);
			yield return null;

			GotoRunningLinerNoNormalize(entryPosition, false, 1.0f, false);
			yield return null;
			
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);
						
			// Outcomes 0 to 2 play reactions. An outcome of 3 plays nothing.
			switch(UnityEngine.Random.Range(0,4))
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
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
			}
		}
	}
	
	/// <summary>
	/// Starts the DecoHouse tap animation, waits animTime of frames, then yields a one-second
	/// WaitForSeconds.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		DecoHouse decoHouse = decoparts as DecoHouse;

		decoHouse.PlayTapAnimation();
		for (float now = 0f, limit = animTime; now < limit; now += Time.deltaTime)
		{
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);
	}
	
	/// <summary>
	/// Idle cycle: the DecoHouse animation runs for animTime, followed by a random pause of 0.1 to
	/// 0.5 seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		DecoHouse decoHouse = decoparts as DecoHouse;

		decoHouse.PlayAnimation();
		for (float now = 0f, limit = animTime; now < limit; now += Time.deltaTime)
		{
			yield return null;
		}

		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	// 独自座標変更
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// Entering places the character behind and leaving places it in front, with left and right
		// swapped when objManager.HasTurned is set.
		if (IsEnteringRoom)
		{
			character.SetBack();

			if (objManager.HasTurned)
				character.SetLeft();
			else
				character.SetRight();

		}
		else
		{
			character.SetFront();

			if (objManager.HasTurned)
				character.SetRight();
			else
				character.SetLeft();
		}
	}
	
	/// <summary>
	/// Same chimney jump, sit and return sequence as in the DecoHouse3 state, computed from the
	/// building's current local position.
	/// </summary>
	private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
	{
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
		Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
		Vector3 sitPosition = basePosition + m_Param.sitPoint;
		
		{
			Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2, sitLandPosition);
			
			character.Direction = Character.DIRECTION.JAM_NO_MATTER | (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
			// ジャンプ入り
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			// コールバック内で再度Directionをセットしていたのでこっち側にも追加
			character.Direction = Character.DIRECTION.JAM_NO_MATTER | (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
			// ジャンプ
			animeManager.Play(CharaAnime.Jump2);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			
			for (float t = 0f; t < limit; t += Time.deltaTime)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				yield return null;
			}
			// The sampled arc stops just short of t = 1, so the exact landing point is set here.
			SetPosition(bezier.GetPointAtTime(1f));
		}
		
		// ハーフ
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);
		
		yield return null;
		character.SetFront();

		// ハーフ2
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);
		
		yield return null;

		// ハーフ3
		character.Direction = (sitLandPosition.x < sitPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
		SetPosition(sitRotatePosition);
		WaitForSecond(0.4f);
		
		yield return null;

		// 座る
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;
		
		// 座りっぱなし
		animeManager.PlayLoop(CharaAnime.Sit);
		// Random sit time between minSitTime and maxSitTime, cut short by an abort request.
		WaitForSecondWithRequestingAbort(Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
		yield return null;
		
		// 立ち上がり
		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		
		{
			Bezier2 bezier = new Bezier2(sitLandPosition, (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2, entryPosition);
			// ジャンプ入り
			character.Direction = (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			// コールバック内で再度Directionをセットしていたのでこっち側にも追加
			character.Direction = (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);
			character.SetFront();
			
			animeManager.Play(CharaAnime.Jump2);
			
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			for (float t = 0f; t < limit; t += Time.deltaTime)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				yield return null;
			}
		}
		
		// Places the character exactly on the entry point, since the return arc ends short of it.
		SetPosition(entryPosition);
		
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
