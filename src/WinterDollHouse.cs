/*
 * Runs a winter doll house decoration that characters walk into to act out routines, along with
 * its roof-snow, kotatsu, fire, light, door, window and smoke effects. IsUsable claims one bit of
 * m_UseMask and one m_EnteringCount for a character and returns a world-space copy of a
 * RoutineParam. Finish releases both when the routine ends. Effects that several characters can
 * share (fire, lights, doors) keep reference counts, so the first request turns them on and the
 * last release turns them off. Update drives the roof snow through READY, SLIDE, FALL and FINISH,
 * and Clear restores the resting look whenever the house is created, moved or turned.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class WinterDollHouse : DecopartsManager
{
	// 各キャラクターのエントリーポイント
	[SerializeField]
	private List<Vector3> m_EntryPoints;
	/// <summary>
	/// Per-character z offsets read by AdjustPos; the array length is MAX_ACTION_COUNT, which is
	/// 2+2+2+1+2 = 9.
	/// </summary>
	[SerializeField]
	private float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];
	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;

	#region Petit Roof Animation
	[SerializeField]
	private ParticleEmitter m_SnowFallParticle = null;
	[SerializeField]
	private Animation m_SnowSildeAnim = null;
	[SerializeField]
	private exSprite m_SnowSildeSprite = null;
	[SerializeField]
	private GameObject m_SnowSlide = null;

	public enum STATE
	{
		READY,
		SLIDE,
		FALL,
		FINISH,
		NUM,
	}

	/// <summary>
	/// Only PlaySnowSlide moves the roof out of READY; StateFinish is the only step that returns it
	/// there.
	/// </summary>
	private STATE m_State = STATE.READY;
	/// <summary>
	/// Seconds spent in FINISH, reset to zero once the snow has faded back in.
	/// </summary>
	private float m_WaitTime;
	#endregion

	#region Tera Painting Match Animation
	[SerializeField]
	private GameObject m_FutonObj              = null;
	[SerializeField]
	private GameObject m_FireObj               = null;
	[SerializeField]
	private GameObject m_KotatsuMaskObj		   = null;
	[SerializeField]
	private GameObject m_KotatsuObj            = null;
	[SerializeField]
	private GameObject m_KotatsuObjBase			= null;
	[SerializeField]
	private ParticleEmitter m_ParticleSmoke    = null;

	public enum LIGHT
	{
		F1_LEFT = 0,
		F1_RIGHT,
		F2_LEFT,
		F2_RIGHT,
		NUM,
	}

	/// <summary>
	/// Filled in Awake from the exSprite children of Object/LightParent; LightActive indexes up to
	/// 8, so at least nine are expected.
	/// </summary>
	private exSprite[] m_Lights = null;
	/// <summary>
	/// One counter per LIGHT group, so overlapping users keep a light on until the last one
	/// releases it.
	/// </summary>
	private int[] LightRefCount = new int[(int)LIGHT.NUM];
	/// <summary>
	/// Number of outstanding FireAct(true) calls not yet matched by FireAct(false).
	/// </summary>
	private int m_FireRefCount = 0;
	#endregion

	#region Action to get Goods

	// パラメータリストリスト
	[Serializable]
	public class RoutineParam : ICloneable 
	{
		public ActionType actionType = ActionType.KOTATSU;	// アクションタイプ
		public Vector3 entryPoint;							// エントリー地点
		public Vector3 thresholdPoint;                      // エントリー終わり地点
		public List<Vector3> actionRoute1;					// アクションが起こる地点1
		public List<Vector3> actionRoute2;					// アクションが起こる地点2
		public List<Vector3> actionRoute3;					// アクションが起こる地点3
		public float minActionTime;							// アクション時間
		public float maxActionTime;
		public Vector3 exitPoint;							// エグジット地点
		public int index;									// パラメータのインデックス
		public int useMask;                                 // 使用するマスク

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		public object Clone()
		{
			// MemberwiseClone copies value fields, but the three route lists would still be
			// shared, so new lists are made. IsUsable then transforms the copy in place without
			// altering the serialized paramList.
			var resValue = (RoutineParam)this.MemberwiseClone();
			resValue.entryPoint = PosClone(entryPoint);
			resValue.thresholdPoint = PosClone(thresholdPoint);
			resValue.actionRoute1 = new List<Vector3>(actionRoute1);
			resValue.actionRoute2 = new List<Vector3>(actionRoute2);
			resValue.actionRoute3 = new List<Vector3>(actionRoute3);
			resValue.exitPoint = PosClone(exitPoint);
			return resValue;
		}
	}

	[SerializeField]
	private List<RoutineParam> paramList;

	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;

	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;

	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles = null;

	[SerializeField]
	private List<GameObject> m_CloseWindowObjects = null;

	[SerializeField]
	private List<GameObject> m_OpenWindowObjects = null;

	/// <summary>
	/// Characters that have opened the door and not yet closed it; CloseDoor shows the closed door
	/// only when this returns to zero.
	/// </summary>
	private int m_OpenDoorRequestCount;

	[SerializeField]
	private List<string> m_PhenomAnimationNames = null;

	[SerializeField]
	private List<string> m_FeverAnimationNames = null;

	[SerializeField]
	private List<Animation>	tapAnimations = null;

	[SerializeField]
	private List<GameObject> m_PhenomObjects = null;

	/// <summary>
	/// Characters currently inside; SetSmog refuses to stop the smoke while this is above zero.
	/// </summary>
	private int m_EnteringCount = 0;

	private int m_LockRequestCount = 0;

	/// <summary>
	/// Time.time of the last exit that CanExitRoom allowed, which spaces exits m_ExitRoomInterval
	/// apart.
	/// </summary>
	private float m_LastExitTime;

	// 使用している入り口のマスク
	private int m_UseMask = 0;
	[SerializeField]
	static private int MAX_TREE_COUNT = 2;
	[SerializeField]
	static private int MAX_CALENDAR_COUNT = 2;
	[SerializeField]
	static private int MAX_EAT_COUNT = 2;
	[SerializeField]
	static private int MAX_SLEEP_COUNT = 1;
	[SerializeField]
	static private int MAX_FUN_COUNT = 2;
	static private int MAX_ACTION_COUNT =
		  MAX_TREE_COUNT
		+ MAX_CALENDAR_COUNT
		+ MAX_EAT_COUNT
		+ MAX_SLEEP_COUNT
		+ MAX_FUN_COUNT;

	public enum ActionType
	{
		KOTATSU = 0,
		CALENDAR,
		EAT,
		SLEEP,
		FUN,
		ROOF,
	};
	#endregion

	private Animation decoAnimation;

	/// <summary>
	/// Registry of live houses, added in Awake and removed in OnDestroy, that GetRandomDecoHouse
	/// picks from.
	/// </summary>
	static private List<WinterDollHouse> decoHouses = new List<WinterDollHouse>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// A mask with one bit per entry point, e.g. three entry points give (1 << 3) - 1 = 7,
		// binary 111. All three bits must be set to count as all busy.
		var max = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & max) == max;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		var index = 1 << entryPointIndex;
		return (m_UseMask & index) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		// Clears only the caller's bit, then lowers the count before SetSmog so the smoke stops
		// when the last character leaves.
		m_UseMask &= ~useMask;
		m_EnteringCount--;
		SetSmog(false);
	}

	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;
		m_EnteringCount = 0;

		decoHouses.Add(this);

		decoAnimation = transform.GetComponent<Animation>();
		// The sprite order returned here is what LightActive's fixed indices refer to.
		m_Lights = transform.Find("Object/LightParent").GetComponentsInChildren<exSprite>();
		Clear();
	}

	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	private void Clear()
	{
		if(m_SnowSlide != null)
		{
			m_SnowSlide.SetActive(true);
		}
		if(m_SnowSildeAnim != null)
		{
			m_SnowSildeAnim.Stop();
			if(m_SnowSildeAnim != null)
			{
				// Zero time and speed leave the roof snow clip parked at its first frame until
				// PlaySnowSlide sets speed back to 1.
				m_SnowSildeAnim["RoofSnowFall"].normalizedTime = 0.0f;
				m_SnowSildeAnim["RoofSnowFall"].time = 0.0f;
				m_SnowSildeAnim["RoofSnowFall"].speed = 0.0f;
			}
			var sprite = m_SnowSildeSprite;
			if(sprite != null)
			{
				sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			m_SnowSildeAnim.gameObject.SetActive(false);
		}
		// Zeroing the count first makes the following FireAct(false) go to -1, clamp to 0 and hide
		// the fire and smoke whatever was outstanding.
		m_FireRefCount = 0;
		FireAct(false);

		for(int i = 0;i < m_Lights.Length;i++)
		{
			m_Lights[i].gameObject.SetActive(false);
		}
		for(int i = 0;i < LightRefCount.Length;i++)
		{
			LightRefCount[i] = 0;
		}
	
		FutonAct(true);
		KotatsuAct(true);
	}

	public void FutonAct(bool act)
	{
		if(m_FutonObj != null)
		{
			m_FutonObj.SetActive(act);
		}
	}

	public void FireAct(bool act)
	{
		if(m_FireObj != null)
		{
			// Only the 0→1 transition shows the fire and smoke, so later callers just add to the
			// count.
			if(act)
			{
				m_FireRefCount++;
				if(m_FireRefCount == 1)
				{
					if(m_ParticleSmoke != null)
					{
						m_ParticleSmoke.emit = true;
					}
					m_FireObj.SetActive(act);
				}
			}
			else
			{
				m_FireRefCount--;
				// Extra releases clamp at zero, so an unmatched FireAct(false) cannot leave the
				// count negative.
				if(m_FireRefCount <= 0)
				{
					m_FireRefCount = 0;
					if(m_ParticleSmoke != null)
					{
						m_ParticleSmoke.emit = false;
					}
					m_FireObj.SetActive(act);
				}
			}
		}
	}


	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	static public WinterDollHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) return null;
		var usableHouses = decoHouses.Where(house =>
		{
			// Destroyed Unity objects compare equal to null, which filters out houses whose
			// OnDestroy has not removed them yet.
			if (house == null) return false;
			if (house.objManager == null) return false;
			if (house.objManager.IsFixed() == false) return false;
			if (house.IsAllBusy()) return false;
			return true;
		}).ToArray();
		if (usableHouses.Length <= 0) return null;
		
		// The integer Range excludes its upper bound, so each usable house has an equal chance.
		var index = UnityEngine.Random.Range(0, usableHouses.Length);
		return usableHouses[index];
	}

	protected override Param IsUsable(Character chara)
	{
		if(IsAllBusy()) return null;

		var relativePos = chara.transform.localPosition - transform.localPosition;

		// One random routine is tried per call; if that routine is taken or too far away the call
		// fails instead of trying another.
		var randomIndex = ArrayUtility_.RandomElement(paramList);
		// The entry's own index chooses both its mask bit and the paramList slot cloned below, so
		// each entry's index is expected to match its position.
		int index = randomIndex.index;
		var useMask = 1 << (index);
		if((m_UseMask & useMask) != 0) return null;

		var param = (RoutineParam)paramList[index].Clone();
		// The character must stand near the routine's exit point, compared in squared local units:
		// an offset of 0.6 gives 0.36 and passes, 0.8 gives 0.64 and fails.
		var diff = (RevisionTurn(param.exitPoint) - relativePos).sqrMagnitude;

		if (diff > 0.5f)
			return null;
			
		// The slot is reserved only after every check has passed; Finish must later be called with
		// param.useMask to release it.
		m_UseMask |= useMask;
		m_EnteringCount++;

		param.entryPoint = TransformPoint(param.entryPoint);
		param.thresholdPoint = TransformPoint(param.thresholdPoint);
		param.exitPoint = TransformPoint(param.exitPoint);
		_NormalizePositions(param.actionRoute1);
		_NormalizePositions(param.actionRoute2);
		_NormalizePositions(param.actionRoute3);
		param.useMask = useMask;
		return CreateParam(CharacterState.Decoparts_WinterDollHouse, param);
	}

	private void _NormalizePositions(Vector3 pos) {
		pos = TransformPoint(pos);
	}

	private void _NormalizePositions(List<Vector3> poses) {
		// Writes back by index because Vector3 is a struct, so changing a foreach variable would
		// not update the list.
		for(int i = 0; i < poses.Count; ++i) {
			poses[i] = TransformPoint(poses[i]);
		}
	}

	// 現象：ドールハウスアニメーション
	public void PlayPhenomAnimation()
	{
		if( decoAnimation != null && m_PhenomAnimationNames.Count > 0)
		{
			if(decoAnimation.isPlaying)
			{
				decoAnimation.Stop();
			}
						
			// Picks the first or second phenomenon clip with equal chance; a turned house plays
			// the clip named with the "___turn" suffix.
			if(UnityEngine.Random.value > 0.5f)
			{
				if(IsTurned())
				{
					decoAnimation.Play(m_PhenomAnimationNames[0] + "___turn");
				}
				else
				{
					decoAnimation.Play(m_PhenomAnimationNames[0]);
				}
			}
			else
			{
				if(IsTurned())
				{
					decoAnimation.Play(m_PhenomAnimationNames[1] + "___turn");
				}
				else
				{
					decoAnimation.Play(m_PhenomAnimationNames[1]);
				}
			}
		}	
	}

	// フィーバーアニメーション
	public void PlayFeverAnimation()
	{
		if( decoAnimation != null && m_FeverAnimationNames.Count > 0)
		{
			if(decoAnimation.isPlaying)
			{
				decoAnimation.Stop();
			}
						
			if(IsTurned())
			{
				decoAnimation.Play(m_FeverAnimationNames[0] + "___turn");
			}
			else
			{
				decoAnimation.Play(m_FeverAnimationNames[0]);
			}
		}	
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}


	/// <summary>
	/// Each lock must be matched by an unlock; animations stay blocked while the count is above
	/// zero.
	/// </summary>
	public void RequestLockAnimation(bool isLock) 
	{
		if (isLock)
		{
			m_LockRequestCount ++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	private Vector3 AdjustPos(Vector3 pos, int index)
	{
		float offsetVal = 0.0f;
		// An index beyond the offsets array gets no offset, so the position is returned unchanged.
		if(index < offsetOfEachChara.Length)
		{
			offsetVal = offsetOfEachChara.ElementAtOrDefault(index);	
		}
		pos.z += offsetVal;	
		return pos;
	}

	/// <summary>
	/// Returns a new list and leaves the input untouched, because AdjustPos works on a copy of each
	/// Vector3.
	/// </summary>
	private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
	{
		var resValue = new List<Vector3>();
		foreach (var pos in posList)
		{
			resValue.Add(AdjustPos(pos, index));
		}
		
		return resValue;
	}

	private Vector3[] AdjustPosArray(Vector3[] positions, int index)
	{
		var resValue = new Vector3[positions.Length];
		for (int i = 0; i < positions.Length; i++)
		{
			resValue[i] = AdjustPos(positions[i], index);
		}

		return resValue;
	}

	// 扉を開く
	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach((GameObject o) => 
		{
			o.SetActive(false);
		});
		m_OpenDoorObjects.ForEach((GameObject o) =>
		{
			o.SetActive(true);
		});
		// 抑制したのか人数管理
		m_OpenDoorRequestCount++;
	}


	// 扉を閉める
	public void CloseDoor()
	{
		// 使われているのかどうか判定するカウンターを減らす
		m_OpenDoorRequestCount--;
		// 誰もいなかったら
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObjects.ForEach((GameObject o) => 
			{
				o.SetActive(true);
			});
			m_OpenDoorObjects.ForEach((GameObject o) => 
			{
				o.SetActive(false);
			});
		}
	}

	// 扉を強制的に閉める
	public void ResetDoor()
	{
		// Ignores outstanding openers and forces the closed look, and also stops the smoke while
		// characters may still be inside.
		m_OpenDoorRequestCount = 0;	
		m_CloseDoorObjects.ForEach((GameObject o) => 
		{
			o.SetActive(true);
		});
		m_OpenDoorObjects.ForEach((GameObject o) => 
		{
			o.SetActive(false);
		});
		// 煙のエフェクトも止める
		SetSmogForce(false);
	}

	// 現象が入っていたら戻してあげる
	public void ResetPhenomObject()
	{
		if(m_PhenomObjects.Count > 0)
		{
			m_PhenomObjects.ForEach((GameObject o) => 
			{
				o.SetActive(false);
			});
		}

		if(decoAnimation.isPlaying)
		{
			decoAnimation.Stop();
		}
	}

	// 窓を開く
	public void OpenWindow()
	{
		m_CloseWindowObjects.ForEach((GameObject o) => 
		{
			o.SetActive(false);
		});
		m_OpenWindowObjects.ForEach((GameObject o) =>
		{
			o.SetActive(true);
		});
	}

	// 窓を閉める
	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach((GameObject o) => 
		{
			o.SetActive(true);
		});
		m_OpenWindowObjects.ForEach((GameObject o) => 
		{
			o.SetActive(false);
		});
	}
	
	// 煙を入り口で出す
	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach((ParticleEmitter smoke) =>
			{
				// Unlike SetSmogForce, turning smoke off here waits until m_EnteringCount is zero.
				if (isEnable)
				{
					// ONにする場合は何も気にせずONにする
					smoke.emit = true;
				}
				else if (!isEnable && m_EnteringCount == 0)
				{
					// OFFにする場合は誰か入室してたら消さない
					smoke.emit = false;
				}
			});
	}

	// 煙を出さないようにする強制のON/OFF
	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach((ParticleEmitter smoke) => 
		{
			smoke.emit = isEnable;
		});
	}

	public bool CanExitRoom()
	{
		// Lets one exit through per interval and records it: with 1.0 s, an exit at t=10 passes,
		// t=10.5 fails and t=11.2 passes.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public override void TapAction() {
		base.TapAction();
		// タップアニメーションがある場合はここで再生
		if( tapAnimations != null && tapAnimations.Count > 0 )
		{
			// Each tap animation is stopped and replayed so a repeated tap restarts it from the
			// beginning.
			for( int i = 0; i < tapAnimations.Count; ++i )
			{
				if( tapAnimations[i].isPlaying == true )
				{
					tapAnimations[i].Stop();
				}
				tapAnimations[i].Play();
			}
		}
	}

	public void PlayTapAnimation()
	{
		if(IsAnimating() || IsLockingAnimation())
		{
			return;
		}
		
		if(GetComponent<Animation>().GetClip("DecopartsTap") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}

		// When both clips exist this second Play replaces the first, because Play stops other
		// clips on the same layer.
		if(GetComponent<Animation>().GetClip("DecopartsTap2") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap2");
		}
	}
	

	public void PlayAnimation()
	{
		if(IsAnimating() || IsLockingAnimation())
		{
			return;
		}

		// The integer Range excludes the upper bound: with four clips this picks 0 to 2, playing
		// "DecoHouse0" to "DecoHouse2".
		var randomValue = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount()-1);
		GetComponent<Animation>().Play("DecoHouse"+ randomValue);
	}

	public bool IsAnimating()
	{
		return decoAnimation.isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}

	#region Petit Roof Animation Function
	public void PlaySnowSlide()
	{
		if(m_State != STATE.READY)
		{
			return;
		}
		
		if(m_SnowSildeAnim != null)
		{
			m_SnowSildeAnim.gameObject.SetActive(true);

			var sprite = m_SnowSildeSprite;
			if(sprite != null)
			{
				sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}

			m_SnowSildeAnim["RoofSnowFall"].speed = 1.0f;
			m_SnowSildeAnim.Play();
		}

		if(m_SnowSlide != null)
		{
			m_SnowSlide.SetActive(false);
		}

		m_State = STATE.SLIDE;
	}

	private void StateSlide()
	{
		if(m_SnowSildeAnim != null && m_SnowSildeAnim.isPlaying)
		{
			// The fall starts just before the clip ends. If m_SnowFallParticle is null the state
			// stays SLIDE.
			if(m_SnowSildeAnim["RoofSnowFall"].normalizedTime >= 0.95f)
			{
				if(m_SnowFallParticle != null)
				{
					// 雪がなるSE
					SoundManager.GetInstance().Play(SoundManager.SE.BallPool);
					m_SnowFallParticle.ClearParticles();
					m_SnowFallParticle.Emit();
					m_State = STATE.FALL;
				}
			}
		}
	}

	private void StateFall()
	{
		if(m_SnowSildeAnim != null && m_SnowSildeAnim.isPlaying)
		{
			// At the end of the clip the sliding sprite is hidden by zero alpha, and FINISH starts
			// counting time.
			if(m_SnowSildeAnim["RoofSnowFall"].normalizedTime >= 1.0f)
			{
				var sprite = m_SnowSildeSprite;
				if(sprite != null)
				{
					sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				}
				m_State = STATE.FINISH;
			}
		}
	}

	private void StateFinish()
	{
		m_WaitTime += Time.deltaTime;
		// After a five second pause the clip is parked again and the sprite fades in by deltaTime
		// per frame, taking about one second.
		if(m_WaitTime >= 5.0f)
		{
			if(m_SnowSildeAnim != null)
			{
				m_SnowSildeAnim["RoofSnowFall"].normalizedTime = 0.0f;
				m_SnowSildeAnim["RoofSnowFall"].time = 0.0f;
				m_SnowSildeAnim["RoofSnowFall"].speed = 0.0f;
			}

			var sprite = m_SnowSildeSprite;
			if(sprite != null)
			{
				var color = sprite.color;
				color.a += Time.deltaTime;
				// Once fully visible the static roof snow comes back, the animated copy is hidden
				// and a new slide may start.
				if(color.a >= 1.0f)
				{
					if(m_SnowSlide != null)
					{
						m_SnowSlide.SetActive(true);
					}
					if(m_SnowSildeAnim != null)
					{
						m_SnowSildeAnim.gameObject.SetActive(false);
					}
					m_WaitTime = 0.0f;
					color.a = 1.0f;
					m_State = STATE.READY;
				}
				sprite.color = color;
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		// READY needs no per-frame work, so it has no case here.
		switch(m_State)
		{
			case STATE.SLIDE:	StateSlide();	break;
			case STATE.FALL:	StateFall();	break;
			case STATE.FINISH:	StateFinish();	break;
		}
	}
	#endregion

	// ライトのON/OFF
	public void LightActive(LIGHT index, bool act)
	{
		if(act)
		{
			LightRefCount[(int)index]++;
			// Only the 0→1 transition changes the sprites; further requests just raise the count.
			if(LightRefCount[(int)index] != 1)
			{
				return;
			}
		}
		else
		{
			LightRefCount[(int)index]--;
			// Sprites turn off only when the count reaches zero, and over-release clamps it back
			// to zero.
			if(LightRefCount[(int)index] > 0)
			{
				return;
			}
			LightRefCount[(int)index] = 0;
		}

		// Each LIGHT group maps to a fixed set of m_Lights entries, e.g. F2_LEFT lights sprites 0,
		// 3 and 4.
		if(index == LIGHT.F2_LEFT)
		{
			m_Lights[0].gameObject.SetActive(act);
			m_Lights[3].gameObject.SetActive(act);
			m_Lights[4].gameObject.SetActive(act);
		}
		if(index == LIGHT.F1_LEFT)
		{
			m_Lights[1].gameObject.SetActive(act);
			m_Lights[7].gameObject.SetActive(act);
		}
		if(index == LIGHT.F2_RIGHT)
		{
			m_Lights[5].gameObject.SetActive(act);
			m_Lights[6].gameObject.SetActive(act);
			m_Lights[2].gameObject.SetActive(act);		
		}
		if(index == LIGHT.F1_RIGHT)
		{
			m_Lights[8].gameObject.SetActive(act);
		}
	}

	public void KotatsuAct(bool act)
	{
		if(m_KotatsuObj != null)
		{
			// Inverted: act true shows only the base, and act false shows the kotatsu and its mask
			// instead.
			m_KotatsuObj.SetActive(!act);
		}
		if(m_KotatsuMaskObj != null)
		{
			m_KotatsuMaskObj.SetActive(!act);
		}
		if(m_KotatsuObjBase != null)
		{
			m_KotatsuObjBase.SetActive(act);
		}
	}
}
