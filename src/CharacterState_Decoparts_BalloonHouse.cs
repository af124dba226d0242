/*
 * Takes a character into a balloon house, lifts it with the house and walks it back out.
 * DecopartsRoutine opens the door, runs through the threshold points to waitPoint, closes the
 * door, lights up and plays the lift clip. While the clip plays, it pins the character's height to
 * the balloon objects and starts the swing inside the m_SwingStartTime..m_SwingStopTime window.
 * Afterwards it retraces the threshold points in reverse to entryPoint.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_BalloonHouse : CharacterState_DecopartsBase
{
	private BalloonHouse m_Decoparts;
	private BalloonHouse.RoutineParam m_Param;

	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_BalloonHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_BalloonHouse) {

	}

	/// <summary>
	/// Applies the same light-down, finish, reset and door-close cleanup as OnDecopartsMoving.
	/// </summary>
	public override void OnFinished() {
		base.OnFinished();
		playing = false;
		if (m_Decoparts != null) {
			m_Decoparts.LightDown();
			m_Decoparts.Finish();
			m_Decoparts.ResetAll();
			m_Decoparts.CloseDoor();
		}
	}
	protected override IEnumerator OnDecopartsMoving() {
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		if (m_Decoparts != null) {
			m_Decoparts.LightDown();
			m_Decoparts.Finish();
			m_Decoparts.ResetAll();
			m_Decoparts.CloseDoor();
		}
		yield return null;
	}

	//オーナメントルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		m_Decoparts = (BalloonHouse)decoparts;
		m_Param = (BalloonHouse.RoutineParam)param_;
		playing = true;
		//場所を開ける
		m_Decoparts.OpenDoor();
		
		GotoRunningLinerNoNormalize(m_Param.thresholdPoint,false, 1f, false);
		yield return null;
		GotoRunningLinerNoNormalize(m_Param.waitPoint,false, 1f, false);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;

		//敷居をまたいだので
		m_Decoparts.CloseDoor();
		m_Decoparts.LightUp();
		m_Decoparts.PlayLiftAnimation();
		yield return null;

		float time = 0f;
		Vector3 charadefaultPosition = GetPosition();

		while (m_Decoparts.IsPlayingLiftAnimation()) {
			// The swing starts only while it isn't already playing and time is strictly inside the
			// window; e.g. with a 1..3 s window it can restart until 3 s.
			if (!m_Decoparts.IsPlayingSwingAnimation() && m_Decoparts.m_SwingStartTime < time && time < m_Decoparts.m_SwingStopTime) {
				m_Decoparts.PlaySwingAnimation();
			}
			time += Time.deltaTime;

			// Height follows m_BalloonObjects plus m_CharaOffsetY, clamped between the starting
			// height and 3 units above; x and z stay fixed.
			Vector3 newPosition = new Vector3(charadefaultPosition.x, Mathf.Clamp(m_Decoparts.m_BalloonObjects.transform.position.y + m_Decoparts.m_CharaOffsetY, charadefaultPosition.y, m_Decoparts.m_BalloonObjects.transform.position.y + 3), charadefaultPosition.z);
			SetPosition(newPosition);
			yield return null;
		}

		m_Decoparts.LightDown();
		//場所を開ける
		m_Decoparts.OpenDoor();

		//終了
		playing = false;
		if (m_Decoparts != null) {
			m_Decoparts.ResetAll();
		}
		// Visits the threshold points from last to first, reversing the entry path.
		for(int index=m_Param.thresholdPoint.Length-1; 0<=index; --index) {
			GotoRunningLinerNoNormalize(m_Param.thresholdPoint[index],false,1f,false);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_Param.entryPoint,false,1f,false);
		yield return null;

		PlayAnimeAsync(CharaAnime.Tumble);
		yield return null;
		PlayAnimeAsync(CharaAnime.Heartbroken,5);
		yield return null;
		PlayAnimeAsync(CharaAnime.FarmCare);
		yield return null;

		// The door closes only after the return clips have played.
		m_Decoparts.CloseDoor();
	}
}
