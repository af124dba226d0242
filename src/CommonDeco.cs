/*
 * Runs a decoration with several independent slots, where entry point i is paired with
 * m_actParams[i]. IsUsable claims the first free slot whose entry point lies within 0.3 squared
 * units of the character in the x-y plane and records its bit in m_used. It returns route points
 * converted by TransformPoint and a random wait time. Finish releases one slot by index, and any
 * change of position or turn resets all slots at once.
 */
using UnityEngine;


public class CommonDeco : DecopartsManager
{
	[SerializeField]
	Vector3[]	m_entryPoints;			//! 入場ポイントのリスト
	[SerializeField]
	float		m_waitTimeMin	= 10.0f;//! 待機時間（最小）
	[SerializeField]
	float		m_waitTimeMax	= 30.0f;//! 待機時間（最大）
	[SerializeField]
	CharacterState m_charaState	= CharacterState.Decoparts_CommonPleasure;	//! 起動キャラクターの制御ステート

	int m_used;												//! オブジェクトが使用中であるフラグ

	[System.Serializable]
	public class Parameter
	{
		public Vector3[] movePoints;		//! 移動時に通過する座標リスト
		public Vector3 viewPos;				//! 処理を開始する座標
		public Vector3 endPoint;			//! Decopartsが終了する座標
	}

	[SerializeField]
	Parameter[] m_actParams;

	//! オブジェクトが使用されていないことを示すフラグを立てる
	private void Clear()
	{
		m_used = 0;
	}

	//! コンポーネントが持つ座標リストを取得する
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_entryPoints);
	}

	//! 派生クラスの初期化要求ハンドラー
	protected override void Awake()
	{
		base.Awake();
		Clear();
	}

	//! オブジェクト全体の開始地点が変更された時に呼ばれる
	protected override void OnChangePosition()
	{
		// Moving or turning the object clears every bit, so any Finish call afterwards only clears
		// bits that are already zero.
		Clear();
	}

	//! オブジェクト全体が反転した時に呼ばれる
	protected override void OnChangeTurn()
	{
		Clear();
	}
	
	//! 処理に要した項目を解放する
	
	//! @param index 使用終了したポイントの番号
	public void Finish(int index)
	{
		// The 0x1F mask keeps the shift within 0–31; for example, index 2 gives mask 4, so only
		// bit 2 is cleared.
		m_used &= ~(1 << (index & 0x1F));
	}

	//! 処理の実行可能を取得
	
	//! @param chara 実行するキャラクターオブジェクト
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		var pos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < m_entryPoints.Length; i++)
		{
			var index = i;
			var entryPoint = RevisionTurn(m_entryPoints[index]);
			var mask = (1 << index);

			if ((m_used & mask) != 0)	//既に処理が使用されているならば何もしない
			{
				continue;
			}

			float distance;
			bool bRtn;

			var diff = entryPoint - pos;
			// z is ignored, so depth offsets do not count; a squared limit of 0.3 is a distance of
			// about 0.55 units.
			distance = new Vector2(diff.x, diff.y).sqrMagnitude;
			bRtn = (distance > 0.3f);
			if (bRtn == true) {
				continue;
			}

			m_used |= mask;//処理が使用に変更
			var communicationParam = new RoutineParam();
			communicationParam.index = index;
			// The routine receives points converted by TransformPoint, while the distance check
			// above uses RevisionTurn values.
			communicationParam.entryPoint = TransformPoint(m_entryPoints[index]);
			var pickedParameter = m_actParams[index];
			communicationParam.movePoints = TransformPoint(pickedParameter.movePoints);
			communicationParam.endPoint = TransformPoint(pickedParameter.endPoint);
			communicationParam.viewPos = TransformPoint(pickedParameter.viewPos);
			// Float overload of Random.Range; with the defaults the wait falls between 10 and 30
			// seconds.
			communicationParam.waitTime = UnityEngine.Random.Range(m_waitTimeMin, m_waitTimeMax);

			return CreateParam(m_charaState, communicationParam);
		}
		return null;
	}
	
	//! Decopartsパラメータ
	public class RoutineParam
	{
		public Vector3 entryPoint;	//! 入場時の座標
		public Vector3[] movePoints;	//! 移動経路の座標リスト
		public Vector3 viewPos;		//! 動作を開始する座標
		public Vector3 endPoint;	//! 動作を終了する座標
		public float waitTime;		//! 待機時間
		public int index; //Decopartsのインデックス
	}
}
