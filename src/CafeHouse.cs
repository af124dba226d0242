/*
 * Runs a decoration building that takes in nearby characters up to a capacity and gives each one a
 * scripted action. Each action is a slot recorded as one bit in m_asignBit. IsUsable reserves the
 * lowest free slot and builds a CharaScript whose callbacks report back here. Characters then send
 * events that open or close the door, query whether every action slot is taken, and switch to
 * another slot through GetAdditionalCommand. Finish frees the slot when a character is done. The
 * door, lights, particles and random animations follow m_EnteringCount and m_OpenDoorRequestCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CafeHouse : DecopartsManager
{
	/// <summary>
	/// The values are bit positions in m_asignBit, and MAX bounds the slot search. ALL_FLAG (31)
	/// masks bits 0 to 4, which are the terrace, room and roof slots; the two wait slots are not
	/// included.
	/// </summary>
	private enum ActionNo
	{
		TERRACE_RIGHT		= 0,
		TERRACE_LEFT		= 1,
		ROOM_RIGHT			= 2,
		ROOM_LEFT			= 3,
		ROOF				= 4,
		WAIT_0				= 5,
		WAIT_1				= 6,
		MAX					= 7,
		ALL_FLAG			= 31,
	};

	private CharacterState changeState = CharacterState.Decoparts_Script;

	[SerializeField]
	private Vector3 m_entryPoint;
	[SerializeField]
	private List<Vector3> m_posList;
	[SerializeField]
	protected float m_ThresholdPointReachTime = 0.8f;
	[SerializeField]
	protected float m_StayPointReachTime = 0.8f;
	[SerializeField]
	protected float m_StayAnimTime = 0.8f;
	[SerializeField]
	protected int m_MaxEnteringCount = 2;
	[SerializeField]
	protected int m_MinStayCount = 3;
	[SerializeField]
	protected int m_MaxStayCount = 5;
	[SerializeField]
	protected float m_ExitRoomInterval = 1.0f;
	[SerializeField]
	protected GameObject m_CloseDoorObject;
	[SerializeField]
	protected GameObject m_OpenDoorObject;
	[SerializeField]
	protected GameObject m_LightUpWindow;
	[SerializeField]
	protected GameObject m_LightDownWindow;
	[SerializeField]
	private float m_AnimeMinTime = 4.0f;
	[SerializeField]
	private float m_AnimeMaxTime = 20.0f;

	[SerializeField]
	protected Animation[] m_AnimationList;

	[SerializeField]
	private bool m_isAutoDirection;

	[SerializeField]
	private CharaScriptData m_terraceLeftParam;
	[SerializeField]
	private CharaScriptData m_terraceRightParam;
	[SerializeField]
	private CharaScriptData m_roomLeftParam;
	[SerializeField]
	private CharaScriptData m_roomRightParam;
	[SerializeField]
	private CharaScriptData m_roofParam;
	[SerializeField]
	private CharaScriptData m_wait0Param;
	[SerializeField]
	private CharaScriptData m_wait1Param;
	[SerializeField]
	private bool m_isStayAnimation = true;
	[SerializeField]
	private List<GameObject> m_lightObjects = new List<GameObject>();
	[SerializeField]
	private List<GameObject> m_particles = new List<GameObject>();
	[SerializeField]
	private int m_subAnimeProb = 20;
	[SerializeField]
	private List<Animation> m_subAnimation = new List<Animation>();

	/// <summary>
	/// Bit i is set while some character holds ActionNo i. It is set when a slot is reserved, and
	/// cleared by Finish or when the character switches slots.
	/// </summary>
	private int m_asignBit;
	/// <summary>
	/// Counts characters that were admitted and have not finished yet; IsBusy, IsAllBusy, the
	/// lights and the particles all read it.
	/// </summary>
	protected int m_EnteringCount;
	/// <summary>
	/// Counts nested OpenDoor calls, so the door closes only when every opener has called
	/// CloseDoor.
	/// </summary>
	private int m_OpenDoorRequestCount;
	private int m_LockRequestCount;
	private float m_LastExitTime;

	/// <summary>
	/// Travels with each script so the callbacks know which slot the character holds; asignNo is
	/// rewritten whenever the character switches slots.
	/// </summary>
	private class UserData
	{
		public int		asignNo;
	}

	public override Vector3[] GetEntryPoints()
	{
		return this.RevisionTurn(new Vector3[] { m_entryPoint });
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// All entry points report the same state because the one entry point shares a single capacity.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int _asignNo)
	{
		// The count is lowered before ToggleLightUp so the lights reflect only the characters
		// still inside.
		--m_EnteringCount;
		ToggleLightUp();
		m_asignBit &= ~(1 << (_asignNo & 31));
		if (!IsBusy())
		{
			foreach(GameObject particle in m_particles)
			{
					particle.SetActive(false);
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
		m_asignBit = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		// Returns null if the building is full, if capacity is zero, or if the character is
		// farther than ENTRY_DISTANCE_LIMIT_SQR from the rotated entry point; the comparison uses
		// squared distances.
		if (IsAllBusy()) return null;
		// 入店位置と現在位置から入店可能か判定
		Vector3 delta = chara.transform.localPosition - this.transform.localPosition;
		if (0 < m_MaxEnteringCount)
		{
			if ((RevisionTurn(m_entryPoint) - delta).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				return null;
			}
			// Runs before m_EnteringCount is incremented, so the particles switch on only for the
			// first entrant.
			if (!IsBusy())
			{
				foreach(GameObject particle in m_particles)
				{
					particle.SetActive(true);
				}
			}

			ActionNo actionNo = ActionNo.TERRACE_RIGHT;
			// Reserves the lowest clear bit. For example, with m_asignBit 1 (slot 0 taken), slot 1
			// is chosen, the mask becomes 3, and the character gets TERRACE_LEFT.
			for (int i = 0; i < (int)ActionNo.MAX; ++i) {
				if ((m_asignBit & (1 << i)) == 0) {
					actionNo = (ActionNo)i;
					m_asignBit |= 1 << (i & 31);
					break;
				}
			}
			CharaScript script = this.GetCharaParam(actionNo);
			script.onMoving = (_data) =>
			{
				this.ResetDoor();
			};
			script.onFinish = (_data) =>
			{
				UserData userData = (UserData)_data;
				this.Finish(userData.asignNo);
			};
			script.recvEvent = this.OnCharacterEvent;
			script.getCommand = this.GetAdditionalCommand;
			// The increment is undone only by Finish, which runs through the script's onFinish
			// callback.
			m_EnteringCount++;
			return this.CreateParam(this.changeState, script);
		}
		return null;
	}

	/// <summary>
	/// Positions pass through RevisionTurn so they follow the building's turn. userData.asignNo
	/// records the slot that the callbacks later free.
	/// </summary>
	private CharaScript GetCharaParam(ActionNo no)
	{
		CharaScript script = new CharaScript();
		script.entryPoint = this.RevisionTurn(m_entryPoint);
		script.posList = this.RevisionTurn(m_posList);

		UserData userData = new UserData();

		switch(no) {
		case ActionNo.TERRACE_LEFT:
			script.cmdList = this.GetDataTerraceLeft();
			userData.asignNo = (int)ActionNo.TERRACE_LEFT;
			script.userData = userData;
			break;
		case ActionNo.TERRACE_RIGHT:
			script.cmdList = this.GetDataTerraceRight();
			userData.asignNo = (int)ActionNo.TERRACE_RIGHT;
			script.userData = userData;
			break;
		case ActionNo.ROOM_LEFT:
			script.cmdList = this.GetDataRoomLeft();
			userData.asignNo = (int)ActionNo.ROOM_LEFT;
			script.userData = userData;
			break;
		case ActionNo.ROOM_RIGHT:
			script.cmdList = this.GetDataRoomRight();
			userData.asignNo = (int)ActionNo.ROOM_RIGHT;
			script.userData = userData;
			break;
		case ActionNo.ROOF:
			script.cmdList = this.GetDataRoof();
			userData.asignNo = (int)ActionNo.ROOF;
			script.userData = userData;
			break;
		case ActionNo.WAIT_0:
			script.cmdList = m_wait0Param;
			userData.asignNo = (int)ActionNo.WAIT_0;
			script.userData = userData;
			break;
		case ActionNo.WAIT_1:
			script.cmdList = m_wait1Param;
			userData.asignNo = (int)ActionNo.WAIT_1;
			script.userData = userData;
			break;
		}

		return script;
	}

	/// <summary>
	/// Event 0 opens the door and event 1 closes it. Event 2 returns false only when slots 0 to 4
	/// are all held, for example with a mask of 31 or 95. Any other number returns true.
	/// </summary>
	private bool OnCharacterEvent(int eventNo)
	{
		switch (eventNo) {
		case 0:
			this.OpenDoor();
			break;
		case 1:
			this.CloseDoor();
			break;
		case 2:
			if ((m_asignBit & (int)ActionNo.ALL_FLAG) == (int)ActionNo.ALL_FLAG)
			{
				return false;
			}
			break;
		}
		return true;
	}

	private CharaScriptData GetAdditionalCommand(int next, object _userData)
	{
		ActionNo actionNo = ActionNo.TERRACE_RIGHT;
		// A new slot is reserved before the old one is released, so the character cannot get its
		// current slot back. Example: with mask 0b00101 and the character on slot 2, slot 1 is
		// reserved (0b00111), bit 2 is cleared (0b00011), and asignNo becomes 1.
		if (next == -1) {
			UserData userData = (UserData)_userData;
			// 次の予約をセット
			for (int i = 0; i < (int)ActionNo.MAX; ++i) {
				if ((m_asignBit & (1 << i)) == 0) {
					actionNo = (ActionNo)i;
					m_asignBit |= 1 << (i & 31);
					break;
				}
			}
			// Only cmdList from this script is used; its callbacks are dropped because the
			// original script's callbacks stay in place.
			CharaScript script = GetCharaParam(actionNo);
			// 自身の予約をクリア
			m_asignBit &= ~(1 << (userData.asignNo & 31));
			userData.asignNo = (int)actionNo;
			return script.cmdList;
		} else {
			// An explicit next slot is used as given, without checking its bit; its bit is set
			// after the old slot is cleared.
			actionNo = (ActionNo)next;
			CharaScript script = this.GetCharaParam(actionNo);
			UserData userData = (UserData)_userData;
			// 自身の予約をクリア
			m_asignBit &= ~(1 << (userData.asignNo & 31));
			m_asignBit |= 1 << ((int)actionNo & 31);
			userData.asignNo = (int)actionNo;
			return script.cmdList;
		}
	}

	private CharaScriptData GetDataTerraceLeft()
	{
		return m_terraceLeftParam;
	}

	private CharaScriptData GetDataTerraceRight()
	{
		return m_terraceRightParam;
	}

	private CharaScriptData GetDataRoomRight()
	{
		return m_roomRightParam;
	}

	private CharaScriptData GetDataRoomLeft()
	{
		return m_roomLeftParam;
	}

	private CharaScriptData GetDataRoof()
	{
		return m_roofParam;
	}

	/// <summary>
	/// Lock and unlock requests are counted so that nested pairs balance; PlayTapAnimation does
	/// nothing while the count is above zero.
	/// </summary>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		// Each open adds one request, which a later CloseDoor call must take away.
		m_OpenDoorRequestCount++;
		foreach(GameObject light in m_lightObjects)
		{
			light.SetActive(true);
		}
	}

	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;
		// The closed look returns only once every open request has been matched, and the count is
		// clamped at zero. Both random-animation coroutines are started on every call, even when
		// the door stays open.
		if (m_OpenDoorRequestCount <= 0)
		{
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
			m_OpenDoorRequestCount = 0;
		}
		ToggleLightUp();
		StartCoroutine(RandomAnimationPlay());
		StartCoroutine(RandomSubAnimation());
	}

	/// <summary>
	/// Clears all open requests at once and restores the closed, unlit state; onMoving calls this
	/// when a character starts moving.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
		if(m_LightDownWindow != null && m_LightUpWindow != null)
		{
			m_LightUpWindow.SetActive(false);
			m_LightDownWindow.SetActive(true);
		}
		foreach(GameObject light in m_lightObjects)
		{
			light.SetActive(false);
		}
		StopAnimate();
	}

	public bool CanExitRoom()
	{
		// Allows at most one exit per m_ExitRoomInterval. For example, with an interval of 1.0 and
		// the last exit at 10.0, a call at 10.5 returns false and a call at 11.2 returns true and
		// records 11.2.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation()
	{
		if (!this.IsAnimating() && !this.IsLockingAnimation())
		{
			// Each tap clip is played only if the component actually has it.
			if (this.GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				this.GetComponent<Animation>().Play("DecopartsTap");
			}
			if (this.GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				this.GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}
	public virtual void ToggleLightUp()
	{
		// The window pair is switched only when both objects are assigned; the light objects
		// follow IsBusy either way.
		if (m_LightDownWindow != null && m_LightUpWindow != null)
		{
			m_LightUpWindow.SetActive(IsBusy());
			m_LightDownWindow.SetActive(!IsBusy());
		}

		foreach(GameObject light in m_lightObjects)
		{
			light.SetActive(IsBusy());
		}
	}

	/// <summary>
	/// Runs for a random span between m_AnimeMinTime and m_AnimeMaxTime. Each pass picks a random
	/// entry; if that entry is idle it plays and the routine waits for the clip's length, otherwise
	/// it waits one frame.
	/// </summary>
	public virtual IEnumerator RandomAnimationPlay()
	{
		if (m_AnimationList.Length > 0) 
		{
			float time = Random.Range(m_AnimeMinTime,m_AnimeMaxTime);
			float t = 0f;

			while(t < time)
			{
				t += Time.deltaTime;
				int count = Random.Range(0, m_AnimationList.Length);
				if (!m_AnimationList[count].isPlaying)
				{
					m_AnimationList[count].Play();
					yield return new WaitForSeconds(m_AnimationList[count].clip.length);
				}
				else
				{
					yield return null;
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Every half second while the building is busy, each idle sub-animation rolls 0 to 99 and
	/// plays if the roll is no more than m_subAnimeProb; the loop ends once nobody is inside.
	/// </summary>
	public virtual IEnumerator RandomSubAnimation()
	{
		if(m_subAnimation.Count > 0)
		{
			while(IsBusy())
			{
				foreach(Animation anim in m_subAnimation)
				{
					if(!anim.isPlaying)
					{
						int rnd = Random.Range(0,100);
						if(rnd <= m_subAnimeProb)
						{
							anim.Play();
						}
					}
				}
				yield return new WaitForSeconds(0.5f);
			}
		}
	}

	private void StopAnimate()
	{
		if (m_AnimationList.Length > 0 && m_AnimationList != null) 
		{
			for (int i = 0; i < m_AnimationList.Length; ++i) 
			{
				m_AnimationList[i].Stop();
			}
		}
	}

	public bool IsAnimating()
	{
		return this.GetComponent<Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
