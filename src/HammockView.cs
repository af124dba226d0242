/*
 * Keeps the hammock's cords attached as its net moves. Each cord runs from a spot offset by the
 * net's current local position to a fixed anchor, and every point passes through the sibling
 * DecopartsManager's RevisionTurn. Because of ExecuteInEditMode, Start also runs in the editor, so
 * the cords line up outside play mode.
 */
using UnityEngine;

/// <summary>
/// ハンモックのネットをねじねじします
/// </summary>
[ExecuteInEditMode]
public class HammockView : MonoBehaviour
{
	//	3種類のハンモック
	public enum HammockType
	{
		DEFAULT,
		PALMHAMMOCK,
		RASCALHAMMOCK
	}
	//	自信のハンモックタイプ
	[SerializeField]
	public HammockType hammockType;

	//	ネットのスプライトのゲームオブジェクト
	[SerializeField]
	public GameObject net;

	//	ねじれる3つのネット
	[SerializeField]
	private BalancoCord[] frontCords;	// 前のネット
	[SerializeField]
	private BalancoCord[] backCords;	// 後ろの

	// アンカーの座標	固定。
	public Vector3 frontAnchor;
	public Vector3 backAnchor;

	// バックネット用のアンカー
	public Vector3[] backAnchors;

	// ゴールへの位置（ねじれの角度の始点）
	public Vector3[] frontCordAnchor;
	// 後ろのネット
	public Vector3[] backCordAnchor;


	//	座標の向きを補正するデコパーツ
	private DecopartsManager decoparts;

	[SerializeField]
	private float netZ = 0f;

	/// <summary>
	/// Start
	/// </summary>
	void Start ()
	{
		decoparts = GetComponent<DecopartsManager>();
		// Start overwrites the serialized value with the net's current depth, which
		// SetHammockNetPositoin then keeps.
		netZ = net.transform.localPosition.z;
		SetCordPosition();
	}
	/// <summary>
	/// ネットの位置を設定し、ロープを追従させる
	/// </summary>
	/// <param name="offset"></param>
	public void SetHammockNetPositoin(Vector3 offset)
	{
		// Only the x and y of offset take effect; the net's depth stays fixed.
		offset.z = netZ;
		net.transform.localPosition = offset;
		SetCordPosition();
	}

	/// <summary>
	/// ロープの座標を決めるアクション
	/// </summary>
	public void SetCordPosition()
	{

		Transform netTransform = net.transform;
		Vector3 netPosition = netTransform.localPosition;

		//	「ハンモックを逆さまにした場合」のポイントを取得して、引っ張っている場所を指示する
		for (var i = 0; i < frontCords.Length; ++i)
			frontCords [i].SetPoint(decoparts.RevisionTurn(frontCordAnchor[i]) + netPosition, decoparts.RevisionTurn(frontAnchor));

		//	背面ネットのアンカー情報が空だったら、いつもどおり
		if(backAnchors == null || backAnchors.Length == 0)
		{
			//	「ハンモックを逆さまにした場合」のポイントを取得して、引っ張っている場所を指示する
			for (var i = 0; i < backCords.Length; ++i)
				backCords [i].SetPoint(decoparts.RevisionTurn(backCordAnchor[i]) + netPosition, decoparts.RevisionTurn(backAnchor));
		}
		else
		{
			// Per-cord anchors: backAnchors and backCordAnchor need at least as many entries as
			// backCords, just as frontCordAnchor must cover frontCords.
			for (var i = 0; i < backCords.Length; ++i)
				backCords[i].SetPoint(decoparts.RevisionTurn(backCordAnchor[i]) + netPosition, decoparts.RevisionTurn(backAnchors[i]));
		}
	}

}
