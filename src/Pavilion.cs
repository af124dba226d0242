/*
 * Runs a decoration building that characters enter through numbered entry slots. IsUsable claims a
 * free slot bit in used for a nearby character, clones that slot's RoutineParam template, fills in
 * rotated points and hands it to CreateParam. Finish clears the bit again. Door, sub door and
 * animation lock are counters that callers raise and lower in pairs. Light and shadow sprites fade
 * in or out by coroutine as the building turns busy or idle, and taps trigger particles and
 * animation clips on the same object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DecopartsUtil;

public class Pavilion : DecopartsManager
{
	public enum ActionType
	{
		HOUSE_IN_SIT,            //家の中で立ってから座り込む座った後はランダム
		HOUSE_BACKWARDS,         //家の中で座った後外へ出て入口付近をウロウロ後に中に入る
		JUMP_PROOF_SLEEP,        //家の外の踊り場から飛び降りて寝てすっきり飛び起きる
		WALK_UP_FLOOR,           //家の中で立ってからツノ付きと共に下の階へ移動
		WALK_UP_THIRD_FLOOR_TO_ACTION,      //家の中で立ってから三回の階へ飛び移る救済階へ移動移動後はランダム
		HOUSE_IN_STAND,          //家の中で座った後外へ出て入口付近をウロウロ後に立つ
		WALK_AROUND_STAY_ACTION, //家の周りをウロウロしたらしょっぱなの位置に戻ってアクション
		WALK_AROUND_WATER_PLAY,  //家の周りをウロウロ色々してから入水
		WALK_AROUND_RIPPLE_PLAY,      //家の周りをウロウロ救済階へ移動色々行動後、飛び降りポジション移動からの飛び降り
	}

	public enum DecoType
	{
		GOLD_PAVILION,     //0金閣亭
		WATER_SIDE_TOWER,  //1水辺の塔
		HOT_SPRINGS_INN,   //2温泉宿メイン
		HOT_SPRINGS_YUYA, //3温泉宿湯屋
		WATER_SIDE_MASK_SHOP, //4水辺の塔マスク工房
		WATER_SIDE_HIGH_TOWER, //5水辺の塔のてっぺん
	}

	/// <summary>
	/// 基本的には協会出口から茂みを抜けるあたりは一律で、念のため用意してる。
	/// 湯屋、塔、金閣亭だけ 基本ルート 後退ルート 一部無し有りみたいな感じになってる。
	/// </summary>
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public RoutineParam()
		{

		}

		public Pavilion.Route[] aroundRoute;	//★家の周りを歩き回るルート アクションポイント場所に来て指示のアクションすると戻ってきて入る
		public Vector3      entryPoint;			//★表示に必要行動開始側のポイント
		public float        thresholdPointReachTime;    //敷居に触れられる時間
		public float        stayPointReachTime; //滞在ポジションに触れられる時間
		public Vector3      thresholdPoint;		//★敷居
		public Vector3      stayPoint;			//★滞在ポイント
		public Vector3      middlePoint;		//★室内中央値
		public Vector3		roofOffset;         //★移動ポイント
		public Vector3      upperPoint;        //★カメラからのルート変更位置
		public Vector3      upperEndPoint;        //★カメラからのルート変更位置の終わりタイムライン
		public float        stayAnimTime;       //待機アニメのアニメの時間
		public int          index;              //● 番号
		public int          useFlag;            //★ 番号に場所を入れておく
		public bool         stayCallback;       //行動の時点で仮で作る処理

		public ActionType   actionType;		//アクションタイプ
		/// <summary>
		/// Copies the value fields with MemberwiseClone and gives the clone its own Route array and
		/// Route objects, so IsUsable can rewrite the aroundRoute points through _NormalizePoint
		/// without changing the serialized template in m_DecoRoute.
		/// </summary>
		public object Clone ()
		{
			RoutineParam rview = (RoutineParam)this.MemberwiseClone ();

			//今回はクローンのフィールドは参照型の場合はディープコピー
			rview.aroundRoute = RoutesClone(aroundRoute);
			return rview;
		}

		/// <summary>
		/// Expects a non-null array with no null entries, since Length and Clone are used on them
		/// without checks.
		/// </summary>
		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] newRouteArray = new Route[routes.Length];
			for (int i = 0; i < newRouteArray.Length; i++)
			{
				newRouteArray[i] = (Route)routes[i].Clone();
			}
			return newRouteArray;
		}
	}

	[System.Serializable]
	public class Route : System.ICloneable
	{
		public Vector3 Point;
		public bool LateAction; //Walkとセット
		public bool End; //Walkとセット
		public bool SetWalk; //ずっと歩いてるヤツ
		public bool SpriteAction;
		public SpriteActionType type;
		public bool LongAction; //これは長さランダムのアクションをした後に移動
		public LongActionType actionType;
		public bool routeJump;
		public bool openSubDoor;
		public bool setCrawlFront; //はうと向いてる方向だけ視点変わる奴
		public bool setCrawlBack;
		public bool avoidObstacle; //障害物よけ
		public bool warp;

		/// <summary>
		/// MemberwiseClone is enough here because every field is a Vector3, bool or enum, so the
		/// copy shares nothing with the source.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		public enum SpriteActionType
		{
			None,
			Shadow,
			Smoke,
		}

		public enum LongActionType
		{
			None,
			Sleep,
			Rundom,
		}
	}

	/// <summary>
	/// EntryPoint, ThresholdPoint, MiddlePoint, StayPoint, the two reach-time arrays, A_Type and
	/// m_DecoRoute are read in parallel by slot index in IsUsable, so each needs at least
	/// EntryPoint.Length entries.
	/// </summary>
	public Vector3[] EntryPoint;
	public Vector3[] ThresholdPoint;
	public Vector3[] MiddlePoint;
	public Vector3[] StayPoint;
	public Vector3   ToUpperFloorPoint;
	public Vector3   ToUpperFloorEndPoint;
	public float[] ThresholdPointReachTime;
	public float[] StayPointReachTime;
	public float WaitTimeOnTop = 0.5f;
	public float StayAnimTime = 0.8f;

	/// <summary>
	///     発見されてから抜け抜けるまでの時間 ここの値を変えれば来る頻度も長さも変わる
	/// </summary>
	public float MinPlayTime = 10f;
	public float MaxPlayTime = 24f;

	public float ExitRoomInterval = 1f;

	/// <summary>
	/// Percentage threshold for CanLateAction, compared against an integer roll.
	/// </summary>
	[SerializeField] private float m_LateActionPercent = 25f;

	public float ReverseOffset;

	/// <summary>
	///     //ツノとか剣が外側で待機してるやつら、時間帯によってランダムで表示切り替えできるやつを設定
	///     A_Type 基本は HOUSE_IN_STAND 時間帯によっては他が入る
	/// </summary>
	public ActionType[] A_Type;

	/// <summary>
	///     どの建物にいるタイプを指定
	/// </summary>
	public DecoType D_Type;

	public CharacterState changeState = CharacterState.Decoparts_Pavilion;	//状態変化

	[SerializeField]
	private RoutineParam[] m_DecoRoute; //★ここじゃないところで設定しとく

	[SerializeField] private GameObject m_CloseDoorObject;
	[SerializeField] private GameObject m_OpenDoorObject;
	[SerializeField] private GameObject m_CloseSubDoorObject;
	[SerializeField] private GameObject m_OpenSubDoorObject;
	/// <summary>
	/// When false the building serves one character at a time; when true each entry slot can be
	/// held at once by its own character.
	/// </summary>
	[SerializeField] private bool simultaneousUse;

	/// <summary>
	/// Time.time of the last CanExitRoom call that returned true.
	/// </summary>
	[SerializeField] private float m_LastExitTime;

	/// <summary>
	/// Callers raise and lower these counters in pairs; animation counts as locked while
	/// m_LockRequestCount is above zero.
	/// </summary>
	[SerializeField] private int m_LockRequestCount;
	[SerializeField] private int m_OpenDoorRequestCount;
	[SerializeField] private int m_OpenSubDoorRequestCount;

	/// <summary>
	/// Bit mask of held entry slots: bit i is set while slot i is in use, so slots 0 and 2 held
	/// gives 5.
	/// </summary>
	private int used;

	[SerializeField] private float illuminateFadeTime = 2f;
	/// <summary>
	/// Set once ShowLight has started the fade-in for the current busy period, so repeated
	/// CloseDoor calls don't restart it; Finish and ResetDoor clear it.
	/// </summary>
	private bool illuminateLightFirst;

	[SerializeField] private exSprite[] m_IlluminateLightLists;
	[SerializeField] private ParticleEmitter[] m_TapEffect;
	[SerializeField] private GameObject m_RipplePrefab;
	[SerializeField] private Vector3 m_RippleOffset;
	[SerializeField] private Vector3 m_ThirdProofOffset;
	public Vector3 ThirdProofOffset { get { return m_ThirdProofOffset; } }
	[SerializeField] private exSprite m_ShadowSprite;
	[SerializeField] private bool m_EnableBaseRoute;
	[SerializeField] private bool m_EnableBackWardsRoute;

	/// <summary>
	/// pParam is not read; the fade only runs when a shadow sprite is assigned.
	/// </summary>
	public void OnStayCallback(RoutineParam pParam , bool visible = true)
	{
		if(m_ShadowSprite != null)
		{
			StartCoroutine(_OnStayCallback(illuminateFadeTime, visible));
		}
	}

	/// <summary>
	/// When lightUp, alpha rises from 0 towards 1 in proportion to elapsed time over time seconds;
	/// otherwise the sprite is kept transparent and disabled every frame for the same span.
	/// Overlapping runs each write the color every frame, so the last one to run in a frame decides
	/// it.
	/// </summary>
	private IEnumerator _OnStayCallback(float time, bool lightUp)
	{
		var t = time;
		var _t = 0f;
		while(t > _t)
		{
			if(lightUp)
			{
				m_ShadowSprite.color   = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / t);
			}
			else
			{
				m_ShadowSprite.color = new Color(1, 1, 1, 0);
			}
			m_ShadowSprite.enabled = lightUp;

			yield return null;
			_t += Time.deltaTime;
		}

		yield return null;
	}

	public bool HasShadowEnabled()
	{
		// Reports the shadow only for the hot-springs inn type.
		return m_ShadowSprite != null && m_ShadowSprite.enabled && D_Type == DecoType.HOT_SPRINGS_INN;
	}

	public float GetPlayTime()
	{
		// Float Range includes both ends, so the result lies from MinPlayTime to MaxPlayTime, 10
		// to 24 by default.
		return UnityEngine.Random.Range(MinPlayTime, MaxPlayTime);
	}

	public bool CanLateAction()
	{
		// The integer roll gives 1 to 99. With the default 25, the values 1 to 24 pass, a chance
		// of 24 in 99.
		return UnityEngine.Random.Range(1, 100) < m_LateActionPercent;
	}

	public override Vector3[] GetEntryPoints()
	{
		//プレイヤー側の角度で回転した位置
		return RevisionTurn(EntryPoint);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// With simultaneous use every bit must be set: with 3 entry points the mask must equal (1
		// << 3) - 1 = 7. Without it, any held slot makes the building full.
		return (!simultaneousUse && (used != 0)) || (simultaneousUse && used == ((1 << EntryPoint.Length) - 1));
	}

	public override bool IsPlayingAnimation()
	{
		// In single-use mode the building counts as animating as soon as one slot is held; in
		// simultaneous mode only when all slots are held.
		if (!simultaneousUse)
		{
			return IsBusy();
		}
		else
		{
			return IsAllBusy();
		}
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// With simultaneous use only that slot's bit is checked; otherwise any held slot marks
		// every slot busy.
		return simultaneousUse ? (((1 << entryPointIndex) & used) != 0) : (used != 0);
	}

	/// <summary>
	/// pIndex is used as a bit mask, so callers pass the useFlag value from RoutineParam rather
	/// than the slot index; useFlag 4 clears slot 2. The cleanup below runs only once no slot
	/// remains held.
	/// </summary>
	public void Finish(int pIndex)
	{
		used &= ~pIndex;

		if (!IsBusy() && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
		{
			// IsBusy is false here, so this starts a fade-out. Clearing illuminateLightFirst lets
			// ShowLight fade the lights in again for the next visitor.
			StartCoroutine(_IlluminateLightsUp(IsBusy(), illuminateFadeTime));
			if (illuminateLightFirst == true)
			{
				illuminateLightFirst = false;
			}
		}

		if(!IsBusy() && m_ShadowSprite != null)
		{
			StartCoroutine(_OnStayCallback(illuminateFadeTime, IsBusy()));
		}

		if (!IsBusy())
		{
			ParticleReset();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	/// <summary>
	/// Builds a ripple only for the ripple-play action. pPoint becomes an offset from this object's
	/// localPosition, with no rotation or scale applied, and is then used as the child's local
	/// position.
	/// </summary>
	public void RippeCreate(Vector3 pPoint, ActionType pType)
	{
		if (m_RipplePrefab != null && pType == ActionType.WALK_AROUND_RIPPLE_PLAY)
		{
			GameObject ripple = DecopartsUtil.PrefabController.CloneAsChildren(m_RipplePrefab, transform, CloneMode.FollowParent);
			ripple.transform.localPosition = pPoint - transform.localPosition;
			ripple.transform.rotation = Quaternion.identity;
			ripple.SetActive(true);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		//最大契約数を超えた場合
		if (IsAllBusy())
		{
			return null;
		}

		// Character position relative to this object, compared against the entry points as
		// RevisionTurn rotates them.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		// Claims the first free slot, in index order, whose rotated entry point lies within
		// ENTRY_DISTANCE_LIMIT_SQR of the character; comparing squared lengths avoids a square
		// root. Once a slot is claimed, later slots are not tried.
		for (var i = 0; i < EntryPoint.Length; i++)
		{
			//プレイヤー側の角度で回転した位置
			Vector3 entryPoint = RevisionTurn(EntryPoint[i]);

			int flag = 1 << i;

			if ((flag & used) != 0) //かっちゃ　つかわれてる
			{
				continue;
			}

			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) //距離遠ければ
			{
				continue;
			}

			// The bit is set before the param is built, so a second character checked in the same
			// frame can't claim this slot.
			used |= flag;

			DecopartsManager.Param param;
			// Cloned because the route points are transformed below and the template must stay as
			// it is.
			Pavilion.RoutineParam act = (RoutineParam)m_DecoRoute[i].Clone();
			act.entryPoint   = RevisionTurn(EntryPoint[i]);
			act.thresholdPoint  = RevisionTurn(ThresholdPoint[i]);
			act.stayPoint          = RevisionTurn(StayPoint[i]);
			act.middlePoint         = RevisionTurn(MiddlePoint[i]);
			act.actionType = A_Type[i];
			act.stayAnimTime = StayAnimTime;
			act.index = i;
			act.useFlag = flag;
			act.thresholdPointReachTime = ThresholdPointReachTime[i];
			act.stayPointReachTime = StayPointReachTime[i];
			// Only these action types get their around route and upper-floor points transformed;
			// the others keep the template's raw aroundRoute and upper points.
			if (act.actionType == ActionType.HOUSE_BACKWARDS    ||
				act.actionType == ActionType.WALK_UP_FLOOR ||
				act.actionType == ActionType.WALK_UP_THIRD_FLOOR_TO_ACTION ||
				act.actionType == ActionType.WALK_AROUND_WATER_PLAY ||
				act.actionType == ActionType.WALK_AROUND_RIPPLE_PLAY)
			{
				_NormalizePoint(act.aroundRoute);
				act.upperPoint = RevisionTurn(ToUpperFloorPoint);
				act.upperEndPoint = RevisionTurn(ToUpperFloorEndPoint);
			}

			param = CreateParam(changeState, act);
			return param;
		}

		return null;
	}

	/// <summary>
	/// Replaces each route point in place with TransformPoint's result. It is applied to a clone
	/// only, so the template keeps its untransformed points for later clones.
	/// </summary>
	private void _NormalizePoint(Route[] pRoute)
	{
		for (var i = 0; i < pRoute.Length; i++)
		{
			pRoute[i].Point = TransformPoint(pRoute[i].Point);
		}
	}

	public override void TapAction()
	{
		base.TapAction();
		_TapEffect();
	}

	/// <summary>
	/// Picks one emitter at random. If it is already emitting, the tap does nothing; otherwise it
	/// emits for 1, 2 or 3 seconds, since integer Range(1, 4) excludes 4.
	/// </summary>
	private void _TapEffect()
	{
		if(m_TapEffect != null && m_TapEffect.Length > 0)
		{
			int index = UnityEngine.Random.Range(0, m_TapEffect.Length);
			ParticleEmitter particle = m_TapEffect[index];
			if (particle.emit == false)
			{
				particle.emit = true;
				StartCoroutine(ParticleWait(particle, UnityEngine.Random.Range(1, 4)));
			}
		}
	}

	private IEnumerator ParticleWait(ParticleEmitter particle, float time)
	{
		yield return new WaitForSeconds(time);
		particle.emit = false;
	}

	/// <summary>
	/// Stops every tap emitter at once; coroutines still waiting in ParticleWait will set emit
	/// false again later.
	/// </summary>
	public void ParticleReset()
	{
		if(m_TapEffect != null && m_TapEffect.Length > 0)
		{
			foreach (var item in m_TapEffect)
			{
				item.emit = false;
			}
		}
	}

	/// <summary>
	/// Each lock must be matched by an unlock; the count is not clamped, so unlocks beyond the
	/// locks leave it below zero.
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

	/// <summary>
	/// The open count rises only when a closed-door object exists, while CloseDoor always lowers
	/// it, so calls must pair. Lights are faded out here only if the building is idle.
	/// </summary>
	public void OpenDoor()
	{
		if(m_CloseDoorObject != null)
		{
			m_CloseDoorObject.SetActive(false);
			_TentDoorEvent(true);
			m_OpenDoorRequestCount++;
		}

		HideRight();
	}

	public void CloseDoor()
	{
		// The door shuts only when the count reaches exactly zero, so each OpenDoor needs one
		// matching CloseDoor. ShowLight then fades the lights in once per busy period.
		m_OpenDoorRequestCount--;
		if(m_OpenDoorRequestCount == 0 && m_CloseDoorObject != null)
		{
			m_CloseDoorObject.SetActive(true);
			_TentDoorEvent(false);
		}

		ShowLight();
	}

	/// <summary>
	/// Puts doors, counters, lights and shadow back to the idle state without waiting for matching
	/// close calls.
	/// </summary>
	public void ResetDoor()
	{
		if(m_CloseDoorObject != null)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorRequestCount = 0;
			_TentDoorEvent(false);
		}

		illuminateLightFirst = false; //毎回初期化

		if(m_CloseSubDoorObject != null && m_OpenSubDoorObject != null)
		{
			m_OpenSubDoorRequestCount = 0;
			m_CloseSubDoorObject.SetActive(true);
			m_OpenSubDoorObject.SetActive(false);
		}

		if (m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
		{
			StartCoroutine(_IlluminateLightsUp(false, illuminateFadeTime));
		}

		if(m_ShadowSprite != null)
		{
			StartCoroutine(_OnStayCallback(illuminateFadeTime, false));
		}
	}

	public void OpenSubDoor()
	{
		if(m_CloseSubDoorObject != null && m_OpenSubDoorObject != null)
		{
			m_OpenSubDoorRequestCount ++;
			m_CloseSubDoorObject.SetActive(false);
			m_OpenSubDoorObject.SetActive(true);
		}
	}

	public void CloseSubDoor()
	{
		if (m_CloseSubDoorObject != null && m_OpenSubDoorObject != null)
		{
			m_OpenSubDoorRequestCount--;

			// Clamped at zero, so extra closes cannot leave the sub door needing more opens than
			// closes.
			if (m_OpenSubDoorRequestCount <= 0)
			{
				m_OpenSubDoorRequestCount = 0;
				m_CloseSubDoorObject.SetActive(true);
				m_OpenSubDoorObject.SetActive(false);
			}
		}
	}

	public bool IsOpenSubDoor()
	{
		return m_OpenSubDoorRequestCount > 0;
	}

	public void ShowLight()
	{
		// Fades in only while some slot is held, and only the first time in that busy period.
		if (IsBusy() && !illuminateLightFirst)
		{
			illuminateLightFirst = true;
			if (m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
			{
				StartCoroutine(_IlluminateLightsUp(IsBusy(), illuminateFadeTime));
			}
		}
	}

	public void HideRight()
	{
		if (!IsBusy() && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
		{
			StartCoroutine(_IlluminateLightsUp(false, illuminateFadeTime));
		}
	}

	/// <summary>
	/// Same fade as _OnStayCallback, applied to every light sprite. It expects
	/// m_IlluminateLightLists to be non-null, which each caller checks first.
	/// </summary>
	private IEnumerator _IlluminateLightsUp(bool lightUp, float time)
	{
		var t = time;
		var _t = 0f;
		while (t > _t)
		{
			for (int i = 0; i < m_IlluminateLightLists.Length; i++)
			{
				if(lightUp)
				{
					m_IlluminateLightLists[i].color   = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / t);
					m_IlluminateLightLists[i].enabled = lightUp;
				}
				else
				{
					m_IlluminateLightLists[i].color = new Color(1, 1, 1, 0);
					m_IlluminateLightLists[i].enabled = lightUp;
				}
			}

			yield return null;
			_t += Time.deltaTime;
		}

		yield return null;
	}

	/// <summary>
	/// Assumes m_OpenDoorObject is assigned; callers reach this only when m_CloseDoorObject exists.
	/// </summary>
	private void _TentDoorEvent(bool visible)
	{
		m_OpenDoorObject.SetActive(visible);
	}

	/// <summary>
	/// Rate limit that also records the time on success: with ExitRoomInterval 1, calls at 10.0,
	/// 10.5 and 11.2 seconds return true, false, true.
	/// </summary>
	public bool CanExitRoom()
	{
		if (Time.time - m_LastExitTime > ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		else
		{
			return false;
		}
	}

	public void PlayTapAnimation()
	{
		// Both tap clips are started when present. Play stops other clips in the same layer by
		// default, so DecopartsTap2 replaces DecopartsTap if both exist.
		if (!IsAnimating() && !IsLockingAnimation())
		{
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}

			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public virtual void PlayAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation())
		{
			// Integer Range excludes its max, so the index runs from 0 to the clip count minus 2:
			// with 4 clips, DecoHouse0, DecoHouse1 or DecoHouse2 plays.
			int count = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse" + count);
		}
	}

	public virtual void ToggleLightUp()
	{

	}

	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
