/*
 * Drives a character as a visitor of a Halloween15Stage decoparts. The routine takes a visitor
 * slot from the stage and runs to it. It then loops, playing the reactions ordered through Action
 * and sitting while a show runs or a performer is entering. The loop ends on an abort request, a
 * performer abort reported by the stage, or Quit. A performer abort may first trigger a
 * heartbroken or angry reaction, and _Exit then leads the character away. OnFinished hands the
 * slot back to the stage.
 */
using System.Collections;
using UnityEngine;
using ExResource.XX.Halloween15Stage;

public class CharacterState_Decoparts_Halloween15Stage : CharacterState_DecopartsBase
{
	// ステージの参照
	private Halloween15Stage stage=null;
	//訪問者
	private Halloween15Stage.Visitor visitor=null;
	/// <summary>
	/// Pending reaction set by Action; DecopartsRoutine plays it at most once and always resets it
	/// to None.
	/// </summary>
	private Halloween15Stage.VisitorAction action = Halloween15Stage.VisitorAction.None;
	/// <summary>
	/// Deadline for the pending action; once GameController.GetNowTime() reaches it, the action is
	/// dropped without playing.
	/// </summary>
	private long period;
	private bool quit=false;
	public CharacterState_Decoparts_Halloween15Stage( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_Halloween15Stage ){
	}

	// オーバーライド.
	public override void OnFinished() {
		this.playing = false;
		if( null!=stage && null!=visitor ){
			stage.ReleaseVisitor(visitor);
		}
		this.SetNormalizePosition();
		base.OnFinished();
	}

	// 訪問客に行動を命令する.
	public void Action( Halloween15Stage.VisitorAction action_ ,long period_=-1)
	{
		// -1 asks for the default deadline of half a second from now.
		if(period_==-1)
		{
			period_=GameController.GetAfterTime(0.5f);
		}
		this.action = action_;
		this.period = period_;
	}

	// ステージ空間に直します
	private Vector3 _TransformPoint(Vector3 p)
	{
		return stage.TransformPoint(p);
	}
	
	public void Quit()
	{
		quit = true;
	}

	// ひとまとまりの処理.
	protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed )
	{
		this.stage = (Halloween15Stage)decoparts;
		var offset = new Vector3(-0.05f,-0.46f,0f);

		this.visitor = stage.AssignVisitor(character,this);
		// With no free slot the character shows anger and leaves the state.
		if(null==visitor)
		{
			this.PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			this.QuitCurrentState();
			yield return null;
		}

		playing = true;

		var target = stage.GetVisitorPosition(visitor);
		this.GotoRunningLinerNoNormalize(target,false);
		yield return null;
		this.SetLookDirection(stage.GetLookPoint());
		this.animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		// やめる？
		while( !this.RequestingAbort() && !stage.IsPerformerAbort() && !quit)
		{
			if(this.action!=Halloween15Stage.VisitorAction.None)
			{
				if(GameController.GetNowTime()<period)
				{
					SetPosition(target);
					this.RunAsyncAndBlockedResume( _Action() );
					yield return null;
				}
				this.action = Halloween15Stage.VisitorAction.None;
			}
			else
			{
				// While a show runs or a performer is entering, the visitor sits at its slot
				// shifted by (-0.05, -0.46).
				if(stage.NowPerformance||stage.EntryPerformer)
				{
					var visit = target + offset;
					this.SetPosition(visit);
					this.animeManager.PlayLoop(CharaAnime.Sit2);
					yield return null;
				}
			}
			yield return null;
		}
		playing = false;
		
		if(stage.IsPerformerAbort())
		{
			// Range(0,100) yields 0 to 99: 0 to 79 (80%) heartbroken, 80 to 89 (10%) angry, 90 to
			// 99 (10%) no reaction.
			var rnd = UnityEngine.Random.Range(0, 100);
			if( rnd < 80 ){
				this.PlayAnimeAsync(CharaAnime.Heartbroken,8);
				yield return null;
			}
			else if( 90 > rnd )
			{
				PlayAnimeAsync(CharaAnime.Angry);
				yield return null;
			}
		}
		
		
		this.RunAsyncAndBlockedResume( _Exit() );
		yield return null;
	}
	
	// 訪問客の行動.
	private IEnumerator _Action()
	{
		switch(this.action)
		{
		case Halloween15Stage.VisitorAction.Glad:
			this.PlayAnimeAsync(CharaAnime.GladMute2,UnityEngine.Random.Range(2,4));
			yield return null;
			break;
		case Halloween15Stage.VisitorAction.AngryOrHeartBroken:
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			break;
		}
		
		PlayLoop (CharaAnime.Wait);
	}

	// 退場時の動作.
	private IEnumerator _Exit() {
		
		// デコグッツの位置.
		var decoBasePosition = this.decoparts.transform.localPosition;

		// キャラの位置.
		var charaPosition = (Vector2)(stage.RevisionTurn(GetPosition()-decoBasePosition));

		var pt = new []{
			new Vector2(0.5f,1f),
			new Vector2(0.5f,-1f),
			new Vector2(0.5f,1f),
		};
		var pw = new []{
			0f,
			0f,
			-6f,
		};
		const float eps=0.001f;
		var pp = new []{
			new[]{-0f-eps,2.5f+eps},
			new[]{-6f-eps, 0f+eps},
			new[]{-6f-eps,-4.5f+eps},
		};
		var pd = new []{
			new[] {0.5f, 0f},
			new[]{-0.5f, 0f},
			new[]{ 0.5f, 6f},
		};

		// If no line accepts the position, the exit stays at the decoparts origin.
		var exitPoint = Vector2.zero;
		var distance = float.MaxValue;
		for(int i= 0; i< pt.Length; i++){
			var x = Vector2.Dot( pt[i], charaPosition ) + pw[i];
			if( pp[i][0]>x || pp[i][1] < x ){ continue; }
			var y =  pd[i][0]*x + pd[i][1];
			var p = new Vector2(x,y);
			var newDistance = (p - charaPosition).sqrMagnitude;
			if(newDistance > distance){ continue; }
			exitPoint = new Vector2(x,y);
			distance = newDistance;
		}
		var revExitPoint = stage.RevisionTurn(exitPoint);
		revExitPoint += decoBasePosition;
		// Depth z is taken from y minus 0.2.
		revExitPoint.z = revExitPoint.y-0.2f;

		GotoRunningOrWalkNoNormalizeIfAbort ( revExitPoint );
		yield return null;
	}
}
