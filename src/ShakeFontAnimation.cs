/*
 * Sets the text to a plus sign followed by the comma-formatted count. It then jitters the object's
 * local position by up to two units each way every frame for half a second, and finally puts it
 * back where the shake started.
 */
using System.Collections;
using UnityEngine;

/// <summary>The "+count" beside a counter when it goes up: shown shaking for a moment.</summary>
public class ShakeFontAnimation : MonoBehaviour
{
	private const float SHAKE_TIME = 0.5f;
	private const float SHAKE_WIDTH = 2f;

	public TextMeshHelper m_Text;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
	}

	public void StartShakeAnimation(int count)
	{
		m_Text.SetText("+" + Util.Number2StringComma(count));
		// Stops any earlier shake so that only one coroutine moves the transform.
		StopAllCoroutines();
		StartCoroutine(_Shake());
	}

	private IEnumerator _Shake()
	{
		Vector3 origin = transform.localPosition;
		for (float time = 0f; time < SHAKE_TIME; time += Time.deltaTime)
		{
			transform.localPosition = origin + new Vector3(Random.Range(-SHAKE_WIDTH, SHAKE_WIDTH), Random.Range(-SHAKE_WIDTH, SHAKE_WIDTH), 0f);
			yield return null;
		}
		transform.localPosition = origin;
	}
}
