/*
 * Runs a ball-riding decopart that can also act as a coma-type gimmick with swapping sprites.
 * Entry points are claimed through the bit mask used, one bit per index, and the Playing flag also
 * blocks any use. IsUsable hands the first free, nearby entry to the routine and remembers the
 * character. Finish clears the returned bits, drops Playing and stops both animations. The stop
 * paths cross-fade the sprites and ease m_Target, which carries the moving objects, back to its
 * local origin.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 玉乗りのデコパーツ
/// </summary>
public class CircusBalanceBall : DecopartsManager
{
	#region public Enum定義
	/// <summary>
	/// 方向指定
	/// </summary>
	public enum MOVE_DIRECTION : byte
	{
		TOP,
		RIGHT,
		BOTTOM,
		LEFT,
	}

	/// <summary>
	/// ギミックの種類を区別する為のFlag
	/// </summary>
	public enum DECOTYPE
	{
		BALL,
		COMA,
	}
	#endregion

	#region ルーチンパラメータ
	/// <summary>
	/// ルーチン用情報
	/// </summary>
	public class RoutineParam
	{
		public MOVE_DIRECTION dir;

		/// <summary>
		/// キャラクターの侵入座標（ローカル座標）
		/// </summary>
		public Vector3 entryPoint;
		/// <summary>
		/// 動作位置の座標（ローカル座標）
		/// </summary>
		public Vector3 actionPoint;
		/// <summary>
		/// 中間地点座標（ローカル座標）
		/// </summary>
		public Vector3 middlePoint;

		/// <summary>
		/// Index of the claimed entry point in m_EntryPoints, m_MiddlePoints and m_ActionPoints.
		/// </summary>
		public int index;

		/// <summary>
		/// Bit 1 &lt;&lt; index; Finish expects this value, not index.
		/// </summary>
		public int useFlag;
	}
	#endregion

	#region private
	/// <summary>
	/// キャラクターの侵入座標（ローカル座標）
	/// </summary>
	[SerializeField]
	protected Vector3[] 	m_EntryPoints;
	/// <summary>
	/// 中間地点座標（ローカル座標）
	/// </summary>
	[SerializeField]
	protected Vector3[] 	m_MiddlePoints;
	/// <summary>
	/// 動作位置の座標（ローカル座標）
	/// </summary>
	[SerializeField]
	protected Vector3[] 	m_ActionPoints;
	/// <summary>
	/// 同時使用可能か？
	/// </summary>
	[SerializeField]
	private bool simultaneousUse;
	/// <summary>
	/// 使用中かどうか？
	/// </summary>
	private int used;
	/// <summary>
	/// 玉転がしアニメ管理
	/// </summary>
	[SerializeField]
	private exSpriteAnimation m_Anime;

	/// <summary>
	/// 滞在時間の最小値(StayAnimTime×(Count))(最小値)
	/// </summary>
	[SerializeField]
	public float m_StayAnimTime = 0.8f;

	/// <summary>
	/// 停止中の最小回数
	/// </summary>
	[SerializeField]
	public int m_MinStayCount = 3;

	/// <summary>
	/// 停止中の最大回数
	/// </summary>
	[SerializeField]
	public int m_MaxStayCount = 5;
	/// <summary>
	/// 入場数
	/// </summary>
	[SerializeField]
	private int m_EnteringCount = 0;
	/// <summary>
	/// 最大入場数
	/// 一回しか使わないので調整は実装しない。
	/// </summary>
	[SerializeField]
	private int m_MaxEnteringCount = 1;

	/// <summary>
	/// 到着した方向からステートを選定する
	/// </summary>
	[SerializeField]
	private MOVE_DIRECTION[] m_dir;

	/// <summary>
	/// Character most recently accepted by IsUsable; TapAction checks it while Playing is set.
	/// </summary>
	[SerializeField]
	private Character m_Character;

	/// <summary>
	/// キャラの座標を見てポジションを取るので、gameObjectたちをtransformで変更する
	/// </summary>
	[SerializeField]
	private Transform m_Target;
	/// <summary>
	/// ギミック起動中ではない「停止」中の絵柄
	/// </summary>
	[SerializeField]
	private exSprite m_StopSprite;
	/// <summary>
	/// ギミック起動中の「移動開始から中間地点まで」の絵柄
	/// </summary>
	[SerializeField]
	private exSprite m_MoveSprite;
	/// <summary>
	/// ギミック起動中の影の気味悪い動き用
	/// </summary>
	[SerializeField]
	private exSprite m_ShadowSprite;

	///
	/// 玉乗り or 恋を始めるイベント用
	///
	public DECOTYPE TargetType = DECOTYPE.BALL;

	/// <summary>
	/// キャラクターのステート
	/// </summary>
	[SerializeField]
	public CharacterState changeState = CharacterState.Decoparts_CircusBalanceBall;


	/// <summary>
	/// キャラの現在位置
	/// 
	/// ここに移動地点を割り出した値をセット
	/// </summary>
	[SerializeField]
	private Vector3 m_currentPosition = Vector3.zero;

	/// <summary>
	/// 基点を変えられるか？
	/// </summary>
	[SerializeField]
	private bool enableBaseRoute;

	/// <summary>
	/// 移動速度　(MoveTime / targetScale)
	/// </summary>
	[SerializeField]
	private float moveTime = 16f;
	/// <summary>
	/// 移動速度　(一旦封鎖)
	/// TargetがMovePointまで移動する速度
	/// </summary>
	[SerializeField]
	private float moveSpeed = 2f;
	/// <summary>
	/// Target到達とみなす距離のしきい値
	/// </summary>
	[SerializeField]
	private float thresholdPointReachTime = 0.4f;

	/// <summary>
	/// ButtonをTapする用
	/// </summary>
	public override void TapAction ()
	{
		if (Playing && m_Character != null)
		{
			m_Target.localPosition = m_Target.localPosition;
			m_Character.transform.localPosition = m_Character.transform.localPosition;
		}
		else
		{
			// When not playing, or when no character is recorded, a tap snaps m_Target back to its
			// origin at once.
			m_Target.localPosition = Vector3.zero;
		}
	}

	public float MoveTime
	{
		get { return moveTime; }
	}

	public float MoveSpeed
	{
		get { return moveSpeed; }
	}

	public float ThresholdPointReachTime
	{
		get { return thresholdPointReachTime; }
	}

	public Vector3 CurrentPosition
	{
		get { return m_currentPosition; }
	}

	public bool Playing
	{
		get;
		set;
	}

	public Transform Target
	{
		get { return m_Target; }
	}

	public MOVE_DIRECTION GetMoveDirection()
	{
		// Picks uniformly among m_dir: the int overload of Random.Range excludes its upper bound,
		// so every element can be chosen. m_dir must hold at least one entry.
		return m_dir[UnityEngine.Random.Range(0, m_dir.Length)];
	}
	#endregion

	#region Summary
	/// <summary>
	/// 侵入座標取得
	/// </summary>
	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn (m_EntryPoints);
	}

	/// <summary>
	/// 何か使用中であるか取得
	/// </summary>
	public override bool IsBusy ()
	{
		return used != 0;
	}

	/// <summary>
	/// All使用中か
	/// </summary>
	public override bool IsAllBusy ()
	{
		// Besides the mask test, Playing alone makes the part count as full. For the mask, three
		// entry points under simultaneousUse are all taken at used == 7.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << m_EntryPoints.Length) - 1) || Playing;
	}

	public override bool IsPlayingAnimation ()
	{
		// Without simultaneousUse, one claim already means the animation is running; with it, only
		// a full mask or Playing does.
		return !simultaneousUse ? IsBusy () : IsAllBusy ();
	}

	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		if (simultaneousUse)
			return ((1 << entryPointIndex) & used) != 0;
		else
			return used != 0;
	}

	/// <summary>
	/// pIndex is treated as a bit mask: with used == 5, passing a useFlag of 1 leaves 4.
	/// </summary>
	public void Finish (int pIndex)
	{
		used &= ~pIndex;
		Playing = false;
		BallAnime (false);
		ComaAnime (false);
	}

	public void KillPlay ()
	{
	}
	#endregion
	#region Playスクリプト
	/// <summary>
	/// ギミックのスプライトが設定されているか？
	/// </summary>
	public bool CanComaEvent ()
	{
		// ComaAnime does nothing unless all three sprites are assigned.
		return m_StopSprite != null && m_MoveSprite != null && m_ShadowSprite != null;
	}
	#endregion

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		Playing = false;
	}
	/// <summary>
	/// 恋を始める曲を始めるときすることいろいろ
	/// </summary>
	public void BallAnime(bool playing)
	{
		if (m_Anime != null)
		{
			m_Anime.enabled = playing;
			m_Anime.playAutomatically = playing;
			if (playing)
			{
				// The clip played is named after this game object, so the exSpriteAnimation needs
				// a clip of that name.
				m_Anime.Play(gameObject.gameObject.name.ToString());
			}
			else
			{
				m_Anime.Stop();
				StartCoroutine(_BallReset ());
			}
		}
	}

	/// <summary>
	/// 恋を始める曲を始めるときすることいろいろ
	/// </summary>
	public void ComaAnime(bool playing)
	{
		if (CanComaEvent())
		{
			// The fade runs over the following frames, while the move clip starts in this call.
			StartCoroutine(_Fade(playing));
			_ComaAnime(playing);
			if (!playing)
			{
				StartCoroutine (_BallReset ());
			}
		}
	}
	/// <summary>
	/// 恋を終わるときに逆再生する用。
	/// </summary>
	public void ComaReverseAnime()
	{
		_ComaAnime(false);
	}

	private void _ComaAnime(bool playing)
	{
		m_Target.localPosition = Vector3.zero;
		//ギミックの座標を表示用の変異用の座標に移動させておく
		m_MoveSprite.transform.localPosition = new Vector3(0, 0, -0.1f);
		var animation = m_MoveSprite.gameObject.GetComponent<Animation>();
		if (animation != null)
		{
			string animName = transform.gameObject.name.ToString();
			if (playing)
			{
				// Clip names are built from the object name: an object named Ball that is turned
				// plays Ball_move__Turn forward and Ball_move_reverse__Turn backward.
				animName = (!IsTurned()) ? animName + "_move" : animName + "_move__Turn";
			}
			else
			{
				animName = (!IsTurned()) ? animName + "_move_reverse" : animName + "_move_reverse__Turn";
			}
			animation.Play(animName);
		}
	}
	/// <summary>
	/// 障害物の変更と表示領域のロールを書く
	/// </summary>
	private IEnumerator _Fade(bool playing)
	{
		float _t = 0;
		// Cross-fades for about two seconds, with alpha following _t / 2; after one second, the
		// sprites fading in are at half opacity.
		while (_t < 2)
		{
			m_MoveSprite.enabled = playing;
			m_ShadowSprite.enabled = playing;
			m_StopSprite.enabled = !playing;
			if (playing)
			{
				m_MoveSprite.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / 2);
				m_ShadowSprite.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / 2);
				m_StopSprite.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), _t / 2);
				yield return null;
			}
			else
			{
				m_MoveSprite.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), _t / 2);
				m_ShadowSprite.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), _t / 2);
				m_StopSprite.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / 2);
				yield return null;
			}
			_t += Time.deltaTime;
		}
		yield return null;
	}

	private IEnumerator _BallReset()
	{
		// The ease lasts thresholdPointReachTime seconds, 0.4 by default. Each frame lerps from
		// the current position with a growing fraction, so the motion speeds up, and the final
		// line places the target exactly at zero.
		float elapsed = thresholdPointReachTime;
		float t = 0;
		while (t < elapsed)
		{
			m_Target.localPosition = Vector3.Lerp(m_Target.localPosition, Vector3.zero, t / (elapsed));
			t += Time.deltaTime;
			yield return null;
		}
		m_Target.localPosition = Vector3.zero;
		yield return null;
	}

	protected override Param IsUsable(Character chara)
	{
		// An active Playing session rejects new characters even when simultaneous use would leave
		// another entry free.
		if ((!simultaneousUse && used != 0) || Playing)
		{
			return null;
		}

		// 距離が遠くならはじく
		Vector3 localPosition = chara.transform.localPosition - this.transform.localPosition;
		// 配列の数調べてきょり調べたらはじく
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			int useFlag = 1 << i;

			if ((useFlag & used) != 0)
			{
				continue;
			}

			if ((entryPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// The bit is reserved before the param is built and stays set until Finish receives
			// this useFlag.
			used |= useFlag;
			RoutineParam routineParam = new RoutineParam();
			this.m_Character = chara;
			routineParam.entryPoint = RevisionTurn(m_EntryPoints[i]);
			// Middle and action points are read at the same index, so those arrays need at least
			// as many elements as m_EntryPoints.
			routineParam.middlePoint = RevisionTurn(m_MiddlePoints[i]);
			routineParam.actionPoint = RevisionTurn(m_ActionPoints[i]);
			routineParam.index = i;
			routineParam.useFlag = useFlag;

			return CreateParam(changeState, routineParam);
		}

		return null;
	}
}
