/*
 * Runs a moon-viewing ornament whose entry points are tracked as bits in m_Used. IsUsable claims
 * the first free point within reach and sends every user to the same sit point. When the last user
 * finishes, everything resets. Each frame, once the part is fixed, the dango sprite fades in or
 * out depending on m_Flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class Moon16Ornament : DecopartsManager
{
	public class RoutineParam
	{
		public ActionType actionType;
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public int index;
		public int useFlag;
	}

	public enum ActionType
	{
		BRIDGE1,
		NUM,
	}

	public Vector3[] entryPoints;

	public exSprite dangoSprite;

	public Vector3 sitPoint;

	private int m_Used = 0;

	private int m_PrevUsed = 0;

	private bool m_Flag = false;

	private float m_WaitTime = 1.0f;
	private float m_WaitTimeMax = 1.0f;

	private List<Character> m_CharaList = new List<Character>();

	/// <summary>
	/// Also restores the sprite to opaque white, which matches m_WaitTime equal to m_WaitTimeMax.
	/// </summary>
	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 1;
		m_WaitTimeMax = 1;
		m_Flag = false;
		m_CharaList.Clear();
		if (dangoSprite != null)
		{
			dangoSprite.color = Color.white;
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public void SetFlag( bool act )
	{
		m_Flag = act;
	}

	protected override void Awake()
	{
		base.Awake();
		Clear();
	}

	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	public void Finish( int useFlag, Character chara, int index )
	{
		m_Used &= ~useFlag;

		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
		
		// The whole state resets only after the last occupied bit is cleared.
		if (m_Used == 0)
		{
			Clear();
		}
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;

		//使えるかどうか、判定するよ

		for( int i = 0; i < entryPoints.Length; ++i )
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			int useBit = 1 << i;
			if( (useBit & m_Used) != 0 )
			{
				continue;
			}

			// とおくない
			if (((Vector2)(entryPoint - charaPosition)).sqrMagnitude > 1.3f)
			{
				continue;
			}

			// つかってますよ
			m_Used |= useBit;
			var routineParam = new RoutineParam();
			routineParam.index = i;
			routineParam.useFlag = useBit;
			routineParam.entryPoint = TransformPoint(entryPoints[i]);
			// All entry points share one sit point, turned to the part's facing before conversion.
			routineParam.sitPoint = TransformPoint(RevisionTurn(sitPoint));
			if (!m_CharaList.Contains(chara))
			{
				m_CharaList.Add(chara);
			}
			return CreateParam(CharacterState.Decoparts_Moon16Ornament, routineParam);
		}
		return null;
	}

	protected override void Update()
	{
		base.Update();
		if (objManager.IsFixed() && dangoSprite != null)
		{
			// The fade timer rises while the flag is off and falls while it is on, clamped to
			// 0..m_WaitTimeMax. With a maximum of 1, a value of 0.5 gives white at half alpha, and
			// 0 makes the sprite fully transparent.
			if (m_Flag == false)
			{
				m_WaitTime += Time.deltaTime;
			}
			else
			{
				m_WaitTime -= Time.deltaTime;
			}

			if (m_WaitTime < 0)
			{
				m_WaitTime = 0;
			}
			if (m_WaitTime > m_WaitTimeMax)
			{
				m_WaitTime = m_WaitTimeMax;
			}

			dangoSprite.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, m_WaitTime / m_WaitTimeMax);
		}
	}
}
