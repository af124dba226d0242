using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 大きい桜のデコ
/// </summary>
public class SakuraBig : DecopartsManager {

	/// <summary>
	/// 行動ルート項目
	/// </summary>
	[Serializable]
	public class ActionRoute
	{
		/// <summary>
		/// 入り口のポジション
		/// </summary>
		public Vector3 entryPoint;
		/// <summary>
		/// 行動ポジション
		/// </summary>
		public List<Vector3> actionPoint;
		/// <summary>
		/// 出口のポジション
		/// </summary>
		public Vector3 exitPoint;
	}

	/// <summary>
	/// 行動ルート
	/// </summary>
	[SerializeField]
	List<ActionRoute> actionRoute;

	/// <summary>
	/// アクションの種類
	/// </summary>
	public enum ActionType{
		SIT_UNDER_TREE,// 木の下に座る
		SIT_TOP_TREE,// 木の上に座る
		JUMP_TOP_TREE,// 木の上に飛び込む
		RUNNING,// 横を通り過ぎる
		END,
	}

	/// <summary>
	/// ルーチン: ParamをStateで引き渡して使うこと
	/// </summary>
	public class RoutineParam
	{
		// 入り口のインデックス
		public int entryIndex;
		/// <summary>
		/// 入り口のポジション
		/// </summary>
		public Vector3 entryPoint;
		/// <summary>
		/// 行動ポジション
		/// </summary>
		public List<Vector3> actionPoint;
		/// <summary>
		/// 出口のポジション
		/// </summary>
		public Vector3 exitPoint;
	}

	/// <summary>
	/// エディタ設定: 状態
	/// </summary>
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_SakuraBig;

	/// <summary>
	/// 飛び石のランダムモーション時間[秒]
	/// </summary>
	public float		m_ActionTimeJumpStone = 1.0f;				// 飛び石のランダムモーション時間[]

	/// <summary>
	/// 使用可能であるかどうかチェック
	/// </summary>
	/// <param name="chara">キャラクター</param>
	protected override Param IsUsable(Character chara)
	{
		// どちらもスケジュール済みだと走らせない
		if( IsAllBusy()){
			return null;
		}
		
		//インスタンス生成者の相対位置を計算
		Vector3	relativePos = chara.transform.localPosition - transform.localPosition;
		
		// The first free route near enough to the character is claimed and returned; null means
		// none qualified.
		for( int i=0; i<actionRoute.Count; ++i)
		{
			// 使用中は走らせない
			if( isEntry[i]){
				continue;
			}

			Vector3				entryPos = GetEntryPoints()[i];
			List<Vector3>				actionPos = actionRoute[i].actionPoint;		// 行動ポジション
			Vector3				exitPos = actionRoute[i].exitPoint;			// 出口ポジション
			
			//相対位置(入り口の座標)と現在のインスタンス生成者との距離をチェック
			if( (entryPos - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR){
				continue;
			}

			// 使用状態に変更
			isEntry[i] = true;
			// Each route counts once here, so IsAllBusy is true once every route has been claimed.
			enteringCount++;
			
			//入り口を生成者の回転に合わせ変更
			RoutineParam param = new RoutineParam();
			param.entryIndex = i;
			param.entryPoint = entryPos;
			
			//行動座標を生成者の回転に合わせ変更
			List<Vector3> actionPoints = new List<Vector3>();
			for( int ii = 0; ii < actionPos.Count; ii++ ){
				actionPoints.Add(RevisionTurn(actionPos[ii]));
			}
			param.actionPoint = actionPoints;
			// The exit point follows RevisionTurn, like the entry and action points.
			param.exitPoint = RevisionTurn(exitPos);

			return CreateParam (changeState, param);

		}
		
		return null;
	}

	/// <summary>
	/// エントリーポイントを取得する
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		List<Vector3>	list = new List<Vector3>();
		foreach( ActionRoute route in actionRoute)
		{
			list.Add( route.entryPoint);
		}
		return RevisionTurn(list.ToArray());
	}
	
	/// <summary>
	/// 使用中かどうか
	/// </summary>
	public override bool IsBusy()
	{
		return (enteringCount > 0) ;
	}

	/// <summary>
	/// どの入り口も使用中かどうかのフラグ
	/// </summary>
	/// <returns><c>true</c>, if busy was ised, <c>false</c> otherwise.</returns>
	public override bool IsAllBusy()
	{
		return (enteringCount >= actionRoute.Count);
	}
	
	/// <summary>
	/// エントリーポイント毎の使用中かチェックを取得する
	/// </summary>
	/// <returns><c>true</c>, もう使用済みの時, もう使用済みでない時 <c>false</c>.</returns>
	/// <param name="entryPointIndex">Entry point index.</param>
	public override bool IsBusyByEntryPoint( int entryPointIndex)
	{
		return isEntry[entryPointIndex];
	}
	
	/// <summary>
	/// 使用終了
	/// </summary>
	public void Finish()
	{
		enteringCount = 0;
		for( int i=0; i<actionRoute.Count; ++i)
		{
			isEntry[i] = false;
		}
	}

	public void Finish(int index)
	{
		// Must be called once per successful IsUsable with that param's entryIndex to keep the
		// count and flags matching.
		enteringCount--;
		isEntry[index] = false;
	}

	protected override void Awake()
	{
		base.Awake();
		
		enteringCount = 0;
		// One flag per route, added in route order so index i matches actionRoute[i].
		for( int i=0; i<actionRoute.Count; ++i)
		{
			isEntry.Add( false);
		}
	}

	/// <summary>
	/// 使用中を表すフラグのリスト
	/// </summary>
	List<bool>	isEntry = new List<bool>();

	/// <summary>
	/// 使用中のさくらデコパーツの数のカウント
	/// </summary>
	int	enteringCount;

	/// <summary>
	/// アニメーション中チェック
	/// </summary>
	/// <returns><c>true</c>, if animating was ised, <c>false</c> otherwise.</returns>
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

}
