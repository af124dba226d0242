/*
 * Lends sand-bath spots to characters near a free entrance, tracking one bit per spot in sits.
 * IsUsable scans entrances in index order, takes the first free one within
 * ENTRY_DISTANCE_LIMIT_SQR, fills a RoutineParam with turn-adjusted points, sit times, sleep
 * chance, type and that spot's Animation, sets the bit and creates a param for changeState. Finish
 * clears the bit again. PlayBeginAnimation and PlayEndAnimation play clips whose names are built
 * from ANIM_PREFIX.
 */
using UnityEngine;

/// <summary>
/// 砂風呂.
/// </summary>
public class SandBath : DecopartsManager
{
	/// <summary>
	/// ルーチンパラメータ.
	/// </summary>
	public class RoutineParam
	{
		public Vector3	entryPoint;			///< 入口の座標.
		public Vector3	middlePoint;		///< 中間の座標.
		public Vector3	actionPoint;		///< 実行時の座標.
		/// <summary>
		/// Holds the single spot bit to hand back to Finish.
		/// </summary>
		public int		useMask;			///< 使用しているものをビット管理.
		public float	minActionTime;		///< 最小実行時間.
		public float	maxActionTime;		///< 最大実行時間.
		public int		sleepPro;			///< 寝る確率.
		public SandBathType	bathType;		///< タイプ.
		public Animation	decoAnimation;
	}
		
	/// <summary>
	/// タイプ.
	/// </summary>
	public enum SandBathType
	{
		DEFAULT,
	}
		
	[SerializeField]
	private Vector3[] entryPoints;				///< 入口の座標.

	[SerializeField]
	private Vector3[] middlePoints;				///< 中間の座標.
	
	[SerializeField]
	private Vector3[] actionPoints;				///< 実行時の座標.
	
	/// <summary>
	/// Bit i set while spot i is taken.
	/// </summary>
	private int sits;							// 使用しているものをビット管理.

	[SerializeField]
	private Animation[] sandBathAnimations;			///< 座るアニメーションリスト.

	[SerializeField]
	private SandBathType currentBathType;		///< タイプ.

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SandBath;				///<変更ステート
			
	/// <summary>
	/// Clip names are ANIM_PREFIX followed by _Begin or _End; when empty, neither method plays
	/// anything.
	/// </summary>
	[SerializeField]
	private string ANIM_PREFIX = string.Empty;
	
	[SerializeField]
	private float sideSitTime = 0.8f;
	
	[SerializeField]
	private float sideSitStartTiming = 0.7f;
	
	[SerializeField]
	private float minSitTime = 5.0f;
	
	[SerializeField]
	private float maxSitTime = 10.0f;

	[SerializeField]
	private int sleepPro = 50;				///< 寝る確率.

	/// <summary>
	/// 全入り口の座標を取得.
	/// </summary>
	/// <returns>全入り口の座標.</returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	/// <summary>
	/// いずれかが使用中かどうか.
	/// </summary>
	/// <returns>true : 使用中の場所があり. false : ない.</returns>
	public override bool IsBusy()
	{
		return (sits != 0);
	}

	/// <summary>
	/// すべて使用中かを確認.
	/// </summary>
	/// <returns>true : すべて使用中. false : 空いている場所がある.</returns>
	public override bool IsAllBusy()
	{
		// Mask sized by actionPoints, e.g. 3 points give 7 (binary 111), so all three bits must be
		// set to count as full.
		int exit = (1 << actionPoints.Length) - 1;
		return ((sits & exit) == exit);
	}

	/// <summary>
	/// 指定した入り口が使用中かどうか.
	/// </summary>
	/// <returns>true : 使用中. false : 空いている.</returns>
	/// <param name="entryPointIndex">入り口の番号.</param>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((sits & (1 << entryPointIndex)) != 0);
	}

	/// <summary>
	/// アニメーションしているかを確認する
	/// </summary>
	/// <returns>true : アニメーション. false : 通常</returns>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// ANIM_PREFIXに基づいて始まるアニメーションを再生する
	/// </summary>
	/// <param name="anim">再生するアニメ</param>
	public void PlayBeginAnimation(Animation anim)
	{
		if(anim == null || ANIM_PREFIX == string.Empty)
		{
			return;
		}
		
		// Stopping first makes the clip start over even if an animation is already running.
		anim.Stop();
		anim.Play(ANIM_PREFIX + "_Begin");
	}
	
	/// <summary>
	/// ANIM_PREFIXに基づいて終了なアニメーションを再生する
	/// </summary>
	/// <param name="anim">再生するアニメ</param>
	public void PlayEndAnimation(Animation anim)
	{
		if(anim == null || ANIM_PREFIX == string.Empty)
		{
			return;
		}
		
		anim.Stop();
		anim.Play(ANIM_PREFIX + "_End");
	}

	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}

	/// <summary>
	/// 終了(砂風呂が再び別キャラから呼び出せるようにする).
	/// </summary>
	/// <param name="useMask">ステートマスク.</param>
	public void Finish(int useMask)
	{
		sits &= ~useMask;
	}

	/// <summary>
	/// middlePoints, actionPoints and sandBathAnimations are read at the entrance index, so each
	/// must be at least as long as entryPoints; returns null when no free entrance is close enough.
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		Vector3 position = chara.transform.localPosition - transform.localPosition;
		
		for (int i = 0; i < entryPoints.Length; ++i)
		{

			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int bit = 1 << i;
			
			// 使用中
			if ((bit & sits) != 0) {
				continue;
			}
			
			// キャラクターと入口の距離が短い
			if ((entryPoint - position).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			
			// この入り口は使われる確定
			RoutineParam param = new RoutineParam();
			param.entryPoint	= entryPoint;
			param.middlePoint	= RevisionTurn(middlePoints[i]);
			param.actionPoint	= RevisionTurn(actionPoints[i]);
			param.useMask		= bit;
			param.minActionTime	= this.minSitTime;
			param.maxActionTime	= this.maxSitTime;
			param.sleepPro		= this.sleepPro;
			param.bathType		= this.currentBathType;
			
			param.decoAnimation = this.sandBathAnimations[i];
			
			// The bit is set only after the parameter is filled, just before it is returned.
			sits |= param.useMask;
					
			return CreateParam(changeState, param);
		}
		
		return null;
	}
}
