/*
 * Sways hanging objects by script each frame. Each object turns about z at 1/m_SwingSpeed degrees
 * per second in a random starting direction. It reverses once its accumulated time passes its
 * random limit, and it draws a new limit after every second reversal.
 */
using UnityEngine;

public class BalloonWagon : DecopartsManager {

	public Animation[] ObjectAnimations = new Animation[7];

	[SerializeField]
	private float m_MaxSwing = 20f;

	[SerializeField]
	private float m_MinSwing = 10f;

	[SerializeField]
	private float m_SwingSpeed = 1f;

	/// <summary>
	/// The per-object arrays are sized seven and indexed with ObjectAnimations' indices, so
	/// ObjectAnimations must hold no more than seven entries.
	/// </summary>
	private float[] m_SwingList = new float[7];

	private float[] m_DeltaTimeList = new float[7];

	private float[] m_SumDeltaTimeList = new float[7];

	private bool[] m_RFlag = new bool[7];

	private int[] m_TurnCount = new int[7];

	// Use this for initialization
	void Start () {
		for (int i = 0; i < m_SwingList.Length; i++) {
			m_SwingList[i] = Random.Range (m_MinSwing, m_MaxSwing);
			m_RFlag[i] = (Random.Range (0, 100) > 50);
		}
	}
	
	// Update is called once per frame
	void Update () {

		for (int i = 0; i < m_DeltaTimeList.Length; i++) {
			m_DeltaTimeList [i] = Time.deltaTime / m_SwingSpeed;
			m_SumDeltaTimeList [i] += Time.deltaTime / m_SwingSpeed;
		}
		DefaultAction ();
	}

	public override void TapAction ()
	{
		for (int i = 0; i < ObjectAnimations.Length; i++) {
			ObjectAnimations [i].Play ("BalloonWagonAnimationTap");
		}
	}

	public void DefaultAction ()
	{
		for (int i = 0; i < ObjectAnimations.Length; i++) {
			float rndDef = ObjectAnimations [i].transform.localEulerAngles.z;
			float rndZAngle = (m_RFlag [i]) ? m_DeltaTimeList [i] : -m_DeltaTimeList [i];
			ObjectAnimations [i].transform.localEulerAngles = new Vector3 (0, 0, rndDef + rndZAngle);

			// With m_SwingSpeed 1 and a limit of 15, an object turns 15 degrees one way over 15
			// seconds and then turns back; after two reversals it is near its start, and the limit
			// is rolled again.
			if (m_SumDeltaTimeList [i] > m_SwingList [i]) {
				m_SumDeltaTimeList [i] = 0;
				m_RFlag [i] = (m_RFlag [i]) ? false : true;
				m_TurnCount [i]++;
				if (m_TurnCount [i] == 2) {
					m_TurnCount [i] = 0;
					m_SwingList [i] = Random.Range (m_MinSwing, m_MaxSwing);
				}
			}
		}
	}
}
