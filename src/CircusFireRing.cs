/*
 * Runs a fire-ring decopart that serves one character at a time under a single busy flag. IsUsable
 * accepts a character near either listed entry point, converts the entry, path and exit points
 * through TransformPoint, and marks the part busy until Finish is called.
 */
using System;
using UnityEngine;

/// <summary>
/// 火の輪くぐりのデコパーツ
/// </summary>
public class CircusFireRing : DecopartsManager
{
	#region run time Params
	/// <summary>
	/// ルーチンのパラメータ
	/// </summary>
	[Serializable]
	public class RoutineParam
	{
		/// <summary>
		/// キャラクターの侵入座標（ローカル座標）
		/// </summary>
		public Vector3 entryPoint;
		/// <summary>
		/// 移動経路
		/// </summary>
		public Vector3[] movePath;
		/// <summary>
		/// 最終地点
		/// </summary>
		public Vector3 endPoint;
		/// <summary>
		/// キャラの歩行アニメ
		/// </summary>
		public CharaAnime anime;
		/// <summary>
		/// 火の輪の移動速度
		/// </summary>
		public float speed;
	}
	#endregion private/public fields
	/// <summary>
	/// キャラクターの侵入座標（ローカル座標）
	/// </summary>
	[SerializeField]
	public Vector3[] 	entryPoint;
	/// <summary> 
	/// 移動経路（ローカル座標）
	/// </summary>
	[SerializeField]
	public Vector3[]	movePoint;
	/// <summary>
	/// 指定地点座標（ローカル座標）
	/// </summary>
	[SerializeField]
	public Vector3[]	exitPoint;

	/// <summary>
	/// 火の輪が移動するアニメ
	/// </summary>
	[SerializeField]
	public CharaAnime movingAnime;

	/// <summary>
	/// 速度
	/// </summary>
	[SerializeField]
	public float moveSpeed = 4f;
	#region busy setter/getter
	/// <summary>
	/// 使用中
	/// </summary>
	private bool busy;
	#endregion busy setter/getter
	#region public Methods
	/// <summary>
	/// 侵入座標取得
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoint);
	}
	/// <summary>
	/// 何か使用中であるか取得
	/// </summary>
	public override bool IsBusy()
	{
		return busy;
	}

	/// <summary>
	/// All使用中か
	/// </summary>
	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	/// <param name="entryPointIndex">パスの侵入側</param>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	public void Finish()
	{
		busy = false;
	}
	#endregion public Methods
	protected override Param IsUsable(Character chara)
	{
		// The same character is refused while GameController.GetDiffTime reports less than 10
		// since it last used this part.
		if (chara.LastUseDecoparts == this && GameController.GetDiffTime (chara.LastUseDecopartsTime) < 10) {
			return null;
		}
        // 外部で既に利用中なら返る
        if (busy)
			return null;
		// Here the character's offset is passed through RevisionTurn, so the raw entryPoint values
		// are compared in unturned local space.
		Vector3 localPosition = this.RevisionTurn (chara.transform.localPosition - this.transform.localPosition);
		for (var i = 0; i < entryPoint.Length; i++) {
			Vector3 entryPos = entryPoint[i];
			Vector3 exitPos = exitPoint[i];
			// 距離が遠くならはじく
			if ((entryPos - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.entryPoint = this.TransformPoint (entryPos);
			param.movePath = this.TransformPoint (movePoint);
			// Entry index 1 gets movePoint in reverse order; other entries use it as listed.
			if (i == 1)
				Array.Reverse (param.movePath);
			param.endPoint = this.TransformPoint (exitPos);
			param.anime = movingAnime;
			param.speed = moveSpeed;
			// Busy is set only once a param has been built, and it stays set until Finish,
			// whichever entry was used.
			busy = true;
			return CreateParam (CharacterState.Decoparts_CircusFireRing, param);
		}
		return null;
	}
}
