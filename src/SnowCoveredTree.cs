/*
 * Drives a snow-covered tree decoration that serves one cat at a time and plays snow effects on
 * demand. A single busy flag answers every busy query, and Finish clears it. TapAction drops a
 * fall effect with a sound at a random configured point, while the sand effect is spawned only
 * when something outside calls for it.
 */
using UnityEngine;

//	雪の積もった木
public class SnowCoveredTree : DecopartsManager {

    [System.Serializable]
    public class RoutineParam {
        public Vector3 entryPoint;          //	エントリーポイント
        public Vector3 exitPoint;           //	エグジットポイント
		public Vector3 middlePoint;         //  真ん中スタート
		public int rootNumber;				//（現在未使用だが）設定で入っているのでなくすと怖いので残す。
    }

	//	タップ時にフォールエフェクトを出すポイント
	[SerializeField]
	public Vector3[] tapActionPoints;

    //---------------------------------------------
    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_SnowCoveredTree;

	//	サンドエフェクト
	[SerializeField]
	public GameObject sandParticle;

	//	フォールエフェクト
	[SerializeField]
	public GameObject fallParticle;

    //---------------------------------------------
	public override bool IsBusy()
	{
		return busy;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
	}


	public void Finish()
	{
		busy = false;
	}
	/// <summary>
	/// Single-occupancy flag returned by all four busy checks.
	/// </summary>
	bool busy;

	public override void TapAction()
	{
		// Integer Random.Range excludes the maximum, so any configured point can be chosen; with
		// an empty array there is no valid index and the lookup throws.
		int i = Random.Range( 0,tapActionPoints.Length );

		InstantiateFallParticle(tapActionPoints[i]);
	}


	//フォールパーティクル生成
	public void InstantiateFallParticle(Vector3 p)
	{
		SoundManager.GetInstance().Play(SoundManager.SE.BallPool);

		// The effect is placed under this tree and p is applied as a local position, so tap points
		// are in the tree's own space.
		GameObject effect = GameObject.Instantiate(fallParticle);
		effect.SetParent(transform);
		effect.transform.localPosition = p;
	}

	//サンドパーティクル生成
	public void InstantiateSandParticle(Vector3 p)
	{
		GameObject effect = GameObject.Instantiate(sandParticle);
		effect.SetParent(transform);
		effect.transform.localPosition = p;
	}
}
