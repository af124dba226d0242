/*
 * Runs a single-user deco part where a character walks to an entry point and waits at a wait point
 * for a time between the configured minimum and maximum. Meanwhile, listed sprite animations can
 * play and listed objects are shown. One flag, m_IsUsing, is set by IsUsable and cleared by
 * Finish. Finish also stops the animations and hides the objects, while StartPlayAnimation is left
 * for callers to invoke.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WaitWithAnimation : DecopartsManager
{
	[Serializable]
	public class SpriteAnimationDefs
	{
		/// <summary>
		/// Clip name that target plays in StartPlayAnimation.
		/// </summary>
		public string name;

		public exSpriteAnimation target;
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 waitPoint;

		public Vector3 lookPoint;

		public float minWaitTime;

		public float maxWaitTime;
	}

	[SerializeField]
	private Vector3 m_EntryPoint;

	[SerializeField]
	private Vector3 m_WaitPoint;

	[SerializeField]
	private Vector3 m_LookPoint;

	[SerializeField]
	private List<SpriteAnimationDefs> m_SpriteAnimation;

	[SerializeField]
	private List<GameObject> m_SpriteObject;

	[SerializeField]
	private float minWaitTime = 5f;

	[SerializeField]
	private float maxWaitTime = 10f;

	private bool m_IsUsing;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[1] { m_EntryPoint });
	}

	public override bool IsBusy()
	{
		return m_IsUsing;
	}

	public override bool IsAllBusy()
	{
		return m_IsUsing;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return m_IsUsing;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		m_IsUsing = false;
	}

	protected override Param IsUsable(Character chara)
	{
		if (m_IsUsing)
		{
			return null;
		}
		Vector3 offset = chara.transform.localPosition - base.transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		// Full 3D squared distance to the turned entry point. A character too far away leaves the
		// part free.
		if ((entryPoint - offset).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		RoutineParam routineParam = new RoutineParam();
		routineParam.entryPoint = entryPoint;
		routineParam.waitPoint = RevisionTurn(m_WaitPoint);
		routineParam.minWaitTime = minWaitTime;
		routineParam.maxWaitTime = maxWaitTime;
		// The flag is set only after the character passes the distance check, so an out-of-range
		// character never claims the part.
		m_IsUsing = true;
		return CreateParam(CharacterState.Decoparts_WaitWithAnimation, routineParam);
	}

	public void Finish()
	{
		m_IsUsing = false;
		EndPlayAnimation();
	}

	public void StartPlayAnimation()
	{
		m_SpriteAnimation.ForEach(delegate(SpriteAnimationDefs obj)
		{
			obj.target.Play(obj.name);
		});
		m_SpriteObject.ForEach(delegate(GameObject obj)
		{
			obj.SetActive(true);
		});
	}

	public void EndPlayAnimation()
	{
		// Undoes StartPlayAnimation: every listed animation is stopped and every listed object
		// hidden.
		m_SpriteAnimation.ForEach(delegate(SpriteAnimationDefs obj)
		{
			obj.target.Stop();
		});
		m_SpriteObject.ForEach(delegate(GameObject obj)
		{
			obj.SetActive(false);
		});
	}
}
