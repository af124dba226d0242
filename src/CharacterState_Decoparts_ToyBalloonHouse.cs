/*
 * Drives a character through one visit to a ToyBalloonHouse, picked by the parameter's action
 * type. Window and stay visits walk to the door and hop through the threshold points. They then
 * sit with the house's light and smoke on, and retrace the same points outward. A ride visit hops
 * across landing points, sleeps, and jumps back to the entry point. DecopartsRoutine stores the
 * house, parameter and entry point in fields that OnDecopartsMoving and OnFinished read later.
 * Every RequestLockAnimation(true) is followed by a wait on IsAnimating before the door opens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラがおもちゃ風船小屋に入る
/// </summary>
public class CharacterState_Decoparts_ToyBalloonHouse : CharacterState_DecopartsBase
{
	private ToyBalloonHouse m_Decoparts;
	private ToyBalloonHouse.RoutineParam m_Param;
	/// <summary>
	/// Stays Vector3.zero until DecopartsRoutine copies the parameter's entry point; the walk home
	/// and OnDecopartsMoving both return the character here.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;

	public CharacterState_Decoparts_ToyBalloonHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ToyBalloonHouse)
	{
	}

	/// <summary>
	/// The house and parameter fields are only set once DecopartsRoutine has run, so Finish with
	/// useMask is skipped if the state ends earlier. The shadow is restored either way, which
	/// undoes the HideShadow of a ride visit.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();

		if( m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	/// <summary>
	/// When the decoration is moved mid-visit, the shadow is restored and the character is put back
	/// at the entry point. The house's scale and rotation are reset to identity and its door and
	/// window reset before the base moving routine runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		SetPosition(m_EntryPos);

		if( m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

			m_Decoparts.ResetDoor();
			m_Decoparts.CloseWindow();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (ToyBalloonHouse)decoparts;
		m_Param = (ToyBalloonHouse.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;

		switch (m_Param.actionType)
		{
			//窓
			case ToyBalloonHouse.ActionType.WINDOW:
				RunAsyncAndBlockedResume(_WindowMode());
				yield return null;
				break;
			//気球小屋
			case ToyBalloonHouse.ActionType.ENTERING:

				RunAsyncAndBlockedResume(_StayMode());
				yield return null;
				break;

			case ToyBalloonHouse.ActionType.RIDE:
				RunAsyncAndBlockedResume(_RideMode());
				yield return null;
				break;
		}
	}

	/// <summary>
	/// Calls SetBack when entering and SetFront when leaving, then picks a side from
	/// objManager.HasTurned. Unturned, entering calls SetRight and leaving calls SetLeft, and
	/// HasTurned swaps both, so the two poses mirror each other.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();

			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{
			character.SetFront();

			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}

	/// <summary>
	/// In the window visit the seated phase repeats the house's deco animation until the frame time
	/// summed by now passes a random value between minViewSec and maxViewSec.
	/// </summary>
	private IEnumerator _WindowMode()
	{
		var param = m_Param.enteringAndWindowParams;

		List<Vector3> toDoorPositions = param.toDoorPoints;
		List<Vector3> thresholdPosition = param.thresholdPoints;
		Vector3 stayPosition = param.stayPoint;

		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
		yield return null;

		UpdateCharacterDivision(true);

		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);

		// ドアを操作できなくする
		m_Decoparts.RequestLockAnimation(true);
		while ( m_Decoparts.IsAnimating() )
		{
			yield return null;
		}

		// ドアを開く
		m_Decoparts.OpenDoor();

		// 敷居に入る
		foreach (var pos in thresholdPosition.ToArray())
		{
			PlayJumpMotionAsync(pos, DEFAULT_JUMP_SPEED, 1.0f);
			yield return null;
		}
		yield return null;

		// 定位置につく
		GotoRunningLinerNoNormalize(stayPosition);
		yield return null;

		// ドアを閉める
		m_Decoparts.CloseDoor();
		// ドアを操作できるようにする
		m_Decoparts.RequestLockAnimation(false);

		// てれれててんててん
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		animeManager.Play(CharaAnime.Sit);

		// Seat offset of 0.1 along Vector3.forward: a local position of (1, 0, 2.0) becomes (1, 0,
		// 2.1).
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;

		SetPosition(sitDownPosition);

		UpdateCharacterDivision(false);

		float now = 0.0f;
		while (now < Random.Range(param.minViewSec, param.maxViewSec))
		{
			animeManager.PlayLoop(CharaAnime.GladMute2);
			m_Decoparts.PlayDecoAnimation();
			while (m_Decoparts.IsAnimating())
			{
				now += Time.deltaTime;
				yield return null;
			}
			// The time spent inside the animation wait is added to now, along with the frame
			// after each deco animation.
			now += Time.deltaTime;
			yield return null;
		}

		// ドアを操作できなくする
		m_Decoparts.RequestLockAnimation(true);
		// Leaving waits for both the house animation to end and CanExitRoom to allow it, with the
		// door held locked until the character is back outside.
		while ( m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom() )
		{
			yield return null;
		}

		// 座ってたやつをやめる
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		// ドアを開く
		m_Decoparts.OpenDoor();

		// 敷居から出る
		thresholdPosition.Reverse();
		foreach (var pos in thresholdPosition.ToArray())
		{
			PlayJumpMotionAsync(pos, DEFAULT_JUMP_SPEED, 1.0f);
			yield return null;
		}

		// ドアから出る
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
		yield return null;

		// 通常徘徊に戻り
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;

		SetNormalizePosition();

		// ドアを閉める
		m_Decoparts.CloseDoor();
		// ドアを操作できるようにする
		m_Decoparts.RequestLockAnimation(false);

		// Integer Random.Range excludes its upper bound, so 0 to 3 come out. Case 0 plays Glad, 1
		// FarmCare, 2 Tumble then Surprise, and 3 plays nothing.
		switch (Random.Range(0, 4))
		{
			case 0: PlayAnimeAsync(CharaAnime.Glad); yield return null; break;
			case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return null; break;
			case 2:
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
		}

		yield return null;
	}

	/// <summary>
	/// The stay visit uses the same path and door handling as the window visit. Its seated phase is
	/// one random wait between minStaySec and maxStaySec passed to
	/// WaitForSecondWithRequestingAbort.
	/// </summary>
	private IEnumerator _StayMode()
	{
		// 気球小屋に入る
		var param = m_Param.enteringParams;

		List<Vector3> toDoorPositions = param.toDoorPoints;
		List<Vector3> thresholdPositions = param.thresholdPoints;
		Vector3 stayPosition = param.stayPoint;

		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
		yield return null;

		UpdateCharacterDivision(true);

		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);

		// ドアを操作できなくする
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}

		// ドアを開く
		m_Decoparts.OpenDoor();

		// 敷居に入る
		foreach (var pos in thresholdPositions.ToArray())
		{
			PlayJumpMotionAsync(pos, DEFAULT_JUMP_SPEED, 1.0f);
			yield return null;
		}

		GotoRunningLinerNoNormalize(stayPosition);
		yield return null;

		// ドアを閉める
		m_Decoparts.CloseDoor();
		// ドアを操作できるようにする
		m_Decoparts.RequestLockAnimation(false);

		// てれれててんててん
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		animeManager.Play(CharaAnime.Sit);

		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;

		SetPosition(sitDownPosition);

		UpdateCharacterDivision(false);

		WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));
		yield return null;

		// ドアを操作できなくする
		m_Decoparts.RequestLockAnimation(true);
		while ( m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom() )
		{
			yield return null;
		}

		// 座ってたやつをやめる
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		// ドアを開く
		m_Decoparts.OpenDoor();

		// 敷居から出る
		thresholdPositions.Reverse();
		foreach (var pos in thresholdPositions.ToArray())
		{
			PlayJumpMotionAsync(pos, DEFAULT_JUMP_SPEED, 1.0f);
			yield return null;
		}

		// ドアから出る
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
		yield return null;

		// 通常徘徊に戻り
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;

		SetNormalizePosition();

		// ドアを閉める
		m_Decoparts.CloseDoor();
		// ドアを操作できるようにする
		m_Decoparts.RequestLockAnimation(false);

		switch (Random.Range(0, 4))
		{
			case 0: PlayAnimeAsync(CharaAnime.Glad); yield return null; break;
			case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return null; break;
			case 2:
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
		}

	}

	/// <summary>
	/// 乗り込んで眠る
	/// </summary>
	/// <returns></returns>
    private IEnumerator _RideMode()
    {
        // 気球小屋に入る
        var param = m_Param.ridingParams;

        // The return jump aims at the parameter's entry point. landingPoints must hold at least
        // one point, because its last element is indexed after the hops.
        Vector3 entryPosition = m_Param.entryPoint;
        Vector3[] landingPositions = param.landingPoints;
        Vector3 sleepPosition = param.sleepPoint;

        HideShadow();

        // 入ってきて...
        for (int i = 0; i < landingPositions.Length; i++)
        {
            Vector3 landingPosition = landingPositions[i];

            // ふんわりジャンプする
            Vector3 basePosition = GetPosition();
            // Each hop is a quadratic curve whose control point is the midpoint raised by twice
            // Character.JumpVector. From (0,0,0) to (2,0,0) the control point is (1,0,0) plus
            // 2×JumpVector.
            Bezier2 bezier = new Bezier2(basePosition, (basePosition + landingPosition) * 0.5f + Character.JumpVector * 2.0f, landingPosition);

            // A target higher in y faces BackRight if it is also further right in x, else Back.
            // Otherwise it faces Right or Left by x: (2,0,0) from (0,0,0) has equal y and faces
            // Right.
            character.Direction = (landingPosition.y > basePosition.y)
                ? (landingPosition.x > basePosition.x ? Character.DIRECTION.BackRight : Character.DIRECTION.Back)
                : (landingPosition.x > basePosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left);
            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;

            character.Direction = (landingPosition.y > basePosition.y)
                ? (landingPosition.x > basePosition.x ? Character.DIRECTION.BackRight : Character.DIRECTION.Back)
                : (landingPosition.x > basePosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left);
            animeManager.Play(CharaAnime.Jump2);
            // The curve is walked over the Jump2 clip length. Inside the loop rate = now/limit
            // stays below 1, so the SetPosition at 1.0 afterwards lands exactly on the point. A
            // zero clip length jumps straight there.
            float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
            float now = 0.0f;
            while (now < limit)
            {
                float rate = (now / limit);

                SetPosition(bezier.GetPointAtTime(rate));

                now += Time.deltaTime;
                yield return null;
            }
            SetPosition(bezier.GetPointAtTime(1.0f));

            animeManager.PlayLoop(CharaAnime.HalfSitting);

            yield return null;
            yield return new WaitForSeconds(0.2f);
        }

        // 奥の小屋で寝るらしい
        SetLookDirection(sleepPosition);
        GotoWalkLinerNoNormalize(sleepPosition);
        yield return null;

        // 寝るよ
        animeManager.PlayLoop(CharaAnime.Sleeping);

        WaitForSecondWithRequestingAbort(Random.Range(param.minSleepSec, param.maxSleepSec));
        yield return null;

        // 目を覚ました
        SetLookDirection(landingPositions[landingPositions.Length - 1]);
        GotoWalkLinerNoNormalize(landingPositions[landingPositions.Length - 1]);
        yield return null;

        // ジャンプで入口に戻る
        {
            Vector3 beforePos = landingPositions[landingPositions.Length - 1];
            Vector3 basePosition = beforePos;
            Bezier2 bezier = new Bezier2(basePosition, (basePosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f, entryPosition);

            // Here >= replaces >, so a level y counts as higher and a level x as further right:
            // equal y with greater x faces BackRight.
            character.Direction = (entryPosition.y >= basePosition.y)
                ? (entryPosition.x >= basePosition.x ? Character.DIRECTION.BackRight : Character.DIRECTION.Back)
                : (entryPosition.x >= basePosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left);
            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;

            character.Direction = (entryPosition.y >= basePosition.y)
                ? (entryPosition.x >= basePosition.x ? Character.DIRECTION.BackRight : Character.DIRECTION.Back)
                : (entryPosition.x >= basePosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left);
            animeManager.Play(CharaAnime.Jump2);
            float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
            float now = 0.0f;
            while (now < limit)
            {
                float rate = (now / limit);

                SetPosition(bezier.GetPointAtTime(rate));

                now += Time.deltaTime;
                yield return null;
            }

        }
        // The loop stops short of rate 1, so the character is snapped onto the entry point before
        // Jump3.
        SetPosition(entryPosition);
        PlayAnimeAsync(CharaAnime.Jump3);
        yield return null;

        yield return null;
    }
}
