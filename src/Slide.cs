/*
 * Runs a slide decoration that up to maxUseCount characters can share through one entry point.
 * IsUsable deep-clones the serialized RoutineParam, moves every route array into world space with
 * TransformPoint, and gives the copy a play index popped from a stack. Finish pushes that index
 * back and frees the use count. The stack is filled in Awake, so indices are reused as characters
 * finish.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Slide : DecopartsManager {
	public enum MoveType {
		Running,
		Walk,
		Jump,
		Slide,
		Tumble,
	}

	[Serializable]
	public class Route : ICloneable {
		public Vector3 p;
		public bool front;
		public MoveType moveType;
		public float slideSpeed;
		public bool end;
		public bool reversePoint;
		public bool reverseSuccess;
		public bool reverseLR;
		public float charaRotate;
		public float runningSpeed = 1.0f;

		public System.Object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	[Serializable]
	public class RoutineParam : ICloneable {
		public Route[] routes;
		public Route[] slide;
		public Route[] jumpPath1;
		public Route[] jumpPath2;
		public Route[] reverse;
		public Route[] reverse2;
		public int index;

		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] ret = new Route[routes.Length];

			for(int i = 0 ; i < ret.Length; i++)
				ret[i] = (Route)routes[i].Clone();

			return ret;
		}

		public System.Object Clone()
		{
			var clone = (RoutineParam)this.MemberwiseClone();

			// Every route array gets fresh Route copies, so transforming the copy's points never
			// changes the serialized template.
			clone.routes = RoutesClone(this.routes);
			clone.slide = RoutesClone(this.slide);
			clone.jumpPath1 = RoutesClone(this.jumpPath1);
			clone.jumpPath2 = RoutesClone(this.jumpPath2);
			clone.reverse = RoutesClone(this.reverse);
			clone.reverse2 = RoutesClone(this.reverse2);

			return clone;
		}
	}

	private bool busy = false;
	/// <summary>
	/// Number of active users; IsBusy compares it with maxUseCount.
	/// </summary>
	private int useCount = 0;

	public Vector3 entryPoint;

	public Vector3 sitdownOffset;
	public float sitdownTime;
	public Vector3 tumbleOffset;
	public float tumbleTime;
	public int maxUseCount;

	[SerializeField]
	private TapSound m_soundAction;

	public float jumpSpeed = 7.2f;
	public float slideSpeed = 4.2f;
	public float endParsent = 30;
	public float waitTimeOnTop = 0.5f;
	public float reverseParsent = 100;
	public float slideParsent = 85;
	public float jumpPath1Parsent = 2.5f;
	public float jumpPath2Parsent = 2.5f;
	public Vector3 baseOffset = new Vector3(0, 0, 0.012f);


	[SerializeField]
	public RoutineParam param;

	/// <summary>
	/// Free play indices. Awake pushes maxUseCount - 1 down to 0, so 0 is popped first; with
	/// maxUseCount 3 the stack reads 0, 1, 2 from the top.
	/// </summary>
	Stack<int> m_playIndex = new Stack<int>();

	public override Vector3[] GetEntryPoints()
	{
        return new Vector3[] { RevisionTurn(entryPoint) };
	}

	public override bool IsBusy()
	{
		return useCount >= maxUseCount;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	void Awake ()
	{
		base.Awake();

		//使用カウンターを初期化
		for(int i = maxUseCount-1; i >= 0; --i)
			m_playIndex.Push(i);
	}

	public void Finish(RoutineParam param)
	{
		this.useCount--;
		// The returned index is the next one popped.
		this.m_playIndex.Push(param.index);
		this.busy = false;
	}

	public void PlayRandomSE()
	{
		if(m_soundAction != null)
		{
			m_soundAction.PlayForceRandomSE();
		}
	}

	private void _NormalizeRoutes(Route[] routes)
	{
		for(int i = 0; i < routes.Length; ++i)
		{
			routes[i].p = this.TransformPoint(routes[i].p);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if(IsBusy())
			return null;

		Vector3 pos = chara.transform.localPosition - transform.localPosition;

		Vector3 entryPoint = RevisionTurn(this.entryPoint);

		if((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			return null;

		// Cloned before normalizing so the template keeps its local coordinates.
		var param = (RoutineParam)this.param.Clone();

		_NormalizeRoutes(param.routes);
		_NormalizeRoutes(param.slide);
		_NormalizeRoutes(param.jumpPath1);
		_NormalizeRoutes(param.jumpPath2);
		_NormalizeRoutes(param.reverse);
		_NormalizeRoutes(param.reverse2);

		this.useCount++;

		// An empty stack is logged and index 0 is used instead.
		if(m_playIndex.Count <= 0)
		{
			Debug.LogError("[Slide.cs]:Index Stack is Empty..");
			param.index = 0;
		}
		else
		{
			param.index = m_playIndex.Pop();
		}
		return this.CreateParam(CharacterState.Decoparts_Slide, param);
	}	
}
