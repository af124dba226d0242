/*
 * Decoration part where characters claim one of several entry points, each tracked as a bit in
 * m_Used, while two sprites fade in and out by flag. IsUsable tries the entry points in random
 * order, claims a free one within reach, remembers the character and hands back a RoutineParam;
 * Finish clears the bit and forgets the character. Clear resets all of this and runs on Awake and
 * whenever the part's position or turn changes. Update moves each sprite's timer toward 0 while
 * its flag is set and toward 1 otherwise, over about one second, and uses the timer as alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StarCake : DecopartsManager {

	/// <summary>
	/// キャラクターアクションの種類。
	/// </summary>
	public enum ActionType {
		HIKOBOSHI = 0,	///< 彦星。
		ORIHIME,		///< 織姫。

		NUM,
	}

	/// <summary>
	/// ルーチンアクションパラメータクラス。
	/// </summary>
	public class RoutineParam {
		public ActionType	actionType;		///< アクションの種類。
		public Vector3		entryPoint;		///< 開始位置。
		public int			index;			///< 開始位置のインデックス。
		public int			useFlag;		///< 開始位置を使用しているかの確認。
		public RouteParam	routeParam;		///< ルートパラメータ。
	}

	/// <summary>
	/// ルートパラメータクラス。
	/// </summary>
	[Serializable]
	public class RouteParam {
		public ActionType	type;			///< アクションの種類。
		public Vector3[]	path;			///< 経路。
	}


	public Vector3[]	entryPoints;	//!< エントリポイント郡。
	public RouteParam[]	routeParam;		//!< アクションパラメータ群。

	public exSprite		hikoboshiSprite;//!< 彦星スプライト。
	public exSprite		orihimeSprite;	//!< 織姫スプライト。


	/// <summary>
	/// Bit i set means entryPoints[i] is taken, so an int can track at most 32 entry points.
	/// </summary>
	private int		m_Used;				//!< 使用フラグ。
	private int		m_PrevUsed;			//!< 前回使用フラグ。

	private float	m_WaitTime;			//!< 待機時間。
	private float	m_WaitTimeMax;		//!< 待機時間の最大値。

	private List<Character>	m_CharaList = new List<Character>();	//!< キャラクターリスト。

	private bool	m_HikoBoshiFlag;	//!< 彦星装飾の表示フラグ。
	private bool	m_OrihimeFlag;		//!< 織姫装飾の表示フラグ。

	/// <summary>
	/// Each timer is kept in [0,1]; 1 means fully shown, which is the starting state.
	/// </summary>
	private float	m_HikoBoshiTime = 1F;		//!< 彦星装飾の表示タイマー。
	private float	m_OrihimeTime = 1F;			//!< 織姫装飾の表示タイマー。


	/**
	 * クリア。
	 **/
	private void Clear () {
		m_CharaList.Clear();

		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime		= 0.0F;
		m_WaitTimeMax	= 0.0F;

		m_HikoBoshiFlag = false;
		m_OrihimeFlag = false;

		m_HikoBoshiTime = 1F;
		m_OrihimeTime = 1F;

		if ( hikoboshiSprite != null ) {
			hikoboshiSprite.color = Color.white;
		}

		if ( orihimeSprite != null ) {
			orihimeSprite.color = Color.white;
		}
	}


	/**
	 * アクションパラメータ取得。
	 * @param [in] type アクションの種類
	 * @return 成功:アクションパラメータ／失敗: null
	 **/
	public RouteParam GetRouteParam ( ActionType type ) {
		// Linear search that returns the first routeParam entry whose type matches, or null when
		// none does.
		for ( int i = 0; i < routeParam.Length; ++ i ) {
			if ( routeParam[i].type == type ) {
				return routeParam[i];
			}
		}
		return null;
	}


	/**
	 * 彦星フラグの設定。
	 * @param [in] flag フラグ
	 **/
	public void SetHikoBoshiFlag ( bool flag ) {
		m_HikoBoshiFlag = flag;
	}


	/**
	 * 織姫フラグの設定。
	 * @param [in] flag フラグ
	 **/
	public void SetOrihimeFlag ( bool flag ) {
		m_OrihimeFlag = flag;
	}


	/**
	 * エントリ情報を取得。
	 * @return エントリ情報
	 **/
	public override Vector3[] GetEntryPoints () {
		return RevisionTurn(entryPoints);
	}



	/**
	 * 開始処理.
	 **/
	protected override void Awake () {
		base.Awake();
		Clear();
	}

	protected override void OnChangePosition() {
		Clear();
	}

	protected override void OnChangeTurn() {
		Clear();
	}


	/**
	 * 終了処理。
	 * @param [in] useFlag 使用フラグ
	 * @param [in] chara キャラクター
	 * @param [in] index エントリポイントのインデックス
	 **/
	public void Finish ( int useFlag, Character chara, int index ) {
		// Clearing with ~useFlag frees only the given bits; index is not used here.
		m_Used &= ~useFlag;
		if ( m_CharaList.Contains(chara) ) {
			m_CharaList.Remove(chara);
		}
	}


	/**
	 * パラメータ作成。
	 * @param [in] chara キャラクター
	 * @return 成功:パラメータ／失敗:null
	 **/
	protected override Param IsUsable ( Character chara ) {
		// Builds the list 0..n-1, then swaps each slot with a random one, so free points are tried
		// in random order instead of always favouring index 0.
		int[] idxs = new int[entryPoints.Length];
		int i;

		for ( i = 0; i < idxs.Length; ++ i ) {
			idxs[i] = i;
		}

		int j, k, l;
		for ( j = 0; j < idxs.Length; ++ j ) {
			k = UnityEngine.Random.Range(0, idxs.Length);

			l = idxs[j];
			idxs[j] = idxs[k];
			idxs[k] = l;
		}

		// Character position relative to this part, in the same local space as the entry points.
		Vector3	charaPos = chara.transform.localPosition - transform.localPosition;

		for ( i = 0; i < entryPoints.Length; ++ i ) {
			int index = idxs[i];
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			int bit = 1 << index;

			if ( (bit & m_Used) != 0 ) {
				continue;
			}

			float	sqrDist;
			Vector3	p;

			p = (entryPoint - charaPos);
			// Only x and y count, so depth is ignored. The value 3.3 is compared with the squared
			// distance, which gives a reach of about 1.82 units (sqrt 3.3).
			sqrDist = new Vector2(p.x, (entryPoint - charaPos).y).sqrMagnitude;

			if ( sqrDist > 3.3F ) {
				continue;
			}

			// エントリ成功。
			m_Used |= bit;

			RoutineParam rp = new RoutineParam();
			rp.index			= index;
			rp.useFlag			= bit;
			// The stored entry point comes from TransformPoint on the raw entry, not from the
			// turned point used in the distance test.
			rp.entryPoint		= TransformPoint(entryPoints[index]);
			// routeParam is indexed by the entry index, so it needs at least as many elements as
			// entryPoints; the route is then looked up again by that element's type.
			rp.actionType		= routeParam[index].type;
			rp.routeParam		= GetRouteParam(routeParam[index].type);

			if ( !m_CharaList.Contains(chara) ) {
				m_CharaList.Add(chara);
			}

			return CreateParam(CharacterState.Decoparts_StarCake, rp);
		}
		// Returns null when every point is taken or out of reach, or when entryPoints is empty.
		return null;
	}


	/**
	 * 更新処理。
	 **/
	protected override void Update () {
		base.Update();
		if ( hikoboshiSprite != null ) {
			if ( m_HikoBoshiFlag ) {
				// Example: with the flag set at 60 fps, the timer drops by about 1/60 each frame,
				// reaches 0 after about one second, and is then clamped.
				m_HikoBoshiTime -= Time.deltaTime;
			}
			else {
				m_HikoBoshiTime += Time.deltaTime;
			}

			if ( m_HikoBoshiTime <= 0 ) {
				m_HikoBoshiTime = 0F;
			}

			if ( m_HikoBoshiTime >= 1F ) {
				m_HikoBoshiTime = 1F;
			}

			// Lerps from transparent white to opaque white, so the timer acts directly as the
			// alpha.
			hikoboshiSprite.color = Color.Lerp( new Color(1F, 1F, 1F, 0F), Color.white, m_HikoBoshiTime );
		}

		if ( orihimeSprite != null ) {
			if ( m_OrihimeFlag ) {
				m_OrihimeTime -= Time.deltaTime;
			}
			else {
				m_OrihimeTime += Time.deltaTime;
			}

			if ( m_OrihimeTime <= 0 ) {
				m_OrihimeTime = 0F;
			}

			if ( m_OrihimeTime >= 1F ) {
				m_OrihimeTime = 1F;
			}

			orihimeSprite.color = Color.Lerp( new Color(1F, 1F, 1F, 0F), Color.white, m_OrihimeTime );
		}
	}
}
