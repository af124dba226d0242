/*
 * Lets characters enter a farm pet area where each of four animal actions serves one character at
 * a time. m_useBit holds one bit per ActionType in use, and m_actionEntry records the entry point
 * that claimed it; IsUsable sets both, and Finish clears the bit and switches off that action's
 * play flag. EnvData is the shared play state that the Play methods, StopGoatJump and ResetFeed
 * write and GetEnvData returns. Entry and route points are local and are mirrored on x with
 * RevisionTurn.
 */
using UnityEngine;
public class FarmPetPark : DecopartsManager
{
	public enum ActionType
	{
		GOAT = 0,		//ヤギ
		DUCK = 1,		//カモ
		CHICK = 2,		//ヒヨコ
		HORSE = 3,		//ウマ

		MAX,

		/// <summary>
		/// The bit flags come from the indices: GOAT 1, DUCK 2, CHICK 4, HORSE 8, and BIT_ALL 15.
		/// </summary>
		BIT_GOAT = (1 << ActionType.GOAT),
		BIT_DUCK = (1 << ActionType.DUCK),
		BIT_CHICK = (1 << ActionType.CHICK),
		BIT_HORSE = (1 << ActionType.HORSE),
		BIT_ALL = BIT_GOAT | BIT_DUCK | BIT_CHICK | BIT_HORSE,
	}
	
	[SerializeField]
	public Vector3[]	m_entryPoints;		// 入場ポイント
	[SerializeField]
	private Vector3[]	m_chickPoints;
	[SerializeField]
	private Vector3[] 	m_duckPoints;
	[SerializeField]
	private Vector3[] 	m_goatPoints;
	[SerializeField]
	private Vector3[] 	m_horsePoints;
	[SerializeField]
	private Vector3[] 	m_horseFeedPoints;

	private int			m_useBit;
	/// <summary>
	/// A value here counts only while the action's bit is set; Finish leaves the old index in
	/// place.
	/// </summary>
	private int[]		m_actionEntry = new int[(int)ActionType.MAX];	// アクションタイプごとの入場ポイント
	
	private EnvData		m_envData = new EnvData();

	protected override void Awake()
	{
		base.Awake();
		m_useBit = 0;
	}

	// 使用中かどうか
	public override bool IsBusy()
	{
		return m_useBit == 0 ? false : true;
	}
	public override bool IsAllBusy()
	{
		// True only when all four bits are set, as with m_useBit 15; a value of 7 leaves the horse
		// free.
		return (m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL;
	}

	// 入場ポイントが使用中かどうか
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Checks every action in use for the entry point IsUsable recorded for it.
		for( int t = 0; t < (int)ActionType.MAX; t++ )
		{
			if( (m_useBit & (1 << t)) != 0 && m_actionEntry[t] == entryPointIndex )
			{
				return true;
			}
		}
		return false;
	}

	// 入場ポイント位置の配列を返す
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_entryPoints );
	}

	// ヤギの飛び跳ねを終了させる
	public void StopGoatJump()
	{
		m_envData.isGoatJumpEnd = true;
	}
	
	// 演奏(ヤギ)
	public void PlayGoat( bool _isPlay )
	{
		m_envData.isGoatJump    = _isPlay;
		m_envData.isGoatJumpEnd = false;
	}
	
	// 演奏(カモ)
	public void PlayDuck( bool _isPlay )
	{
		m_envData.isDuckSong = _isPlay;
	}
	
	// 演奏(ニワトリ)
	public void PlayChick( bool _isPlay )
	{
		m_envData.isChickPlay = _isPlay;
	}

	// 演奏(馬)
	public void PlayHorse( int no, int feed )
	{
		// Out-of-range horse numbers are ignored, and the total is clamped at 0, so a feed of 2
		// plus -5 gives 0 rather than -3.
		if( m_envData.horseFeed.Length <= no )
		{
			return;
		}
		
		m_envData.horseFeed[no] += feed;
		
		if( m_envData.horseFeed[no] < 0 )
		{
			m_envData.horseFeed[no] = 0;
		}
	}
	
	// 餌リセット(馬)
	public void ResetFeed( int no )
	{
		m_envData.horseFeed[no] = 0;
	}

	public EnvData GetEnvData()
	{
		return m_envData;
	}

	// 終了通知
	public void Finish(ActionType _type){
		// Clears only this action's bit; IsBusyByEntryPoint ignores the stale m_actionEntry value
		// once the bit is off.
		this.m_useBit &= ~(1 << (int)_type);
		switch(_type){


		case ActionType.CHICK:
			this.PlayChick(false);
			break;

		case ActionType.DUCK:
			this.PlayDuck(false);
			break;

		case ActionType.GOAT:
			this.PlayGoat(false);
			this.StopGoatJump();
			break;

		case ActionType.HORSE:
		//	 他のアクションタイプとは仕様が違うので何もしない
			break;

		}
		return;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		var charaPos = chara.transform.localPosition - this.transform.localPosition;

		// 全部使っていたら使用不可
		if(IsAllBusy()){
			return null;
		}

		//入場口数分繰り返し
		for(var i = 0; i < this.m_entryPoints.Length; i++)
		{
			//入場ポイントの位置を参照
			Vector3 pos = RevisionTurn(m_entryPoints[i]);
			// Distance is measured in the x-y plane only, so depth differences are ignored.
			var pos2 = new Vector2(pos.x, pos.y) - new Vector2(charaPos.x, charaPos.y);
			//入場ポイントが入場可能距離外ならスキップ
			if(pos2.sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR)
			{
				//入場可能距離ないなら当入場口は使わない
				continue;
			}

			//空いているポイントの中からタイプを決める
			var actionType = this.GetFreeAction();
			
			// 全部の入場口使用済み
			if(ActionType.MAX == actionType)
			{
				// MAX means no action is free, and every later entry point would get the same
				// answer, so the loop stops.
				break;
			}

			// タイプに沿ったルートを参照
			var ps = GetRoutePoints(actionType);
			if(ps == null)
			{
				continue;
			}
			
			//取得した空いてる入場口を使用状態に切り替える
			this.m_useBit = this.m_useBit | (1 << (int)actionType);
			this.m_actionEntry[(int)actionType] = i;

			//移動用のパラメータを作成
			var param = new RoutineParam();
			//差し込み
			param.type = actionType;
			param.entryPoint = pos;
			param.movePoints = RevisionTurn(ps);
			if(actionType == ActionType.HORSE) {
				// ウマだけパラメータを追加
				param.subPoints = RevisionTurn(this.m_horseFeedPoints); 
			}
			return CreateParam(CharacterState.Decoparts_FarmPetPark, param);
		}
		return null;
	}
	private Vector3[] GetRoutePoints(ActionType _type){
		Vector3[] ps = null;
		
		switch(_type)
		{
			case ActionType.CHICK:
				ps = this.m_chickPoints;
				break;
			case ActionType.DUCK:
				ps = this.m_duckPoints;
				break;
			case ActionType.GOAT:
				ps = this.m_goatPoints;
				break;
			case ActionType.HORSE:
				ps = this.m_horsePoints;
				break;
		}
		return ps;
	}

	// 使用していない入場口タイプのうち、最も優先度の高いタイプを返す
	// アクションタイプに優先度を与える
	public ActionType GetFreeAction(){
		ActionType returnType;

		// When every bit in BIT_ALL is set the result is MAX, and while the horse bit is clear
		// HORSE is chosen first.
		if(this.IsFreeAction(ActionType.BIT_ALL)){
			if(this.IsFreeAction(ActionType.BIT_HORSE)){
				returnType = ActionType.HORSE;
			}else if(this.IsFreeAction(ActionType.DUCK)){
				returnType = ActionType.GOAT;
			}else if(this.IsFreeAction(ActionType.CHICK)){
				returnType = ActionType.DUCK;
			}else if(this.IsFreeAction(ActionType.MAX)){
				returnType = ActionType.CHICK;
			}else {
				returnType = ActionType.MAX;
			}
		}else {
			returnType = ActionType.MAX;
		}
		return returnType;
	}

	// 指定した入場口タイプ中に、使用していない入場口が混じっていればtrueを返す
	private bool IsFreeAction(ActionType _typeBit)
	{
		//使用中ステータスと必要を満たす入場口タイプで値が変わるかどうか
		return ((this.m_useBit & (int)_typeBit) != (int)_typeBit);
	}
	
	
	// 実行環境データ
	public class EnvData
	{
		public bool		isGoatJump;
		/// <summary>
		/// Starts true; PlayGoat clears it and StopGoatJump sets it, while Reset leaves it
		/// untouched.
		/// </summary>
		public bool		isGoatJumpEnd = true;	// ヤギのジャンプを終了させるフラグ
		public bool		isDuckSong;
		public bool		isChickPlay;
		/// <summary>
		/// One feed counter per horse; PlayHorse checks against this length of 3.
		/// </summary>
		public int[]	horseFeed = new int[3];
		
		public void	Reset()
		{
			isGoatJump      = false;
			isDuckSong      = false;
			isChickPlay     = false;
			horseFeed[0]    = 0;
			horseFeed[1]    = 0;
			horseFeed[2]    = 0;
		}
	}
	
	// ルーチンで使用するパラメータ
	public class RoutineParam
	{
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		/// <summary>
		/// Set only for HORSE, and null for every other action.
		/// </summary>
		public Vector3[] subPoints;
	}
	
}
