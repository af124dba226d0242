/*
 * Starts the wave clips at an offset read from the last character of the object's name, then
 * removes this component, leaving the clips playing.
 */
using UnityEngine;

public class WaveAnimationManager : MonoBehaviour {

	// ************
	// 初期化処理
	// ************

	void Awake(){
		
		// ビジュアル名取得
		string visualName = this.transform.name;
		// ビジュアル番号切りだし
		int visualNum = int.Parse (visualName.Substring (visualName.Length - 1));

		// int.Parse throws unless the name ends in a digit; a name ending in 3 starts at 8.
		float setFirstAniTime = (visualNum - 1) * 4;

		string[] aniStateArray = new string[]{ "WaveAnimationSouth", "WaveAnimationWest"};

		foreach (var ani in aniStateArray) {

			AnimationState aniState = GetComponent<Animation>()[ani];

			if (aniState == null) {
				continue;
			}
			aniState.time = setFirstAniTime;

			GetComponent<Animation> ().Play (ani);


		}


		// 自身のコンポーネントを破棄
		Destroy(this);

	}

}
