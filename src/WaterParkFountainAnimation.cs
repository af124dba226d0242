/*
 * Plays the clips of a sibling exSpriteAnimation in list order, then stops. Each clip is held for
 * its own length, or for a random time between minTime and maxTime seconds if it loops. IsPlaying
 * turns false after the last clip.
 */
using UnityEngine;
using ex2D;

/// <summary>
/// 噴水のアニメーションを観るクラス（PrefabにもたせてCacheと解凍を有効化した方が負荷小さいかも知れない）
/// </summary>
public class WaterParkFountainAnimation : MonoBehaviour {
	private exSpriteAnimation m_exSpriteAnimation;
	public exSpriteAnimation ExSpriteAnimation {
		get {
			if (null == m_exSpriteAnimation) {
				m_exSpriteAnimation = GetComponent<exSpriteAnimation>();
			}
			
			return m_exSpriteAnimation;
		}
	}
	
	private Transform m_Trans;
	
	public Transform CacheTrans {
		get {
			if (null == m_Trans) {
				m_Trans = transform;
			}
			
			return m_Trans;
		}
	}
	
	private int Index = -1;
	
	[SerializeField]
	private float minTime;
	[SerializeField]
	private float maxTime;
	
	private bool isPlaying = false;
	public bool IsPlaying {
		get {
			return isPlaying;
		}
	}
	
	private float time;
	private float interval;
	
	void Awake()
	{
		_Play();
	}
	
	private void _SetInterval()
	{
		float beforeLoopInterval = 0.0f;
		
		var currentClip = ExSpriteAnimation.GetCurrentAnimation();
		
		beforeLoopInterval = currentClip.length;
		
		// Looping clips get a random hold instead of their length; with minTime 2 and maxTime 4, a
		// looping clip is held for between 2 and 4 seconds.
		interval = (WrapMode.Loop == currentClip.wrapMode)
			? UnityEngine.Random.Range(minTime, maxTime)
				: beforeLoopInterval;
	}
	
	private exSpriteAnimClip _GetNextClip()
	{
		if (Index < 0)
		{
			Index = 0;
		}
		
		var newClip = ExSpriteAnimation.animations[Index];
		
		return newClip;
	}
	#region ここが再生に関わる処理
	public void _Play()
	{
		// Interval 0 and Index -1 make the next Update start clip 0 at once.
		interval = 0.0f;
		Index = -1;
		isPlaying = true;
	}
	
	private void _Stop()
	{
		isPlaying = false;
	}
	
	void Update()
	{
		if (null == ExSpriteAnimation)
		{
			return;
		}
		
		if (null == ExSpriteAnimation.animations)
		{
			return;
		}
		
		if (!isPlaying)
		{
			return;
		}
		
		time += Time.deltaTime;
		
		if (time < interval)
		{
			return;
		}
		
		Index++;
		
		// With 3 clips, clips 0, 1 and 2 play, then Index reaches 3 and playback stops.
		if (Index >= ExSpriteAnimation.animations.Count)
		{
			_Stop();
			return;
		}
		
		var nextClip = _GetNextClip();
		
		ExSpriteAnimation.Play(nextClip.name);
		
		time = 0.0f;
		
		_SetInterval();
	}
	#endregion
}
