/*
 * Manages a doll house decoration that several characters can use at once, one per RoutineParam
 * index, tracked as bits in m_UseMask. IsUsable picks a random routine and claims its bit if the
 * slot is free and the character stands near its entry point. It then hands out a cloned,
 * transformed copy whose useMask the character later returns through Finish. A static list of live
 * houses lets GetRandomDecoHouse choose a fixed house with a free slot. Door, futon and light
 * objects are toggled by callers and restored by Clear on wake, move or turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class BlackCatDollHouse : DecopartsManager {
	[SerializeField]
	private List<Vector3> m_EntryPoints;
	public override Vector3[] GetEntryPoints(){
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	[SerializeField]
	private GameObject m_FutonObj;
	private static int MAX_CHAIR_COUNT = 2;
	private static int MAX_BOOK_COUNT = 1;
	private static int MAX_SLEEP_COUNT = 1;
	private static int MAX_ACTION_COUNT = MAX_CHAIR_COUNT + MAX_BOOK_COUNT + MAX_SLEEP_COUNT;

	/// <summary>
	/// Clone copies actionRoute into a new list, so IsUsable can transform the copy's route in
	/// place without altering the serialized paramList entry.
	/// </summary>
	[Serializable]
	public class RoutineParam : ICloneable{
		public ActionType actionType;
		public Vector3 entryPoint;
		public List<Vector3> actionRoute;
		
		public Character.DIRECTION direction;
		
		public float minActionTime;
		public float maxActionTime;

		public int index;
		public int useMask;
	private static Vector3 PosClone(Vector3 pos){
		return new Vector3(pos.x, pos.y, pos.z);
	}
		public object Clone()
		{
			RoutineParam param = (RoutineParam)this.MemberwiseClone();
			param.entryPoint = PosClone(this.entryPoint);
			param.actionRoute = new List<Vector3>(this.actionRoute);
			param.direction = this.direction;
			
			return param;
		}
	}

	[SerializeField]
	private List<RoutineParam> paramList;

	[SerializeField]
	private GameObject m_CloseDoorObject;

	[SerializeField]
	private GameObject m_OpenDoorObject;

	[SerializeField]
	private GameObject m_LightObject;

	public enum ActionType{
		CHAIR,
		BOOK,
		BOX,
		SLEEP,
	}

	/// <summary>
	/// Bit i set means routine index i is occupied; Finish clears it with the same bit.
	/// </summary>
	private int m_UseMask;

	public override bool IsBusy(){
		return (m_UseMask != 0);
	}
	/// <summary>
	/// Builds a mask with one bit per entry point, e.g. 3 points give (1&lt;&lt;3)-1 = 7, and
	/// reports busy only when all of those bits are set.
	/// </summary>
	public override bool IsAllBusy(){
		int max = (1 << m_EntryPoints.Count) -1;
		return (m_UseMask & max) == max;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex){
		return ((m_UseMask & (1 << entryPointIndex)) != 0 );
	}

	public override bool IsPlayingAnimation(){
		return IsAllBusy();
	}

	public void Finish(int useMask){
		m_UseMask &= ~useMask;
	}

	protected override void Awake(){
		base.Awake();
		m_UseMask = 0;
		decoHouses.Add(this);

		decoAnimation =transform.GetComponent<Animation>();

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

	private void Clear()
	{
		FutonAct(true);
		CloseDoor();
		
		ActiveLight(false);
	}

	/// <summary>
	/// flag picks the futon depth: true puts it at z -0.01 and false at z -0.06. The position is
	/// set even when act is false.
	/// </summary>
	public void FutonAct(bool act, bool flag = true){
		if(m_FutonObj != null){
			m_FutonObj.SetActive(act);
			if(flag)
				m_FutonObj.transform.localPosition = new Vector3(0, 0 , -0.01f);
			else
				m_FutonObj.transform.localPosition = new Vector3(0, 0 , -0.06f);
		}
	}


	/// <summary>
	/// Registry of houses: each is added in Awake, removed in OnDestroy and read by
	/// GetRandomDecoHouse.
	/// </summary>
	private static List<BlackCatDollHouse> decoHouses = new List<BlackCatDollHouse>();
	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}
	/// <summary>
	/// Candidates are houses that are non-null, have an objManager that reports fixed, and have at
	/// least one free slot; returns null when none qualify.
	/// </summary>
	public static BlackCatDollHouse GetRandomDecoHouse(){
		if(decoHouses.Count == 0 ){return null;}
		var datas = decoHouses.Where(house =>{
			if(house == null || house.objManager == null){return false;}
			if(!house.objManager.IsFixed()){return false;}
			if (house.IsAllBusy()==true){return false;}
			return true;
		}).ToArray();
		if (datas.Length > 0)
		{
			return (datas[UnityEngine.Random.Range(0, datas.Length)]);
		} else
		{
			return(null);
		}
	}


	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		if( IsAllBusy() ){ return null; }
		if( paramList.Count <= 0 ){ return null; }
		
		Vector3 pos = chara.transform.localPosition;
		
		// A single random draw: if that routine's slot is taken, the call returns null instead of
		// trying another routine.
		RoutineParam baseParam = ArrayUtility_.RandomElement(paramList);
		
		int index = baseParam.index;
		int useBit = (1 << index);
		if( (useBit & m_UseMask) != 0 ){ return null; }
		
		// マスクを使って「若い」オブジェクトから正しい値を取る
		RoutineParam param = paramList[index].Clone() as RoutineParam;
		
		// 入り口にいるかチェック！
		Vector3 ep= TransformPoint (param.entryPoint);
		// Converting to Vector2 drops z, so the 40 limit applies to the squared x-y distance,
		// about 6.3 units.
		Vector2 sub = (ep - pos);
		if( sub.sqrMagnitude > 40f )
		{
			return null;
		}
		
		// The bit is claimed only after the distance check passes, so a rejected character leaves
		// the slot free.
		m_UseMask |= useBit;
		param.entryPoint = TransformPoint (param.entryPoint);
		_NormalizePositions(param.actionRoute);
		// Stored so Finish(useMask) can release exactly this slot.
		param.useMask = useBit;
		
		return CreateParam(CharacterState.Decoparts_BlackCatDollHouse, param);
	}
	
	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint (pos);
	}
	private void _NormalizePositions(List<Vector3> poses)
	{
		for(int i = 0; i < poses.Count; ++i)
		{
			poses[i] = TransformPoint(poses[i]);
		}
	}

	public override bool IsAnimationEnable ()
	{
		return !IsBusy();
	}

	public void OpenDoor(){
		if( m_CloseDoorObject != null ) {
			m_CloseDoorObject.SetActive(false);
		}
		if( m_OpenDoorObject != null ) {
			m_OpenDoorObject.SetActive(true);
		}
	}
	
	public void CloseDoor(){
		
		if( m_CloseDoorObject != null ) {
			m_CloseDoorObject.SetActive(true);
		}
		if( m_OpenDoorObject != null ) {
			m_OpenDoorObject.SetActive(false);
		}
	}
	
	public void ActiveLight(bool act){
		if( m_LightObject != null ) {
			m_LightObject.SetActive(act);
		}
	}

	[SerializeField]
	private List<Animation> tapAnimations;
	/// <summary>
	/// Restarts every tap animation from the beginning, stopping any that is still playing.
	/// </summary>
	public override void TapAction(){
		base.TapAction();
		if(tapAnimations != null && tapAnimations.Count > 0){
			for(int i = 0; i < tapAnimations.Count; ++i){
				if(tapAnimations[i].isPlaying){
					tapAnimations[i].Stop();
				}
				tapAnimations[i].Play();
			}
		}
	}

	/// <summary>
	/// Skipped while decoAnimation is playing; each clip plays only if the component has it.
	/// </summary>
	public void PlayTapAnimation()
	{
		if( this.IsAnimating() == false )
		{
			if( this.GetComponent<Animation>().GetClip("DecopartsTap") != null )
			{
				this.GetComponent<Animation>().Play("DecopartsTap");
			}
			if( this.GetComponent<Animation>().GetClip("DecopartsTap2") != null )
			{
				this.GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}
	/// <summary>
	/// Assigned in Awake; IsAnimating reads it.
	/// </summary>
	private Animation decoAnimation;
	public bool IsAnimating()
	{
		return decoAnimation.isPlaying;
	}
}
