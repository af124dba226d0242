/*
 * Plays frame-based bone animations on the sibling FishShadowAnimeSprite. SetAnime picks a named
 * frame list, and Update steps through it at a fixed interval, pushing each new frame's rotations
 * to the sprite. The sprite is fetched in OnEnable, so the other members need the component
 * enabled first.
 */
using UnityEngine;
using System.Collections.Generic;
public class FishShadow : MonoBehaviour{

	FishShadowAnimeSprite sprite; 


	[SerializeField]
	public System.Collections.Generic.List<Frame> frames;
	
	[SerializeField]
	public System.Collections.Generic.List<Anime> animes = new System.Collections.Generic.List<Anime>();
	
	
	//魚の切り替えタイマー
	private float time;
	//フレーム切り替えタイミングタイマー
	[SerializeField]
	private float frameTime = 0.5f;
	//現在のフレームが前のフレームを参照 
	private int frameCount;
	
	//前のフレーム一致で早期リターン用
	private int beforeFrameCount = -1;

	[System.Serializable]
	public class Frame {
		
		public float[] rotateArray;
		
		
	}

	[System.Serializable]
	public class Anime {
		
		[SerializeField]
		public string animeName;

		[SerializeField]
		public System.Collections.Generic.List<Frame> frames;
	}
	
	//アニメの切り替え
	public enum AnimeType
	{
		stay,
		swim,

	}
	
	public void SetCenterToHead(){

		sprite.SetCenterToHead();
	}
	void OnEnable(){
		sprite = GetComponent<FishShadowAnimeSprite>();
	}
	public void Setup(){
		sprite.Setup();
	}

	
	//アニメをセットする
	public void SetAnime(AnimeType animeType){
		foreach(Anime anime in this.animes){
			if(anime.animeName == animeType.ToString())
			{
				// The last entry whose name matches the enum name wins. frameCount is not reset,
				// and setting beforeFrameCount to -1 forces the current frame to be pushed again.
				frames = anime.frames;
				beforeFrameCount = -1;
			}
		}
	}
	void Update () {
		{
			time += Time.deltaTime;
			
			if(frames != null && frames.Count > 0){
				if(time >= frameTime){
					// Advances at most one frame per Update. Subtracting frameTime keeps the
					// leftover time for the next frame.
					frameCount = (frameCount + 1) % frames.Count;
					time -= frameTime;
				}
				if(frameCount < frames.Count && beforeFrameCount != frameCount){
					bone = frames[frameCount].rotateArray;
					beforeFrameCount = frameCount;
					sprite.boneRotate = bone;
					sprite.UpdateBone ();
				
				}
			}
		}
	}
	//sprite
	public  Color color{
		get{
			return sprite.color;
		}
		set{
			sprite.color = value;
		}
	}
	//restore process
	private float[] baseBone; 
	private float[] bone; 


	public Transform HeadTransform{
		get{
			return sprite.HeadTransform;
		}
	}

	public Transform FishingLinePoint{
		get{
			return sprite.FishingLinePoint;
		}
	}
}
