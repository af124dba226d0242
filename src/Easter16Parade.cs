/*
 * Start sets up the parade and empties every ride position, numbering them with a counter that
 * runs across cars: a first car with 2 positions uses 0 and 1, and the next car starts at 2.
 * GetCarsPosition mirrors x for a turned car.
 */
using UnityEngine;

public class Easter16Parade : ParadeBase
{
	[SerializeField] public string[]	baseTextureName;
	[SerializeField] public string[]	traceTextureName;

	void Start() {

		SetGridSize(1);
		// 行進時間は１秒
		SetAnimeTime(1.0f);
		// 座標違うのでしかたない。
		SetCharacterState(CharacterState.Decoparts_Easter16Parade);

		for (int cnt = 0, paradeIdx = 0; paradeIdx < paradeCars.Length; paradeIdx++) {
			for (int posIdx = 0; posIdx < paradeCars[paradeIdx].drarivanPos.Length; posIdx++) {
				paradeCars[paradeIdx].SetRideCharaList( null , cnt , posIdx );
				cnt++;
			}
		}
	}

	protected override Vector3 GetCarsPosition( ParadeCarBase parade , Vector3 pos) {
		// ひっくり返っていたら、X座標逆
		if (parade.IsHTurn()) {
			pos.x = -pos.x;
		}
		return pos;
	}

}
