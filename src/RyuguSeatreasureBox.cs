/*
 * A treasure-box gimmick that admits a character at any free entry point within about 1.82 units
 * of it. Each admitted character takes one bit of m_Used, and the box stays closed until PlayOpen.
 * There is no state machine: Update only runs the base behaviour, and other code decides when to
 * call PlayEffect and PlayOpen. When Finish frees the last entry, Clear resets the box to closed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 竜宮の城のおまけで財宝を手に入れる宝箱ギミック.
/// </summary>
public class RyuguSeatreasureBox : DecopartsManager
{
	/// <summary>
	/// 行動タイプ.
	/// </summary>
	public enum ActionType
	{
		/// <summary>
		/// 橋.
		/// </summary>
		BRIDGE1 = 0,

		/// <summary>
		/// 数.
		/// </summary>
		NUM
	}


	/// <summary>
	/// ルーチンパラメータ.
	/// </summary>
	public class RoutineParam
	{
		public ActionType actionType;
		public Vector3 entryPoint;
		public int index;
		public int useFlag;
	}


	public  Vector3[]      entryPoints;       // 入口.
	public GameObject openBox;
	public GameObject closeBox;
	public ParticleEmitter smokeParticle; // 宝.

	int                 m_Used;         // 入場口.
	int                 m_PrevUsed;     // 入場口.
	float               m_WaitTime;     // 待ち時間.
	float               m_WaitTimeMax;     // 待ち時間.
	List<Character> m_CharaList = new List<Character>();

	/// <summary>
	/// クリア.
	/// </summary>
	private void Clear()
	{
		// Resets occupancy and shows the closed box; also runs on Awake, on moving and on turning.
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_CharaList.Clear();

		if(openBox != null) {
			openBox.SetActive(false);
		}

		if(closeBox != null) {
			closeBox.SetActive(true);
		}

		if(smokeParticle != null) {
			smokeParticle.ClearParticles();
		}
	}

	/// <summary>
	/// エントリーポイントのチェンジのため.
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return this.RevisionTurn(this.entryPoints);
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.Clear();
	}

	/// <summary>
	/// 座標変更時の処理.
	/// </summary>
	protected override void OnChangePosition()
	{
		this.Clear();
	}

	/// <summary>
	/// 反転時の処理.
	/// </summary>
	protected override void OnChangeTurn()
	{
		this.Clear();
	}

	/// <summary>
	/// 終了.
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="index"></param>
	public void Finish(int useFlag, Character chara, int index) 
	{
		// Frees the caller's bit; once no entry is held, the box closes and its particles are
		// cleared.
		m_Used &= ~useFlag;
		if(m_CharaList.Contains(chara) == true) {
			m_CharaList.Remove(chara);
		}

		if(m_Used == 0) {
			this.Clear();
		}
	}


	/// <summary>
	/// 使用できるかどうかを判定する.
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Offsets are compared in the parent's local space against turn-corrected entry points.
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;

		for(int i = 0; i < entryPoints.Length; i++) {
			int index = i;
			Vector3 entryPos = this.RevisionTurn(entryPoints[index]);

			int useFlag = 1<<index;
			if((useFlag&m_Used) == 0) {
				Vector3 diff = entryPos - pos;
				// 3.3 is a squared x/y distance, so the radius is about 1.82 units; z is ignored.
				if(new Vector2(diff.x, diff.y).sqrMagnitude <= 3.3f) {
					// The entry is claimed before returning, so it cannot be given out twice.
					m_Used |= useFlag;

					RoutineParam param = new RoutineParam();
					param.index      = index;
					param.useFlag    = useFlag;
					param.entryPoint = this.TransformPoint(entryPoints[index]);

					// 管理リストへ追加.
					if(m_CharaList.Contains(chara) == false) {
						m_CharaList.Add(chara);
					}
					
					return CreateParam(CharacterState.Decoparts_RyuguSeatreasureBox, param);
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// 箱のエフェクトを出す.
	/// </summary>
	public void PlayEffect()
	{
		// Uses the same sound effect as RyuguBook's box, then emits a single burst.
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RYUGUBOOK_BOX, -1);

		if(smokeParticle != null) {
			smokeParticle.Emit();
		}
	}

	/// <summary>
	/// 箱を開く.
	/// </summary>
	public void PlayOpen()
	{
		if(openBox != null) {
			openBox.SetActive(true);
		}
		if(closeBox != null) {
			closeBox.SetActive(false);
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update ();
	}
}
