/*
 * Hands out seats on a bath prop: each seat in sitPoints has a flag in sits that IsUsable sets
 * when it gives a character a route and Finish clears when that character leaves. The prop counts
 * as busy once any seat is taken. IsBusyByEntryPoint and IsPlayingAnimation report busy only when
 * every seat is taken. Awake must run before IsUsable or the busy checks, since it sizes the flags
 * to match sitPoints.
 */
using UnityEngine;
using System.Linq;

public class WoodBath : DecopartsManager
{
	public class RoutineParam
	{
		public int index;

		public Vector3 entryPoint;
		public Vector3 stairPoint;
		public Vector3 sitPoint;
		public Vector3 exitPoint;

		public float sitTime;
		public float stayPointReachTime;
		public float stayAnimTime;

		public GameObject ripple;
		public Vector3 ripplePoint;

		public Vector3 ripplePoint1;
	}

	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Vector3 m_StairPoint;
	[SerializeField] private Vector3 m_StayPoint;
	[SerializeField] private Vector3[] sitPoints;
	private bool[] sits;
	[SerializeField] private Vector3 m_ExitPoint;
	[SerializeField] private GameObject m_Ripple;
	[SerializeField] private Vector3 m_RipplePoint;
	[SerializeField] private Vector3 m_RipplePoint1;
	[SerializeField] private float[] offsetOfEachChara;		// キャラごとのオフセット

	[SerializeField] private float m_ThresholdPointReachTime = 0.05f;
	[SerializeField] private float m_SitTime = 0.05f;
	[SerializeField] private CharacterState changeState=CharacterState.Decoparts_WoodBath;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[]{m_EntryPoint});
	}

	public override bool IsBusy()
	{
		for (int i = 0; i < sitPoints.Length; i++) {
			if (sits [i])
				return true;
		}
		return false;
	}
	public override bool IsAllBusy()
	{
		for (int i = 0; i < sitPoints.Length; i++) {
			if (!sits [i])
				return false;
		}
		return true;
	}
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy ();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy ();
	}

	/// <summary>
	/// Does nothing for an out-of-range index or before Awake has created the flags.
	/// </summary>
	public void Finish(int n)
	{
		if (sits != null && 0 <= n && sits.Length > n)
		{
			sits [n] = false;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		sits = new bool[sitPoints.Length];
	}

	//キャラの座る位置の　ずれのオフセット
	private Vector3 AdjustPos(Vector3 pos, int index)
	{
		//設定した位置にずれないため、オフセットの値取る
		float zOffset = 0f;
		// Seats past the end of offsetOfEachChara get no shift; e.g. with offsets {0, 0.1}, seat 1
		// moves 0.1 along z and seat 2 stays put.
		if (index < offsetOfEachChara.Length) {
			zOffset = offsetOfEachChara.ElementAtOrDefault(index);
		}
		pos.z += zOffset;
		
		return pos;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy ()) {
			return null;
		} else {
			Vector3 vec = chara.transform.localPosition - transform.localPosition;
			Vector3 entryPoint = RevisionTurn(m_EntryPoint);

			//キャラの席について上から確認する
			for (int i = 0; i < sitPoints.Length; ++i) 
			{
				// The distance test does not depend on the seat, so a character too far from the
				// single entry point gets null at the first free seat instead of trying others. A
				// close one takes the lowest-numbered free seat.
				if (sits [i])
					continue;
				//チェックしているキャラとのDistance計算
				if ((entryPoint - vec).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
					return null;
				}

				// Claimed before the route is built; only Finish with this index frees it again.
				sits [i] = true;
				RoutineParam param = new RoutineParam ();

				Vector3 stairPoint = AdjustPos (m_StairPoint, i);
				Vector3 exitPoint = AdjustPos (m_ExitPoint, i);

				param.index = i;
				param.entryPoint = entryPoint;
				param.stairPoint = RevisionTurn (stairPoint);
				param.sitPoint = RevisionTurn (sitPoints [i]);
				param.exitPoint = RevisionTurn (exitPoint);

				param.sitTime = m_SitTime;
				param.ripple = m_Ripple;
				param.ripplePoint = m_RipplePoint;
				param.ripplePoint1 = m_RipplePoint1;

				return CreateParam (changeState, param);
			}
			return null;
		}
	}

	public bool IsAnimating()
	{
		return GetComponent<Animation> ().isPlaying;
	}
}
