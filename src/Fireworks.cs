using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shoots bursts of sparks (Spark, kept in a pool under this object) at random intervals. Each
/// spark fades from sparkFadeoutTime and goes out at sparkTime, then tells NotifySparkInactive.
/// Stop ends the shooting; the object goes once its last spark is out.
/// </summary>
public class Fireworks : MonoBehaviour
{
	[SerializeField]
	private Spark m_SparkPrefab;
	[SerializeField]
	private int m_SparkCount = 24;
	[SerializeField]
	private float m_MinInterval = 1.5f;
	[SerializeField]
	private float m_MaxInterval = 3.0f;
	/// <summary>Sparks burst within this distance of the object.</summary>
	[SerializeField]
	private float m_BurstRange = 1.0f;
	[SerializeField]
	private float m_SparkSpeed = 3.0f;
	[SerializeField]
	private float m_GravityMultiplier = 0.1f;
	[SerializeField]
	private float m_Drag = 0.98f;
	[SerializeField]
	private float m_TrailTime = 0.3f;
	[SerializeField]
	private Color[] m_Colors = new Color[] { Color.white };
	[SerializeField]
	private Color m_TrailColor = Color.white;

	public float sparkTime = 1.5f;
	public float sparkFadeoutTime = 1.0f;
	/// <summary>Body size of the sparks, used while enableChangeScaleFromLimit is set.</summary>
	public float sparkBodySizeScale = 1.0f;
	public bool enableChangeScaleFromLimit;

	private List<Spark> m_Sparks = new List<Spark>();
	private int m_ActiveSparks;
	private float m_Timer;
	private float m_ExtraInterval;
	private bool m_Stopped;
	private bool m_TrailDisabled;

	void Update()
	{
		if (m_Stopped)
		{
			if (m_ActiveSparks <= 0)
			{
				Destroy(gameObject);
			}
			return;
		}
		m_Timer -= Time.deltaTime;
		if (m_Timer > 0f)
		{
			return;
		}
		m_Timer = Random.Range(m_MinInterval, m_MaxInterval) + m_ExtraInterval;
		_Shoot();
	}

	/// <summary>Seconds added to every wait between bursts.</summary>
	public void SetExtraShootingInterval(float interval)
	{
		m_ExtraInterval = interval;
	}

	public void Stop()
	{
		m_Stopped = true;
	}

	public void DisableTrail()
	{
		m_TrailDisabled = true;
		foreach (Spark spark in m_Sparks)
		{
			spark.DisableTrail();
		}
	}

	public void NotifySparkInactive()
	{
		m_ActiveSparks--;
	}

	void _Shoot()
	{
		if (m_SparkPrefab == null)
		{
			return;
		}
		Vector3 origin = new Vector3(Random.Range(-m_BurstRange, m_BurstRange), Random.Range(-m_BurstRange, m_BurstRange), 0f);
		Color color = m_Colors.Length > 0 ? m_Colors[Random.Range(0, m_Colors.Length)] : Color.white;
		for (int i = 0; i < m_SparkCount; i++)
		{
			float angle = Mathf.PI * 2f * i / m_SparkCount;
			Vector3 velocity = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * m_SparkSpeed;
			_GetSpark().Reset(origin, velocity, m_GravityMultiplier, m_Drag, Vector3.one, color, m_TrailColor, m_TrailTime);
			m_ActiveSparks++;
		}
	}

	Spark _GetSpark()
	{
		foreach (Spark spark in m_Sparks)
		{
			if (!spark.gameObject.activeSelf)
			{
				return spark;
			}
		}
		Spark created = (Spark)Instantiate(m_SparkPrefab);
		created.transform.parent = transform;
		created.transform.localScale = Vector3.one;
		if (m_TrailDisabled)
		{
			created.DisableTrail();
		}
		m_Sparks.Add(created);
		return created;
	}
}
