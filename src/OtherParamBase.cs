/*
 * Base for extra character parameters: subclasses bind to a character and a payload, return that
 * payload, and may override UpdateParam.
 */
using System;
using UnityEngine;

public abstract class OtherParamBase
{
	public enum Type
	{
		TRAVELER,
		MAX
	}

	protected Type m_type;

	public abstract void Initialize(Character _parent, object _param);
	public abstract object GetParam();

	public virtual void UpdateParam(){}
}
