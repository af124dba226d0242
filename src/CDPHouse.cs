/*
 * Manages a house decoration whose entry points each map, by index, to an ActionEnum and to a bit
 * of m_UsedMask. OnReadySubObjects clears the mask, finds the lamp, futon and cat animations under
 * sub-objects 1 and 2, and starts the cat. IsUsable gives a nearby character the first free entry
 * point in list order and sets its bit until Finish clears it. All the busy queries read that same
 * mask.
 */
using System.Collections.Generic;
using UnityEngine;

public class CDPHouse : CDPDecopartsManager
{
    [System.Serializable]
    public struct ActionParam
    {
        public float        minActionTime;
        public float        maxActionTime;
        public Vector3[]    inRoutePointList;
        public Vector3[]    actionPointList;
    }
	/// <summary>
	/// Order matters: IsUsable casts the entry point index to this enum, so index 0 sits on the
	/// chair, 1 on the rag, 2 in bed and 3 on the cushion.
	/// </summary>
	public enum ActionEnum
	{
		SIT_CHAIR,
        SIT_RAG,
        IN_BED,
        SIT_CUSHION,
    }

    public class RoutineParam
	{
		public ActionEnum		actionType;
        public int              index;
		public int				useMask;
	}

    [System.Serializable]
    public struct Parts
    {
        public Animation            lamp;
        public Animation            futon;
        public Animation            cat;
        public exSpriteAnimation    catSprite;
    }

    [SerializeField]
	public List<Vector3>		m_EntryPointList;
    [SerializeField]
    public ActionParam          m_SitChair;
    [SerializeField]
    public ActionParam          m_SitRag;
    [SerializeField]
    public ActionParam          m_InBed;
    [SerializeField]
    public ActionParam          m_SitCushion;
    [SerializeField]
    public Parts                m_Parts;

    /// <summary>
    /// Bit i set means m_EntryPointList[i] is taken.
    /// </summary>
    int                         m_UsedMask;
	public List<Vector3>		EntryPointList{ get{ return TransformPointList(m_EntryPointList); } }

	/// <summary>
	/// [public] 猫の復帰処理.
	/// </summary> 
	public void StartCat()
	{
        m_Parts.cat.Stop();
        // The turned clip is chosen when the object has been turned, which is why OnObjectTurn
        // calls this again.
        if (objManager.HasTurned)
        {
            m_Parts.cat.Play("CDP_HOUSE_cat___turn");
        }
        else
        {
            m_Parts.cat.Play("CDP_HOUSE_cat");
        }

        m_Parts.catSprite.Stop();
        // The sprite clip name is built from sub-object 2's name plus "_Hand".
        m_Parts.catSprite.Play(m_CDPObject.GetSubObject(2).transform.name + "_Hand");
    }

    /// <summary>
    /// [public] 布団を出す.
    /// </summary> 
    public void ShowFuton()
    {
        // Stopping first makes Play start the clip from its beginning even if it was already
        // playing; the lamp and futon methods below do the same.
        m_Parts.futon.Stop();
        m_Parts.futon.Play("CDPHOUSE_Futon_Show");
    }

    /// <summary>
    /// [public] 布団をしまう.
    /// </summary> 
    public void HideFuton()
    {
        m_Parts.futon.Stop();
        m_Parts.futon.Play("CDPHOUSE_Futon_Hide");
    }

    /// <summary>
    /// [public] 布団の復帰処理.
    /// </summary> 
    public void ResetFuton()
    {
        m_Parts.futon.Stop();
        m_Parts.futon.Play("CDPHOUSE_Futon_Reset");
    }

    /// <summary>
    /// [public] ライトを出す.
    /// </summary> 
    public void ShowLamp()
    {
        m_Parts.lamp.Stop();
        m_Parts.lamp.Play("CDPHOUSE_Lamp_Show");
    }

    /// <summary>
    /// [public] ライトをしまう.
    /// </summary> 
    public void HideLamp()
    {
        m_Parts.lamp.Stop();
        m_Parts.lamp.Play("CDPHOUSE_Lamp_Hide");
    }

    /// <summary>
    /// [public] ライトの復帰処理.
    /// </summary> 
    public void ResetLamp()
    {
        m_Parts.lamp.Stop();
        m_Parts.lamp.Play("CDPHOUSE_Lamp_Reset");
    }

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPointList.ToArray());
	}

	public override bool IsBusy()
	{
		return m_UsedMask != 0;
	}

	public override bool IsAllBusy()
	{
		// One bit per entry point: four entries give 15, and with no entries the mask is 0 and
		// this returns true.
		int MASK = (1 << m_EntryPointList.Count) - 1;
		return (m_UsedMask & MASK) == MASK;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UsedMask & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	public override void OnReadySubObjects()
	{
		m_UsedMask		= 0;
		InitState();

        // Replaces any serialized Parts with components looked up by child path, so these paths
        // must exist in the sub-objects.
        m_Parts = new Parts();
        m_Parts.lamp = m_CDPObject.GetSubObject(1).transform.FindChild("Lamp/ON").gameObject.GetComponent<Animation>();
        m_Parts.futon = m_CDPObject.GetSubObject(1).transform.FindChild("Bed/BedFuton").gameObject.GetComponent<Animation>();
        m_Parts.cat = m_CDPObject.GetSubObject(2).transform.FindChild("CatParent").gameObject.GetComponent<Animation>();
        m_Parts.catSprite = m_CDPObject.GetSubObject(2).transform.FindChild("CatParent/Cat/Hand").gameObject.GetComponent<exSpriteAnimation>();

        StartCat();
    }

	/// <summary>
	/// useMask is the RoutineParam.useMask handed out by IsUsable; clearing it frees that entry
	/// point.
	/// </summary>
	public void Finish(int useMask)
	{
		m_UsedMask	&= ~useMask;
	}


	/// <summary>
	/// [override] 使用可能判定
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		
		Vector3 charaDiff = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < m_EntryPointList.Count; ++i)
		{
			int useMask = 1 << i;
			if ((useMask & m_UsedMask) != 0)
			{
				continue;
			}

			Vector3 entryPoint = RevisionTurn(m_EntryPointList[i]);
			// Squared distance on all three axes against ENTRY_DISTANCE_LIMIT_SQR; a free but
			// distant entry point is skipped and the next one is tried.
			if ((entryPoint - charaDiff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var routeParam = new RoutineParam()
			{
                index           = i, 
				useMask			= useMask,
				actionType		= (ActionEnum)i,
			};

			// The bit is set before returning so the next caller cannot claim the same entry
			// point.
			m_UsedMask|= routeParam.useMask;

			return CreateParam(CharacterState.Decoparts_CDPHouse, routeParam);
		}

		return null;
	}

    ///***PUBLIC - FUNCTION - [EVENT]***
    /// <summary>
    /// [public][event] オブジェクト回転時
    /// </summary>
    public override void OnObjectTurn()
    {
        StartCat();
    }

	private void InitState()
	{
	}
}
