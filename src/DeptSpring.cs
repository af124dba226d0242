/*
 * Manages a spring decoration with several slots. Each slot uses the same index across the entry,
 * middle, action and exit point lists and the action time lists. IsUsable reserves the first free
 * slot by setting its bit in sits and passes that slot's turned points to a character state;
 * Finish clears the bits when the character is done. The class also wraps the front and back
 * sprite animations and background music requests.
 */
using UnityEngine;

public class DeptSpring : DecopartsManager {
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public Vector3 exitPoint;
		public float minActionTime;
		public float maxActionTime;
		public int index;
		public int useMask;
	}
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_DeptSpring;

	[SerializeField]System.Collections.Generic.List<Vector3> m_EntryPoint;
	[SerializeField]System.Collections.Generic.List<Vector3> m_MiddlePoint;
	[SerializeField]System.Collections.Generic.List<Vector3> m_ActionPoint;
	[SerializeField]System.Collections.Generic.List<Vector3> m_ExitPoint;
	[SerializeField]System.Collections.Generic.List<float> m_MinActionTime;
	[SerializeField]System.Collections.Generic.List<float> m_MaxActionTime;
	
	[SerializeField]exSpriteAnimation m_FrontAnimation;
	[SerializeField]exSpriteAnimation m_BackAnimation;
	
	int sits = 0;
	
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn (m_EntryPoint.ToArray ());
	}
	
	public override bool IsBusy() {
		return sits != 0; 
	}
	public override bool IsAllBusy() {
		// With three action points, check is 0b111, so only the low bits for existing slots are
		// compared.
		int check = (1 << m_ActionPoint.Count) - 1;
		return (sits & check) == check; 
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (sits & (1 << entryPointIndex)) != 0; 
	}
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}
	public void Finish(int useMask) {
		sits &= ~useMask;
	}
	
	protected override void Awake() {
		base.Awake ();
		sits = 0;
	}
	
	protected override Param IsUsable(Character chara) {
		if (IsAllBusy ()) {
			return null; 
		}
		
		for (int i = 0; i < m_EntryPoint.Count; i++) {
			
			Vector3 entry = RevisionTurn (m_EntryPoint [i]);			
			Vector3 mini = RevisionTurn (m_MiddlePoint [i]);
			Vector3 act = RevisionTurn (m_ActionPoint [i]);
			Vector3 exit = RevisionTurn (m_ExitPoint [i]);	
			
			int currentIndexMask = 1 << i;
			
			if ((sits & currentIndexMask) != 0) {
				continue; 
			}
			
			RoutineParam param = new RoutineParam ();			
			param.entryPoint = entry;
			param.middlePoint = mini;
			param.actionPoint = act;
			param.exitPoint = exit;
			param.minActionTime = m_MinActionTime [i];
			param.maxActionTime = m_MaxActionTime [i];
			param.index = i;
			param.useMask = currentIndexMask;
			// Reserving the bit now, before the character arrives, stops the next IsUsable call
			// from handing out the same slot; Finish with this useMask frees it.
			sits |= param.useMask;
			return CreateParam (changeState, param); 
		}
		
		return null; 
	}
	public bool IsAnimating() {
		return GetComponent<Animation>().isPlaying; 
	}

	public bool IsFrontOrBackAnimating() {
		return m_FrontAnimation.IsPlaying (m_FrontAnimation.defaultAnimation.name) || m_BackAnimation.IsPlaying (m_BackAnimation.defaultAnimation.name);
	}

	public void PlaySpriteAnimation() {
		// Both animations start together only if neither is running, and stop only if either is,
		// so repeated calls do not restart them.
		if (IsFrontOrBackAnimating() == false) {
			m_FrontAnimation.Play (m_FrontAnimation.defaultAnimation.name);
			m_BackAnimation.Play (m_BackAnimation.defaultAnimation.name);
		}
	}

	public void StopSpriteAnimation() {
		if (IsFrontOrBackAnimating()) {
			m_FrontAnimation.Stop ();
			m_BackAnimation.Stop ();
		}
	}

	public void RequestPlayBGM()
	{
		PlayBGM(true);
	}

	public void RequestStopBGM()
	{
		StopBGM();
	}
}
