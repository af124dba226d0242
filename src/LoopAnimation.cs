/*
 * Plays every clip of the attached exSpriteAnimation in list order, then waits a random idle
 * interval and starts again. Update adds frame time and compares it with interval. _SetInterval
 * sets a random span for looping clips, the clip length for other clips, and a random idle span
 * after the last clip.
 */
using UnityEngine;

public class LoopAnimation : MonoBehaviour {

	private exSpriteAnimation m_exSpriteAnimation;
	private Transform m_Trans;

	[SerializeField]
	private float minTime;
	[SerializeField]
	private float maxTime;

	[SerializeField]
	private float minIntervalTime;
	[SerializeField]
	private float maxIntervalTime;

	private bool isPlaying = false;
	private float time = 0.0f;
	private float interval = 0.0f;
	private int Index = -1;

	public exSpriteAnimation ExSpriteAnimation
	{
		get{
			if(m_exSpriteAnimation == null)
			{
				m_exSpriteAnimation = GetComponent<exSpriteAnimation>();
			}
			return m_exSpriteAnimation;
		}
	}

	public Transform CacheTrans
	{
		get
		{
			if(m_Trans == null)
			{
				m_Trans = transform;
			}
			return m_Trans;
		}
	}

	public bool IsPlaying
	{
		get
		{
			return isPlaying;
		}
	}
	
	void Awake()
	{
		// Because interval starts at 0, the first Update plays clip 0 at once.
		_Play();
	}

	void _SetInterval()
	{
		if(isPlaying)
		{
			float length = 0.0f;
			var anim = ExSpriteAnimation.GetCurrentAnimation();
			length = anim.length;
			if(anim.wrapMode == WrapMode.Loop)
			{
				interval = Random.Range(minTime, maxTime);
			}
			else
			{
				interval = length;
			}
		}
		else
		{
			interval = Random.Range(minIntervalTime, maxIntervalTime);
		}
	}

	exSpriteAnimClip _GetNextClip()
	{
		if(Index < 0)
		{
			Index = 0;
		}
		return ExSpriteAnimation.animations[Index];
	}

	public void _Play()
	{
		time = 0.0f;
		interval = 0.0f;
		Index = -1;

		isPlaying = true;
	}

	void _Stop()
	{
		time = 0.0f;
		interval = 0.0f;
		Index = -1;

		isPlaying = false;
	}

	void Update()
	{
		if(ExSpriteAnimation == null) return;
		if(ExSpriteAnimation.animations == null) return;
		if(isPlaying == false)
		{
			time = time + Time.deltaTime;
			if(time >= interval)
			{
				_Play();
			}
		}
		else
		{
			time = time + Time.deltaTime;
			if(time < interval) return;

			// Example with two clips: Index goes 0, then 1, then 2, which equals Count. That stops
			// playback and waits between minIntervalTime and maxIntervalTime before _Play sets
			// Index back to -1.
			++Index;
			if(Index >= ExSpriteAnimation.animations.Count)
			{
				_Stop();

				_SetInterval();

				return; 
			}
		
			var clip = _GetNextClip();
			ExSpriteAnimation.Play(clip.name);

			// time is reset so the next clip waits the full interval computed next.
			time = 0.0f;
					
			_SetInterval();

		}

	}
}
