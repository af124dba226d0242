/*
 * Swings a bell around z in a damped sine while its sound plays. StartSwinging starts the
 * SwingAndRinging coroutine only when isAlreadyRinging is false. StopSE stops the sound and the
 * coroutine and stands the bell upright. The coroutine counts one swing for each lambda seconds
 * that pass.
 */
using System.Collections;
using UnityEngine;

public class ChurchBell : MonoBehaviour
{
	[SerializeField]
	public SoundManager.SE m_BellSound;
	[SerializeField]
	public float AngleLimit;
	/// <summary>
	/// 周期
	/// </summary>
	[SerializeField]
	private float lambda;
	[SerializeField]
	private int m_MinSwingCount;
	[SerializeField]
	private int m_MaxSwingCount;

	private bool isAlreadyRinging;

	void Start()
	{
		isAlreadyRinging = false;
	}

	/// <summary>
	/// 鳴らしてない時だけ鳴らす
	/// </summary>
	public void StartSwinging()
	{
		if (!isAlreadyRinging)
		{
			Debug.Log("DingDong");
			// The coroutine is started by name so StopSE can stop it by the same string.
			StartCoroutine("SwingAndRinging");
		}
	}

	/// <summary>
	/// 揺れと鐘の音を止める
	/// </summary>
	public void StopSE()
	{
		isAlreadyRinging = false;
		// SE停止
		EL_Singleton<SoundManager>.GetInstance().StopSE(m_BellSound);
		StopCoroutine("SwingAndRinging");
		//ベルのを立っている状態に戻す
		transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	/// <summary>
	/// ベルの揺れ 本体
	/// </summary>
	/// <returns></returns>
	IEnumerator SwingAndRinging()
	{
		isAlreadyRinging = true;

		float timer = 0.0f;
		float AngleRate = 1;

		// The integer Random.Range excludes its maximum, so min 3 and max 6 give 3, 4 or 5 swings.
		int MaxSwingCount = Random.Range(m_MinSwingCount, m_MaxSwingCount);
		int swingCount = 0;

		AngleRate = 1.0f;

		// SE再生
		EL_Singleton<SoundManager>.GetInstance().Play(m_BellSound, -1);

		timer = 0.0f;
		// The swing count is floor(timer / lambda), so with lambda 1.2 a timer of 3.7 counts as 3
		// swings.
		while (swingCount < MaxSwingCount)
		{
			timer += Time.deltaTime;

			if (swingCount > 2)
			{
				// The first three periods swing at full amplitude. From the fourth period on, the
				// amplitude shrinks: count 3 gives 0.55 and count 4 gives 0.3025.
				AngleRate = Mathf.Pow(0.55f, (swingCount - 2));
			}

			//正弦波の数式
			float dTheta = AngleLimit * AngleRate * Mathf.Sin(2.0f * Mathf.PI * timer / lambda);

			Vector3 rot = new Vector3(0.0f, 0.0f, dTheta);
			transform.rotation = Quaternion.Euler(rot);

			// 一周期で1カウント
			swingCount = Mathf.FloorToInt((timer / lambda));

			// Waits one frame, so timer accumulates real time.
			yield return null;
		}
		yield return null;
		// Ending naturally clears the flag but leaves the sound playing and the bell at its last
		// angle. StopSE resets both.
		isAlreadyRinging = false;
	}
}
