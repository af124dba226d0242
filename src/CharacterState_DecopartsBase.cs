/*
 * Base state for a character using a placed decoration object. Routine takes the manager from its
 * parameter and caches the object's ObjectManager. It then runs the subclass's DecopartsRoutine,
 * blocking until that ends, and quits. Two interrupts watch the object, and if it starts moving or
 * reloading, OnDecopartsMoving ends the state early. OnFinished stamps LastUseDecopartsTime,
 * pushed forward by the object's extra use interval.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_DecopartsBase : CharacterStateBase
{
	/// <summary>
	/// Null until Routine runs, so both interrupt checks return false before then.
	/// </summary>
	protected ObjectManager objManager = null;

	protected DecopartsManager decoparts = null;
	protected bool playing = false;

	public CharacterState_DecopartsBase(Character chara, CharacterAnimeManager anime, CharacterState state)
		: base(chara, anime, state, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
		
		// Both interrupts share one handler, so moving the object and reloading it end the state
		// the same way.
		RegisterInterrupt(_DecopartsIsMoving, OnDecopartsMoving);
		RegisterInterrupt(_DecopartsIsReLoading, OnDecopartsMoving);
	}
	
	bool _DecopartsIsMoving()
	{
		if(objManager == null){
			return false;
		}

		return objManager.IsFixed() == false;
	}
	
	bool _DecopartsIsReLoading()
	{
		if(objManager == null){
			return false;
		}

		return objManager.IsReLoading() == true;
	}

	public override void OnFinished()
	{
		int extraInterval = 0;

		// With no object, the time is stamped with a zero extra interval.
		if(decoparts != null)
		{
			extraInterval = GetExtraUseInterval();
			
			decoparts.OnFinish();
		}

		character.LastUseDecopartsTime = GameController.GetAfterTime(extraInterval);
	}

	/// <summary>
	/// Subclasses may override this. The base reads the object's field, so decoparts must already
	/// be set.
	/// </summary>
	public virtual int GetExtraUseInterval()
	{
		return decoparts.extraUseInterval;
	}
	
	protected void SetDirection(bool reverse = false)
	{
		if(objManager == null){
			return;
		}
		
		// Faces right when the object's turned flag differs from reverse. Turned with reverse
		// false gives right; unturned with reverse false gives left.
		if(objManager.HasTurned != reverse)
		{
			character.SetRight();
		}
		else
		{
			character.SetLeft();
		}
	}

	virtual protected IEnumerator OnDecopartsMoving()
	{
		SetPosition(NormalizePosition(GetPosition()));
		
		if(playing)
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}

		// Stamped with the current time and no extra interval, unlike a normal finish.
		character.LastUseDecopartsTime = GameController.GetNowTime();

		QuitCurrentState();
		yield return null;
	}
	
	virtual protected IEnumerator DecopartsRoutine(object param, bool resumed)
	{
		yield break;
	}

	override public IEnumerator Routine(object param_, bool resumed)
	{
		// The parameter must be a DecopartsManager.Param with a manager set; its inner param goes
		// on to DecopartsRoutine.
		DecopartsManager.Param param = param_ as DecopartsManager.Param;
		decoparts = param.manager;
		objManager = decoparts.gameObject.GetComponent<ObjectManager>();

		// Blocks until the subclass routine completes; taps during it go to TapReaction right
		// away.
		RunAsyncAndBlockedResume(DecopartsRoutine(param.param, resumed), TapReactionContext.CreateImmediate(TapReaction));

		yield return null;
		
		QuitCurrentState();
		yield return null;
	}

	virtual protected void TapReaction()
	{
		
	}

	protected Vector3 TransformPoint(Vector3 p)
	{
		return decoparts.TransformPoint(p);
	}

	protected Vector3[] TransformPoint(Vector3[] p)
	{
		return decoparts.TransformPoint(p);
	}

	protected Vector3[] TransformPoint(System.Collections.Generic.List<Vector3> p)
	{
		return decoparts.TransformPoint(p.ToArray());
	}

	public Vector3 InverseTransformPoint(Vector3 p)
	{
		return decoparts.InverseTransformPoint(p);
	}

	protected void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
	}
	
	IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Abort is checked before each yield, so a zero or negative time ends at once and an abort
		// ends the wait within a frame.
		while(s > 0f){
			s -= Time.deltaTime;
			if(RequestingAbort()){
				yield break;
			}
			yield return null;
		}
	}
}
