/*
 * Takes a character to a BabyMerry spot using the GoldFishBowl parameter and part types. It walks
 * to the sit point facing front, then crouches or sleeps for a random time, then walks back to the
 * entry point. The parameter is kept in a field so OnFinished can pass useMask to Finish.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 赤ちゃんメリー
/// </summary>
public class CharacterState_Decoparts_BabyMerry : CharacterState_DecopartsBase
{
	private GoldFishBowl.RoutineParam param;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_BabyMerry( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.Decoparts_BabyMerry )
	{
	}

	/// <summary>
	/// このステートの動作が終了した時の処理
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		// Finish is skipped if the routine never set param.
		if( decoparts != null && param != null ) {
			((GoldFishBowl)decoparts).Finish( param.useMask );
		}
	}

	/// <summary>
	/// 部品毎のルーチンをオーバーライドして実装します。
	/// </summary>
	protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
	{
		param = (GoldFishBowl.RoutineParam)_param;

		// オフセットポジションは家のオブジェクトのpositionを基準の位置にして、entryPoint,sitPointは基準位置に対して座標を入力。
		Vector3	basePosition = decoparts.transform.localPosition;

		Vector3	entryPoint = basePosition + param.entryPoint;
		Vector3	sitEndPoint = basePosition + param.sitPoint;

		// 正面を向いて
		character.SetFront();
		SetDirection();
		// x座標をMerryの座標にあわせて移動する
		GotoWalkLinerNoNormalize( sitEndPoint );
		yield return null;

		// Random.Range(0,100) gives 0 to 99, so sleepPro works as a percent chance of sleeping.
		// With sleepPro 30, the values 31 to 99 (69 in 100) crouch and 0 to 30 (31 in 100) sleep.
		int	random = param.sleepPro;
		// 乱数を用いて、条件が合致すれば確率決定に入る
		if( Random.Range(0,100) > random ) {
			// しゃがんで待つ
			animeManager.PlayLoop( CharaAnime.Crouch, false );
			WaitForSecondWithRequestingAbort( Random.Range(param.minActionTime, param.maxActionTime) );
			yield return null;
		}
		else {
			// 地面の方向いて寝る準備
			SetLookDirectionLR(decoparts.transform.localPosition, true );
			PlayAnimeAsync( CharaAnime.SleepBegin, false );
			yield return null;
			// 寝る
			animeManager.PlayLoop( CharaAnime.Sleeping, false );
			WaitForSecondWithRequestingAbort( Random.Range( param.minActionTime, param.maxActionTime ) );
			yield return null;
		}

		// 入口の方に歩いて移動する
		base.GotoWalkLiner( entryPoint );
		yield return null;
	}
}
