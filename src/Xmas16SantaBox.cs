/*
 * Drives a santa box prop that characters enter through numbered entry points, claimed as bits in
 * m_Used by IsUsable and released by Finish. Update steps a flip-book lid one frame every 0.1
 * seconds, toward the last sprite of lidSpriteAnimation while SetLidAnim(true) holds and back
 * toward the first after Finish clears it. Clear resets the claims, the lid, and the santa
 * sprite's position and animation. It runs on Awake, on a move or turn, and in every frame the box
 * is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Xmas16SantaBox : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public int index;
		public int useFlag;
		public RouteParam param;
	}
	
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	}
	
	public enum ActionType
	{
		IN,
		NUM
	}
	
	public Vector3[] entryPoints;
	
	public RouteParam[] routeParam;
	
	int m_Used;
	int m_PrevUsed;
	private float m_WaitTime = 0f;
	private float m_WaitTimeMax = 0f;
	
	/// <summary>
	/// Santa sprite's local position as captured in Awake, restored by every Clear.
	/// </summary>
	private Vector3 m_SantaPos = Vector3.zero;
	
	public Animation santaAnim;
	public exSprite santaSprite;
	
	public exSprite[] lidSpriteAnimation;
	private bool m_LidAnimFlag = false;
	private float m_LidAnimTime = 0f;
	private int m_LidAnimIndex = 0;


	List<Character> m_CharaList = new List<Character>();
	
	void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;
		
		m_LidAnimFlag = false;
		m_LidAnimTime = 0f;
		m_LidAnimIndex = 0;
		
		m_CharaList.Clear ();
		
		if (santaSprite != null)
			santaSprite.transform.localPosition = m_SantaPos;
		
		LidSpriteAnim(m_LidAnimIndex);
		SantaAnimStop();
	}
	
	/// <summary>
	/// Hides every lid frame and shows only the one at index; lidSpriteAnimation needs at least one
	/// entry because Clear calls this with 0.
	/// </summary>
	private void LidSpriteAnim(int index)
	{
		for (int i = 0; i < lidSpriteAnimation.Length; ++i)
		{
			lidSpriteAnimation[i].gameObject.SetActive(false);
		}
		lidSpriteAnimation[index].gameObject.SetActive(true);
	}
	
	public void SetLidAnim(bool flag)
	{
		m_LidAnimFlag = flag;
	}
	
	public RouteParam GetRouteParam(ActionType type)
	{
		for (int i = 0; i < routeParam.Length; i++)
		{
			if (routeParam[i].type == type)
			{
				return routeParam[i];
			}
		}
		return null;
	}
	
	public bool IsActive(int index)
	{
		if ((m_Used & (1 << index)) != 0)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Rewinds the santa clip to its start at speed zero, so Play shows the first frame held still.
	/// </summary>
	public void SantaAnimStop()
	{
		if (santaAnim != null)
		{
			santaAnim["XMAS16SANTABOX_Santa"].normalizedTime = 0f;
			santaAnim["XMAS16SANTABOX_Santa"].time = 0f;
			santaAnim["XMAS16SANTABOX_Santa"].speed = 0f;
			santaAnim.Play();
		}
		
	}
	
	public void SantaAnim(bool play)
	{
		if (santaAnim != null)
		{
			if (play == true)
			{
				santaAnim["XMAS16SANTABOX_Santa"].normalizedTime = 0f;
				santaAnim["XMAS16SANTABOX_Santa"].time = 0f;
				santaAnim["XMAS16SANTABOX_Santa"].speed = 2f;
				santaAnim.Play();
			}
			else
			{
				// Plays the clip backward from wherever it is now, at double speed toward the
				// start.
				santaAnim["XMAS16SANTABOX_Santa"].speed = -2f;
				santaAnim.Play();
			}
		}
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	protected override void Awake()
	{
		base.Awake();

		// Captured before Clear so that Clear has the scene position to restore.
		if (santaSprite != null)
			m_SantaPos = santaSprite.transform.localPosition;
		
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
	
	public void Finish(int useFlag, Character chara, int index)
	{
		m_Used &= ~useFlag;
		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
		
		// Releasing any user starts the lid closing, even if another entry is still held.
		SetLidAnim(false);
	}
	
	protected override Param IsUsable(Character chara)
	{
		Vector3 vec = chara.transform.localPosition - transform.localPosition;
		for(int i = 0; i< entryPoints.Length; ++i)
		{
			int index = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			int use = 1 << index;
			
			if((use & m_Used) != 0)
			{
				continue;
			}
			//チェックしているキャラとのDistance計算
			if(((Vector2)(entryPoint - vec)).sqrMagnitude > 4.0f)
			{
				continue;
			}
			m_Used |= use;
			RoutineParam param = new RoutineParam();
			param.actionType = ActionType.IN;
			param.index = index;
			param.useFlag = use;
			param.entryPoint = TransformPoint(entryPoints[index]);
			
			param.param = GetRouteParam(param.actionType);
			
			if(!m_CharaList.Contains(chara)){
				m_CharaList.Add(chara);
			}
			return CreateParam(CharacterState.Decoparts_Xmas16SantaBox, param);
		}
		return null;
	}
	
	public override void TapAction(){
		base.TapAction ();
	}
	
	protected override void Update(){
		base.Update ();
		
		if(!objManager.IsFixed())
		{
			Clear();
			return;
		}

		if (!m_LidAnimFlag)
		{
			m_LidAnimTime += Time.deltaTime;
			if (m_LidAnimTime >= 0.1f)
			{
				m_LidAnimTime = 0f;
				m_LidAnimIndex--;
				if (m_LidAnimIndex < 0)
				{
					m_LidAnimIndex = 0;
				}
				
				LidSpriteAnim(m_LidAnimIndex);
			}
		}
		else
		{
			m_LidAnimTime += Time.deltaTime;
			// Each step waits 0.1 s; e.g. with 4 frames an opening lid goes 0, 1, 2, 3 over about
			// 0.3 s and then stays on 3 until the flag drops.
			if (m_LidAnimTime >= 0.1f)
			{
				m_LidAnimTime = 0f;
				m_LidAnimIndex++;
				if (m_LidAnimIndex >= lidSpriteAnimation.Length)
				{
					m_LidAnimIndex = lidSpriteAnimation.Length - 1;
				}
				LidSpriteAnim(m_LidAnimIndex);
			}
		}
	}
}
