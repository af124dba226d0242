/*
 * Holds per-chair state for one lift on the ski route, which Ski moves along, and swaps the
 * chair's back and front sprites to match the route point it is at.
 */
using UnityEngine;

public class SkiLift : MonoBehaviour {

	// リフトポイントの何番目のポイントにいるか
	public int liftPointNum;

	// 移行時間
	public float deltaTime;

	// 服を着替えるかどうか
	public bool arrive;

	// 進行方向の状態を見る
	public bool busy = true;

	// 進行方向ベクトル
	public Vector3 direction = Vector3.zero;

	// 縄
	public exSprite bar;

	// 画像を取る場所
	public exSprite thisSpirte;

	// 鉄球の画像
	public exSprite hockSprite;

	private void Awake()
	{
	}

	public void ChengeTexture()
	{
		// The front sprite is looked up from the child named Hock whenever the field is empty.
		if(hockSprite == null) {
			hockSprite = this.transform.FindChild("Hock").GetComponent<exSprite>();
		}

		// ポイントごとに画像を変える
		switch(liftPointNum)
		{
			case 0:
			case 1:
			case 15:
				SpriteUtility.SetSpriteFromName2(thisSpirte, "ski_liftBack05");
				SpriteUtility.SetSpriteFromName2(hockSprite, "ski_liftFront01");
				break;
			case 2:
			case 3:
				SpriteUtility.SetSpriteFromName2(thisSpirte, "ski_liftBack04");
				SpriteUtility.SetSpriteFromName2(hockSprite, "ski_liftFront04");
				break;
			case 4:
				SpriteUtility.SetSpriteFromName2(thisSpirte, "ski_liftBack03");
				SpriteUtility.SetSpriteFromName2(hockSprite, "ski_liftFront03");
				break;
			case 5:
			case 6:
				SpriteUtility.SetSpriteFromName2(thisSpirte, "ski_liftBack02");
				SpriteUtility.SetSpriteFromName2(hockSprite, "ski_liftFront02");
				break;
			case 7:
			case 8:
			case 9:
				SpriteUtility.SetSpriteFromName2(thisSpirte, "ski_liftBack01");
				SpriteUtility.SetSpriteFromName2(hockSprite, "ski_liftFront01");
				break;
			case 10:
			case 11:
				SpriteUtility.SetSpriteFromName2(thisSpirte, "ski_liftBack08");
				SpriteUtility.SetSpriteFromName2(hockSprite, "ski_liftFront08");
				break;
			case 12:
				SpriteUtility.SetSpriteFromName2(thisSpirte, "ski_liftBack07");
				SpriteUtility.SetSpriteFromName2(hockSprite, "ski_liftFront07");
				break;
			case 13:
			case 14:
				SpriteUtility.SetSpriteFromName2(thisSpirte, "ski_liftBack06");
				SpriteUtility.SetSpriteFromName2(hockSprite, "ski_liftFront06");
				break;
		}
	}
}
