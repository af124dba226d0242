using UnityEngine;

/// <summary>
/// Small helpers over the engine's components.
/// </summary>
public static class UnityUtils
{
	/// <summary>
	/// The T on the object, or, when inChildren is set and it has none, on one of its children
	/// (inactive ones too).
	/// </summary>
	public static T GetComponent<T>(Transform target, bool inChildren) where T : Component
	{
		T component = target.GetComponent<T>();
		if (component == null && inChildren)
		{
			component = target.GetComponentInChildren<T>(true);
		}
		return component;
	}
}
