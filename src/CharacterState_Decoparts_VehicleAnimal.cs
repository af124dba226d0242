/*
 * Seats a character on a ride of a parade animal decoration and keeps it there until the parade
 * reaches FINISH. The character runs to a jump start point, jumps up, moves to its seat, and
 * registers through SetSitDown. Every frame after that, the character copies the seat position,
 * the ride car's facing and the car's animation. An abort during the ride calls ReqFinish and
 * leaves the loop. Jump points are offsets from the animal's position, read once when the routine
 * starts.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_VehicleAnimal : CharacterState_DecopartsBase
{
	private VehicleAnimal m_deco;

	private VehicleAnimal.AnimalParam m_param;

	private Vector3 m_entryPos;

	public CharacterState_Decoparts_VehicleAnimal(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_VehicleAnimal)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			// Resets the decoration's scale and rotation before the base move handling runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// Finish is called before base.OnFinished. m_param set implies that m_deco was stored on
		// the line above it.
		if (decoparts != null && m_param != null)
		{
			m_deco.Finish(m_param.useFlag);
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<VehicleAnimal>();
		m_param = (VehicleAnimal.AnimalParam)param_;
		Vector3 basePos = m_deco.GetPosition();
		// Lifts the jump landing 0.5 above jumpEndPos.
		Vector3 offset = new Vector3(0f, 0.5f, 0f);
		GotoRunningLinerNoNormalize(basePos + m_param.jumpStartPos);
		yield return null;
		if (!m_deco.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayJumpMotionAsync(basePos + m_param.jumpEndPos + offset, DEFAULT_JUMP_SPEED, m_param.jumpHeight);
		yield return null;
		if (!m_deco.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		// Asks the animal for this index's seat position and plays Sit2 while the character moves
		// onto it.
		Vector3 pos = m_deco.UpdatePosition(character.gameObject, m_param.index);
		PlayLoopAnimeAndMoveAsync(CharaAnime.Sit2, pos);
		yield return null;
		m_deco.SetSitDown(m_param.index, setting: true, character);
		// Ends normally when the parade reaches FINISH, or early on abort after ReqFinish asks the
		// animal to finish.
		while (!m_deco.IsState(ParadeBase.State.FINISH))
		{
			if (RequestingAbort())
			{
				m_deco.ReqFinish();
				break;
			}
			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			ParadeCarBase.RideCharacter rideCar = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			// If there is no ride car, or the car is null, the character's direction and animation
			// stay as they were for this frame.
			if (rideCar != null)
			{
				car = rideCar.car;
				if (car != null)
				{
					character.Direction = car.GetNowDirection();
					PlayLoop(car.GetCharaAnime());
				}
			}
			yield return null;
		}
	}
}
