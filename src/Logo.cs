/*
 * Pops a set of characters in one after another in a loop: each one grows from zero to a
 * configured scale and then settles back to normal size, while its first child scales and shifts
 * briefly. Update picks the next character every param.actionInterval seconds in turn, and after
 * each full round it pauses for actionInterval2 seconds. The first round uses paramArray[0] and
 * every later round uses paramArray[1]. _Action1 chains into _Action2 through iTween's oncomplete
 * callback on this object.
 */
using UnityEngine;

public class Logo : MonoBehaviour
{
	[SerializeField] private GameObject[] charas;
	/// <summary>
	/// Each character's first-child rest position, indexed like charas; _Action1 and _Action2 look
	/// it up with Array.IndexOf.
	/// </summary>
	private Vector3[] charaLocalPosition;

	[SerializeField] private Param[] paramArray;
	private Param param;

	[System.Serializable]
	class Param
	{
		[SerializeField]
		public iTween.EaseType easeType1;
		[SerializeField]
		public Vector3 scale;
		[SerializeField]
		public float time1;
		[SerializeField]
		public iTween.EaseType easeType2;
		[SerializeField]
		public float time2;
		[SerializeField]
		public float delay2;
		[SerializeField]
		public float actionInterval;
		[SerializeField]
		public Vector3 offset;
		[SerializeField]
		public Vector3 charaScale = new Vector3(1.1f, 1.1f, 1);
	}

	private float actionTime;
	private int actionCount;
	[SerializeField] private float actionInterval2 = 3.0f;
	/// <summary>
	/// Starts far above actionInterval2, so the first round begins without waiting.
	/// </summary>
	private float actionTime2 = 999;

	private bool first = true;

	private void Start()
	{
		charaLocalPosition = new Vector3[ charas.Length ];

		for (int i = 0; i < charas.Length; ++i) {
			charaLocalPosition[i] = charas[i].transform.GetChild (0).localPosition;
		}

		foreach(GameObject chara in charas)
		{
			// Characters start invisible (zero x and y scale) until their first _Action1 scales
			// them.
			chara.transform.localScale = new Vector3(0, 0, 1);
		}
	}

	/// <summary>
	/// キャラクタータップ時(一から)。
	/// </summary>
	/// <param name="chara">Chara.</param>
	public void TapChara(GameObject chara)
	{
		if( chara == null )
		{
			return;
		}

		Animation anim = chara.GetComponent<Animation>();
		if( anim != null )
		{
			anim.Play();
		}
	}

	private void _Action1(GameObject chara)
	{
		// An iTween component on the character means a tween is still running, so the pop is
		// skipped, but actionCount still advances and that character's turn is lost.
		if( chara.GetComponent<iTween>() != null )
		{
			return;
		}
		iTween.ScaleTo(chara, iTween.Hash("scale", param.scale, "time", param.time1, "easetype", param.easeType1, "oncomplete", "_Action2", "oncompletetarget", gameObject, "oncompleteparams", chara));
		GameObject child = chara.transform.GetChild(0).gameObject;
		if( child != null )
		{
			iTween.ScaleTo(child, iTween.Hash("scale", param.charaScale, "time", param.time1, "easetype", param.easeType1));
			iTween.MoveTo(child, iTween.Hash("position", param.offset + charaLocalPosition[System.Array.IndexOf(charas, chara)], "time", param.time1, "easetype", param.easeType1, "islocal", true));
		}
	}

	private void _Action2(GameObject chara)
	{
		iTween.ScaleTo(chara, iTween.Hash("scale", Vector3.one, "time", param.time2, "easetype", param.easeType2, "delay", param.delay2));
		GameObject child = chara.transform.GetChild(0).gameObject;
		if( child != null )
		{
			iTween.ScaleTo(child, iTween.Hash("scale", Vector3.one, "time", param.time2, "easetype", param.easeType2, "delay", param.delay2));
			iTween.MoveTo(child, iTween.Hash("position", charaLocalPosition[System.Array.IndexOf(charas, chara)], "time", param.time2, "easetype", param.easeType2, "delay", param.delay2, "islocal", true));
		}
	}

	private void Update()
	{
		param = first ? paramArray[0] : paramArray[1];

		actionTime2 += Time.deltaTime;
		if( actionTime2 < actionInterval2 )
		{
			return;
		}

		actionTime += Time.deltaTime;
		if( actionTime < param.actionInterval )
		{
			return;
		}
		_Action1(charas[actionCount]);
		actionCount = (actionCount + 1) % charas.Length;
		actionTime = 0;
		// actionCount wrapped to 0, so a round just finished: switch to the second parameter set
		// and restart the pause.
		if( actionCount == 0 )
		{
			if( first )
			{
				first = false;
			}
			actionTime2 = 0;
		}
	}


}
