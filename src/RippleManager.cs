using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A splash of droplets (Drop): while active it throws emitPerSecond drops from around itself,
/// each flying off with speed and some randomness under gravity, shrinking and fading over its
/// life, then coming back to the pool (Release).
/// </summary>
public class RippleManager : MonoBehaviour
{
	[SerializeField] private Drop dropPrefab;
	[SerializeField] private float emitPerSecond = 20f;

	public float minLifeTime = 0.5f;
	public float maxLifeTime = 1.0f;
	/// <summary>Drops start within these half-sizes round this point (plus the offsets).</summary>
	public float beginPositionX = 0.2f;
	public float beginPositionY = 0.1f;
	public float beginPositionOffsetX;
	public float beginPositionOffsetY;
	public Vector3 speed = new Vector3(0f, 2f, 0f);
	public float randomRange = 0.5f;
	public float minFirstScale = 0.8f;
	public float maxFirstScale = 1.2f;
	/// <summary>A drop's scale at the end of its life, as a part of its first scale.</summary>
	public float lastScale = 0.3f;
	public Vector3 gravity = new Vector3(0f, -5f, 0f);
	/// <summary>Turns the drops' movement in the world.</summary>
	public Quaternion worldRotate = Quaternion.identity;
	public Color beginColor = Color.white;
	public Color endColor = new Color(1f, 1f, 1f, 0f);

	private List<Drop> m_Pool = new List<Drop>();
	private float m_EmitTimer;

	void Update()
	{
		if (dropPrefab == null)
		{
			return;
		}
		m_EmitTimer += Time.deltaTime * emitPerSecond;
		while (m_EmitTimer >= 1f)
		{
			m_EmitTimer -= 1f;
			_GetDrop().Setup(this);
		}
	}

	public void Release(Drop drop)
	{
		drop.gameObject.SetActive(false);
		m_Pool.Add(drop);
	}

	Drop _GetDrop()
	{
		Drop drop;
		if (m_Pool.Count > 0)
		{
			drop = m_Pool[m_Pool.Count - 1];
			m_Pool.RemoveAt(m_Pool.Count - 1);
			drop.gameObject.SetActive(true);
			return drop;
		}
		drop = (Drop)Instantiate(dropPrefab);
		drop.transform.parent = transform;
		drop.gameObject.SetActive(true);
		return drop;
	}
}
