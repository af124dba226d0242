using UnityEngine;

/// <summary>The camera the UI is drawn with (UIController's), as GameCamera.Get gives the island's.</summary>
public static class UICamera
{
	public static Camera Get()
	{
		return UIController.sInstance != null ? UIController.sInstance.m_UICamera : null;
	}
}
