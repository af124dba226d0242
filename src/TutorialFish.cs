using UnityEngine;

/// <summary>
/// チュートリアル時に魚の世界座標を更新するスクリプト
/// </summary>
public class TutorialFish : MonoBehaviour {
	[SerializeField]
    public FishShadow shadow;
    // Use this for initialization
    void Start () {
        // Setup must run before SetAnime so the shadow is ready to animate.
        this.shadow.Setup();

		this.shadow.SetAnime(FishShadow.AnimeType.stay);
    }
}
