using UnityEngine;

/// <summary>
/// Base of a custom-built decoration (CustomDecoPartsObject beside it): its parts are sub objects
/// put together after it is made, and OnReadySubObjects runs once they are in place.
/// </summary>
public abstract class CDPDecopartsManager : DecopartsManager
{
	protected CustomDecoPartsObject m_CDPObject;

	protected override void Awake()
	{
		base.Awake();
		m_CDPObject = GetComponent<CustomDecoPartsObject>();
	}

	public virtual void OnReadySubObjects()
	{
	}
}
