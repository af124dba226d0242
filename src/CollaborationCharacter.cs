/*
 * Drives a sprite character's animation and facing from Update, choosing one of three modes each
 * frame. While the object is fixed, it plays clips for the current m_AnimeType and, if that
 * candidate allows, may flip horizontally once a second. While breeding is possible and in
 * progress, it moves to m_MovingPosition, with x mirrored when the deco part is turned, and plays
 * MOVING clips. Otherwise it faces front and plays NONEWORKING clips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollaborationCharacter : MonoBehaviour
{
	[Serializable]
	public enum AnimeType
	{
		NONEWORKING,
		MOVING,
		WAIT,
		SIT,
		DANCE,
		HOUSE,
	}

	public AnimeType m_AnimeType = AnimeType.WAIT;

	[Serializable]
	public class AnimeTypeCandidate
	{
		public AnimeType type;
		public List<string> animes;
		public bool isRandomDirectionEnable;
	}

	private static float RANDOM_DIRECTION_INTERVAL = 1.0f;

	private float m_RandomDirectionNow = 0.0f;
	[SerializeField] private exSprite m_Sprite = null;
	[SerializeField] private exSpriteAnimation m_SpriteAnimation = null;
	[SerializeField] private Vector3 m_MovingPosition;
	[SerializeField] private ObjectManager m_ObjectManager;
	[SerializeField] private DecopartsManager m_DecopartsManager;
	[SerializeField] private EventBreedManager m_EventBreed;
	[SerializeField] private List<AnimeTypeCandidate> m_AnimeTypeCandidate = null;

	private Transform m_Transform = null;
	private bool m_IsRandomDirectionEnable;
	private Dictionary<AnimeType, AnimeTypeCandidate> m_TargetAnime;

	/// <summary>
	/// Built on first use from the serialized candidates. A repeated AnimeType makes Dictionary.Add
	/// throw, and any type that Update looks up must have an entry or the indexer throws.
	/// </summary>
	private Dictionary<AnimeType, AnimeTypeCandidate> TargetAnime
	{
		get
		{
			if (m_TargetAnime == null)
			{
				m_TargetAnime = new Dictionary<AnimeType, AnimeTypeCandidate>();
				foreach (var a in m_AnimeTypeCandidate)
				{
					m_TargetAnime.Add(a.type, a);
				}
			}
			return m_TargetAnime;
		}
	}

	public bool IsNoneWorking()
	{
		return (m_AnimeType == AnimeType.NONEWORKING);
	}

	/// <summary>
	/// 常に正面方向を向きます
	/// </summary>
	public void SetDefaultDirection()
	{
		// Keeps the height scale, forces the width positive and then negates it if the deco part
		// is turned, so facing follows that part.
		var scale = new Vector2(Math.Abs(m_Sprite.scale.x), m_Sprite.scale.y);

		m_Sprite.scale = (m_DecopartsManager.IsTurned() == false) ? scale : new Vector2(scale.x * -1, scale.y);
	}

	public void SetAnimeType(AnimeType animeType)
	{
		m_AnimeType = animeType;
	}

	public void StopAnimation()
	{
		m_SpriteAnimation.Stop();
	}

	void Awake()
	{
		m_Transform = transform;
	}

	void Update()
	{
		if (m_ObjectManager.IsFixed() == true)
		{
			if (TargetAnime[m_AnimeType].isRandomDirectionEnable == true)
			{
				// Each time more than RANDOM_DIRECTION_INTERVAL (1 s) builds up, the counter
				// resets and Range(0, 2) gives 0 or 1, flipping the sprite on about half of those
				// ticks.
				m_RandomDirectionNow += Time.deltaTime;
				if (RANDOM_DIRECTION_INTERVAL < m_RandomDirectionNow)
				{
					m_RandomDirectionNow = 0;
					m_Sprite.scale = (UnityEngine.Random.Range(0, 2) != 0) ? new Vector2(m_Sprite.scale.x * -1, m_Sprite.scale.y) : m_Sprite.scale;
				}
			}

			// A new clip is picked only once the current one has stopped, so each clip plays to
			// its end before another random choice.
			if (m_SpriteAnimation.IsPlaying() == false)
			{
				// アニメーション再生
				m_SpriteAnimation.Play(TargetAnime[m_AnimeType].animes[UnityEngine.Random.Range(0, TargetAnime[m_AnimeType].animes.Count)]);
			}
		}
		else if (m_EventBreed.IsBreedable() && m_EventBreed.IsBreeding())
		{
			// 初期位置を移動させる
			m_Transform.localPosition = (m_DecopartsManager.IsTurned() == false) ? m_MovingPosition : new Vector3(m_MovingPosition.x * -1, m_MovingPosition.y, m_MovingPosition.z);

			if (m_SpriteAnimation.IsPlaying() == false)
			{
				m_SpriteAnimation.Play(TargetAnime[AnimeType.MOVING].animes[UnityEngine.Random.Range(0, TargetAnime[AnimeType.MOVING].animes.Count)]);
			}
		}
		else
		{
			// 常に正面を向く
			SetDefaultDirection();

			if (m_SpriteAnimation.IsPlaying() == false)
			{
				// アニメーション再生
				m_SpriteAnimation.Play(TargetAnime[AnimeType.NONEWORKING].animes[UnityEngine.Random.Range(0, TargetAnime[AnimeType.NONEWORKING].animes.Count)]);
			}
		}
	}
}
