/*
 * Drives a character through a jungle-expedition decoration, either swinging across ropes or
 * hopping along wooden steps, as a chain of per-frame coroutines. DecopartsRoutine stores the
 * routine parameters, the JungleExpedition component and its route, then picks one action routine
 * from the action type. Each action routine walks, runs or jumps between route points transformed
 * into world space, hands off to a rope-hang routine and a jump routine where needed, and faces
 * the character by whether the decoration is turned. OnFinished hands the stored use flag and
 * index back to the decoration, and both it and OnDecopartsMoving put the shadow back.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_JungleExpedition : CharacterState_DecopartsBase
{
	/// <summary>
	/// Typed JungleExpedition component taken from the decoration in DecopartsRoutine; supplies
	/// rope data, the hang heights and the width factor.
	/// </summary>
	private JungleExpedition m_Decoparts;

	/// <summary>
	/// Parameters of the running routine, kept so OnFinished can release the decoration; stays null
	/// until DecopartsRoutine has run.
	/// </summary>
	private JungleExpedition.RoutineParam routineParam;

	/// <summary>
	/// Route of the chosen action; its path entries are local points passed through TransformPoint,
	/// and their z values also set the depth while hanging on a rope.
	/// </summary>
	private JungleExpedition.RouteParam routeParam;

	/// <summary>
	/// The param and resume arguments are not used here; the routine parameters arrive later
	/// through DecopartsRoutine.
	/// </summary>
	public CharacterState_Decoparts_JungleExpedition(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_JungleExpedition)
	{
	}

	public override void OnFinished()
	{
		// The shadow is brought back first, since the rope routines hide it while hanging.
		RestoreShadow();
		// Both checks matter: a state that ends before DecopartsRoutine ran has no routineParam to
		// pass to Finish.
		if (this.decoparts != null && this.routineParam != null)
		{
			JungleExpedition jungleExpedition = (JungleExpedition)this.decoparts;
			jungleExpedition.Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if (this.decoparts != null)
		{
			// Scale and rotation of the decoration are reset before the base moving logic runs.
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (JungleExpedition.RoutineParam)param_;
		this.m_Decoparts = this.decoparts.GetComponent<JungleExpedition>();
		this.routeParam = this.routineParam.routeParam;
		// Action types without a case here leave the routine ending at once with nothing played.
		switch (this.routineParam.actionType)
		{
		case JungleExpedition.ActionType.ROPE1:
			this.RunAsyncAndBlockedResume(this.Rope1Routine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case JungleExpedition.ActionType.ROPE2:
			this.RunAsyncAndBlockedResume(this.Rope2Routine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case JungleExpedition.ActionType.ROPE3:
			this.RunAsyncAndBlockedResume(this.Rope3Routine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case JungleExpedition.ActionType.ROPE4:
			this.RunAsyncAndBlockedResume(this.Rope4Routine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case JungleExpedition.ActionType.WOOD_WALK1:
			this.RunAsyncAndBlockedResume(this.WoodWalk1Routine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case JungleExpedition.ActionType.WOOD_WALK2:
			this.RunAsyncAndBlockedResume(this.WoodWalk2Routine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		}
		yield break;
	}

	private IEnumerator Rope1Routine(JungleExpedition.RoutineParam param, bool resumed)
	{
		Transform item = null;
		Vector3 pos = Vector3.zero;
		// Every rope routine first runs to the entry point, then snaps its depth to path[0].z
		// offset by the decoration's local z so the jump starts on the rope's layer.
		this.GotoRunningLiner(base.TransformPoint(this.routeParam.entryPoint), false, true);
		yield return null;
		pos = base.GetPosition();
		// Rope1 reads path[0] through path[3]: jump to 0, hang at depth of 0, JumpRoutine lands on
		// 1 and walks to 2, then walk to 3.
		pos.z = this.routeParam.path[0].z + this.decoparts.transform.localPosition.z;
		base.SetPosition(pos);
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		this.PlayJumpMotionAsync(base.TransformPoint(this.routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		// item is still null here; the throw routine receives it and passes it on to SetRopeUse.
		this.RunAsyncAndBlockedResume(this.ThrowRightRoutine(this.routineParam, resumed, item, 0), null, null);
		yield return null;
		this.RunAsyncAndBlockedResume(this.JumpRoutine(this.routineParam, resumed, 1), null, null);
		yield return null;
		this.GotoWalkLinerNoNormalize(base.TransformPoint(this.routeParam.path[3]), null, 1f);
		yield return null;
		yield break;
	}

	private IEnumerator Rope2Routine(JungleExpedition.RoutineParam param, bool resumed)
	{
		Transform item = null;
		Vector3 pos = Vector3.zero;
		// Rope2 first runs to the decoration's left point, then the entry point, and uses path[0]
		// through path[4], with the hang depth taken from path[1].
		this.GotoRunningLiner(base.TransformPoint(this.m_Decoparts.left), false, true);
		yield return null;
		this.GotoRunningLiner(base.TransformPoint(this.routeParam.entryPoint), false, true);
		yield return null;
		pos = base.GetPosition();
		pos.z = this.routeParam.path[0].z + this.decoparts.transform.localPosition.z;
		base.SetPosition(pos);
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		this.GotoWalkLinerNoNormalize(base.TransformPoint(this.routeParam.path[0]), null, 1f);
		yield return null;
		this.GotoWalkLinerNoNormalize(base.TransformPoint(this.routeParam.path[1]), null, 1f);
		yield return null;
		this.RunAsyncAndBlockedResume(this.ThrowRightRoutine(this.routineParam, resumed, item, 1), null, null);
		yield return null;
		this.RunAsyncAndBlockedResume(this.JumpRoutine(this.routineParam, resumed, 2), null, null);
		yield return null;
		this.PlayJumpMotionAsync(base.TransformPoint(this.routeParam.path[4]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		yield break;
	}

	private IEnumerator Rope3Routine(JungleExpedition.RoutineParam param, bool resumed)
	{
		Transform item = null;
		Vector3 pos = Vector3.zero;
		this.GotoRunningLiner(base.TransformPoint(this.routeParam.entryPoint), false, true);
		yield return null;
		pos = base.GetPosition();
		pos.z = this.routeParam.path[0].z + this.decoparts.transform.localPosition.z;
		base.SetPosition(pos);
		// Rope3 walks path[0], path[1] and path[2] before hanging, then JumpRoutine lands on
		// path[3] and walks to path[4].
		this.GotoWalkLinerNoNormalize(base.TransformPoint(this.routeParam.path[0]), null, 1f);
		yield return null;
		this.GotoWalkLinerNoNormalize(base.TransformPoint(this.routeParam.path[1]), null, 1f);
		yield return null;
		this.GotoWalkLinerNoNormalize(base.TransformPoint(this.routeParam.path[2]), null, 1f);
		yield return null;
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		this.RunAsyncAndBlockedResume(this.ThrowLeftRoutine(this.routineParam, resumed, item, 2), null, null);
		yield return null;
		this.RunAsyncAndBlockedResume(this.JumpRoutine(this.routineParam, resumed, 3), null, null);
		yield return null;
		yield break;
	}

	private IEnumerator Rope4Routine(JungleExpedition.RoutineParam param, bool resumed)
	{
		Transform item = null;
		Vector3 pos = Vector3.zero;
		this.GotoRunningLiner(base.TransformPoint(this.routeParam.entryPoint), false, true);
		yield return null;
		pos = base.GetPosition();
		pos.z = this.routeParam.path[0].z + this.decoparts.transform.localPosition.z;
		base.SetPosition(pos);
		// Rope4 jumps onto its rope facing away from the camera, then turns sideways before
		// hanging with the depth of path[0].
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		yield return null;
		this.PlayJumpMotionAsync(base.TransformPoint(this.routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		this.RunAsyncAndBlockedResume(this.ThrowLeftRoutine(this.routineParam, resumed, item, 0), null, null);
		yield return null;
		this.RunAsyncAndBlockedResume(this.JumpRoutine(this.routineParam, resumed, 1), null, null);
		yield return null;
		this.GotoWalkLinerNoNormalize(base.TransformPoint(this.routeParam.path[3]), null, 1f);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Hangs the character on a rope, facing away, until the decoration reports the throw, then
	/// releases the rope and sets the landing-ready pose; index selects which path entry supplies
	/// the depth.
	/// </summary>
	private IEnumerator ThrowLeftRoutine(JungleExpedition.RoutineParam param, bool resumed, Transform trans, int index)
	{
		Quaternion qua = Quaternion.identity;
		Vector3 pos = Vector3.zero;
		Vector3 temp = Vector3.zero;
		// trans is passed by reference and starts null from the callers; the loop below
		// dereferences it, so it relies on the value SetRopeUse leaves there.
		this.m_Decoparts.SetRopeUse(param.actionType, true, ref trans);
		this.HideShadow();
		this.PlayLoop(CharaAnime.RopeHangOnBack);
		while (true)
		{
			// When the decoration is turned the mirrored check is used: this routine waits for the
			// right-throw check on a turned decoration and the left-throw check otherwise.
			if (this.decoparts.IsTurned())
			{
				if (this.m_Decoparts.CheckRopeThrowRight(param.index))
				{
					break;
				}
			}
			else if (this.m_Decoparts.CheckRopeThrowLeft(param.index))
			{
				break;
			}
			// Each frame the hang point is the rope's local position plus a downward offset of
			// backHeight rotated by the rope's z angle, with the quaternion's z component scaled
			// by width.
			qua = Quaternion.AngleAxis(trans.localRotation.eulerAngles.z, Vector3.forward);
			qua.z *= this.m_Decoparts.width;
			pos = trans.localPosition + qua * (-Vector3.up * this.m_Decoparts.backHeight);
			temp = this.decoparts.transform.localPosition;
			// Depth comes from the decoration's z plus the path entry's z, and temp.z is cleared
			// so only the decoration's x and y are added to the hang point.
			pos.z = temp.z + this.routeParam.path[index].z;
			temp.z = 0f;
			base.SetPosition(pos + temp);
			// The character's rotation copies the rope's z angle so it swings with the rope.
			base.SetRotate(trans.localEulerAngles.z);
			yield return null;
		}
		this.m_Decoparts.SetRopeUse(param.actionType, false, ref trans);
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		// After release the position is recomputed from the character's current angle with the
		// second hang height, so JumpRoutine starts from that point.
		this.AdjustmentHeight(trans, index, this.m_Decoparts.backHeight2);
		this.PlayLoop(CharaAnime.Jump2);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Mirror of ThrowLeftRoutine: uses the front-facing hang animation, the height and height2
	/// values, swaps which throw check it waits for, and ends facing sideways instead of back.
	/// </summary>
	private IEnumerator ThrowRightRoutine(JungleExpedition.RoutineParam param, bool resumed, Transform trans, int index)
	{
		Quaternion qua = Quaternion.identity;
		Vector3 pos = Vector3.zero;
		Vector3 temp = Vector3.zero;
		this.m_Decoparts.SetRopeUse(param.actionType, true, ref trans);
		this.HideShadow();
		this.PlayLoop(CharaAnime.RopeHangOnFront);
		while (true)
		{
			if (this.decoparts.IsTurned())
			{
				if (this.m_Decoparts.CheckRopeThrowLeft(param.index))
				{
					break;
				}
			}
			else if (this.m_Decoparts.CheckRopeThrowRight(param.index))
			{
				break;
			}
			qua = Quaternion.AngleAxis(trans.localRotation.eulerAngles.z, Vector3.forward);
			qua.z *= this.m_Decoparts.width;
			pos = trans.localPosition + qua * (-Vector3.up * this.m_Decoparts.height);
			temp = this.decoparts.transform.localPosition;
			pos.z = temp.z + this.routeParam.path[index].z;
			temp.z = 0f;
			base.SetPosition(pos + temp);
			base.SetRotate(trans.localEulerAngles.z);
			yield return null;
		}
		this.m_Decoparts.SetRopeUse(param.actionType, false, ref trans);
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		this.AdjustmentHeight(trans, index, this.m_Decoparts.height2);
		this.PlayLoop(CharaAnime.Jump2);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Arcs the character from its current position to path[index], straightening its rotation
	/// during the flight, then idles, plays one or two glad animations and walks to path[index +
	/// 1]; callers must supply a route with that next entry.
	/// </summary>
	private IEnumerator JumpRoutine(JungleExpedition.RoutineParam param, bool resumed, int index)
	{
		Vector3 cur = base.GetPosition();
		// Quadratic curve whose control point is the midpoint of start and target raised by twice
		// JumpVector, giving the arc above the straight line.
		Bezier2 bez = new Bezier2(cur, (cur + base.TransformPoint(this.routeParam.path[index])) * 0.5f + Character.JumpVector * 2f, base.TransformPoint(this.routeParam.path[index]));
		float speed = 9.748491f;
		// Flight time scales with curve length: a length of 19.5 at this speed gives about 2
		// seconds.
		float time = bez.GetLength() / speed;
		float defAngle = base.GetRotate();
		for (float t = 0f; t <= time; t += Time.deltaTime)
		{
			float ratio = Mathf.Clamp01(t / time);
			base.SetPosition(bez.GetPointAtTime(ratio));
			// The angle is taken back to zero by the short way: 300 degrees rises to 360 (300 +
			// 0.5 * 60 = 330 at halfway), while 40 degrees falls to 0 (20 at halfway).
			if (defAngle >= 180f)
			{
				base.SetRotate(ratio * (360f - defAngle) + defAngle);
			}
			else
			{
				base.SetRotate((1f - ratio) * defAngle);
			}
			yield return null;
		}
		// Per-frame steps rarely land exactly on time, so rotation and position are snapped to
		// their final values after the loop.
		base.SetRotate(0f);
		base.SetPosition(base.TransformPoint(this.routeParam.path[index]));
		yield return null;
		// Float Range includes both ends, so the idle lasts between 0.5 and 2 seconds.
		float waitTime = UnityEngine.Random.Range(0.5f, 2f);
		this.PlayLoop(CharaAnime.Wait);
		while (waitTime > 0f)
		{
			waitTime -= Time.deltaTime;
			yield return null;
		}
		// Integer Range excludes the upper bound, so the glad animation plays once or twice.
		int loopCount = UnityEngine.Random.Range(1, 3);
		while (loopCount > 0)
		{
			loopCount--;
			this.PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
		}
		this.GotoWalkLinerNoNormalize(base.TransformPoint(this.routeParam.path[index + 1]), null, 1f);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Places the character below trans by height, using the character's current rotation rather
	/// than the rope's, with the same depth rule as the hang loops.
	/// </summary>
	private void AdjustmentHeight(Transform trans, int index, float height)
	{
		Vector3 pos = Vector3.zero;
		Vector3 temp = Vector3.zero;
		Quaternion qua = Quaternion.identity;
		qua = Quaternion.AngleAxis(base.GetRotate(), Vector3.forward);
		qua.z *= this.m_Decoparts.width;
		pos = trans.localPosition + qua * (-Vector3.up * height);
		temp = this.decoparts.transform.localPosition;
		pos.z = temp.z + this.routeParam.path[index].z;
		temp.z = 0f;
		base.SetPosition(pos + temp);
	}

	/// <summary>
	/// Jumps from the entry point to path[0], idles, plays a random emote, jumps to path[1], emotes
	/// again, then makes a higher jump to path[2].
	/// </summary>
	private IEnumerator WoodWalk1Routine(JungleExpedition.RoutineParam param, bool resumed)
	{
		this.GotoRunningLiner(base.TransformPoint(this.routeParam.entryPoint), false, true);
		yield return null;
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		Vector3 position = base.GetPosition();
		// Unlike the rope routines, the depth of path[0] is added to the current z rather than
		// combined with the decoration's z.
		position.z += this.routeParam.path[0].z;
		base.SetPosition(position);
		this.PlayJumpMotionAsync(base.TransformPoint(this.routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		this.PlayAnimeAsync(CharaAnime.Wait, false);
		yield return null;
		float waitTime = UnityEngine.Random.Range(0.5f, 2f);
		while (waitTime > 0f)
		{
			waitTime -= Time.deltaTime;
			yield return null;
		}
		// Range(0, 100) yields 0 to 99: 0 to 20 plays Sing (21 chances), 21 to 40 HipDance (20),
		// and the remaining 59 play Glad.
		int rnd = UnityEngine.Random.Range(0, 100);
		if (rnd <= 20)
		{
			this.PlayAnimeAsync(CharaAnime.Sing, false);
			yield return null;
		}
		else if (rnd <= 40)
		{
			this.PlayAnimeAsync(CharaAnime.HipDance, false);
			yield return null;
		}
		else
		{
			this.PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
		}
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		this.PlayJumpMotionAsync(base.TransformPoint(this.routeParam.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		rnd = UnityEngine.Random.Range(0, 100);
		if (rnd <= 20)
		{
			this.PlayAnimeAsync(CharaAnime.Sing, false);
			yield return null;
		}
		else if (rnd <= 40)
		{
			this.PlayAnimeAsync(CharaAnime.HipDance, false);
			yield return null;
		}
		else
		{
			this.PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
		}
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		// The final jump uses a height of 4 instead of the default jump height.
		this.PlayJumpMotionAsync(base.TransformPoint(this.routeParam.path[2]), DEFAULT_JUMP_SPEED, 4f, null);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Same pattern as WoodWalk1Routine with one extra hop: jumps to path[0] and path[1] before the
	/// first emote, to path[2] before the second, and a higher final jump to path[3].
	/// </summary>
	private IEnumerator WoodWalk2Routine(JungleExpedition.RoutineParam param, bool resumed)
	{
		this.GotoRunningLiner(base.TransformPoint(this.routeParam.entryPoint), false, true);
		yield return null;
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		Vector3 position = base.GetPosition();
		position.z += this.routeParam.path[0].z;
		base.SetPosition(position);
		this.PlayJumpMotionAsync(base.TransformPoint(this.routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		this.PlayJumpMotionAsync(base.TransformPoint(this.routeParam.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		this.PlayAnimeAsync(CharaAnime.Wait, false);
		yield return null;
		float waitTime = UnityEngine.Random.Range(0.5f, 2f);
		while (waitTime > 0f)
		{
			waitTime -= Time.deltaTime;
			yield return null;
		}
		// Same odds as in WoodWalk1Routine: about 21% Sing, 20% HipDance, 59% Glad.
		int rnd = UnityEngine.Random.Range(0, 100);
		if (rnd <= 20)
		{
			this.PlayAnimeAsync(CharaAnime.Sing, false);
			yield return null;
		}
		else if (rnd <= 40)
		{
			this.PlayAnimeAsync(CharaAnime.HipDance, false);
			yield return null;
		}
		else
		{
			this.PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
		}
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		this.PlayJumpMotionAsync(base.TransformPoint(this.routeParam.path[2]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		rnd = UnityEngine.Random.Range(0, 100);
		if (rnd <= 20)
		{
			this.PlayAnimeAsync(CharaAnime.Sing, false);
			yield return null;
		}
		else if (rnd <= 40)
		{
			this.PlayAnimeAsync(CharaAnime.HipDance, false);
			yield return null;
		}
		else
		{
			this.PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
		}
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		// Final jump height is 4 here as well, landing on path[3].
		this.PlayJumpMotionAsync(base.TransformPoint(this.routeParam.path[3]), DEFAULT_JUMP_SPEED, 4f, null);
		yield return null;
		yield break;
	}
}
