/*
 * Makes a cat jump onto a spring toy, optionally sit and rock on it with a simple spring
 * simulation, then jump off. For the Sit action the swing angle and speed are stepped each frame,
 * the spring body and the cat are rotated to match, and both are put back when the swing dies out.
 * OnFinished and OnDecopartsMoving reset the spring's rotation, so an interrupted swing does not
 * leave it tilted.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Spring : CharacterState_DecopartsBase
{
	private Spring.RoutineParam routineParam;
	/// <summary>
	/// Set when the routine starts, so _ResetSpring does nothing if the routine never ran.
	/// </summary>
	private SpringView body;

	public CharacterState_Decoparts_Spring(Character chara, CharacterAnimeManager anime, object param, bool resume) :
		base(chara, anime, CharacterState.Decoparts_Spring)
	{
	}

	/// <summary>
	/// Passes the param's useFlag to Finish, which happens only if the routine got as far as
	/// reading its param.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		_ResetSpring();
		
		if(decoparts != null && routineParam != null)
		{
			((Spring)decoparts).Finish( routineParam.useFlag );
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// バネの状態を元に戻して明示的に中断した場合も中断時の処理を行う
		_ResetSpring();
		RestoreShadow();

		return base.OnDecopartsMoving();
	}

	private void _ResetSpring()
	{
		if (body != null)
		{
			SetRotate(0);
			body.SetSpringBodyRotate(0);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = param_ as Spring.RoutineParam;

		Vector3 basePosition = decoparts.transform.localPosition;
		Spring spring = decoparts as Spring;

		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;

		body = decoparts.GetComponent<SpringView>();

		SetDirection(false);
		character.SetFront();

		PlayJumpMotionAsync(basePosition + routineParam.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;

		// Non-Sit actions skip the swing and go straight from jumping on to sitting up.
		if (routineParam.actionType == Spring.ActionType.Sit)
		{
			playing = true;
			
			SetDirection(true);

			// The cat faces back-right when it came from the left of the action point, otherwise
			// back-left.
			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.BACK_RIGHT : Character.DIRECTION.BACK_LEFT;
			character.Direction = sitDirection;

			// バネのアニメーション開始
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, basePosition + routineParam.actionPoint, -1.0f);
			yield return null;

			float t = 0;
			float time = routineParam.actionTime;
			Vector3 rotateAxis = new Vector3(0, 0, 1f);

			Vector3 charaOffsetPositionBase = GetPosition();
			float charaOffsetRotateBase = GetRotate();

			float angle = 0f;
			// The first push is mirrored when the spring is turned.
			float swingSpeed = decoparts.IsTurned() == false ? spring.firstSwingSpeed : -spring.firstSwingSpeed ;

			while (true)
			{
				Vector3 swingOffset = new Vector3(0, spring.swingOffset, 0);
				Vector3 swingCharaOffsetPositionBase = spring.springBody.transform.parent.localPosition;
				float swingAccele = spring.swingAccele;
				float swingCoefficient = spring.swingCoefficient;
				float charaCoefficient = spring.charaCoefficient;
				float dt = Time.deltaTime;

				int partition = 8;
				// The frame time is cut by 8 and scaled: 0.016 s at timeScale 1 gives 0.002.
				// Because t advances by this value, an actionTime of 2 lasts about 16 real
				// seconds.
				dt = dt / partition * spring.timeScale;

				// The restoring force always points back toward zero angle.
				float f = (angle <= 0f) ? swingAccele : -swingAccele ;

				// While the action time lasts and no abort is requested, swingCoefficient scales
				// the force when it pushes the same way as the motion. Afterwards it scales the
				// force when it opposes the motion.
				if (t < time && !RequestingAbort())
				{
					if (f * swingSpeed > 0)
					{
						f *= swingCoefficient;
					}
				}
				else
				{
					if (f * swingSpeed < 0)
					{
						f *= swingCoefficient;
					}

					// The swing ends only after the action time, once both speed and angle are
					// under 2.
					if (Mathf.Abs(swingSpeed) < 2 && Mathf.Abs(angle) < 2)
					{
						break;
					}
				}

				swingSpeed += f * dt;
				angle += swingSpeed * dt;

				// Clamping keeps the angle and speed inside the spring's limits, whatever the step
				// size.
				angle = Mathf.Clamp(angle, -spring.maxSwingAngle, spring.maxSwingAngle);
				swingSpeed = Mathf.Clamp(swingSpeed, -spring.maxSwingSpeed, spring.maxSwingSpeed);

				// 座標をスイング
				Vector3 offset = Quaternion.AngleAxis(-angle, rotateAxis) * swingOffset;
				// The seat offset is rotated by the swing angle around z, and x is mirrored to
				// match the body's rotation.
				offset.x = -offset.x;

				// バネ本体をスイング
				body.SetSpringBodyRotate(angle * swingCoefficient);
				
				// 猫をスイング
				SetRotate((charaOffsetRotateBase + angle) * charaCoefficient);
				offset.z = -0.015f;		// 猫を前に出す
				SetPosition(swingCharaOffsetPositionBase + offset);

				t += dt;

				yield return null;
			}

			// The cat's starting pose is restored so it sits up from where it sat down.
			SetRotate(charaOffsetRotateBase);
			SetPosition(charaOffsetPositionBase);

			body.SetSpringBodyRotate(0);

			// 対象の猫がスイングを終えた
			yield return null;
		}

		// Every action type ends here: sit up back to the jump point and jump to the exit.
		PlayAnimeAndMoveAsync(CharaAnime.Situp, basePosition + routineParam.jumpPoint, -1.0f);
		yield return null;

		playing = false;

		// 戻る座標を決める
		SetLookDirectionLR(toPosition);

		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
	}
}
