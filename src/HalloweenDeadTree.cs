/*
 * Dead-tree decoration using the same single-entry capacity scheme as the other Halloween
 * decorations. IsUsable reserves a slot and hands CreateParam the turned entry, jump and exit
 * points, both branch animations and the jump height, and Finish frees the slot. The branch
 * helpers are public and separate, so the routine decides when to shake the branches and when to
 * reset them.
 */
using UnityEngine;

public class HalloweenDeadTree : DecopartsManager
{
	/// <summary>
	/// 入るタイミング
	/// </summary>
	[SerializeField]
	private Vector3 m_EntryPoint;

	/// <summary>
	/// 飛び跳ねるタイミング
	/// </summary>
	[SerializeField]
	private Vector3 m_JumpPoint;

	/// <summary>
	/// 出るタイミング
	/// </summary>
	[SerializeField]
	private Vector3 m_ExitPoint;

	[SerializeField]
	private Animation LeftAnimation;

	[SerializeField]
	private Animation RightAnimation;

	/// <summary>
	/// Fixed resting local position shared by both branches. IvySetDefault restores this value
	/// rather than a position saved at start-up.
	/// </summary>
	private Vector3 IvyDefaultPosition = new Vector3(0, 0,-0.02f);

	/// <summary>
	/// デコレーションを使用中のキャラの数。
	/// </summary>
	private int m_EnteringCount;

	private int m_LockRequestCount;

	[SerializeField]
	private int m_MaxEnteringCount = 1;

	private float m_LastExitTime = 0;

	[SerializeField]
	private float m_JumpHeight = 1.0f;

	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 jumpPoint;

		public Vector3 exitPoint;

		public Animation LeftAnimation;

		public Animation RightAnimation;

		public float jumpHeight;
	}

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_HalloweenDeadTree;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new[] {m_EntryPoint});
	}

	public override bool IsBusy()
	{
		return (m_EnteringCount > 0);
	}

	public override bool IsAllBusy()
	{
		return (m_EnteringCount >= m_MaxEnteringCount);
	}

	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Only releases the slot; nothing is reset here, so IvySetDefault has to be called on its own.
	/// </summary>
	public void Finish()
	{
		m_EnteringCount--;
	}

	protected override void Awake()
	{
		base.Awake();

		//	初期化。
		m_EnteringCount = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			//	誰かが使用中。
			return null;
		}

		//	キャラとギミックの距離。
		Vector3 localVect = chara.transform.localPosition - transform.localPosition;


		Vector3 entryPoint = RevisionTurn(m_EntryPoint);

		if (m_MaxEnteringCount > 0)
		{
			if ((entryPoint - localVect).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				//	入口がキャラから遠すぎる。
				return null;
			}
			// Counted before returning, so the next IsUsable call sees the tree as taken even
			// before the routine starts.
			m_EnteringCount++;

			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			routineParam.jumpPoint = RevisionTurn(m_JumpPoint);
			routineParam.exitPoint = RevisionTurn(m_ExitPoint);

			//	枝の揺れアニメーションを渡す
			routineParam.LeftAnimation = LeftAnimation;
			routineParam.RightAnimation = RightAnimation;

			//	ジャンプの高さ
			routineParam.jumpHeight = m_JumpHeight;

			return CreateParam(changeState, routineParam);
		}

		return null;
	}

	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	//イベント終了後に発行される枝の揺れアニメーションを初期化
	public void IvySetDefault()
	{
		//	座標
		LeftAnimation.transform.localPosition = IvyDefaultPosition;
		// This sets the world rotation to identity, not the local one.
		LeftAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);
		RightAnimation.transform.localPosition = IvyDefaultPosition;
		RightAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	public void IvyShakeAnimation()
	{
		// Each branch plays the clip named after its own GameObject, so each Animation needs a
		// clip with exactly that name.
		LeftAnimation.Play(LeftAnimation.transform.name);
		RightAnimation.Play(RightAnimation.transform.name);
	}
}
