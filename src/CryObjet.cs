/*
 * Runs a clock decoration that seats characters and chimes on the hour. Every fifth frame
 * UpdateClock compares the current minute with the last one read. When the minute goes from 59 to
 * 0, it starts a coroutine that plays the time-signal sound, spawns fireworks and flashes a light
 * once per hour on a twelve-hour dial. Update also blinks the bottom light while any slot is busy
 * and turns it off when none are. IsUsable claims the first free entry point within
 * ENTRY_DISTANCE_LIMIT_SQR in busyBit and passes its index, which Finish uses to release the bit.
 */
using UnityEngine;
using System.Collections;
using System;

public class CryObjet : DecopartsManager
{
	[Serializable]
	public class BottomLight
	{
		public GameObject	m_LightObject;
		public float		m_LightIntervalLimit;
		/// <summary>
		/// Seconds since the last toggle; Update sets it back to 0 when the light flips or when no
		/// slot is busy.
		/// </summary>
		public float		lightInterval;
	}

	[Serializable]
	public class TimeSignal
	{
		public SoundManager.SE	se;
		public float	lightDownInterval;
		public GameObject	light;
		public float	lightUpInterval;
		public ParticleSystem	ParticlePrefab;
	}

	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] jumpPoints;
	[SerializeField]
	public Vector3[] sitStartPoints;
	[SerializeField]
	public Vector3[] sitEndPoints;
	[SerializeField]
	public Vector3 jumpLookPoint;
	[SerializeField]
	public Vector3 sitLookPoint;
	[SerializeField]
	public float minSitTime;
	[SerializeField]
	public float maxSitTime;
	[SerializeField]
	public float halfSittingTime;

	private int busyBit;

	/// <summary>
	/// Holds one bit per sit start point and is set in Awake; for example, three points give 7.
	/// </summary>
	int allBusy;

	[SerializeField]
	private BottomLight m_BottomLight;


	[SerializeField]
	private TimeSignal m_TimeSignal;


	/// <summary>
	/// Starts at -1 so the first reading can never count as a change from minute 59.
	/// </summary>
	private int beforeMinute = -1;


	public Vector3 GetEntryPoint(int index)
	{
		return TransformPoint(entryPoints[index]);
	}
	public Vector3 GetJumpPoint(int index)
	{
		return TransformPoint(jumpPoints[index]);
	}
	public Vector3 GetSitStartPoint(int index)
	{
		return TransformPoint(sitStartPoints[index]);
	}
	public Vector3 GetSitEndPoint(int index)
	{
		return TransformPoint(sitEndPoints[index]);
	}
	public Vector3 GetJumpLookPoint()
	{
		return TransformPoint(jumpLookPoint);
	}
	public Vector3 GetSitLookPoint()
	{
		return TransformPoint(sitLookPoint);
	}

	protected override void Update()
	{
		base.Update();
	
		// The clock is read only every fifth frame, so the hour change is caught only if a reading
		// falls in minute 59 and another in minute 0.
		if (Time.frameCount % 5 == 0)
		{
			UpdateClock();
		}

		if (busyBit == 0)
		{
			m_BottomLight.lightInterval = 0.0f;
			m_BottomLight.m_LightObject.SetActive(false);
		}
		else
		{
			m_BottomLight.lightInterval += Time.deltaTime;
			// With a limit of 0.5 the light toggles about every half second, which makes a blink
			// period of about one second.
			if (m_BottomLight.m_LightIntervalLimit < m_BottomLight.lightInterval)
			{
				m_BottomLight.lightInterval = 0.0f;
				if( m_BottomLight.m_LightObject.activeSelf )
				{
					m_BottomLight.m_LightObject.SetActive(false);
				}
				else
				{
					m_BottomLight.m_LightObject.SetActive(true);
				}
			}
		}
	}


	private IEnumerator _PlaySE(int count)
	{
		if (count == 0)
		{
			// hour % 12 is 0 at midnight and noon, so 0 becomes twelve chimes; 15:00 gives 3.
			count = 12;
		}

		for (int i = 0; i < count; ++i)
		{
			// SE再生
			SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
			soundMgr.Play(m_TimeSignal.se, 0.8f, Time.frameCount);

			GenerateSplashFireworks();

			m_TimeSignal.light.gameObject.SetActive(true);

			// Each chime keeps the light on for lightUpInterval and off for lightDownInterval, so
			// n chimes last n times the sum of the two.
			yield return new WaitForSeconds(m_TimeSignal.lightUpInterval);

			m_TimeSignal.light.gameObject.SetActive(false);

			yield return new WaitForSeconds(m_TimeSignal.lightDownInterval);
		}

		// 全ての花火を消去
		foreach (Transform fireworks in transform.FindChild("Fireworks"))
		{
			// The fireworks pile up under the Fireworks child until every chime has played, and
			// are then destroyed together.
			Destroy(fireworks.gameObject);
		}
	}

	private void UpdateClock()
	{
		DateTimeOffset currentTime = DateTime.Now;
		int hour = currentTime.Hour;
		int minute = currentTime.Minute;
		int second = currentTime.Second;

		if (beforeMinute == 59 && minute == 0)
		{
			StartCoroutine(_PlaySE(hour % 12));
		}

		beforeMinute = minute;
	}

	private void GenerateSplashFireworks()
	{
		ParticleSystem fireworks = Instantiate(m_TimeSignal.ParticlePrefab) as ParticleSystem;
		// Places each effect under the Fireworks child, centred there, so the cleanup loop in
		// _PlaySE finds it.
		fireworks.transform.parent = transform.FindChild("Fireworks");
		fireworks.transform.localPosition = Vector3.zero;
		fireworks.gameObject.SetActive(true);
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	public override bool IsBusy()
	{
		return busyBit != 0;
	}

	public override bool IsAllBusy()
	{
		// True only when busyBit equals the mask exactly.
		return busyBit == allBusy;
	}


	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (1 << entryPointIndex & busyBit) != 0;
	}

	public override bool IsAnimationEnable()
	{
		// Animation is allowed only while nobody is using the object.
		return !IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		allBusy = (1 << sitStartPoints.Length) - 1;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		var pos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < entryPoints.Length; i++)
		{
			var entryPoint = RevisionTurn(entryPoints[i]);

			if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			int target = 1 << i;
			// Distance is checked before the busy bit here, but a busy or distant entry point is
			// skipped either way.
			if ((busyBit & target) != 0)
			{
				continue;
			}
			busyBit |= target;
			RoutineParam param = new RoutineParam();
			param.index = i;
			
			return CreateParam(CharacterState.Decoparts_CryObjet, param);
		}
		return null;
	}
	
	public void Finish(int index)
	{
		// index 3 clears bit 3 (value 8); the 0x1F mask keeps the shift within 0–31.
		busyBit &= ~(1 << (index & 0x1F));
	}
	
	[Serializable]
	public class RoutineParam
	{
		public int index;
	}
}
