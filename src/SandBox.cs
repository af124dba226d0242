/*
 * Lends sandbox spots to characters by entrance, tracking one bit per entrance in used; when
 * simultaneousUse is false, a single reservation makes the whole object busy. IsUsable takes the
 * first free nearby entrance and builds a RoutineParam with turn-adjusted points, a random action
 * sequence from setActionType, jump settings for entrances from index 2 on, and that entrance's
 * tumble chance, then creates a param for changeState. Finish clears the bit. EmitDustParticle
 * plays the left or right dust system, mirrored when the object is turned, with lifetime and speed
 * chosen by mode.
 */
using System;
using UnityEngine;

/// <summary>
/// なかよしこよしで使用するとこ.
/// </summary>
public class SandBox : DecopartsManager
{
	/// <summary>
	/// ルーティンパラメータ.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;										///< 入口の座標.
		/// <summary>
		/// Its default length of 4 decides how many actions setActionType generates.
		/// </summary>
		public ActionType[] actionType = new ActionType[4];
		public Vector3 actionPoint;										///< 実行時の座標.
		public Vector3[] JumpingPoints;									///< ジャンプ移動する場所
		public bool jumpMoveFlag;										///< ジャンプ移動するか
		public int ProbabilityWillTumble;								///< 子どもがジャンプしてくる確率
		public int useFlag;												///< 使用フラグのビット.
		public float minActionTime;										///< 最小実行時間.
		public float maxActionTime;										///< 最大実行時間.
	}

	/// <summary>
	/// アクションタイプ.
	/// </summary>
	public enum ActionType
	{
		None = -1,
		Play = 0,
		Look = 1,
		Glad = 2,
		Sleep = 3,
		Build = 4,
		Watering = 5,
		JumpMove = 6, // ジャンプしながら移動させるアニメーションの再生
	}

	/// <summary>
	/// 砂埃の出し方.
	/// </summary>
	public enum DustMode
	{
		None,
		Glad,
		Tumble,
		Build,
	}

	/// <summary>
	/// False means only one character may use the sandbox at a time, whichever entrance they take.
	/// </summary>
	[SerializeField]
	private bool simultaneousUse;
	
	///入口の座標.
	[SerializeField]
	public Vector3[] entryPoints;
	
	///座る座標.
	[SerializeField]
	public Vector3[] sitPoints;
	
	///ジャンプ中の移動場所1
	[SerializeField]
	public Vector3[] JumpMovePoints;

	///子どもがジャンプしてくる確率
	[SerializeField]
	public int[] ProbabilityWillTumble;
	
	/// <summary>
	/// Bit i set while entrance i is reserved.
	/// </summary>
	private int used;
	
	/// <summary>
	/// 砂浜DustParticle.
	/// </summary>
	[SerializeField]
	private ParticleSystem[] dustParticle;
	
	///最小アニメ実行時間.
	[SerializeField]
	private float minActionTime = 5.0f;
	
	///最大アニメ実行時間.
	[SerializeField]
	private float maxActionTime = 10.0f;

	///砂場タイプ.
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Bench;

	/// <summary>
	/// 砂埃パーティクルを出す.
	/// </summary>
	/// <param name="Mode">DustMode</param>
	/// <param name="isLeft">Is left.</param>
	public void EmitDustParticle(DustMode Mode, bool isLeft = true)
	{
		int LeftIndex;
		float lifeTime;
		float speed;
		
		// When turned, the sides swap so the dust appears on the visually matching side.
		if( base.IsTurned() )
		{
			isLeft = !isLeft;
		}
		
		// Index 0 is the left system and 1 the right, so dustParticle needs at least two entries.
		LeftIndex	= ( isLeft ? 0 : 1 );
		// For example Tumble gives lifetime 1.5 and speed 1.3; None and any other mode use 0.8 and
		// 1.3.
		switch(Mode)
		{
		case DustMode.Glad:
			lifeTime	= 0.3f;
			speed		= 1.3f;
			break;
		case DustMode.Tumble:
			lifeTime	= 1.5f;
			speed		= 1.3f;

			break;
		case DustMode.Build:
			lifeTime	= 0.1f;
			speed		= 0.5f;
			break;
		default:
			lifeTime	= 0.8f;
			speed		= 1.3f;
			break;
		}
		
		if(dustParticle != null)
		{
			dustParticle[LeftIndex].startLifetime = lifeTime;
			dustParticle[LeftIndex].startSpeed = speed;
			dustParticle[LeftIndex].Play();
		}
	}

	/// <summary>
	/// 回転した座標を元に戻して返す.
	/// </summary>
	/// <returns>回転していない座標.</returns>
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
		return used != 0;
	}

	/// <summary>
	/// すべて使用中かを確認.
	/// </summary>
	/// <returns>true : すべて使用中. false : 空いている場所がある.</returns>
	public override bool IsAllBusy()
	{
		// With 3 entrances exit is 7; without simultaneous use any set bit makes this true, with
		// it all bits must be set.
		int exit = (1 << entryPoints.Length) - 1;
		// 同時使用不可の物は、誰かが使っていたら使用不可にする.

		return (!simultaneousUse && used != 0) ||
		((simultaneousUse && used == exit));
	}

	/// <summary>
	/// アニメーションしているかを確認する
	/// </summary>
	/// <returns>true : アニメーション. false : 通常</returns>
	public override bool IsPlayingAnimation()
	{
        return (!simultaneousUse) ? IsBusy() : IsAllBusy();
    }

	/// <summary>
	/// 指定した入り口が使用中かどうか.
	/// </summary>
	/// <returns>true : 使用中. false : 空いている.</returns>
	/// <param name="entryPointIndex">入り口の番号.</param>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// 同時使用不可のものは使用端のインデックスは関係ない.
		if (simultaneousUse)
		{
			// Shared mode checks only this entrance's bit.
			return ((1 << entryPointIndex) & used) != 0;
		}
		else
		{
			// Exclusive mode reports busy for every entrance once anything is reserved.
			return used != 0;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	/// <summary>
	/// 以後、このオブジェクトを使えるようにする.
	/// </summary>
	/// <param name="useFlag">フラグ.</param>
	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		// 使用中
		if (!simultaneousUse && used != 0) {
			// An exclusive sandbox already in use gives no spot to anyone.
			return null;
		}
		
		Vector3 position = chara.transform.localPosition - transform.localPosition;
		
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int bit = 1 << i;
			
			// 使用中
			if ((bit & used) != 0) {
				continue;
			}
			
			// キャラクターと入口の距離が短い
			if ((entryPoint - position).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			
			// この入り口は使われる確定
			used |= bit;

			RoutineParam param = new RoutineParam();
			param.actionPoint	= RevisionTurn(sitPoints[i]);
			param.entryPoint	= RevisionTurn(entryPoints[i]);
			// A fresh, turn-adjusted copy of the jump points is built for each reservation.
			param.JumpingPoints = new Vector3[JumpMovePoints.Length];
			for(int index = 0; index < JumpMovePoints.Length; index++)
			{
				param.JumpingPoints[index] = RevisionTurn(JumpMovePoints[index]);
			}

			// Entrances from index 2 on move by jumping, e.g. i = 2 gives actions [JumpMove, None,
			// None, None] and jumpMoveFlag true.
			param.actionType = setActionType(param.actionType.Length, 2 <= i);
			param.jumpMoveFlag = i >= 2 ? true : false;
			// Read at the entrance index, so ProbabilityWillTumble and sitPoints must cover every
			// entrance.
			param.ProbabilityWillTumble = ProbabilityWillTumble[i];
			param.useFlag		= bit;
			param.minActionTime	= minActionTime;
			param.maxActionTime	= maxActionTime;
			return CreateParam(changeState, param);
		}
		
		return null;
	}
	
	/// <summary>
	/// Sets the type of the action.
	/// 特別な時はそれに合わせたActionTypeを返し、それ以外は前回と違うActionTypeを返す.
	/// </summary>
	/// <returns>アクションタイプ</returns>
	/// <param name="length">デコパーツのEnrtyPointの数</param>
	/// <param name="JumpMove">デコパーツがジャンプ移動を含めた動きをするか</param>
	private ActionType[] setActionType(int length, bool JumpMove = false)
	{
		// Both start as None so the draw runs at least once, and later draws repeat until they
		// differ from the previous action, so no two neighbouring actions match.
		ActionType first = ActionType.None;
		ActionType second = ActionType.None;
		ActionType[] tmp = new ActionType[length];
		
		for(int index = 0; index < length; index++)
		{
			while(second == first)
			{
				// 楽しくなってるかどうか活性率を高めにもたせた
				switch(UnityEngine.Random.Range(0, 10))
				{
				case 0 : case 1 : case 2 : case 6 : case 7 :
					first = ActionType.Play;
					break;
				case 3 :
					first = ActionType.Look;
					break;
				case 4 : case 5 :
					first = ActionType.Glad;
					break;
				case 8 : case 9 :
					first = ActionType.Sleep;
					break;
				default:
					first = ActionType.None;
					break;
				}
			}

			second = first;

			tmp[index] = first;
		}
		
		// ジャンプ移動できるデコパーツ用
		if(JumpMove)
		{
			// A jumping entrance discards the random sequence and keeps only JumpMove followed by
			// None.
			tmp[0] = ActionType.JumpMove;
			for(int index = 1; index < length; index++)
			{
				tmp[index] = ActionType.None;
			}
		}

		return tmp;
	}
}
