/*
 * Drives a character as a performer on a Halloween15Stage decoparts. DecopartsRoutine takes a
 * performer slot and then repeats _Wait and _Performance while Encore is requested. _Wait keeps
 * the character at its wait point until the stage calls StartPerformance. _Performance walks on
 * stage, waits for all performers to stand by, works the curtain, and plays the performance's
 * action lists with stage lights and BGM. NotifyLeave, AbortPerformance and abort requests break
 * the show off, and _Release and _InactiveMicstand give the slot and mic stand back to the stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExResource.XX.Halloween15Stage;

public class CharacterState_Decoparts_Halloween15StagePerformer : CharacterState_DecopartsBase
{
	/// <summary>
	/// Values are powers of two, but this code assigns exactly one at a time.
	/// </summary>
	public enum PerformerStateType
	{
		Wait=1,
		StartPerformance=2,
		StandBy=4,
		NowPerformance=8,
		EndPerformance=16,
		Move=32,
		Abort=64,
	}
	public PerformerStateType PerformerState {get;private set;}
	
	private Halloween15Stage stage;
	private Halloween15Stage.RoutineParam param;
	private Halloween15Stage.Performer performer;
	private Halloween15Stage.Performance performance;
	/// <summary>
	/// Once set, ends the stand-by wait and the show loop in _Performance; the abort path also sets
	/// it itself.
	/// </summary>
	public bool AbortPerformance;
	/// <summary>
	/// A fellow performer who left, set through NotifyLeave; when non-null this performer stops and
	/// watches them go.
	/// </summary>
	private Character leaveChara=null;
	private bool encore = false; // もう一回やる場合 true
	private GameObject micstand = null;
	public void StartPerformance(Halloween15Stage.Performance performance)
	{
		this.performance = performance;
		// Leaving Wait is what ends the loop in _Wait.
		this.PerformerState = PerformerStateType.StartPerformance;
	}
	public void NotifyLeave(CharacterState_Decoparts_Halloween15StagePerformer target )
	{
		leaveChara = target.character;
	}
	public bool QuitState{get;private set;}

	// コンストラクタ.
	public CharacterState_Decoparts_Halloween15StagePerformer( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_Halloween15StagePerformer ){
	}
	
	// 家具に移動するステートを開始した直後に呼ばれます
	protected override System.Collections.IEnumerator OnDecopartsMoving() {
		// On moving toward the furniture the stage is reset: BGM stopped, lights off, curtain
		// opened, mic stand put away.
		if(stage!=null)
		{
			stage.StopStageBGM();
			stage.SetLight(false);
			this.RunAsyncAndBlockedResume(stage.OpenCurtain());
			yield return null;
		}
		_InactiveMicstand();
		this.PlayAngryOrHeartBrokenAnimeAsync();
		yield return null;
		
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving() );
		yield return null;
	}
	public override void OnFinished() {
		QuitState = true;
		if(stage!=null)
		{
			_Release();
		}
		base.OnFinished();
	}
	
	// 出演者が満員なら別の場所へ移動する
	private void _CheckFull()
	{
		// When the stage has no room for this performer, it heads for other decoparts instead,
		// unless an abort is already pending.
		if(!stage.FullPerformer(performer))return;
		if(!RequestingAbort())
		{
			ChangeState( CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(this.objManager) );
			QuitCurrentState();
		}
	}
	
	// ひとまとまりの処理.
	protected override System.Collections.IEnumerator DecopartsRoutine( System.Object param_, bool resumed ) {
		
		stage = (Halloween15Stage)decoparts;
		param = (Halloween15Stage.RoutineParam)param_;
		
		this.PerformerState = PerformerStateType.Wait;
		this.performer = stage.AssignPerformer(character,this);
		if(performer==null)
		{
			if(!RequestingAbort())
			{
				ChangeState( CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(this.objManager) );
				yield return null;
			}
			QuitCurrentState();
			yield return null;
		}
		
		do
		{
			this.RunAsyncAndBlockedResume(_Wait());
			yield return null;
			this.RunAsyncAndBlockedResume(_Performance());
			yield return null;
			// An encore walks the repeat route back to the wait point before the next _Wait round.
			if(encore)
			{
				GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerRepeatRoute),false);
				yield return null;
				GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer),false);
				yield return null;
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			}
			_CheckFull();
			yield return null;
		}
		while(encore && !RequestingAbort());
	}

	/// アンコールするなら.
	public void Encore()
	{
		encore = true;
	}

	// インです
	private IEnumerator _Performance()
	{
		// Cleared here, so Encore must be called during this performance for DecopartsRoutine to
		// loop again.
		encore = false;
		GotoRunningLinerNoNormalize(decoparts.TransformPoint(stage.perfomerInRoute),false);
		yield return null;
		var performerIndex = performer.index;
		GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]),false);
		yield return null;
		SetLookDirection(stage.GetVisitorCenter());
		// The side facing the visitors is recorded once; each action's left flag flips it by XOR.
		var visitorIsLeft=Character.IsLeft(character.Direction);
		PlayLoop (CharaAnime.Wait);
		this.PerformerState = PerformerStateType.StandBy;
		stage.EntryPerformer = false;
		_ActiveMicstand();
		// Blocks until every performer stands by, unless this one aborts or a partner leaves.
		while(!stage.IsAllStandby())
		{
			if(RequestingAbort())break;
			if(leaveChara!=null)break;
			if(AbortPerformance)break;
			yield return null;
		}
		yield return null;
		this.RunAsyncAndBlockedResume(stage.CloseCurtain());
		yield return null;
		WaitAsync(1f);
		yield return null;
		this.RunAsyncAndBlockedResume(stage.OpenCurtain());
		yield return null;
		
		var isSinger = stage.IsSinger(performer);
		
		var actionIndex = 0;
		// -1 marks the first list, and loopCount then counts finished lists. With
		// performance.loopCount 2: counts 0 and 1 pick the loop lists, 2 picks the last list, and
		// 3 ends the show, so the order is first, loop, loop, last.
		var loopCount = -1;
		List<Halloween15Stage.PerformerAction> actions = isSinger ? performance.singerFirstActions : performance.firstActions;
		stage.PlayStageBGM();
		this.PerformerState = PerformerStateType.NowPerformance;
		
		while(true)
		{
			// A leaving partner, the AbortPerformance flag or an abort request stops the BGM and
			// sets AbortPerformance, so the other checks see it too.
			if(leaveChara != null || AbortPerformance || RequestingAbort())
			{
				if(RequestingAbort())
				{
					stage.NotifyLeave(this);
				}
				stage.StopStageBGM();
				AbortPerformance=true;
				if(leaveChara != null)
				{
					PlayLoop(CharaAnime.Heartbroken2);
					// Watches the leaving partner for up to 5 seconds of frame time.
					var t = 0f;
					while(t<5f)
					{
						if(RequestingAbort())break;
						t += Time.deltaTime;
						SetLookDirection(leaveChara.transform.localPosition);
						yield return null;
					}
				}
				_InactiveMicstand();
				if(!RequestingAbort())
				{
					// The second argument varies with performerIndex, so the performers' calls
					// differ.
					PlayAnimeAsync(CharaAnime.Heartbroken,5+performerIndex);
					yield return null;
					foreach(var p in TransformPoint(stage.perfomerOutRoute))
					{
						SetLookDirection(p);
						PlayLoop(CharaAnime.HeartbrokenWalk);
						// Duration is planar distance divided by WalkSpeed; for example, 3 units
						// at speed 1.5 take 2 seconds.
						var time = ((Vector2)(p-GetPosition())).magnitude / character.WalkSpeed;
						MoveLinearAsyncWithTime(p,time);
						yield return null;
					}
				}
				else
				{
					// With an abort requested, it simply runs out along the route.
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute),false);
					yield return null;
				}
				QuitCurrentState();
				yield return null;
				break;
			}
			var action = actions[actionIndex];
			character.SetLeftOrRight(visitorIsLeft ^ action.left);
			// Each action plays at least once even when its loopCount is 0 or negative, and the
			// stage is relit on every pass.
			for(var loop = Mathf.Max (1,action.loopCount); loop>0; loop-- )
			{
				stage.SetLight(true,performance);
				PlayLoopOnlyOnce (action.anime);
				yield return null;
				if(RequestingAbort())break;
				if(leaveChara != null)break;
				if(AbortPerformance)break;
			}
			actionIndex++;
			if(actionIndex==actions.Count)
			{
				loopCount ++;
				actionIndex = 0;
				if(loopCount < performance.loopCount)
				{
					actions = isSinger ? performance.singerLoopActions : performance.loopActions;
				}
				else if(loopCount == performance.loopCount)
				{
					actions = isSinger ? performance.singerLastActions : performance.lastActions;
				}
				else
				{
					stage.StopStageBGM();
					stage.SetLight(false);
					PerformerState = PerformerStateType.EndPerformance;
					// ゴールポイントに出る
					PlayAnimeAsync(CharaAnime.Wait);
					yield return null;
					_InactiveMicstand();
					// With visitors present it waits with an index-staggered argument; with an
					// empty audience it looks at a partner and shows joy.
					if(stage.GetVisitors()>0)
					{
						PlayAnimeAsync(CharaAnime.Wait,2+performerIndex);
						yield return null;
					}
					else
					{
						_LookAtherPerformer();
						PlayAnimeAsync(CharaAnime.GladMute2,5);
						yield return null;
					}
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute),false);
					yield return null;
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerLastPoint[performerIndex]),false);
					yield return null;
					if(!encore)
					{
						if(stage.GetVisitors()>0)
						{
							// 50/50 between FarmCare and Glad.
							if( UnityEngine.Random.Range(0,100)< 50 )
							{
								PlayAnimeAsync(CharaAnime.FarmCare);
								yield return null;
							}
							else
							{
								PlayAnimeAsync(CharaAnime.Glad,3);
								yield return null;
							}
						}
					}
					break;
				}
			}
			yield return null;
		}
		PerformerState = PerformerStateType.EndPerformance;
	}
	
	// 待機です
	private IEnumerator _Wait()
	{
		PerformerState = PerformerStateType.Wait;
		SetLookDirection(stage.GetVisitorCenter());
		animeManager.PlayLoop (CharaAnime.Wait);
		// Every 5 seconds of waiting plays a surprise gesture; after 30 seconds with no visitor,
		// the wait gives up.
		const float actionInterval=5f;
		var actionTimer=0f;
		var waitLimit = 30f;
		while (PerformerState==PerformerStateType.Wait)
		{
			if(RequestingAbort())break;
			if(waitLimit<=0f && !stage.ExistVisitor())break;
			var dt=Time.deltaTime;
			actionTimer+=dt;
			waitLimit-=dt;
			// Temporarily set to Move and restored to Wait below only if still Move, so a
			// StartPerformance call during the yields survives and ends the loop.
			PerformerState = PerformerStateType.Move;
			if(actionTimer>actionInterval)
			{
				this.PlayAnimeAsync(CharaAnime.SurpriseMute);
				yield return null;
				PlayLoop(CharaAnime.Wait);
				actionTimer -= actionInterval;
			}
			var waitPoint = stage.GetPerformerWaitPoint(performer);
			// Walks back when farther than 0.1 from the wait point (squared 0.01).
			if ((this.GetPosition () - waitPoint).sqrMagnitude > 0.01f) {
				GotoWalkLiner (waitPoint);
				yield return null;
				PlayLoop (CharaAnime.Wait);
			}
			if(PerformerState == PerformerStateType.Move)
			{
				PerformerState = PerformerStateType.Wait;
			}
			
			_CheckFull();
			SetLookDirection(stage.GetVisitorCenter());
			yield return null;
		}
		// Aborted, or timed out with no audience: frees the slot, reacts, and leaves the state.
		if(RequestingAbort()|| (waitLimit<0 && !stage.ExistVisitor()))
		{
			this.PerformerState = PerformerStateType.Abort;
			_Release();
			if(RequestingAbort())
			{
				this.PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
			else
			{
				this.PlayAnimeAsync(CharaAnime.Heartbroken,5);
				yield return null;
			}
			this.QuitCurrentState();
			yield return null;
		}
	}

	// リリースです
	private void _Release()
	{
		if(performer!=null && stage !=null)
		{
			stage.ReleasePerformer(performer);
		}
	}
	
	// マイクスタンドを起動
	private void _ActiveMicstand()
	{
		micstand = stage.SetActiveMicstand(performer);
	}
	
	// マイクスタンドを元に戻す
	private void _InactiveMicstand()
	{
		// Once micstand is cleared, repeat calls do nothing; it is cleared even when stage is
		// null.
		if( micstand == null ){
			return;
		}
		if( null != stage ){
			stage.SetInactiveMicstand( micstand );
		}
		micstand = null;
	}
	
	// ほかの出演者のほうを向く.
	private void _LookAtherPerformer()
	{
		var members = stage.GetPerformers();
		// Up to 5 random picks: picking itself is retried, and the first other pick ends the loop
		// even if that entry is null.
		if(members.Count <= 1)return;
		for(var i=5;i>0;i--)
		{
			// ランダムに時々見たりしてます
			var pfmr = members[UnityEngine.Random.Range(0,members.Count)];
			if(pfmr==performer)continue;
			if(pfmr!=null && pfmr.chara!=null)
			{
				SetLookDirection(pfmr.chara.transform.localPosition);
			}
			break;
		}
	}
	
	// ヴォーカルを再生してみます
	private void _PlaySing()
	{
		var snd = SoundManager.GetInstance ();
		// Starts the vocal only if it is not already playing.
		if(!snd.IsPlayingSE(SoundManager.SE.Vocal))
		{
			snd.Play(SoundManager.SE.Vocal,-1);
		}
	}
	

}
