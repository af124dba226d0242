/*
 * Walks a character into a festival tent decoration, keeps it seated there for a while, then walks
 * it back out. DecopartsRoutine is the main path. It runs to the entry point, locks the tent's
 * door animation and opens the door, then interpolates to a threshold point and on to a stay
 * point. There the character sits while the tent plays a random number of stay animations. It
 * waits until the tent can release it, then walks back out through the same points and plays a
 * random reaction. routineParam and defaultPosition are captured when the routine starts and are
 * read later by OnFinished and OnDecopartsMoving.
 */
using System.Collections;
using UnityEngine;
using ex2D;

/// 収穫祭　テント
public class CharacterState_Decoparts_FesTent : CharacterState_DecopartsBase
{
	/// <summary>
	/// Stays null until DecopartsRoutine runs, so OnFinished skips FesTent.Finish for a state that
	/// never started its routine.
	/// </summary>
	private FesTent.RoutineParam routineParam = null;
	/// <summary>
	/// Captured from GetPosition at routine start. If the decoration is moved before that,
	/// OnDecopartsMoving puts the character at Vector3.zero.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;


	public CharacterState_Decoparts_FesTent (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.Decoparts_FesTent)
	{
	}

	public override void OnFinished () 
	{
		base.OnFinished ();

		if( decoparts != null && routineParam != null )
		{
			((FesTent)decoparts).Finish( routineParam.useFlag );
		}
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		// 元の座標に戻す
		SetPosition( defaultPosition );
		if( decoparts != null )
		{
			// Scale, rotation and the door are reset before the base moving logic runs, so a move
			// in the middle of the routine does not leave a half-open door or a sit pose
			// transform.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
			((FesTent)decoparts).ResetDoor();
		}

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// ExitStateで使用しているのでキャッシュしておく
		routineParam = (FesTent.RoutineParam)param_;
		FesTent decoHouse = (FesTent)decoparts;
		defaultPosition = GetPosition();

		// All four points are offsets from the tent's local position and are computed once. Only
		// the z correction in the later loops rereads the tent position every frame.
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		Vector3 middle = decoparts.transform.localPosition + routineParam.middlePoint;

		// 登場位置へ向かう
		GotoRunningLiner( entryPosition, false, true );
		yield return null;

		PlayLoop( CharaAnime.Wait );
		SetLookDirection( thresholdPosition );
		// 扉の前に到着してドアを開ける間少し待つ
		yield return new WaitForSeconds(0.5f);

		// アニメ制御中は開閉操作をロックする
		decoHouse.RequestLockAnimation(true);
		// Polled every frame. OpenDoor is issued only once the tent's own animation has stopped.
		while( decoHouse.IsAnimating() == true )
		{
			yield return null;
		}

		SetLookDirection( thresholdPosition );
		decoHouse.OpenDoor();
		animeManager.Play( CharaAnime.Run );

		/// 扉の内側にあるしきい値まで近づく
		/// しきい値には飾りを中心にした相対座標で設定する
		{
			float now = 0;
			float limit = routineParam.thresholdPointReachTime;
			// The parameter is now/limit. Vector3.Lerp clamps it to 1, so the final frame lands
			// exactly on thresholdPosition even when now overshoots. With a limit of 0 the loop
			// never runs and the character is not moved.
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp (entryPosition, thresholdPosition, now / limit);
				SetPosition (position);
				yield return null;
			}
		}
		yield return null;

		// しきい値から定位置までたどり着く
		animeManager.Play( CharaAnime.Run );
		{
			float now = 0;
			float limit = routineParam.stayPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 offsetPos = decoparts.transform.localPosition;
				Vector3 position = Vector3.Lerp (thresholdPosition, stayPosition, now / limit);
				// 奥を向いた状態でテント内まで近づくと前後関係がおかしな状態になるので補正をかける
				position.z = offsetPos.z + 0.09f;
				SetPosition (position);
				yield return null;
			}
		}
		yield return null;

		// 滞在時間内は滞在アニメを繰り返す
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);

		playing = true; // NOTE: Playing 状態がちゃんと set されないと、タップアニメ中に抜ける時にハマる

		animeManager.Play( CharaAnime.Sit );
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;	// これも気持ち前に移動する
		sitDownPosition.y += -0.7f;	// 気持ち下に移動
		SetPosition( sitDownPosition );

		RunAsyncAndBlockedResume(_FirstStayAnimation(decoHouse.m_StayAnimTime));
		yield return null;

		// The integer Random.Range excludes its maximum, so min 2 and max 5 gives 2 to 4 stay
		// loops. The loop also stops as soon as an abort is requested.
		for (int stayCount = UnityEngine.Random.Range(decoHouse.m_MinStayCount, decoHouse.m_MaxStayCount); stayCount > 0 && ! RequestingAbort(); --stayCount)
		{
			RunAsyncAndBlockedResume(_StayAnimation(decoHouse.m_StayAnimTime));
			yield return null;
		}

		decoHouse.RequestLockAnimation(true);
		// Both the door animation and CanExitRoom must allow leaving before the lock is held again
		// for the exit.
		while( decoHouse.IsAnimating() == true || decoHouse.CanExitRoom() == false )
		{
			yield return null;
		}

		// 戻る前に座り位置そのままでZ座標にオフセットをかける
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition( sitUpPosition );

		playing = false;
		// 扉から出るときには定位置から扉まで一気に走って開ける（立ち座りアニメを使うといちいち変に動くため）
		animeManager.PlayLoop( CharaAnime.Run, false );
		// Teleports to the middle point instead of interpolating, skipping any stand-up movement.
		SetPosition( middle );
		yield return null;
		PlayLoop( CharaAnime.Wait );
		// 扉の前に到着してドアを開ける間少し待つ
		yield return new WaitForSeconds(0.5f);
		decoHouse.OpenDoor();
		animeManager.PlayLoop( CharaAnime.Run, false );

		// 扉までかけよる
		/// 扉の内側にあるしきい値まで近づく
		/// しきい値には飾りを中心にした相対座標で設定する
		SetLookDirection( thresholdPosition );
		{
			float now = 0;
			// The middle-to-threshold walk reuses stayPointReachTime, not a separate duration.
			float limit = routineParam.stayPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp (middle, thresholdPosition, now / limit);
				position.z = decoparts.transform.localPosition.z + 0.09f;	// そのままだと奥を向いた若干前後がおかしくなるので補正する
				SetPosition (position);
				yield return null;
			}
		}
		yield return null;

		// 再び扉を開いて出る
		SetNormalizePosition();
		animeManager.PlayLoop( CharaAnime.Run, false );
		SetLookDirection( entryPosition );

		{
			float now = 0;
			float limit = routineParam.thresholdPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp (thresholdPosition, entryPosition, now / limit);
				SetPosition (position);
				yield return null;
			}
		}
		yield return null;

		// 扉を締める
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);

		// 出終わったらちょっとしてから適当なアニメ
		int exitAnimeRandomValue = UnityEngine.Random.Range(0, 4);
		switch( exitAnimeRandomValue )
		{
		case 0:
			PlayAnimeAsync( CharaAnime.Glad, false );
			yield return null;
			break;
		case 1:
			PlayAnimeAsync( CharaAnime.FarmCare, false );
			yield return null;
			break;
		case 2:
			PlayAnimeAsync( CharaAnime.Tumble, false );
			yield return null;
			PlayAnimeAsync( CharaAnime.Surprise, false );
			yield return null;
			break;
		}

		// 最後に元の位置へ戻って終わる
		GotoRunningLiner( entryPosition, false, true );
		yield return null;
	}

	/// <summary>
	/// Starts the tent's tap animation and counts deltaTime until animTime has passed. It then
	/// calls WaitForSecondWithRequestingAbort(1f) and yields one frame.
	/// </summary>
	protected IEnumerator _FirstStayAnimation( float animTime )
	{
		FesTent decoHouse = (FesTent)decoparts;
		float now = 0;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		WaitForSecondWithRequestingAbort(1f);
		yield return null;
	}

	protected IEnumerator _StayAnimation( float animTime )
	{
		FesTent decoHouse = (FesTent)decoparts;
		float now = 0;
		float limit = animTime;
		// Same timing as the first stay, but with the ordinary animation and a random 0.1 to 0.5
		// second pause at the end.
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Picks the back or front facing from the argument and mirrors left or right by
	/// objManager.HasTurned. Entering with HasTurned set gives back plus left; leaving with it set
	/// gives front plus right.
	/// </summary>
	void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		if( IsEnteringRoom == true )
		{
			// 奥は後のみ
			character.SetBack();
			if( objManager.HasTurned == true )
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
			// 登場は前のみ
			character.SetFront();
			if( objManager.HasTurned == true )
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}
	
}
