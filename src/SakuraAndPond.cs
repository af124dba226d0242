using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// さくらと池用のDecoparts
/// </summary>
public class SakuraAndPond : DecopartsManager {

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
		WALK_BRIDGE,// 橋を歩く
		JUMP_STONE,// 飛び石をジャンプする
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
	CharacterState changeState = CharacterState.Decoparts_SakuraAndPond;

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
		// The first free entry within ENTRY_DISTANCE_LIMIT_SQR of the character wins; later routes
		// are only tried when earlier ones are taken or too far.
		for( int i=0; i<actionRoute.Count; ++i)
		{
			// 使用中は走らせない
			if( isEntry[i]){
				continue;
			}

			// GetEntryPoints rebuilds and rotates the whole array on each pass, so only index i of
			// the result is used.
			Vector3				entryPos = GetEntryPoints()[i];
			List<Vector3>		actionPos = actionRoute[i].actionPoint;		// 行動ポジション
			Vector3				exitPos = actionRoute[i].exitPoint;			// 出口ポジション
			
			//相対位置(入り口の座標)と現在のインスタンス生成者との距離をチェック
			if( (entryPos - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR){
				continue;
			}
			
			// 入口0.1.出口1使用状態に変更
			if( i == 0 || i == 1){
				// Entries 0 and 1 are claimed together as one unit, so enteringCount gets an extra
				// increment here; Finish(int) must undo both or IsAllBusy stays wrong.
				isEntry[0] = true;
				isEntry[1] = true;
				enteringCount++;
			}else{
				isEntry[i] = true;
			}
			// With routes 0 and 1 shared, taking either adds 2, so three routes fill up (count 3)
			// after entry 0 plus entry 2.
			enteringCount++;
			
			////入り口を生成者の回転に合わせ変更
			RoutineParam param = new RoutineParam();
			param.entryIndex = i;
			param.entryPoint = entryPos;
			
			////行動座標を生成者の回転に合わせ変更
			List<Vector3> actionPoints = new List<Vector3>();
			for( int ii = 0; ii < actionPos.Count; ii++ ){
				actionPoints.Add(RevisionTurn(actionPos[ii]));
			}
			param.actionPoint = actionPoints;
			// The exit point is rotated with the action points so the whole route follows the
			// decoration's turn.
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
		// Busy as soon as any entry is claimed, unlike IsAllBusy, which needs every slot.
		return enteringCount > 0;
	}

	/// <summary>
	/// どの入り口も使用中かどうかのフラグ
	/// </summary>
	/// <returns><c>true</c>, if busy was ised, <c>false</c> otherwise.</returns>
	public override bool IsAllBusy()
	{
		return enteringCount >= actionRoute.Count;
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
		// Clears every claim at once, whatever Finish(int) calls are still pending.
		enteringCount = 0;
		for( int i=0; i<actionRoute.Count; ++i)
		{
			isEntry[i] = false;
		}
	}
	public void Finish(int index)
	{
		// Mirrors IsUsable: releasing entry 0 or 1 takes 2 off the count and clears both flags.
		enteringCount--;
		if(index == 0 || index == 1){
			isEntry[0] = false;
			isEntry[1] = false;
			enteringCount--;
		}else{
			isEntry[index] = false;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		
		enteringCount = 0;
		// isEntry must have one flag per route before IsUsable indexes it by route number.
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
