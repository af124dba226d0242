/*
 * Runs a character through one session at a ToyFactory. It runs to the entry point, carries out
 * the lever, present-box or house routine picked by the action type, and runs back. Each routine
 * follows the parameter's path through TransformPoint and polls the factory every frame until
 * CheckLeverFlag and IsActivePresentBox both report false. It then leaves along a reversed copy of
 * the path. The house routine also registers the character with the factory and can send it round
 * again when CheckFinish reports it done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラがおもちゃ工場で遊ぶ
/// </summary>
public class CharacterState_Decoparts_ToyFactory : CharacterState_DecopartsBase
{
	private ToyFactory m_Decoparts;
	private ToyFactory.RoutineParam routineParam;
	private ToyFactory.RouteParam routeParam;

	private ToyFactory.ActionType actionType = ToyFactory.ActionType.NUM;

	public CharacterState_Decoparts_ToyFactory(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ToyFactory)
	{
	}

	/// <summary>
	/// Shadow and Finish are handled before base.OnFinished. Finish gets the use flag, the
	/// character and the index only if DecopartsRoutine stored the parameter.
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();

		if (decoparts != null && routineParam != null)
		{
			((ToyFactory)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}


	/// Main
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (ToyFactory.RoutineParam)param_;

		// GetComponent requires the decoration object itself to carry a ToyFactory component.
		m_Decoparts = decoparts.GetComponent<ToyFactory>();

		GotoRunningLiner(routineParam.entryPoint,true);
		yield return null;

		switch (routineParam.actionType)
		{
		// おもちゃ工場1 レバー式
		case ToyFactory.ActionType.LEVER:
			RunAsyncAndBlockedResume(LeverRoutine(routineParam,resumed));
			yield return null;
			break;

		// おもちゃ工場2 プレゼントボックス
		case ToyFactory.ActionType.PRESENT:
			RunAsyncAndBlockedResume(PresentRoutine(routineParam, resumed));
			yield return null;
			break;

		// おもちゃ工場3 ドール
		case ToyFactory.ActionType.HOUSE:
			RunAsyncAndBlockedResume(HouseRoutine(routineParam, resumed));
			yield return null;
			break;
		}

		GotoRunningLiner(routineParam.entryPoint, true);
		yield return null;
	}

	/// おもちゃ工場1
	private IEnumerator LeverRoutine(ToyFactory.RoutineParam param,bool resumed)
	{
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path), true);
		yield return null;

		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		m_Decoparts.PlayBGM();
		m_Decoparts.SetLeverFlag(true);
		// ベルトスタート
		m_Decoparts.BeltActive(true);
		m_Decoparts.SmokeActive(true);

		PlayLoop(CharaAnime.Wait);
		yield return null;

		// Each press request is cleared before it is handled, so one request produces one lever
		// animation, bell and PaintNonBlush.
		while (true)
		{
			if (m_Decoparts.CheckLeverFlag() == false &&
				m_Decoparts.IsActivePresentBox() == false )
			{
				break;
			}

			if (m_Decoparts.CheckPressRequest())
			{
				m_Decoparts.SetPressRequestFlag(false);

				// レバー操作
				m_Decoparts.SetLeverAnim(true);

				// ベルを表示
				m_Decoparts.PressBellActive(true);

				PlayAnimeAsync(CharaAnime.PaintNonBlush);
				yield return null;

				PlayLoop(CharaAnime.Wait);
				yield return null;
			}
			yield return null;
		}

		// ベルトストップ
		m_Decoparts.BeltActive(false);
		m_Decoparts.SetLeverFlag(false);
		m_Decoparts.SmokeActive(false);

		// The path is copied into a new list before Reverse, so the list TransformPoint returned
		// keeps its order.
		List<Vector3> rever = new List<Vector3>(TransformPoint(param.param.path));
		rever.Reverse();

		GotoRunningLinerNoNormalize(rever.ToArray(), true);
		yield return null;
	}

	/// おもちゃ工場2
	private IEnumerator PresentRoutine(ToyFactory.RoutineParam param, bool resumed)
	{
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path), true);
		yield return null;

		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		PlayLoop(CharaAnime.Wait);
		while (true)
		{
			if (m_Decoparts.CheckLeverFlag() == false &&
				m_Decoparts.IsActivePresentBox() == false)
			{
				break;
			}

			//	箱が止まっていたら喜び
			if (m_Decoparts.CheckStopPresentBox())
			{
				// Random.Range(0, 100) gives 0 to 99, so values 0 to 50, that is 51 of 100, play
				// Glad and the rest FishingSuccess.
				if (Random.Range(0, 100) <= 50)
				{
					PlayAnimeAsync(CharaAnime.Glad);
				}
				else
				{
					PlayAnimeAsync(CharaAnime.FishingSuccess);
				}
				yield return null;

				PlayLoop(CharaAnime.Wait);
			}
			yield return null;
		}



		List<Vector3> rever = new List<Vector3>(TransformPoint(param.param.path));
		rever.Reverse();

		GotoRunningLinerNoNormalize(rever.ToArray(), true);
		yield return null;
	}

	/// おもちゃ工場3
	private IEnumerator HouseRoutine(ToyFactory.RoutineParam param, bool resumed)
	{
		m_Decoparts.DoorActive(true);

		GotoRunningLinerNoNormalize(TransformPoint(param.param.path), true);
		yield return null;

		m_Decoparts.AddHouseChara(character);
		m_Decoparts.DoorActive(false);
		m_Decoparts.LightActive(true);

		PlayLoop(CharaAnime.Wait);
		while (true)
		{
			// A finished character is turned, cheers, jumps to HouseRestartPoints[0], runs to [1]
			// and walks the path in again, where it is re-added with the door shut and the light
			// on. HouseRestartPoints needs at least two entries.
			if (m_Decoparts.CheckFinish(character))
			{
				if (m_Decoparts.IsTurned())
				{
					character.Direction = Character.DIRECTION.Right;
				}
				else
				{
					character.Direction = Character.DIRECTION.Left;
				}

				m_Decoparts.RemoveFinish(character);

				PlayAnimeAsync(CharaAnime.Glad, 1);
				yield return null;

				PlayJumpMotionAsync(TransformPoint(m_Decoparts.HouseRestartPoints[0]));
				yield return null;

				GotoRunningLiner(TransformPoint(m_Decoparts.HouseRestartPoints[1]), true);
				yield return null;

				m_Decoparts.DoorActive(true);

				GotoRunningLinerNoNormalize(TransformPoint(param.param.path), true);
				yield return null;

				m_Decoparts.AddHouseChara(character);
				m_Decoparts.DoorActive(false);
				m_Decoparts.LightActive(true);

				PlayLoop(CharaAnime.Wait);
				yield return null;
			}

			if (m_Decoparts.CheckLeverFlag() == false &&
				m_Decoparts.IsActivePresentBox() == false)
			{
				break;
			}
			yield return null;
		}

		// Exits are staggered by index: index 3 waits 1.5 seconds, while index 0 breaks on the
		// first check without yielding.
		float waitTime = param.index * 0.5f;
		while (true)
		{
			waitTime -= Time.deltaTime;
			if (waitTime <= 0.0f)
			{
				break;
			}
			yield return null;
		}

		// The character is removed from the house with the door open and the light off before it
		// walks out, and the door is deactivated again once it is outside.
		m_Decoparts.RemoveHouseChara(character);
		m_Decoparts.DoorActive(true);
		m_Decoparts.LightActive(false);

		List<Vector3> rever = new List<Vector3>(TransformPoint(param.param.path));
		rever.Reverse();

		GotoRunningLinerNoNormalize(rever.ToArray(), true);
		yield return null;

		// おもちゃ工場3から離れたらドアを閉める
		m_Decoparts.DoorActive(false);
	}
}
