/*
 * Runs a mole through a small state machine in Update. It grows up, waits a random 30 to 120
 * seconds, then sinks. A tap while it rises or waits squashes it instead and awards an experience
 * star. When it has sunk, it lowers AnimalController's mole count and destroys itself, and
 * OnDestroy frees its map cell.
 */
using UnityEngine;

/// <summary>
/// A mole that pops out of a free map cell (AnimalController.AppearMole), waits a while and goes
/// back down. A tap (OnTouch) squashes it and gives an experience star before it goes.
/// </summary>
public class MoleAnimationManager : TransientObjectManager
{
	public enum AnimState
	{
		START,
		WAIT,
		TOUCH,
		END,
		WAIT_DESTROY,
	}

	public Vector2Int m_Coord;
	public exSprite m_MoleSprite;
	public bool m_IsBigAnimal;

	private AnimState m_AnimState = AnimState.START;
	private float m_DeltaTime;
	private float m_RandomWait;
	private float m_MoleScale = 0.01f;

	void Start()
	{
		m_RandomWait = Random.Range(30f, 120f);
		m_MoleScale = m_IsBigAnimal ? 0.03f : 0.01f;
	}

	void Update()
	{
		switch (m_AnimState)
		{
		case AnimState.START:
			// Pops up over five frames.
			m_DeltaTime += 0.2f;
			_SetHeight(Mathf.Clamp01(m_DeltaTime));
			if (m_DeltaTime >= 1f)
			{
				_Next(AnimState.WAIT);
			}
			break;
		case AnimState.WAIT:
			m_DeltaTime += Time.deltaTime;
			if (m_DeltaTime >= m_RandomWait)
			{
				_Next(AnimState.END);
			}
			break;
		case AnimState.TOUCH:
			m_DeltaTime += Time.deltaTime;
			// Squashes and then stands back up: half height for the first second, full height
			// until two seconds have passed, then END.
			_SetHeight(m_DeltaTime < 1f ? 0.5f : 1f);
			if (m_DeltaTime >= 2f)
			{
				_Next(AnimState.END);
			}
			break;
		case AnimState.END:
			// Runs at three times real time, so the mole sinks in about a third of a second.
			m_DeltaTime += Time.deltaTime * 3f;
			_SetHeight(1f - Mathf.Clamp01(m_DeltaTime));
			if (m_DeltaTime >= 1f)
			{
				AnimalController.sInstance.DecrementMoleCount();
				// WAIT_DESTROY has no case in the switch, so nothing more happens here and the
				// mole count is lowered only once.
				m_AnimState = AnimState.WAIT_DESTROY;
				DestoryObject();
			}
			break;
		}
	}

	public void OnTouch()
	{
		// Taps count only while the mole is rising or waiting, so repeated taps give a single
		// star.
		if (m_AnimState != AnimState.START && m_AnimState != AnimState.WAIT)
		{
			return;
		}
		GameController.CreateExpStar(gameObject, ItemList.WHEAT);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
		_Next(AnimState.TOUCH);
	}

	public override void DestoryObject()
	{
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		if (MapController.sInstance != null)
		{
			MapController.sInstance.UnregisterTransientCoords(m_Coord);
		}
	}

	void _Next(AnimState state)
	{
		m_DeltaTime = 0f;
		m_AnimState = state;
	}

	void _SetHeight(float rate)
	{
		if (m_MoleSprite != null)
		{
			m_MoleSprite.scale = new Vector2(m_MoleScale, m_MoleScale * rate);
		}
	}
}
