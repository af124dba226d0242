using System.Collections;
using UnityEngine;

/// <summary>
/// A new cat comes to the island hanging from a balloon: Initialize sends the balloon down from
/// above the cell the cat is to walk to; where it lands (or where a tap pops it,
/// BalloonAnimationManager) the cat lets go and runs to its cell (CharacterState_Balloon), and the
/// balloon rises away.
/// </summary>
public class CatBalloonAnimationManager : MonoBehaviour
{
	[SerializeField] private float m_Height = 8f;
	[SerializeField] private float m_FallTime = 4f;

	private Vector2Int m_Coord;
	private bool m_Dropped;

	public void Initialize(Vector2Int coord)
	{
		m_Coord = coord;
		Vector3 ground = MapController.sInstance.GetPositionByCoord(coord);
		transform.localPosition = ground + new Vector3(0f, m_Height, 0f);
		StartCoroutine(_Fall(ground));
	}

	/// <summary>The cat lets go here.</summary>
	public void Drop()
	{
		if (m_Dropped)
		{
			return;
		}
		m_Dropped = true;
		Character cat = GetComponentInChildren<Character>(true);
		if (cat != null)
		{
			Vector3 position = cat.transform.position;
			cat.transform.parent = transform.parent;
			cat.transform.position = position;
			cat.gameObject.SetActive(true);
			CharacterState_Balloon.Parameter param = new CharacterState_Balloon.Parameter();
			param.lastPoint = m_Coord;
			cat.ChangeState(CharacterState.Balloon, param);
		}
		StopAllCoroutines();
		StartCoroutine(_RiseAway());
	}

	IEnumerator _Fall(Vector3 ground)
	{
		Vector3 from = transform.localPosition;
		for (float t = 0f; t < m_FallTime; t += Time.deltaTime)
		{
			transform.localPosition = Vector3.Lerp(from, ground, t / m_FallTime);
			yield return null;
		}
		transform.localPosition = ground;
		Drop();
	}

	IEnumerator _RiseAway()
	{
		Vector3 from = transform.localPosition;
		for (float t = 0f; t < m_FallTime; t += Time.deltaTime)
		{
			transform.localPosition = from + new Vector3(0f, m_Height * t / m_FallTime, 0f);
			yield return null;
		}
		Destroy(gameObject);
	}
}
