using System.Collections;
using UnityEngine;

/// <summary>
/// A traveler that is spoken to: it goes to the anchor of its speech balloon within the given time,
/// faces the player and waits there until the talk is over (isComplete). A like from the dialog
/// (SetStateParam(ActionType.Good)) makes it glad meanwhile.
/// </summary>
public class CharacterState_GotoUI : CharacterStateBase
{
	public enum ActionType
	{
		None,
		Good,
	}

	public class Parameter
	{
		public System.Func<bool> isComplete;
		/// <summary>Seconds to reach the target.</summary>
		public float time;
		/// <summary>Where to stand; null to stay where it is.</summary>
		public Transform target;
	}

	private ActionType m_Action = ActionType.None;

	public CharacterState_GotoUI(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.GotoUI, CharacterStateType.Work)
	{
	}

	public override void SetStateParam(object param)
	{
		if (param is ActionType)
		{
			m_Action = (ActionType)param;
		}
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		Parameter param = (Parameter)param_;

		if (param.target != null)
		{
			Transform parent = character.transform.parent;
			Vector3 position = parent != null ? parent.InverseTransformPoint(param.target.position) : param.target.position;
			position = NormalizePosition(position);
			Vector3 d = position - GetPosition();
			float speed = param.time > 0f ? new Vector2(d.x, d.y).magnitude / param.time : character.WalkSpeed;
			SetLookDirection(position);
			PlayLoopAnimeAndMoveAsync(_GetMoveAnime(speed), position, param.time);
			yield return null;
		}

		character.SetFront();
		PlayLoop(CharaAnime.Wait);

		while (param.isComplete != null && !param.isComplete())
		{
			if (m_Action == ActionType.Good)
			{
				m_Action = ActionType.None;
				PlayAnimeAsync(CharaAnime.Glad, 2);
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			yield return null;
		}
	}
}
