using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ice stage: performers (CharacterState_Decoparts_IceStagePerfomer) skate on along their
/// own routes, where a jump may end in a slip or a wipeout, and skate a show that may move and
/// jump; a snowy performance snows while it lasts. Visitors (CharacterState_Decoparts_IceStage)
/// watch (see StageBase).
/// </summary>
public class IceStage : StageBase
{
	/// <summary>A point of a skater's route; the skater jumps to it when isjumpMove is set.</summary>
	[System.Serializable]
	public class RoutePoint
	{
		public Vector3 routePosition;
		public bool isjumpMove;
	}

	[System.Serializable]
	public class Route
	{
		public List<RoutePoint> routes = new List<RoutePoint>();
	}

	[System.Serializable]
	public new class PerformerAction
	{
		public CharaAnime anime = CharaAnime.Wait;
		public bool left;
		public int loopCount = 1;
		/// <summary>Glides to moveTo (stage space) while the action plays.</summary>
		public bool withMove;
		public Vector3 moveTo;
		/// <summary>Jumps while the action plays: a is the curve's steepness, q its height.</summary>
		public bool withJump;
		public float a;
		public float q;
	}

	[System.Serializable]
	public new class Performance
	{
		public Vector3[] startPoint = new Vector3[0];
		public int loopCount = 1;
		/// <summary>It snows during this performance.</summary>
		public bool isSnowing;
		public List<PerformerAction> firstActions = new List<PerformerAction>();
		public List<PerformerAction> loopActions = new List<PerformerAction>();
		public List<PerformerAction> lastActions = new List<PerformerAction>();
		public List<PerformerAction> singerFirstActions = new List<PerformerAction>();
		public List<PerformerAction> singerLoopActions = new List<PerformerAction>();
		public List<PerformerAction> singerLastActions = new List<PerformerAction>();
		/// <summary>What a skater who wiped out on the way in does instead.</summary>
		public List<PerformerAction> wipeoutFirstActions = new List<PerformerAction>();
		public List<PerformerAction> wipeoutLoopActions = new List<PerformerAction>();
		public List<PerformerAction> wipeoutLastActions = new List<PerformerAction>();
	}

	/// <summary>Each performer place's way on and off the ice.</summary>
	[SerializeField] public Route[] perfomerInRoute = new Route[0];
	[SerializeField] public Route[] perfomerOutRoute = new Route[0];
	[SerializeField] public List<Performance> performances = new List<Performance>();
	/// <summary>Chance in percent that a jump on the way in slips, and that a slip is a wipeout.</summary>
	[SerializeField] public int tumbleProb = 20;
	[SerializeField] public int wipeoutProb = 30;
	[SerializeField] private ParticleSystem snowEffect;

	private Coroutine m_EffectRoutine;

	protected override CharacterState PerformerCharacterState { get { return CharacterState.Decoparts_IceStagePerfomer; } }
	protected override CharacterState VisitorCharacterState { get { return CharacterState.Decoparts_IceStage; } }

	protected override int GetPerformanceCount()
	{
		return performances.Count;
	}

	protected override int GetPerformerCount(int performance)
	{
		return performances[performance].startPoint.Length;
	}

	protected override void StartPerformance(Performer performer, int performance)
	{
		((CharacterState_Decoparts_IceStagePerfomer)performer.state).StartPerformance(performances[performance]);
	}

	protected override int PerformerStateOf(Performer performer)
	{
		return (int)((CharacterState_Decoparts_IceStagePerfomer)performer.state).PerformerState;
	}

	protected override bool IsPerformerAborted(Performer performer)
	{
		return ((CharacterState_Decoparts_IceStagePerfomer)performer.state).AbortPerformance;
	}

	protected override void NotifyLeave(Performer performer, CharacterState_DecopartsBase leaver)
	{
		((CharacterState_Decoparts_IceStagePerfomer)performer.state).NotifyLeave((CharacterState_Decoparts_IceStagePerfomer)leaver);
	}

	protected override void Encore(Performer performer)
	{
		((CharacterState_Decoparts_IceStagePerfomer)performer.state).Encore();
	}

	protected override void VisitorActionTo(Visitor visitor, VisitorAction action, long period)
	{
		((CharacterState_Decoparts_IceStage)visitor.state).Action(action, period);
	}

	public void PlayIceStageBGM()
	{
		PlayStageBGM();
	}

	public void StopIceStageBGM()
	{
		StopStageBGM();
	}

	/// <summary>Snows again every interval seconds until endEffectInterval.</summary>
	public void startEffectInterval(float interval)
	{
		if (m_EffectRoutine == null && snowEffect != null)
		{
			m_EffectRoutine = StartCoroutine(_Snow(interval));
		}
	}

	public void endEffectInterval()
	{
		if (m_EffectRoutine != null)
		{
			StopCoroutine(m_EffectRoutine);
			m_EffectRoutine = null;
		}
		if (snowEffect != null)
		{
			snowEffect.Stop();
		}
	}

	IEnumerator _Snow(float interval)
	{
		while (true)
		{
			snowEffect.Play();
			yield return new WaitForSeconds(interval);
		}
	}
}
