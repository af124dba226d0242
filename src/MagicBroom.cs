using UnityEngine;

public class MagicBroom : ParadeBase
{
    public float AnimeTime = 1.0f;

    /// <summary>
    /// Sets a one-cell grid, the animation time and the ride motion, then clears every rider slot.
    /// </summary>
    void Start()
    {
        //サイズの設定
        this.SetGridSize((uint)1);
        //アニメ時間の指定
        this.SetAnimeTime(AnimeTime);
        //モーションの設定
        this.SetCharacterState(CharacterState.Decoparts_MagicBroom);


		//乗車位置の登録
		int drarivanNum = 0;
			
		for (int i = 0; i < paradeCars.Length; i++) {
			for (int j = 0; j < paradeCars [i].drarivanPos.Length; j++) {

				paradeCars [i].SetRideCharaList (null, drarivanNum, j);
				// drarivanNum counts seats across all cars, so slot numbers keep running from car to
				// car.
				drarivanNum++;
			}
		}
    }

    /// <summary>
    /// Mirrors a car's position horizontally when that car is turned.
    /// </summary>
    protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos)
    {
        if (parade.IsHTurn())
        {
            pos.x = -pos.x;
        }

        return pos;
    }
}
