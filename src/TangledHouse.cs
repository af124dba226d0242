/*
 * Runs a decoration house where each entry point is a separate slot for one character. IsUsable
 * picks the first free entry point within the base class distance limit, reserves its bit in
 * m_UseMask and builds a RoutineParam from the matching template in m_Params, with every point
 * converted by TransformPoint. The result goes to CreateParam with the Decoparts_TangledHouse
 * state. Finish clears the bits it is given, and the tap animation only plays while no slot is
 * reserved.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class TangledHouse : DecopartsManager {
	public enum ActionType {
		TO_ROPE,
		RIDE,
		TO_IN,
		WAIT,
		LOOKON,
		TO_ROOF,
		SLEEP,
		TO_TOP,
		TO_EXIT_POINT,
		TO_EXIT,
		END,
	}

	[Serializable]
	public class RoutineParam : ICloneable {
		public int characterIndex;
		public int useMask;
		public Vector3 entryPoint;
		// 降りる
		public Vector3 ropeStartPoint;
		public Vector3 ropeEndPoint;
		// ドアを開けて入る
		public Vector3 doorStartPoint;
		public Vector3 doorThreshouldPoint;
		public Vector3 doorEndPoint;
		// 見つめ合う
		public Vector3 lookOnStartPoint;
		public Vector3 lookOnThreshouldPoint;
		public Vector3 lookOnEndPoint;
		// 屋根に登る
		public Vector3 toRoofStartPoint;
		public Vector3 toRoofThreshouldPoint;
		public Vector3 toRoofEndPoint;
		// 眠る
		public List<Vector3> sleepThrethouldPoints;
		public Vector3 sleepPoint;
		// 屋根から降りる
		public Vector3 exitStartPoint;
		public float flipStartTime; // 時間
		public Vector3 exitThrethouldPoint;
		// 住処の外へ出る
		public Vector3 exitEndPoint;

		public object Clone()
		{
			// Returns a fresh RoutineParam carrying only flipStartTime from the template; the
			// member-wise copy itself is not returned. IsUsable then fills every point field and
			// builds sleepThrethouldPoints as a new list, so the result shares no list with the
			// serialized template.
			RoutineParam clone = (RoutineParam)this.MemberwiseClone();
			
			RoutineParam copy = new RoutineParam ();
			copy.flipStartTime = clone.flipStartTime;

			return copy;
		}

	}

	/// <summary>
	/// 利用するまでのディレイ時間
	/// </summary>
	public float m_WaitTimeBeforeRope = 0.5f;
	public float m_WaitTimeBeforeDoor = 0.5f;
	public float m_WaitTimeLookOn	= 2.0f;
	public float m_WaitTimeAfterLookOn = 2.0f;

	/// <summary>
	/// 屋根へ上がるときの移動時間
	/// </summary>
	public float m_ActionTimeToRoofThrethould = 1.0f;

	/// <summary>
	/// 睡眠のタイミングで入れるキューブ状のブロックの変形、移動に掛ける時間
	/// </summary>
	public float m_ActionTimeSleep = 1.0f;

	/// <summary>
	/// 穴から外にジャンプ移動する際の時間のオフセット
	/// </summary>
	public float m_ToExitJumpTimeOffset = 0;

	/// <summary>
	/// 穴の降りた場所から玄関へジャンプ移動する際の高さ
	/// </summary>
	public float m_ToDoorJumpVector = 1.7f;

	/// <summary>
	/// 穴の出口から地上へジャンプ移動する際の高さ
	/// </summary>
	public float m_ToExitJumpVector = 3.0f;

	/// <summary>
	/// 地上にキャラクタが屋根にいるとき、寝る時間
	/// </summary>
	public float m_MinSleepTime = 1.0f;
	public float m_MaxSleepTime = 1.0f;

	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;

	/// <summary>
	/// One template per entry point, matched by index; IsUsable reads m_Params[i] for the entry
	/// point it reserves, so this list needs at least as many elements as m_EntryPoints.
	/// </summary>
	[SerializeField]
	private List<RoutineParam> m_Params = new List<RoutineParam>();
	[SerializeField]
	private List<Vector3> m_EntryPoints;

	private int m_UseMask;

	protected override void Awake() {
		base.Awake();
		m_UseMask = 0;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	/// <summary>
	/// キャラから利用可能かどうか判定される
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara) {
		if(IsAllBusy()) {
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		for(int i = 0; i < m_EntryPoints.Count; ++i) {
			// 利用中ならスキップ
			if(IsBusyByEntryPoint(i)) continue;

			// XZ で比較する
			Vector3 entDiff = RevisionTurn(m_EntryPoints[i]) - charaPos;
			if(entDiff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam clone = (RoutineParam)m_Params[i].Clone();
			clone.characterIndex = i;
			// Entry point 2 gives useMask 4; the character must pass that value back to Finish to
			// free the slot.
			clone.useMask = (1 << i);
			clone.entryPoint = TransformPoint(m_EntryPoints[i]);

			clone.ropeStartPoint = TransformPoint(m_Params[i].ropeStartPoint);
			clone.ropeEndPoint = TransformPoint(m_Params[i].ropeEndPoint);
			clone.doorStartPoint = TransformPoint(m_Params[i].doorStartPoint);
			clone.doorThreshouldPoint = TransformPoint(m_Params[i].doorThreshouldPoint);
			clone.doorEndPoint = TransformPoint(m_Params[i].doorEndPoint);
			clone.lookOnStartPoint = TransformPoint(m_Params[i].lookOnStartPoint);
			clone.lookOnThreshouldPoint = TransformPoint(m_Params[i].lookOnThreshouldPoint);
			clone.lookOnEndPoint = TransformPoint(m_Params[i].lookOnEndPoint);
			clone.toRoofStartPoint = TransformPoint(m_Params[i].toRoofStartPoint);
			clone.toRoofThreshouldPoint = TransformPoint(m_Params[i].toRoofThreshouldPoint);
			clone.toRoofEndPoint = TransformPoint(m_Params[i].toRoofEndPoint);
			// TransformPoint is applied to the whole array and turned back into a list; a null
			// template list throws here.
			clone.sleepThrethouldPoints = TransformPoint(m_Params[i].sleepThrethouldPoints.ToArray()).ToList();
			clone.sleepPoint = TransformPoint(m_Params[i].sleepPoint);
			clone.exitStartPoint = TransformPoint(m_Params[i].exitStartPoint);
			clone.flipStartTime = m_Params[i].flipStartTime; // 時間
			clone.exitThrethouldPoint = TransformPoint(m_Params[i].exitThrethouldPoint);
			clone.exitEndPoint = TransformPoint(m_Params[i].exitEndPoint);

			// The bit is set before returning, so a non-null result is already a reservation.
			m_UseMask |= clone.useMask;

			return CreateParam(CharacterState.Decoparts_TangledHouse, clone);
		}

		return null;
	}

	public override bool IsBusy()
	{
		return m_UseMask != 0; 
	}
	public override bool IsAllBusy()
	{
		// checkMask has one bit per entry point, e.g. 3 entry points give 7; the house is all busy
		// only when all of those bits are set.
		int checkMask = ((1 << m_EntryPoints.Count) - 1);
		return (m_UseMask & checkMask) == checkMask; 
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0; 
	}

	public override bool IsPlayingAnimation()
	{
		// Reports animation playing only when all slots are reserved.
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		m_UseMask &= ~useMask;
	}
	
	/// <summary>
	/// 入り口でのタッチ時専用のアニメーション再生
	/// </summary>
	public void PlayTapAnimation()
	{
		// 利用中なら再生しない
		if(IsBusy()) return;

		// Any reserved slot blocks the tap animation, and DecopartsTap is played only if the
		// Animation component has that clip.
		if(GetComponent<Animation>().GetClip("DecopartsTap") != null) {
			GetComponent<Animation>().Play("DecopartsTap");
		}
	}
}
