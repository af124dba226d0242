/*
 * Runs a deco that characters can use one at a time or several at once, along with a set of clocks
 * that chime on the hour. IsUsable reserves a free entry slot for a nearby character, bumps
 * enteringCount and returns a RoutineParam of points passed through RevisionTurn; Finish(index)
 * frees that slot again. Door and window visibility are reference-counted through
 * OpenDoor/CloseDoor and OpenWindow/CloseWindow, so each stays open while any holder remains.
 * Update redraws every clock hand every fifth frame and starts the chime coroutine when the minute
 * rolls from 59 to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class AbolishedSchool : DecopartsManager
{
	/// <summary>
	/// Per-use data handed to a character through CreateParam; pointIndex is the slot index that
	/// Finish(int) clears.
	/// </summary>
	public class RoutineParam
	{
		public int pointIndex;
		public Vector3 entryPoint;
		public Vector3[] inPoints;
		public Vector3 actionWaitPoint;
		public Vector3 actionPoint;
		public Vector3[] outPoints;
		public Vector3 exitPoint;
		public CharaAnime anime;
		public float minActionTime;
		public float maxActionTime;
	}

	[Serializable]
	private class Clock
	{
		public exSprite minuteHand;
		public exSprite hourHand;
	}

	[Serializable]
	private class CharacterRoutes
	{
		public Vector3[] route;
	}

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_AbolishedSchool;

	/// <summary>
	/// When true, slots are reserved separately and the deco is busy only once attracts slots are
	/// taken; when false, one entering character makes the whole deco busy.
	/// </summary>
	[SerializeField]
	private bool simultaneousUse;

	/// <summary>
	/// entryPoint, actionWaitPoint, actionPoint and exitPoint are indexed per slot, so each needs
	/// at least attracts elements; inPoints and outPoints are shared by every slot.
	/// </summary>
	[SerializeField]
	private Vector3[] entryPoint;

	[SerializeField]
	private Vector3[] inPoints;

	[SerializeField]
	private Vector3[] outPoints;

	[SerializeField]
	private Vector3[] actionWaitPoint;

	[SerializeField]
	private Vector3[] actionPoint;

	[SerializeField]
	private Vector3[] exitPoint;

	/// <summary>
	/// One element is picked at random per use; a null array falls back to CharaAnime.Wait.
	/// </summary>
	[SerializeField]
	private CharaAnime[] charaAnime;

	[SerializeField]
	private float minActionTime;

	[SerializeField]
	private float maxActionTime;

	[SerializeField]
	private GameObject door_close;

	[SerializeField]
	private GameObject door_open;

	[SerializeField]
	private GameObject window_close;

	[SerializeField]
	private GameObject window_open;

	[SerializeField]
	private string[] animNames;

	[SerializeField]
	private Animation[] phenomAnimations;

	[SerializeField]
	private Animation[] windowAnimations;

	[SerializeField]
	private Clock[] clocks;

	[SerializeField]
	private SoundManager.SE timeSignalSE;

	[SerializeField]
	private float timeSignalInterval;

	/// <summary>
	/// One flag per slot, filled with attracts entries in Awake; true while that slot is reserved.
	/// </summary>
	private List<bool> isEntry = new List<bool>();

	/// <summary>
	/// Slots reserved by IsUsable and not yet released.
	/// </summary>
	private int enteringCount;

	/// <summary>
	/// Reference counts for the open door and open window; the open object shows while its count is
	/// above zero.
	/// </summary>
	private int openingDoorCount;

	private int actionCount;

	private Animation decoAnimation;

	private Quaternion eyeRotateLeft;

	private Quaternion eyeRotateRight;

	/// <summary>
	/// Starts at -1 so the first clock update can never look like a 59-to-0 rollover.
	/// </summary>
	private int beforeMinute = -1;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoint);
	}

	public override bool IsBusy()
	{
		if (simultaneousUse)
		{
			return IsAllBusy();
		}
		return enteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return enteringCount >= attracts;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return isEntry[entryPointIndex];
		}
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	/// <summary>
	/// The count is clamped at zero so an extra call can't drive it negative, and clearing the flag
	/// lets IsUsable hand the slot out again.
	/// </summary>
	public void Finish(int index)
	{
		enteringCount--;
		if (enteringCount < 0)
		{
			enteringCount = 0;
		}
		isEntry[index] = false;
	}

	/// <summary>
	/// Because both counts are zeroed first, CloseDoor and CloseWindow take them to -1, fall into
	/// the closed branch and clamp back to zero, so door and window end up closed.
	/// </summary>
	public void Finish()
	{
		enteringCount = 0;
		for (int i = 0; i < attracts; i++)
		{
			isEntry[i] = false;
		}
		openingDoorCount = 0;
		actionCount = 0;
		CloseDoor();
		CloseWindow();
	}

	protected override void Awake()
	{
		base.Awake();
		enteringCount = 0;
		// isEntry must hold attracts flags before IsUsable or IsBusyByEntryPoint index it.
		for (int i = 0; i < attracts; i++)
		{
			isEntry.Add(false);
		}
		// With both counts still zero, these calls show the closed objects.
		CloseDoor();
		CloseWindow();
		decoAnimation = base.transform.GetComponent<Animation>();
	}

	public bool IsAnimating()
	{
		return decoAnimation.isPlaying;
	}

	public void PlayWindowAnimation(int index)
	{
		// Gated on this object's own Animation component even though the clip plays on
		// windowAnimations[index]; animNames[1] is the window clip prefix.
		if (!(decoAnimation != null) || animNames.Length <= 0 || windowAnimations.Length <= 0)
		{
			return;
		}
		if (!(windowAnimations.Length < index))
		{
			// Index 2 gives "<prefix>_2", or "<prefix>_2___turn" when turned.
			if (IsTurned())
			{
				windowAnimations[index].Play(animNames[1] + "_" + index + "___turn");
			}
			else
			{
				windowAnimations[index].Play(animNames[1] + "_" + index);
			}
		}
	}

	public void PlayGhostAnimation(int index)
	{
		if (!(decoAnimation != null) || animNames.Length <= 0 || phenomAnimations.Length <= 0)
		{
			return;
		}
		// animNames[0] is the ghost clip, with the same "___turn" suffix rule.
		if (IsTurned())
		{
			phenomAnimations[index].Play(animNames[0] + "___turn");
		}
		else
		{
			phenomAnimations[index].Play(animNames[0]);
		}
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// In single-use mode any reservation blocks everyone; in simultaneous mode only reserved
		// slots are skipped below.
		if (!simultaneousUse && IsBusy())
		{
			return null;
		}
		// Character position in the deco's local space, compared with each slot's entry point.
		Vector3 a = chara.transform.localPosition - base.transform.localPosition;
		// Slots are tried in index order, so a character near two free entries gets the lower
		// index.
		for (int i = 0; i < attracts; i++)
		{
			if (isEntry[i])
			{
				continue;
			}
			Vector3 b = GetEntryPoints()[i];
			Vector3 actionWaitPoint = RevisionTurn(this.actionWaitPoint[i]);
			Vector3 actionPoint = RevisionTurn(this.actionPoint[i]);
			Vector3 exitPoint = RevisionTurn(this.exitPoint[i]);
			// Squared distances avoid a square root; a distance exactly at the limit still counts
			// as close enough.
			if (!((b - a).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR))
			{
				// Reserving before returning stops a later character from getting the same slot.
				enteringCount++;
				isEntry[i] = true;
				RoutineParam routineParam = new RoutineParam();
				routineParam.pointIndex = i;
				routineParam.entryPoint = b;
				routineParam.inPoints = RevisionTurn(inPoints);
				routineParam.actionWaitPoint = actionWaitPoint;
				routineParam.actionPoint = actionPoint;
				routineParam.outPoints = RevisionTurn(outPoints);
				routineParam.exitPoint = exitPoint;
				if (charaAnime != null)
				{
					// Integer Random.Range excludes its upper bound, so every element can be
					// picked.
					routineParam.anime = charaAnime[UnityEngine.Random.Range(0, charaAnime.Length)];
				}
				else
				{
					routineParam.anime = CharaAnime.Wait;
				}
				routineParam.minActionTime = minActionTime;
				routineParam.maxActionTime = maxActionTime;
				return CreateParam(changeState, routineParam);
			}
		}
		return null;
	}

	/// <summary>
	/// Two opens then one close leave the door open; it closes only when the count returns to zero.
	/// </summary>
	public void OpenDoor()
	{
		openingDoorCount++;
		door_close.SetActive(value: false);
		door_open.SetActive(value: true);
	}

	public void CloseDoor()
	{
		openingDoorCount--;
		if (openingDoorCount <= 0)
		{
			door_close.SetActive(value: true);
			door_open.SetActive(value: false);
			openingDoorCount = 0;
		}
	}

	/// <summary>
	/// Same counting scheme as the door, driven by actionCount.
	/// </summary>
	public void OpenWindow()
	{
		actionCount++;
		window_close.SetActive(value: false);
		window_open.SetActive(value: true);
	}

	public void CloseWindow()
	{
		actionCount--;
		if (actionCount <= 0)
		{
			window_close.SetActive(value: true);
			window_open.SetActive(value: false);
			actionCount = 0;
		}
	}

	private void Start()
	{
		// Base hand orientation: a 30-degree tilt about X combined with a 45-degree turn about Y,
		// negative for left clocks and positive for right ones.
		eyeRotateLeft = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, -45f, 0f);
		eyeRotateRight = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, 45f, 0f);
	}

	private Quaternion _CalculateHandRotate(float angle, bool left)
	{
		// Spins the hand by angle about its local Z axis on top of the chosen base orientation.
		return (!left) ? (eyeRotateRight * Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f))) : (eyeRotateLeft * Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f)));
	}

	private void _UpdateClock(float hAngle, float mAngle, Clock clock)
	{
		// A clock counts as left when its hand's parent sits at negative local x.
		bool left = clock.hourHand.transform.parent.localPosition.x < 0f;
		// Hands are pinned to their parent origin on every update, and the angles are negated
		// before use.
		clock.hourHand.transform.localPosition = Vector3.zero;
		clock.hourHand.transform.localRotation = _CalculateHandRotate(0f - hAngle, left);
		clock.minuteHand.transform.localPosition = Vector3.zero;
		clock.minuteHand.transform.localRotation = _CalculateHandRotate(0f - mAngle, left);
	}

	private IEnumerator _PlaySE(int count)
	{
		// hour % 12 is 0 at both midnight and noon, so zero becomes twelve chimes.
		if (count == 0)
		{
			count = 12;
		}
		// Waits timeSignalInterval after each chime.
		for (int i = 0; i < count; i++)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(timeSignalSE, 0.8f, Time.frameCount);
			yield return new WaitForSeconds(timeSignalInterval);
		}
	}

	private void _UpdateClock()
	{
		DateTimeOffset dateTimeOffset = new DateTimeOffset(2013, 4, 1, 15, 0, 30, TimeSpan.Zero);
		int hour = dateTimeOffset.Hour;
		int minute = dateTimeOffset.Minute;
		int second = dateTimeOffset.Second;
		// Half a degree per minute since midnight, using integer division: 3:30 gives 210 / 2 =
		// 105, and hours past twelve add a whole extra turn.
		float hAngle = (hour * 60 + minute) / 2;
		// Six degrees per minute plus a tenth of a degree per second, so 30 minutes 30 seconds
		// gives 183.
		float mAngle = (float)(minute * 6) + (float)second / 10f;
		if (beforeMinute == 59 && minute == 0)
		{
			StartCoroutine(_PlaySE(hour % 12));
		}
		beforeMinute = minute;
		foreach (Clock clock in clocks)
		{
			_UpdateClock(hAngle, mAngle, clock);
		}
	}

	protected override void Update()
	{
		base.Update();
		// Clocks are refreshed on every fifth frame.
		if (Time.frameCount % 5 == 0)
		{
			_UpdateClock();
		}
	}
}
