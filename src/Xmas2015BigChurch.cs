/*
 * Runs a stage piece where characters reserve numbered entry slots and are handed route data to
 * act out a performance, while nearby free characters are pulled in as singers or audience.
 * IsUsable claims a free slot bit in used and clones that slot's RoutineParam template. It then
 * shifts the clone's points by a per-slot depth and a per-reservation offset and passes it to the
 * piano state through CreateParam; Finish later clears the bit and releases everyone. Every
 * enabled instance sits in a static list, so StopMainBGM can check whether any other instance
 * still plays before it restores the game BGM. PlayNote launches a coroutine chain per note that
 * flies it along two curves and then resets all notes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// XmasBigChurch プログラム
/// 
/// 演奏者or歌手
/// </summary>

public class Xmas2015BigChurch : DecopartsManager
{
	//定数
	private const int MAX_USE_COUNT = 2;

	private bool m_IsBusy;
	/// <summary>
	/// Count of reservations made since the last Reset, raised in IsUsable and lowered in Finish;
	/// it scales BaseOffset so each new reservation's points sit one step further along the offset,
	/// e.g. the third one gets 2 × (0, 0, 0.012).
	/// </summary>
	private int m_UseCount;

	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public Vector3 entryPoint;
		public Vector3 exitPoint;

		public Vector3 landingPoint;
		public Vector3 top2Point;
		public Vector3 top1Point;
		public List<Vector3> goLandingPoints;
		public List<Vector3> goReverseLandingPoints;
		public List<Vector3> goTop2Points;
		public List<Vector3> goTop1Points;
		public List<Route> actionPoints1;
		public List<Route> actionPoints2;

		public ActionType type;
		public bool performer;

		public int Index;
		public int useMask;

		/// <summary>
		/// Routesのアレイの複製配列を返す
		/// </summary>
		/// <param name="routes">Routes.</param>
		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] ret = new Route[routes.Length];
			for (int i = 0; i < ret.Length; ++i)
			{
				ret[i] = (Route)routes[i].Clone();
			}
			return ret;
		}

		/// <summary>
		/// Pointsの複製データを返す
		/// </summary>
		/// <param name="pos">Point.</param>
		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// このオブジェクトを複製して返す
		/// </summary>
		public object Clone()
		{
			// MemberwiseClone already copies the Vector3 fields by value; the lists are rebuilt so
			// that IsUsable's in-place normalizing of the copy never alters the template stored in
			// ParamList.
			RoutineParam ret = (RoutineParam)MemberwiseClone();
			ret.entryPoint = entryPoint;
			ret.goLandingPoints = new List<Vector3>(goLandingPoints);
			ret.goReverseLandingPoints = new List<Vector3>(goReverseLandingPoints);
			ret.goTop1Points = new List<Vector3>(goTop1Points);
			ret.goTop2Points = new List<Vector3>(goTop2Points);
			ret.landingPoint = PosClone(landingPoint);
			ret.top1Point = PosClone(top1Point);
			ret.top2Point = PosClone(top2Point);
			// Routes are cloned one by one because _NormalizeRoutes rewrites Route.Point in place;
			// sharing the Route objects would shift the template's points on every reservation.
			ret.actionPoints1 = new List<Route>(RoutesClone(actionPoints1.ToArray()));
			ret.actionPoints2 = new List<Route>(RoutesClone(actionPoints2.ToArray()));
			return ret;
		}
	}

	[System.Serializable]
	public class SingerParam : System.ICloneable
	{
		public Xmas2015BigChurch Instance;
		public Vector3 EntryPoint;
		public List<Route> Routes;
		public List<Route> ReverseRoutes;
		public Vector3 ActionPoint;
		public Vector3 ExitPoint;
		public bool Reverse;

		public int Index;

		/// <summary>
		/// Routesのアレイの複製配列を返す
		/// </summary>
		/// <param name="routes">Routes.</param>
		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] ret = new Route[routes.Length];
			for (int i = 0; i < ret.Length; ++i)
			{
				ret[i] = (Route)routes[i].Clone();
			}
			return ret;
		}

		/// <summary>
		/// Pointsの複製データを返す
		/// </summary>
		/// <param name="pos">Point.</param>
		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// このオブジェクトを複製して返す
		/// </summary>
		public object Clone()
		{
			SingerParam ret = (SingerParam)MemberwiseClone();
			// As in RoutineParam, each Route is copied so that SummonSinger's in-place point
			// rewrite touches only this copy.
			ret.Routes = new List<Route>(RoutesClone(Routes.ToArray()));
			ret.ReverseRoutes = new List<Route>(RoutesClone(ReverseRoutes.ToArray()));
			return ret;
		}
	}

	//観客用
	public class AudienceParam
	{
		public Xmas2015BigChurch Instance;
		public Vector3 EntryPoint;
		public Vector3 ThreholdPoint;
		public Vector3 MiddlePoint;
		public Vector3 ActionPoint;
		public Vector3 ExitPoint;
	}

	[System.Serializable]
	public class Route : System.ICloneable
	{
		//座標
		public Vector3 Point;
		//見た目用
		public bool IsFront;
		public bool IsRight;
		public bool End;
		public bool Finish;
		public float Speed = 1f;
		//お辞儀
		public bool ReverseLR;
		//アクション
		public bool Action;
		public float TumbleRate = 0.5f;
		public float CharaRotate;
		public CharaAnime Anime;

		public Route()
		{
		}

		/// <summary>
		/// このオブジェクトを複製して返す
		/// </summary>
		public object Clone()
		{
			// A plain field copy, which is enough for the numeric and bool fields that the
			// normalizing code changes.
			return MemberwiseClone();
		}
	}

	public enum ActionType
	{
		PLAY_PIANIST = 0,
		PLAY_SINGER = 1,
	}

	public enum MoveState
	{
		/// <summary>
		/// 着地点へ向かう
		/// </summary>
		GO_LANDING_POINT = 0,

		/// <summary>
		/// モータブルだった時に他の猫が合流するのを待つ状態
		/// </summary>
		WAIT_PARTNER = 1,

		/// <summary>
		/// ピアノを予備動作している状態
		/// </summary>
		PIANO_READY = 2,

		/// <summary>
		/// ピアノを演奏している状態
		/// </summary>
		PIANO_PLAY = 3,

		/// <summary>
		/// グンと幕上がるところへ移動する状態
		/// </summary>
		GO_TOP_POINT_1 = 4,

		/// <summary>
		/// 上方外側に移動する状態
		/// </summary>
		GO_TOP_POINT_2 = 5,

		/// <summary>
		/// マクの中継地点で止まっている状態
		/// </summary>
		WAIT_TOP_POINT_1 = 6,

		/// <summary>
		/// 下りる前に一回止まる状態
		/// </summary>
		WAIT_TOP_POINT_2 = 7,

		/// <summary>
		/// 終わり
		/// </summary>
		FINISH = 8,

		/// <summary>
		/// 状態が破棄されて終了
		/// </summary>
		ABORT,

		/// <summary>
		/// 歌う
		/// </summary>
		ACTION_1,

		ACTION_2
	}

	[System.Serializable]
	public class Note
	{
		public GameObject go;
		public exSprite sprite;
		public Vector3 bezierOffset;
		public Vector3 startPoint;
		public Vector3 flipStartPoint;
		public Vector3 endPoint;
		public Vector3 movePoint;
		public Vector3 flipMovePosition;
		public Vector3 turnEndPoint;
		public float moveTime;
		public bool jump;
		public Vector2 baseScale;
		public Vector2 maxScale = new Vector2(1, 1);
	}

	//クラスリスト
	public static List<Xmas2015BigChurch> Xmas2015BigChurchs = new List<Xmas2015BigChurch>();

	//設定項目
	//演奏中
	public bool Playing
	{
		get;
		set;
	}
	// BGM再生中か
	public bool SoundPlay
	{
		get;
		set;
	}

	/// <summary>
	/// 歌唱中か
	/// </summary>
	public bool Singing
	{
		get;
		set;
	}

	public MoveState BaseState
	{
		get;
		set;
	}

	/// <summary>
	/// Added once per earlier active reservation to every point before TransformPoint; this keeps
	/// characters that are reserved together from landing on exactly the same coordinates.
	/// </summary>
	public Vector3 BaseOffset = new Vector3(0, 0, 0.012f);

	//ジャンプの速さ
	public float JumpSpeed = 7.2f;
	//スライドの速さ
	public float SlideSpeed = 4.2f;
	//モータブルの速さ
	public float EndParsent = 30;
	//センターでの待機時間
	public float WaitTimeOnTop = 0.5f;
	//戻る処理開始判定地点（着地点に基づいて算出）この地点に入ったら歩く処理ではなく、戻る処理に行く
	public float ReverseParsent = 100;
	//着地点スライド開始地点
	public float SlideParsent = 85;
	//モータブルジャンプパス始点
	public float JumpPath1Parsent = 2.5f;
	public float TumbleRate = 0.5f;

	/// <summary>
	/// 前進移動停止時、移動可能になる前に待機する時間
	/// </summary>
	public float WaitActionInterval = 0.5f;

	//ルール上の拘束時間。超えた場合はゲーム的には時間が飛ぶ可能性も。
	public float MaxWaitTime = 10f;
	public float Speed = 4.0f;
	public float DefaultSpeed = 2.0f;

	/// <summary>
	/// Slot flags handed out by getCatIndex: true means taken. The list only grows, and it empties
	/// only through SetResetIsUsingIndex.
	/// </summary>
	[SerializeField]
	private List<bool> isUsingIndex = new List<bool>();

	[SerializeField]
	private float m_Speed = 0.12f;

	//BGM再生秒数
	public float BgmTime = 44f;

	/// <summary>
	/// Extra z added to a slot's points by AdjustPos, indexed by entry slot; slots past the end of
	/// the array get no offset.
	/// </summary>
	[SerializeField]
	private float[] offsetOfEachChara = new float[2];

	//装飾コスチュームのキャラクタ状態
	[SerializeField]
	private CharacterState m_PianoState = CharacterState.Decoparts_Xmas2015BigChurch;
	[SerializeField]
	private CharacterState m_SingState = CharacterState.Decoparts_Xmas2015BigChurchSinger;
	[SerializeField]
	private CharacterState m_VisitorState = CharacterState.Decoparts_Xmas2015BigChurchAudience;

	[SerializeField]
	private float m_NoteTipAliveTime = 4f;

	//ステージごとのBGM
	[SerializeField]
	private List<SoundManager.SE> bgmList;

	/// <summary>
	/// One entry per entry point, sized in Awake; an entry holds the character assigned to that
	/// slot, or null when the slot is free.
	/// </summary>
	[SerializeField]
	private CharacterState_Decoparts_Xmas2015BigChurch[] charas;

	/// <summary>
	/// One entry per singer start point; FullSingerLength counts the filled entries.
	/// </summary>
	[SerializeField]
	private CharacterState_Decoparts_Xmas2015BigChurchSinger[] s_charas;

	[SerializeField]
	private int index;

	/// <summary>
	/// Bit mask of reserved entry slots: bit i is set while entry point i is taken, e.g. 0b10 means
	/// only slot 1 is in use.
	/// </summary>
	[SerializeField]
	private int used;

	[SerializeField]
	private List<Vector3> m_SingPoints;
	[SerializeField]
	private List<Vector3> m_SingStartPoints;
	[SerializeField]
	private List<Vector3> m_SingExitPoints;

	[SerializeField]
	private List<Vector3> m_AudienceStartPoints;
	[SerializeField]
	private List<Vector3> m_AudienceThresholdPoints;
	[SerializeField]
	private List<Vector3> m_AudienceMiddlePoints;
	[SerializeField]
	private List<Vector3> m_AudiencePoints;
	[SerializeField]
	private List<Vector3> m_AudienceExitPoints;

	public List<RoutineParam> ParamList;
	public List<SingerParam> SingerParamList;

	public List<Vector3> m_EntryPoints;
	public List<Vector3> m_ExitPoints;

	public List<Animation> TrumpetObjects;
	public List<Transform> TrumpetNoteObjects;

	public List<GameObject> ConfettiParticle;
	public List<Vector3> ParticlePosition;

	public Vector3 SitdownOffset;
	public Vector3 TumbleOffset;

	public float SitdownTime;
	public float TumbleTime;

	public List<Note> NoteObjects;

	[SerializeField]
	private bool enablePianoRoute;
	[SerializeField]
	private bool enableSingerRoute;
	[SerializeField]
	private bool enableVisitorRoute;
	[SerializeField]
	private bool enableTrumpetRoute;

	/// <summary>
	/// 新しい着地点を返す
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		// The entry points go through RevisionTurn, the same step that IsUsable applies before its
		// distance test.
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	/// <summary>
	/// DecopartsManager の実装
	/// </summary>
	public override bool IsBusy()
	{
		return used != 0;
	}

	/// <summary>
	/// DecopartsManager の実装
	/// </summary>
	public override bool IsAllBusy()
	{
		// Builds a mask with one bit per template, e.g. Count 2 gives (1<<2)-1 = 3, so all slots
		// are busy only when used has both low bits set.
		int mask = (1 << ParamList.Count) - 1;
		return (used & mask) == mask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (used & (1<<entryPointIndex)) != 0;
	}

	/// <summary>
	/// DecopartsManager の実装
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	//クラス削除時
	void OnDestroy()
	{
		//リストから削除
		Xmas2015BigChurchs.Remove(this);
		return;
	}

	//オブジェクトが有効になったとき
	void OnEnable()
	{
		Xmas2015BigChurchs.Add(this);
		return;
	}

	/// <summary>
	/// Puts each note back at its start point, hidden, transparent, with its base scale and jump
	/// cleared so PlayNote may launch it again. The mirrored copies of the start, move and end
	/// points (x negated) are also rebuilt here, for use by the coroutines when IsTurned is true.
	/// </summary>
	void _NoteTipsReset()
	{
		for(int i = 0;i < NoteObjects.Count;++i)
		{
			NoteObjects[i].sprite.color = new Color(1f, 1f, 1f, 0f);
			Vector3 turnendPos = NoteObjects[i].endPoint;
			turnendPos.x *= -1;
			NoteObjects[i].turnEndPoint = turnendPos;

			Vector3 turnMovePos = NoteObjects[i].movePoint;
			turnMovePos.x *= -1;
			NoteObjects[i].flipMovePosition = turnMovePos;

			Vector3 turnFlingPos = NoteObjects[i].startPoint;
			turnFlingPos.x *= -1;
			NoteObjects[i].flipStartPoint = turnFlingPos;

			NoteObjects[i].go.transform.localPosition = NoteObjects[i].startPoint;
			NoteObjects[i].go.SetActive(false);
			NoteObjects[i].jump = false;
			NoteObjects[i].sprite.scale = NoteObjects[i].baseScale;
		}
	}

	IEnumerator _Fade(Note tips)
	{
		// Set at once so that a second PlayNote call skips this note while it is still in flight.
		tips.jump = true;
		if(!tips.go.activeSelf)
		{
			tips.go.SetActive(true);
		}

		Vector2 _scale = tips.baseScale;
		// When turned, the sprite is mirrored by flipping the sign of its x scale, to match the
		// mirrored path points.
		if(IsTurned())
		{
			_scale.x *= -1;
		}
		tips.sprite.scale = _scale;

		// The first leg, from the start point to the move point, takes half of moveTime;
		// _MoveWindowTip then spends the full moveTime on the second leg.
		float time = tips.moveTime/2f;
		float t = 0f;
		Vector3 jCurves = tips.bezierOffset;
		Vector3 toPosition = IsTurned() ? tips.flipMovePosition : tips.movePoint;
		Vector3 sPoint = IsTurned() ? tips.flipStartPoint : tips.startPoint;
		Bezier2 bezier = new Bezier2(sPoint, (sPoint + toPosition + jCurves) * tips.moveTime / 2f, toPosition);
		while(t < time)
		{
			float l = Mathf.Clamp01(t/time);
			tips.sprite.color = new Color(1f, 1f, 1f, 0f + Mathf.Clamp01(t / m_NoteTipAliveTime * 1.4f));
			tips.sprite.scale = new Vector2(
				Mathf.Clamp(- tips.sprite.scale.x, tips.sprite.scale.x + Mathf.Clamp01(t / m_NoteTipAliveTime)/5000, tips.maxScale.x),
				Mathf.Clamp(tips.sprite.scale.y, tips.sprite.scale.y + Mathf.Clamp01(t / m_NoteTipAliveTime)/5000, tips.maxScale.y));
			tips.go.transform.localPosition = bezier.GetPointAtTime(l);
			tips.sprite.color = new Color(1f, 1f, 1f, 1.5f - Mathf.Clamp01(t / m_NoteTipAliveTime));

			t += Time.deltaTime;
			yield return null;
		}

		// The curve parameter stops short of 1 when t reaches time, so the position is snapped to
		// the exact target.
		tips.go.transform.localPosition = toPosition;
		yield return null;

		// Chains into the second leg only after the first finishes, so each note moves start, move
		// point, end point in order.
		yield return StartCoroutine(_MoveWindowTip(tips));
	}

	IEnumerator _MoveWindowTip(Note tips)
	{
		tips.go.SetActive(true);
		yield return null;

		Vector3 jCurves = tips.bezierOffset;

		// The second leg starts where _Fade left the note and ends at the end point, using the
		// mirrored set when turned.
		Vector3 toPosition = IsTurned() ? tips.turnEndPoint : tips.endPoint;
		Vector3 fromPosition = IsTurned() ? tips.flipMovePosition : tips.movePoint;
		Vector3 sPoint = IsTurned() ? tips.flipStartPoint : tips.startPoint;
		Bezier2 bezier = new Bezier2(fromPosition, (sPoint + toPosition + jCurves) * tips.moveTime / 2f, toPosition);

		float time = tips.moveTime;
		float t = 0f;
		while(t < time)
		{
			float l = Mathf.Clamp01(t/time);
			tips.go.transform.localPosition = bezier.GetPointAtTime(l);
			// Alpha falls linearly with elapsed time, e.g. with m_NoteTipAliveTime 4 it is 0.5
			// after 2 seconds.
			tips.sprite.color = new Color(1f, 1f, 1f, 1f - Mathf.Clamp01(t / m_NoteTipAliveTime));
			t += Time.deltaTime;
			yield return null;
		}

		tips.go.transform.localPosition = toPosition;
		yield return null;

		yield return StartCoroutine(_MoveWindowTipEnd());
	}

	IEnumerator _MoveWindowTipEnd()
	{
		// Resets every note, not just the one whose chain just ended.
		_NoteTipsReset();
		yield return null;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;

		Playing = false;
		SoundPlay = false;
		Singing = false;

		// Slot arrays are sized from the serialized point lists here, so those lists must be
		// filled before Awake runs.
		charas = new CharacterState_Decoparts_Xmas2015BigChurch[m_EntryPoints.Count];
		s_charas = new CharacterState_Decoparts_Xmas2015BigChurchSinger[m_SingStartPoints.Count];

		_NoteTipsReset();
	}

	public void Finish(RoutineParam param)
	{
		// Clears only this character's slot bit, so other slots stay reserved.
		used &= ~param.useMask;
		charas[param.Index] = null;
		//所用キャラが終わったら観客も終わる
		LeaveAudience();

		m_UseCount -= 1;

		m_IsBusy = false;

		// Trumpets stop only when no slot bits remain, so a finishing character leaves them
		// playing while another slot is still reserved.
		StopTrumpet(!IsBusy());
	}

	/// <summary>
	/// 照明とかの設定をリセットする
	/// </summary>
	public void ResetParams()
	{
		SetLight(false);
	}

	/// <summary>
	/// 再利用できるようにリセットする
	/// </summary>
	public void Reset()
	{
		// Full teardown that leaves the instance ready to be reserved again: flags and the
		// reservation count are cleared, and BaseState is set to ABORT. This instance's BGM source
		// is stopped and destroyed, trumpets are stopped, and both character arrays are emptied.
		LeaveAudience();

		m_IsBusy = false;
		Playing = false;
		Singing = false;
		m_UseCount = 0;
		BaseState = MoveState.ABORT;

		StopMainBGM(true);
		StopTrumpet(true);
		_AllRelease();
	}

	void _AllRelease()
	{
		for(int i = 0;i < charas.Length;++i)
		{
			if(charas[i] != null)
			{
				charas[i] = null;
			}
		}

		for(int i = 0;i < s_charas.Length;++i)
		{
			if(s_charas[i] != null)
			{
				s_charas[i] = null;
			}
		}
	}

	//ライトをアニメーション
	public void SetLight(bool isEnable)
	{
		if(isEnable)
		{
		}
	}

	//予約
	public void Assign(CharacterState_Decoparts_Xmas2015BigChurch chara, RoutineParam param)
	{
		charas[param.Index] = chara;
	}

	//解除
	public void Release(CharacterState_Decoparts_Xmas2015BigChurch chara, RoutineParam param)
	{
		// Clears the slot only if it still holds this character, so a late release cannot clear a
		// slot that another character now holds.
		int charaIndex = param.Index;
		if(charas[charaIndex] == chara)
		{
			charas[charaIndex] = null;
		}
		return;
	}

	//予約
	public void SingerAssign(CharacterState_Decoparts_Xmas2015BigChurchSinger chara, SingerParam param)
	{
		s_charas[param.Index] = chara;
	}

	// パートナーのキャラクタを取得する
	public CharacterState_Decoparts_Xmas2015BigChurch GetPartner(RoutineParam param)
	{
		int index = param.Index;
		// Pairs slot 0 with slot 1: index 0 returns charas[1] and index 1 returns charas[0].
		return charas[1 - index];
	}

	/// <summary>
	/// 予約されているかどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is entry available specified index; otherwise, <c>false</c>.</returns>
	public bool FullSingerLength()
	{
		//予約出来るか確認
		int count = 0;
		for(int i = 0;i < s_charas.Length; i++)
		{
			if(s_charas[i] != null) count++;
		}
		// True only when every singer slot holds a character, since s_charas was sized to
		// m_SingStartPoints.Count in Awake.
		return count == m_SingStartPoints.Count;
	}

	/// <summary>
	/// 予約されているかどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is entry available specified index; otherwise, <c>false</c>.</returns>
	public bool MinPianoCharacterLength()
	{
		// Tests the array's length, not how many slots are filled, so it is true whenever there
		// were entry points at Awake.
		return charas.Length > 0;
	}

	/// <summary>
	/// アクションタイプ
	/// </summary>
	public ActionType GetActionType()
	{
		return ParamList[0].type;
	}

	/// <summary>
	/// 歌手を召喚する
	/// </summary>
	public void SummonSinger(Character player)
	{
		// Asks for as many nearby free characters as there are singer start points, leaving out
		// the caller; fewer may come back, and the loop covers only the returned ones.
		Character[] catList = CatController.GetNearFreeCat(transform.localPosition, m_SingStartPoints.Count, new Character[]{player}, false);

		//入場座標をランダムにシャッフルして割り当てていく
		ArrayUtility_.Shuffle(m_SingStartPoints);

		for(int i = 0; i < catList.Length; i++)
		{
			// データのコピー
			SingerParam param = (SingerParam)SingerParamList[i].Clone();
			param.Instance = this;
			param.EntryPoint = RevisionTurn(m_SingStartPoints[i]);
			param.ActionPoint = RevisionTurn(m_SingPoints[i]);
			param.ExitPoint = RevisionTurn(m_SingExitPoints[i]);
			param.Index = i;

			// The routes were cloned, so rewriting their points through the array copy changes
			// this singer's data only.
			_NormalizeRoutes(param.Routes.ToArray());
			_NormalizeRoutes(param.ReverseRoutes.ToArray());

			// A character already playing the piano keeps its role instead of being turned into a
			// singer.
			if(catList[i].State != m_PianoState)
			{
				catList[i].ChangeState(m_SingState, param, false);
			}
		}
	}

	/// <summary>
	/// 観客を召喚する
	/// </summary>
	public void SummonAudience(Character player)
	{
		Character[] catList = CatController.GetNearFreeCat(transform.localPosition, m_AudienceStartPoints.Count, new Character[]{player}, false);

		//入場座標をランダムにシャッフルして割り当てていく
		ArrayUtility_.Shuffle(m_AudienceStartPoints);

		for(int i = 0; i < catList.Length; i++)
		{
			// データのコピー
			AudienceParam param = new AudienceParam();
			param.Instance = this;
			param.EntryPoint = RevisionTurn(m_AudienceStartPoints[i]);
			param.ThreholdPoint = RevisionTurn(m_AudienceThresholdPoints[i]);
			param.MiddlePoint = RevisionTurn(m_AudienceMiddlePoints[i]);
			param.ActionPoint = RevisionTurn(m_AudiencePoints[i]);
			param.ExitPoint = RevisionTurn(m_AudienceExitPoints[i]);

			// Characters already acting as pianist or singer are left alone.
			if(catList[i].State != m_PianoState && catList[i].State != m_SingState)
			{
				catList[i].ChangeState(m_VisitorState, param, false);
			}
		}
	}

	// 観客を帰らせる
	public void LeaveAudience()
	{
		Playing = false;
		_AllRelease();
	}

	// BGMの再生を開始
	public void PlayMainBGM()
	{
		// 演奏中でサウンドがまだ再生されていないなら
		if(Playing && !SoundPlay)
		{
			// サウンド再生
			EL_Singleton<SoundManager>.GetInstance().PlayLoop(bgm, SoundManager.ObjectManagerToSubIndex(GetComponent<ObjectManager>()));
			EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1.0f, null);
			// 再生開始フラグ
			SoundPlay = true;

			AudioSource[] audio = EL_Singleton<SoundManager>.GetInstance().GetComponentsInChildren<AudioSource>();
			foreach(AudioSource item in audio)
			{
				// Finds the audio source for this instance by the name that includes its
				// coordinate, and takes its clip length as BgmTime.
				if(item.name == "SE(Clone)_" + GetComponent<ObjectManager>().m_Coord)
				{
					float aa = item.transform.gameObject.GetComponent<AudioSource>().clip.length;
					BgmTime = aa;
				}
			}
		}
	}

	private bool CanStopBgm()
	{
		// Counts instances across the static list that still report SoundPlay.
		var count = (from v in Xmas2015BigChurchs where v.SoundPlay select v).Count();

		return count == 0;
	}

	// BGMの制御を明け渡す
	public void StopMainBGM(bool busy)
	{
		if(busy)
		{
			// SoundPlay is cleared before CanStopBgm runs, so this instance no longer counts and
			// the shared sound stops only when no other instance still plays.
			SoundPlay = false;
			AudioSource[] audio = EL_Singleton<SoundManager>.GetInstance().GetComponentsInChildren<AudioSource>();
			foreach(AudioSource item in audio)
			{
				if(item.name == "SE(Clone)_" + GetComponent<ObjectManager>().m_Coord)
				{
					Destroy(item.transform.gameObject);
				}
			}

			if (CanStopBgm())
			{
				EL_Singleton<SoundManager>.GetInstance().StopSE(bgm);

				// The game BGM is faded back in only if no other BGM took over in the meantime.
				if(EL_Singleton<SoundManager>.GetInstance().getCurrentBGM() == null)
				{
					EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0f, BGMClips.BGM_Game_DL, null);
				}
			}
		}
	}

	public void PlayTrumpet()
	{
		if(TrumpetObjects == null || TrumpetObjects.Count == 0)
		{
			return;
		}

		TrumpetObjects.ForEach(
			delegate(Animation anim)
			{
				// Animations that are already playing are skipped, so repeated calls do not
				// restart them.
				if(anim != null && !anim.isPlaying)
				{
					anim.Play();
				}
			}
		);
	}

	public void StopTrumpet(bool busy)
	{
		if(busy)
		{
			if(TrumpetObjects == null || TrumpetObjects.Count == 0)
			{
				return;
			}

			TrumpetObjects.ForEach(
				delegate(Animation anim)
				{
					if(anim != null)
					{
						anim.Stop();
					}
				}
			);
		}
	}

	public void PlayNote()
	{
		if(NoteObjects == null || NoteObjects.Count == 0)
		{
			return;
		}

		NoteObjects.ForEach(
			delegate(Note note)
			{
				if(note != null && !note.jump)
				{
					StartCoroutine(_Fade(note));
				}
			}
		);
	}
	
	public void PlayStageBGM(int index)
	{
		// Stage BGM changes only while at least one slot is reserved; otherwise the call does
		// nothing.
		if(!IsBusy())
		{
			return;
		}
		
		bgm = bgmList[index];
		PlayBGM(true);
	}
	
	public void StopStageBGM()
	{
		if(!IsBusy())
		{
			return;
		}
		StopBGM();
	}

	/// <summary>
	/// 声援。サウンドは待機夢主君がかかっているものを流用
	/// </summary>
	public void PlayCheerSE()
	{
		if (!objManager.IsFixed() || !Playing) return;

		SoundManager.SE[] seArray = {
				 SoundManager.SE.CatVoice1,
				 SoundManager.SE.CatVoice2,
				 SoundManager.SE.CatVoice3,
				 SoundManager.SE.CatVoice4,
				 SoundManager.SE.CatVoice5
		};
		// Random.Range with int bounds excludes the maximum, so this picks one of the five voices,
		// index 0 to 4.
		SoundManager.SE _se = seArray[UnityEngine.Random.Range(0, seArray.Length)];

		SoundManager se = EL_Singleton<SoundManager>.GetInstance();

		// The chosen voice is skipped if it is already sounding, so voices do not pile up.
		if (!se.IsPlayingSE(_se)) se.Play(_se, -1);
	}


	/// <summary>
	/// 演奏に参加可能かどうか
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 pos = chara.transform.localPosition - transform.localPosition;

		// Takes the first slot that is free and whose entry point lies within the entry distance
		// of the character, measured relative to this object. It returns null if no slot
		// qualifies.
		for(int i = 0; i < m_EntryPoints.ToArray().Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			int mask = 1 << i;
			if((used & mask) != 0)
			{
				continue;
			}

			if((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// The bit is set before CreateParam, so another character checked right after cannot
			// take the same slot.
			used |= mask;

			// データのコピーをして座標のずれを補正する
			RoutineParam param = (RoutineParam)ParamList[i].Clone();
			// AdjustPosList returns new lists, and AdjustPos returns adjusted copies that are
			// assigned back; only the landing and top points get the per-slot depth offset, not
			// the reverse-landing points.
			param.goLandingPoints = AdjustPosList(param.goLandingPoints, i);
			param.landingPoint = AdjustPos(param.landingPoint, i);
			param.top1Point = AdjustPos(param.top1Point, i);
			param.top2Point = AdjustPos(param.top2Point, i);
			param.goTop1Points = AdjustPosList(param.goTop1Points, i);
			param.goTop2Points = AdjustPosList(param.goTop2Points, i);

			_NormalizePositions(param.goLandingPoints);
			_NormalizePositions(param.goReverseLandingPoints);
			// Single points are normalized by assigning the result back, unlike the lists, which
			// are rewritten in place.
			param.landingPoint = TransformPoint(param.landingPoint + BaseOffset * m_UseCount);
			param.top1Point = TransformPoint(param.top1Point + BaseOffset * m_UseCount);
			param.top2Point = TransformPoint(param.top2Point + BaseOffset * m_UseCount);
			_NormalizePositions(param.goTop1Points);
			_NormalizePositions(param.goTop2Points);
			_NormalizeRoutes(param.actionPoints1.ToArray());
			_NormalizeRoutes(param.actionPoints2.ToArray());
			param.exitPoint = TransformPoint(m_ExitPoints[i]);

			param.Index = i;
			param.useMask = mask;

			// Raised only after this reservation's points are built, so the first reservation uses
			// an offset of zero.
			m_UseCount += 1;

			return CreateParam(m_PianoState, param);
		}

		return null;
	}

	/// <summary>
	/// 基準座標を再設定する
	/// タイミングは予約時
	/// 
	/// 複数体予約できるのでそれぞれがずれないようにしておく必要がある
	/// </summary>
	/// <param name="routes">更新するルート</param>
	private void _NormalizeRoutes(Route[] routes)
	{
		for(int i = 0; i < routes.Length; i++)
		{
			// Writes into the Route objects themselves, so callers pass cloned routes.
			routes[i].Point = TransformPoint(routes[i].Point + BaseOffset * m_UseCount);
		}
	}

	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos + BaseOffset * m_UseCount);
	}

	private void _NormalizePositions(List<Vector3> poses)
	{
		for(int i = 0; i < poses.Count; i++)
		{
			poses[i] = TransformPoint(poses[i] + BaseOffset * m_UseCount);
		}
	}

	/// <summary>
	/// キャラごとの奥行きのずれを座標に加える
	/// </summary>
	/// <param name="pos">更新する座標</param>
	/// <param name="index">位置番号.</param>
	private Vector3 AdjustPos(Vector3 pos, int index)
	{
		float offset = 0;
		if(index < offsetOfEachChara.Length)
		{
			// Adds the slot's depth, e.g. slot 1 with offsetOfEachChara {0, 0.01} moves z by 0.01.
			offset = offsetOfEachChara.ElementAtOrDefault(index);
		}
		pos.z += offset;
		return pos;
	}

	private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
	{
		List<Vector3> result = new List<Vector3>();
		foreach(var pos in posList)
		{
			result.Add(AdjustPos(pos, index));
		}
		return result;
	}

	public int getCatIndex()
	{
		int catIndex = -1;
		int count = isUsingIndex.Count;
		// Hands out the lowest free slot and marks it taken. For example, [true, false] returns 1;
		// [true, true] appends a slot and returns 2.
		for(int i = 0; i < count; i++)
		{
			if(!isUsingIndex[i])
			{
				isUsingIndex[i] = true;
				catIndex = i;
				break;
			}
		}
		if(catIndex < 0)
		{
			isUsingIndex.Add(true);
			catIndex = isUsingIndex.Count - 1;
		}

		return catIndex;
	}

	public void SetResetIsUsingIndex()
	{
		isUsingIndex.Clear();
	}

	public void SetNotUsingIndex(int index)
	{
		// Out-of-range indexes are ignored instead of throwing.
		if(index < isUsingIndex.Count)
		{
			isUsingIndex[index] = false;
		}
	}

	public void CreateParticle(bool isEnable)
	{
		if(ConfettiParticle == null || ConfettiParticle.Count == 0)
		{
			return;
		}

		ConfettiParticle.ForEach(
			delegate(GameObject confetti)
			{
				// For every prefab, this inner loop spawns one copy per prefab in the list, so two
				// prefabs give four objects. ParticlePosition needs at least as many entries as
				// ConfettiParticle.
				for(int i = 0; i < ConfettiParticle.Count; i++)
				{
					GameObject pObj = Instantiate(confetti);
					pObj.SetParent(transform);
					pObj.transform.localPosition = RevisionTurn(ParticlePosition[i]);
					pObj.SetActive(true);
				}
			}
		);
	}

}
