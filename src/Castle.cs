// --------------------------------------------------
// include
// --------------------------------------------------
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// --------------------------------------------------
/// <summary>
/// お城のデコパーツ.
/// </summary>
public class Castle : DecopartsManager {
	// --------------------------------------------------
	/// <summary>
	/// ルートに定義される行動の種類.
	/// </summary>
	public enum ActionType {
		/// <summary>
		/// The values are distinct powers of two, so several actions can be combined in one int as
		/// bit flags.
		/// </summary>
		Walk			= 0x0001,
		Run				= 0x0002,
		Jump			= 0x0004,
		LookAround		= 0x0008,
		LookAt			= 0x0010,
		OpenDoor		= 0x0020,
		CloseDoor		= 0x0040,
		Wait			= 0x0080,
		Escape			= 0x0100,
		Sleep			= 0x0200,
		Sit				= 0x0400,
		Pose			= 0x0800,
		Slide			= 0x1000,
	}

	/// <summary>
	/// ギミック動作の種類.
	/// </summary>
	public enum GimikType {
		/// <summary>
		/// PlayGimik subtracts one to map Cat to array index 0 and Pumpkin to 1, and None has no
		/// gimmick entry.
		/// </summary>
		None	= 0,
		Cat		,
		Pumpkin	,
	}


	// --------------------------------------------------
	/// <summary>
	/// ルート設定.
	/// </summary>
	[System.Serializable]
	public class Route {
		public string			routeName;
		public Action[]			actions;
		public int				nextRoutes;
		public bool				returnRoute;
		public bool				disableHistory;
		public bool				usableSingle;
		public bool				isUsing;
		public int				relationalRoute;
		public float			charaRotate;
		[System.NonSerialized]
		public long				lastUseTime;
	}

	// --------------------------------------------------
	/// <summary>
	/// ルートの行動定義.
	/// </summary>
	[System.Serializable]
	public class Action {
		public Vector3			point;
		public ActionType		type;
		public Vector3			paramPoint;
		public float			paramFloat1;
		public float			paramFloat2;
		public float			randomPosition;
		public GimikType		gimik;
	}
	
	// --------------------------------------------------
	// const
	// --------------------------------------------------
	/// <summary>
	/// Castle 用パラメータ.
	/// </summary>
	public class RoutineParam {
		/// <summary>
		/// index is the slot taken from isUsingIndex, and SetNotUsingIndex frees it with the same
		/// value.
		/// </summary>
		public Vector3		entryPoint;
		public int			index;
	}
	


	// --------------------------------------------------
	// variable
	// --------------------------------------------------
	/// <summary>
	/// 作用点.
	/// </summary>
	[SerializeField]
	public Vector3		entryPoint;

	/// <summary>
	///中継地点.
	/// </summary>
	[SerializeField]
	public Vector3		relayPoint;

	/// <summary>
	/// 中継地点から行ける道の情報.
	/// </summary>
	[SerializeField]
	public int			relayRouteMask;

	/// <summary>
	/// ルート.
	/// </summary>
	[SerializeField]
	public Route[]		routes;

	/// <summary>
	///お城をタップした時に出すエフェクト
	/// </summary>
	[SerializeField]
	public GameObject[]	TapParticle;

	/// <summary>
	///	エフェクトの位置
	/// </summary>
	[SerializeField]
	public Transform[]	TapParticlePosition;



	/// <summary>
	/// 躾-座る.
	/// </summary>
	[SerializeField]
	public Vector3		sitdownOffset;
	
	// --------------------------------------------------
	/// <summary>
	/// ドアを開閉するギミック.
	/// </summary>
	[SerializeField]
	private GameObject[]	openDoorObjects;
	[SerializeField]
	private GameObject[]	openDoorParticle;
	[SerializeField]
	private GameObject[]	closeDoorObjects;
	/// <summary>
	/// Counts open requests. The door shows open while this count is above zero.
	/// </summary>
	private int				doorCount;

	/// <summary>
	/// アニメーションするギミック.
	/// </summary>
	[SerializeField]
	private GameObject[]	gimikObject;
	[SerializeField]
	private AnimationClip[]	astonishAnime;
	[SerializeField]
	private AnimationClip[]	defaultAnime;
	/// <summary>
	/// Seconds left until the next automatic gimmick animation. It starts at 0, so the first Update
	/// while the part is fixed plays one.
	/// </summary>
	private float			autoGimikAnimeInterval;

	/// <summary>
	/// Only Assign and Release change this count, not IsUsable.
	/// </summary>
	private int				catCount;



	[SerializeField]
	public int exitParsent = 20;


	[SerializeField]
	private float minAutoGimikAnimeInterval = 3.0f;
	[SerializeField]
	private float maxAutoGimikAnimeInterval = 8.0f;

	// --------------------------------------------------
	/// <summary>
	/// ルートごとの使用中フラグ.
	/// </summary>
	private List<bool> isUsingIndex = new List<bool>();



	/// <summary>
	/// 補正値.
	/// </summary>
	public Vector3 baseOffset = new Vector3(0.0f, 0.0f, 0.012f);



	// 多重枚数.
	[SerializeField]
	private int capacity = 4;



	// --------------------------------------------------
	/// <summary>
	/// 存在する作用点を返す.
	/// </summary>
	/// <returns>存在する作用点.</returns>
	public override Vector3[] GetEntryPoints()
	{
		// Castle has a single entry point, returned as a one-element array after RevisionTurn.
		return new Vector3[]{ RevisionTurn(entryPoint) };
	}

	// --------------------------------------------------
	/// <summary>
	/// 作用点が使用中であるかを取得する.
	/// </summary>
	/// <returns>作用点が使用中ならtrue.</returns>
	public override bool IsBusy()
	{
		// Busy while any cat is assigned, and full once catCount reaches capacity (4 by default).
		return catCount != 0;
	}
	public override bool IsAllBusy()
	{
		return ( capacity <= catCount );
	}

	// --------------------------------------------------
	/// <summary>
	/// デコパーツでアニメーションをしているか.
	/// </summary>
	/// <returns>true - 再生中.</returns>
	public override bool IsPlayingAnimation()
	{
		return false;
	}

	// --------------------------------------------------
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Busy state per point is not tracked, and only the capacity check in IsUsable limits
		// entry.
		return false;
	}

	// --------------------------------------------------
	/// <summary>
	/// 新しい猫が登場可能であるか.
	/// </summary>
	/// <returns>true - 可能.</returns>
	public override bool IsAnimationEnable()
	{
		return catCount == 0;
	}

	// --------------------------------------------------
	/// <summary>
	/// ルートの使用情報のリセット.
	/// </summary>
	public void SetResetIsUsingIndex()
	{
		// Forgets every slot, so the next IsUsable calls hand out indices from 0 again.
		isUsingIndex.Clear();
	}
	
	// --------------------------------------------------
	/// <summary>
	/// ルートの不使用化.
	/// </summary>
	public void SetNotUsingIndex(int index)
	{
		// Indices beyond the list are ignored.
		if (index < isUsingIndex.Count)
		{
			isUsingIndex[index] = false;
		}
	}

	// --------------------------------------------------
	/// <summary>
	/// 現在使用可能か.
	/// </summary>
	/// <returns>使用可能ならtrue.</returns>
	protected override Param IsUsable(Character chara)
	{
		// IsAllBusy reads catCount, so a cat accepted here counts toward capacity only once Assign
		// is called.
		if ( IsAllBusy() )
		{
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition;

		// The character's localPosition is compared directly with the entry point after
		// TransformPoint, instead of subtracting the part's position as Canvas and CampFireDance
		// do.
		Vector3 entryPos = TransformPoint(entryPoint);

		if ((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}

		int emptyIndex = -1;

		int routeCount = isUsingIndex.Count;

		// Reuses the first free slot, so [true, false, true] yields index 1. If no slot is free
		// one is appended, so [true, true] yields 2.
		for (int i = 0; i < routeCount; ++i)
		{
			if (isUsingIndex[i] == false)
			{
				isUsingIndex[i] = true;
				emptyIndex = i;
				break;
			}
		}

		if (emptyIndex < 0)
		{
			isUsingIndex.Add(true);
			emptyIndex = isUsingIndex.Count - 1;
		}

		// パラメータ生成.
		RoutineParam param = new RoutineParam();
		param.entryPoint = entryPos;
		param.index = emptyIndex;

		return CreateParam(CharacterState.Decoparts_Castle, param);
	}

	// --------------------------------------------------
	/// <summary>
	/// 初期化.
	/// </summary>
	private void Start()
	{
		_ResetDoorState();
	}
	
	// --------------------------------------------------
	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// While the part is not fixed in place, the doors are forced shut and the gimmicks pause.
		if (objManager.IsFixed() == false)
		{
			_ResetDoorState();
			return;
		}
		_UpdateGimik();
	}

	// --------------------------------------------------
	/// <summary>
	/// タップ時の処理.
	/// </summary>
	public override void TapAction()
	{

		EffectStart();
	}

	// --------------------------------------------------
	/// <summary>
	/// エフェクト実行
	/// </summary>
	public void EffectStart()
	{

		// Picks prefabs by name according to the turn state. The L variant goes at local z 1 and
		// the R variant at z -1, both at height 3.5.
		if (TapParticle.Length > 0)//通常エフェクト
		{
			foreach (GameObject tapParticle in TapParticle)
			{
				if (tapParticle != null)
				{
					if (!IsTurned())//反転していない
					{
						if (tapParticle.name == "TapParticle2_L")
						{
							GameObject newObj = Object.Instantiate(tapParticle);
							newObj.transform.parent = transform;
								newObj.transform.localPosition = new Vector3(0f, 3.5f, 1f);
						}
						if (tapParticle.name == "TapParticle2_R")
						{
							GameObject newObj = Object.Instantiate(tapParticle);
							newObj.transform.parent = transform;
							newObj.transform.localPosition = new Vector3(0f, 3.5f, -1f);
						}
					}
					else//反転している
					{
						if (tapParticle.name == "TapParticle2_L___turn")
						{
							GameObject newObj = Object.Instantiate(tapParticle);
							newObj.transform.parent = transform;
							newObj.transform.localPosition = new Vector3(0f, 3.5f, 1f);
						}
						if (tapParticle.name == "TapParticle2_R___turn")
						{
							GameObject newObj = Object.Instantiate(tapParticle);
							newObj.transform.parent = transform;
							newObj.transform.localPosition = new Vector3(0f, 3.5f, -1f);
						}
					}
				}
			}

			// This loop works on the TapParticle entries themselves, not on the copies created
			// above. It switches emission on, and ParticleWait switches it off again after three
			// seconds.
			foreach (GameObject tapParticle in TapParticle)
			{
				ParticleEmitter emit = tapParticle.GetComponent<ParticleEmitter>();
				if (emit != null)
				{
					emit.emit = true;
					StartCoroutine(ParticleWait(emit));
				}
			}
		}
	}

	/// <summary>
	/// パーティクル消去コルーチン
	/// </summary>
	/// <param name="particle"></param>
	/// <returns></returns>
	private IEnumerator ParticleWait(ParticleEmitter particle )
	{
		yield return new WaitForSeconds(3);
		particle.emit = false;
	}


	// --------------------------------------------------
	/// <summary>
	/// 開閉ドアの食って変込み.
	/// </summary>
	private void _SetDoorObjects(bool open)
	{
		// Open and closed objects are always set to opposite states.
		foreach (GameObject go in openDoorObjects)
		{
			go.SetActive(open);
		}
		
		foreach (GameObject go in closeDoorObjects)
		{
			go.SetActive(!open);
		}
	}
	
	// --------------------------------------------------
	/// <summary>
	/// ドア状態のリセット.
	/// </summary>
	private void _ResetDoorState()
	{
		doorCount		= 0;
		_SetDoorObjects(false);
	}

	// --------------------------------------------------
	/// <summary>
	/// ドアを開ける.
	/// </summary>
	public void OpenDoor()
	{
		// Reference counted, so only the first opener switches the objects and spawns the
		// particle. Open, Open, Close leaves the count at 1 and the door open, and a second Close
		// shuts it.
		if (doorCount++ == 0)
		{
			_SetDoorObjects(true);
			//ドアのエフェクト表示
			if (openDoorParticle.Length > 0)
			{
				foreach (GameObject doorParticle in openDoorParticle)
				{
					if (doorParticle != null)
					{
						if (!IsTurned())//反転していない
						{
							if (doorParticle.name == "OpenDoorParticle")
							{
								GameObject newObj = Object.Instantiate(doorParticle);
								newObj.SetParent(transform);
								// Unturned, the particle sits at local x -3, and the turned
								// variant sits at x 3.
								newObj.transform.localPosition = new Vector3(-3f, 3.5f, -0.1f);
							}
						}
						else//反転している
						{
							if (doorParticle.name == "OpenDoorParticle___turn")
							{
								GameObject newObj = Object.Instantiate(doorParticle);
								newObj.SetParent(transform);
								newObj.transform.localPosition = new Vector3(3f, 3.5f, -0.1f);
							}
						}
					}
				}
			}
		}
	}

	// --------------------------------------------------
	/// <summary>
	/// ドアを閉める.
	/// </summary>
	public void CloseDoor()
	{
		if (--doorCount == 0)
		{
			_SetDoorObjects(false);
		}
	}

	// --------------------------------------------------
	/// <summary>
	/// ギミック再生.
	/// </summary>
	public void PlayGimik(GimikType type)
	{
		// type must be Cat or Pumpkin, and gimikObject and astonishAnime share their indices.
		int i = (int)type - 1;
		gimikObject[i].GetComponent<Animation>().Play(astonishAnime[i].name);
	}

	// --------------------------------------------------
	/// <summary>
	/// ギミックの自動実行.
	/// </summary>
	private void _UpdateGimik()
	{
		// Counts down by frame time. When it runs out, a new interval is drawn between
		// minAutoGimikAnimeInterval and maxAutoGimikAnimeInterval seconds (3 to 8 by default).
		autoGimikAnimeInterval -= Time.deltaTime;
		if (autoGimikAnimeInterval > 0.0f)
		{
			return;
		}
		autoGimikAnimeInterval = UnityEngine.Random.Range(minAutoGimikAnimeInterval, maxAutoGimikAnimeInterval);
		
		if (gimikObject.Length > 0)
		{
			int				i	= UnityEngine.Random.Range(0, gimikObject.Length);
			Animation		a	= gimikObject[i].GetComponent<Animation>();
			// An object that is already playing is left alone, but the drawn interval is still
			// used up.
			if (a != null && a.isPlaying == false)
			{
				// defaultAnime shares its indices with gimikObject.
				a.Play(defaultAnime[i].name);
			}
		}
	}

	// --------------------------------------------------
	/// <summary>
	/// 猫をアサイン.
	/// </summary>
	public void Assign()
	{
		// Must be paired with Release when the cat leaves, because IsBusy, IsAllBusy and
		// IsAnimationEnable all read this count.
		catCount++;
	}
	
	// --------------------------------------------------
	/// <summary>
	/// 猫のアサインを解除.
	/// </summary>
	public void Release()
	{
		catCount--;
	}
	
	// --------------------------------------------------
	/// <summary>
	/// ルートの情報をリセットする.
	/// </summary>
	public void ResetUsingFlag()
	{
		// Clears the per-route flags stored in routes, which are separate from the slots in
		// isUsingIndex.
		foreach (Route route in routes)
		{
			route.isUsing = false;
		}
	}
}

/// <summary>
/// フラッグコントロール.
/// </summary>
public class CastleFlag : MonoBehaviour
{
	/// <summary>
	/// Time within the current swing cycle. A value of exactly 0 starts a new cycle.
	/// </summary>
	float m_TotalTime;

	float m_LimitTime;

	float m_CenterTime;

	float m_ToYRotation;


	[SerializeField]
	private float m_Min_Y_Rotation = 10.0f;

	[SerializeField]
	private float m_Max_Y_Rotation = 40.0f;

	[SerializeField]
	private float m_Fast_Leach_Rotation_Time = 0.4f;

	[SerializeField]
	private float m_Slow_Leach_Rotation_Time = 0.6f;

	[SerializeField]
	private float m_Min_Interval_Time = 1.0f;

	[SerializeField]
	private float m_Max_Interval_Time = 2.0f;

	void Update()
	{
		
		if (m_TotalTime == 0)
		{
			// Each cycle draws its length (1 to 2 s by default), its peak time as a fraction of
			// that length (0.4 to 0.6), and its peak angle (10 to 40 degrees).
			m_LimitTime = UnityEngine.Random.Range(m_Min_Interval_Time, m_Max_Interval_Time);
			m_CenterTime = m_LimitTime * UnityEngine.Random.Range(m_Fast_Leach_Rotation_Time, m_Slow_Leach_Rotation_Time);
			m_ToYRotation = UnityEngine.Random.Range(m_Min_Y_Rotation, m_Max_Y_Rotation);
		}

		m_TotalTime += Time.deltaTime;
		
		// Past the end of the cycle the flag snaps back to 0 degrees, and the next frame starts a
		// new cycle.
		if (m_LimitTime < m_TotalTime)
		{
			m_TotalTime = 0;
			transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

		}
		else if (m_CenterTime < m_TotalTime)
		{
			// Falls back from the peak angle to 0. With length 2, peak time 1 and angle 30, time
			// 1.5 gives 15 degrees.
			transform.localRotation = Quaternion.Euler(0.0f, Mathf.Lerp(m_ToYRotation, 0.0f, (m_TotalTime - m_CenterTime) / (m_LimitTime - m_CenterTime)), 0.0f);
		}
		else
		{
			// Rises about Y from 0 to the peak angle. In the example above, time 0.5 also gives 15
			// degrees.
			transform.localRotation = Quaternion.Euler(0.0f, Mathf.Lerp(0.0f, m_ToYRotation, m_TotalTime / m_CenterTime), 0.0f);
		}
	}
}
