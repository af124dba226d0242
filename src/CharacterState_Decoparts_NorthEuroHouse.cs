/*
 * Runs a character's stay at a NorthEuroHouse, or at a DecoHouseWithChimney in stay mode. A
 * stay-mode chimney parameter hides the shadow and runs _WithChimneyStayAnimation: a curved jump
 * onto a seat, a timed sit and a jump back. Any other parameter is read as
 * NorthEuroHouse.RoutineParam: the character runs through the door to a stay point, sits through a
 * random number of house animations, then runs back out and may play a reaction. m_Param decides
 * how OnFinished and OnDecopartsMoving clean up, and m_Shadow lets OnFinished make the shadow
 * fully opaque again.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;

public class CharacterState_Decoparts_NorthEuroHouse : CharacterState_DecopartsBase
{
	private object m_Param;
    private exSprite m_Shadow;

	/// <summary>
	/// Character position recorded at the start of a house visit. OnDecopartsMoving puts the
	/// character back here, and a chimney house then replaces it with its entry point.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_NorthEuroHouse(Character chara, 
												   CharacterAnimeManager anime, 
												   object param, 
												   bool resume)
		: base(chara, anime, CharacterState.Decoparts_NorthEuroHouse)
	{}

	/// <summary>
	/// The base teardown runs first. A chimney parameter frees its sitIndex; any other value, null
	/// included, finishes the part as a NorthEuroHouse. The shadow alpha goes back to 1 because
	/// stay mode set it to 0.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished ();

		if (decoparts != null) {
			if (m_Param is DecoHouseWithChimney.RoutineParam) {
				var param = (DecoHouseWithChimney.RoutineParam)m_Param;
				if (param != null) {
					((DecoHouseWithChimney)decoparts).Finish(param.sitIndex);
				}
			} else {
				((NorthEuroHouse)decoparts).Finish();
			}
		}

        if (m_Shadow != null) {
            m_Shadow.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
	}

	/// <summary>
	/// This iterator body resets the position, returns scale and rotation to identity and resets
	/// the door by the part's runtime type, all before the base cleanup runs.
	/// </summary>
	override protected IEnumerator OnDecopartsMoving()
	{
        SetPosition(defaultPosition);

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

        if (decoparts != null)
        {
            if (decoparts is DecoHouseWithChimney)
            {
                ((DecoHouseWithChimney)decoparts).ResetDoor();

                if (m_Param != null && m_Param is DecoHouseWithChimney.RoutineParam)
                {
                    Vector3 basePosition = decoparts.transform.localPosition;
                    SetPosition(basePosition + ((DecoHouseWithChimney.RoutineParam)m_Param).entryPoint);
                }
            }
            else
            {
                ((NorthEuroHouse)decoparts).ResetDoor();
            }
        }

		// 遷移時点で動作中だった場合は、動作を中断する
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

    override protected IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
		m_Param = param_;
		// Needs a child named Shadow that carries an exSprite component.
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

		if(param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode){
            m_Shadow.color = new Color(1.0f, 1.0f, 1.0f, 0f);
			RunAsyncAndBlockedResume(_WithChimneyStayAnimation((DecoHouseWithChimney.RoutineParam)param_));
			yield return null;
		}
		else{
			var param = (NorthEuroHouse.RoutineParam)param_;

			var decoHouse = (NorthEuroHouse)decoparts;

			defaultPosition = GetPosition();
            
            // Entry, threshold and stay points are offsets from the house's local position at this
            // moment.
            Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
            Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
            Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;

			// ハウス内の画像に合わせて 描画順と向きを調整
			UpdateCharacterDivision(true);

			// 一時停止
			animeManager.Play(CharaAnime.Wait, null, false);
			yield return new WaitForSeconds(0.5f);

            // The door opens only after the house has stopped animating under the lock.
            decoHouse.RequestLockAnimation(true);
            while(decoHouse.IsAnimating())
            {
                yield return null;
            }

			// ハウス訪問開始
			decoHouse.OpenDoor();

				// ドア前まで移動
                GotoRunningLinerNoNormalize(thresholdPosition, false);
				yield return null;


				// ハウス内に入る
                GotoRunningLinerNoNormalize(stayPosition, false);
				yield return null;

			decoHouse.CloseDoor();
            decoHouse.RequestLockAnimation(false);

            // 退出を止めておくフラグ
            playing = true;

			// 所定のアニメ
			animeManager.Play(CharaAnime.Sit, null, false);
			// The sitting character is nudged 0.1 along Vector3.forward and switched to a front
			// view so it draws as seated inside. The same 0.1 is taken back along Vector3.back
			// before it leaves.
			Vector3 sitDownPosition = character.transform.localPosition;
			sitDownPosition += Vector3.forward * 0.1f;
			SetPosition(sitDownPosition);

			UpdateCharacterDivision(false);

			RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));
			yield return null;

			// The integer Random.Range excludes maxStayCount; for example, 1 and 4 give 1 to 3
			// stay animations. An abort request ends the loop early.
			for (int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount)
			{
				RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));
				yield return null;
			}

            decoHouse.RequestLockAnimation(true);
            while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
            {
                yield return null;
            }

            // ハウス訪問終了

			// 駄々こね終了
			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition += Vector3.back * 0.1f;
			SetPosition(sitUpPosition);
			// 退出を止めておくフラグ
			playing = false;

			decoHouse.OpenDoor();

				// ドア前まで移動
                GotoRunningLinerNoNormalize(thresholdPosition, false);
				yield return null;

				// 外に出る
                GotoRunningLinerNoNormalize(entryPosition, false);
				yield return null;


			decoHouse.CloseDoor();
            decoHouse.RequestLockAnimation(false);

			// Range(0, 4) yields 0 to 3, and 3 has no case, so a quarter of visits end with no
			// reaction.
			switch(UnityEngine.Random.Range(0,4))
			{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad, false);
				yield return null;
				break;

			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
				break;

			case 2:
				PlayAnimeAsync(CharaAnime.Tumble, false);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise, false);
				yield return null;
				break;
			}
		}
	}

	/// <summary>
	/// Plays the house's tap animation, waits animTime seconds by summing frame times, then waits
	/// one more second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		var decoHouse = (NorthEuroHouse)decoparts;

		float now = 0.0f;
		float limit = animTime;
		
		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			
			yield return null;
		}
		
        yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// Works like _FirstStayAnimation, but uses PlayAnimation and ends with a pause of 0.1 to 0.5
	/// seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		var decoHouse = (NorthEuroHouse)decoparts;

		float now = 0.0f;
		float limit = animTime;

		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			
			yield return null;
		}

        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering gives a back view, on the left when objManager.HasTurned and on the right
	/// otherwise. Leaving gives a front view on the opposite side.
	/// </summary>
	void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if(IsEnteringRoom)
		{
			// ハウス内の画像に合わせて 描画順と向きを調整
			character.SetBack();
			if(objManager.HasTurned)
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
			if(objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}

    private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
    {
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPosition = basePosition + m_Param.entryPoint;
        Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
        Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
        Vector3 sitPosition = basePosition + m_Param.sitPoint;

        {
            // The jump arc is a Bezier2 from the entry point to the landing point, with its middle
            // point at the straight-line midpoint raised by two JumpVectors. Facing is BackRight
            // when the landing point lies to the right and Back otherwise, and it is set again
            // after Jump1.
            Bezier2 bezier = new Bezier2( //　飛び乗る
                entryPosition,
                (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2.0f,
                sitLandPosition);
            character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
            PlayAnimeAsync(CharaAnime.Jump1, false);
            yield return null;
            character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
            animeManager.Play(CharaAnime.Jump2, null, false);
            {
                float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
                float t = 0.0f;
                // The arc is sampled at t/limit across the Jump2 length. The last frame may stop
                // short of 1, so the point at 1.0 is set afterwards to land exactly.
                while (t < limit)
                {
                    SetPosition(bezier.GetPointAtTime(t / limit));
                    t += Time.deltaTime;
                    yield return null;
                }
            }
            SetPosition(bezier.GetPointAtTime(1.0f));
        }
        animeManager.PlayLoop(CharaAnime.HalfSitting, false);
        yield return null;

        WaitForSecond(0.2f);
        yield return null;
        // Half-sit, turn to the front, half-sit again, then face toward the seat and snap to
        // sitRotatePosition before sitting down.
        character.SetFront();
        animeManager.PlayLoop(CharaAnime.HalfSitting, false);
        yield return null;
        WaitForSecond(0.2f);
        yield return null;
        character.Direction = sitLandPosition.x < sitPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;

        SetPosition(sitRotatePosition);
        WaitForSecond(0.4f);
        yield return null;


        // 座る
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
        yield return null;
        animeManager.PlayLoop(CharaAnime.Sit, false);
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
        yield return null;


        // 立ち上がる
        PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;
        {
            // The return arc mirrors the first one. Its sampling can also stop short, so the
            // character is set on entryPosition before Jump3.
            Bezier2 bezier = new Bezier2(
                sitLandPosition,
                (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f,
                entryPosition);
            character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right;
            PlayAnimeAsync(CharaAnime.Jump1, false);
            yield return null;
            character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right;
            character.SetFront();
            animeManager.Play(CharaAnime.Jump2, null, false);
            {
                float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
                float t = 0.0f;
                while (t < limit)
                {
                    SetPosition(bezier.GetPointAtTime(t / limit));
                    t += Time.deltaTime;
                    yield return null;
                }
            }
        }

        SetPosition(entryPosition);
        PlayAnimeAsync(CharaAnime.Jump3, false);
        yield return null;
    }
}
