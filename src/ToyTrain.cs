/*
 * Manages a toy train decoration with several numbered seats. Each seat has an entry, move and end
 * point. IsUsable finds the first free seat near the character, marks its bit in the m_Used mask
 * and builds a RoutineParam for the Decoparts_ToyTrain state. Finish(index) clears that bit, and
 * when no seats remain it stops the shared SequencialAnime and the BGM. Moving or turning the
 * decoration clears all seats. PlayAnime and GetAnimeNo let riders start and follow the shared
 * animation, with -1 meaning it is not playing.
 */
using UnityEngine;

//----------------------------------------
public class ToyTrain : DecopartsManager {
	//---
	[SerializeField] private Vector3[] m_entryPoints;
	/// <summary>
	/// Indexed in parallel with m_entryPoints, so all three arrays need at least as many elements.
	/// </summary>
	[SerializeField] private Vector3[] m_movePoints;
	[SerializeField] private Vector3[] m_endPoints;

	[SerializeField] private SequencialAnime m_anime;

	//---
	// 
	private int	m_Used = 0;
	
	//---
	// 何台あったか
	private int m_PrevUsed = 0;
	
	//----------------------------------------
	//---
	//---
	//---
	public class RoutineParam {
		//-- 移動先
		public	Vector3		entryPoint;
		public	Vector3		movePoint;
		public	Vector3		endPoint;
		
		public	int			index;
		
		public	int			useFlag;
	}
	
	/**
	 * クリア
	 */
	private void	Clear() {
		//---
		this.m_Used	= 0;
		
		//---
		this.m_PrevUsed	= 0;
	}

	//----------------------------------------
	//---
	//---
	//---
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( m_entryPoints );
	}

	//----------------------------------------

	//----------------------------------------
	//---
	//---
	//---
	protected override void Awake() {
		//---
		base.Awake();
		
		//-- クリア
		Clear();
	}

	//----------------------------------------

	//----------------------------------------
	//---
	//---
	//---
	protected override void OnChangePosition() {
		// Seat positions change with the decoration, so every seat bit is released.
		Clear();
	}
	//----------------------------------------
	
	//----------------------------------------
	//---
	//---
	//---
	protected override void OnChangeTurn() {
		Clear();
	}
	//----------------------------------------
	
	//----------------------------------------
	//---
	//---
	//---
	public void	Finish( int index ) {
		//---	
		//--- 終了
		this.m_Used	&= ~( 1 << index );
		
		//---
		if( this.m_Used == 0 ){
			//---
			// アニメーション停止
			m_anime.Stop();
			
			//---
			// 
			StopBGM();
		}
	}
	//----------------------------------------
	
	//----------------------------------------
	//---
	//---
	//---
	public void	PlayAnime() {
		//---
		// 
		if( !m_anime.IsPlaying() ){
			//---
			// アニメーション再生
			m_anime.Play();
		}
	}
	
	//----------------------------------------
	//---
	//---
	//---
	public int	GetAnimeNo() {
		//---
		// アニメーションのチェック
		if( m_anime.IsPlaying() ){
			//---
			// アニメーションの番号を取る
			return m_anime.GetCurrentNo();
		}
		//---
		return (-1);
	}
	//----------------------------------------

	//----------------------------------------
	//---
	//---
	//---
	public void playBGM() {
		// Starts the base class BGM with true.
		PlayBGM(true);
	}
	//----------------------------------------

	//----------------------------------------
	//---
	//---
	//---
	protected override DecopartsManager.Param	IsUsable(Character chara) {
		//---
		// 相対位置を割り出す...
		Vector3		relative = chara.transform.localPosition - this.transform.localPosition;
		
		//---
		// 利用チェック
		for( int i = 0; i < m_entryPoints.Length; i++ ){
			//--- 登場座標取出...
			Vector3		pickup = RevisionTurn( m_entryPoints[i] );
			// Seat i owns bit i of m_Used; for example, seats 0 and 2 in use give 0b101.
			int			flag = ( 1 << i );

			//---
			// 使用チェック
			if( ( flag & this.m_Used ) != 0 ){
				//---
				// 使用済み
				continue;
			}
			
			//--- 登場座標までの距離を取る...
			float	distance;
			{
				// Only x and y are compared; a squared distance of 0.3 allows about 0.55 units.
				distance = new Vector2( pickup.x - relative.x, pickup.y - relative.y ).sqrMagnitude;
				
				//---
				// 距離チェック
				if( distance > 0.3f ){
					continue;
				}
			}
			
			//---
			// 使用中
			this.m_Used	|= flag;
			
			//--- 成功したら、パラメータの作成...
			RoutineParam	p = new RoutineParam();
			{
				//--- 各点...
				p.entryPoint	= TransformPoint( m_entryPoints[i] );
				// Unlike the entry check, these points go through TransformPoint and not
				// RevisionTurn.
				p.movePoint		= TransformPoint( m_movePoints[i] );
				p.endPoint		= TransformPoint( m_endPoints[i] );
				
				//--- 
				p.index			= i;
				// Finish clears this bit. From 0b101, Finish(0) leaves 0b100, and Finish(2) then
				// reaches 0, which stops the animation and BGM.
				p.useFlag		= flag;
			}
			//---
			return CreateParam( CharacterState.Decoparts_ToyTrain, p );
		}
		//---
		// 
		return null;
	}
}
//----------------------------------------
