/*
 * Sends a visitor character running to a Turret and keeps it cheering while the turret plays. On
 * each pass it plays a random drum or glad animation and picks a random left or right facing. When
 * play stops, a character that played at least once and was not aborted finishes happily and
 * records LastUseDecopartsTime. Otherwise it shows anger in 70% of cases.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TurretVisitor : CharacterStateBase
{
	private Turret turret;

	public CharacterState_Decoparts_TurretVisitor(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TurretVisitor, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}

	private bool _IsContinued()
	{
		// Stops the loop when the turret is gone, has stopped playing, or an abort was requested.
		return turret != null && turret.Playing && !RequestingAbort();
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		Turret.VisitorParam param = (Turret.VisitorParam)param_;
		turret = param.turret;
		// Runs to the turret's ObjectManager, shifted by the offset carried in the param.
		GotoRunning(turret.GetComponent<ObjectManager>(), param.offset);
		yield return null;
		if (turret == null)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			QuitCurrentState();
			yield return null;
		}
		bool played = false;
		while (_IsContinued())
		{
			// Takes an integer from 0 to 99, so values below 80 give DrumNoTool 80% of the time.
			int rate = Random.Range(0, 100);
			played = true;
			if (rate < 80)
			{
				PlayAnimeAsync(CharaAnime.DrumNoTool);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.GladMute);
			}
			yield return null;
			character.SetFront();
			if (Random.Range(0, 2) == 0)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		// A state that never entered the loop counts as aborted, even if no abort was requested.
		bool isAbort = RequestingAbort() || !played;
		if (turret != null && !isAbort)
		{
			PlayAnimeAsync(CharaAnime.GladMute, 5);
			yield return null;
			character.LastUseDecopartsTime = GameController.GetNowTime();
		}
		else if (Random.Range(0, 100) < 70)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
		}
		QuitCurrentState();
		yield return null;
	}
}
