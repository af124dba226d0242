using System.Reflection;
using UnityEngine;

/// <summary>
/// A tappable UI button: an object with a collider. The touch path of the screen it sits on
/// (DialogBase.CheckTouch, BootController's) hands it the press, move and release of a touch on its
/// collider, and it sends them, as the engine's SendMessage would, to the components of
/// CallBackClass (by default the dialog it belongs to): ButtonPressed(ButtonManager),
/// ButtonMoved(ButtonManager) and ButtonReleased(ButtonManager), or the method names set on it.
/// </summary>
public class ButtonManager : MonoBehaviour
{
	public int ButtonNo;
	public GameObject CallBackClass;

	[SerializeField]
	private string m_PressedMethod = "ButtonPressed";
	[SerializeField]
	private string m_MovedMethod = "ButtonMoved";
	[SerializeField]
	private string m_ReleasedMethod = "ButtonReleased";

	/// <summary>Turns the button's collider off, so touches no longer reach it.</summary>
	public void SetDisableCollider()
	{
		Collider collider = GetComponent<Collider>();
		if (collider != null)
		{
			collider.enabled = false;
		}
	}

	public void OnTouchBeginCallBack()
	{
		_SendCallBack(m_PressedMethod);
	}

	public void OnTouchMoveCallBack()
	{
		_SendCallBack(m_MovedMethod);
	}

	public void OnTouchEndCallBack()
	{
		_SendCallBack(m_ReleasedMethod);
	}

	private void _SendCallBack(string methodName)
	{
		GameObject target = CallBackClass;
		if (target == null)
		{
			DialogBase dialog = GetComponentInParent<DialogBase>();
			if (dialog == null)
			{
				return;
			}
			target = dialog.gameObject;
		}
		foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
		{
			MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[] { typeof(ButtonManager) }, null);
			if (method != null)
			{
				method.Invoke(behaviour, new object[] { this });
				continue;
			}
			method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (method != null)
			{
				method.Invoke(behaviour, null);
			}
		}
	}
}
