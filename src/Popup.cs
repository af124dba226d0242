using UnityEngine;

/// <summary>
/// A small popup over the island, shown at a point of the island (OpenByWorldPosition) and kept
/// there as the camera moves; UIController.AllPopUpClose closes it.
/// </summary>
public class Popup : MonoBehaviour
{
	private Vector3 m_WorldPosition;

	public bool IsOpened()
	{
		return gameObject.activeSelf;
	}

	/// <summary>Shows the popup at worldPosition of the island; with isAnimation, with its open animation.</summary>
	public void OpenByWorldPosition(Vector3 worldPosition, bool isAnimation)
	{
		m_WorldPosition = worldPosition;
		gameObject.SetActive(true);
		UIController.sInstance.RegisterPopup(this);
		if (isAnimation)
		{
			Animation animation = GetComponent<Animation>();
			if (animation != null)
			{
				animation.Play("OpenPopUp");
			}
		}
		_UpdatePosition();
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
	}

	private void _UpdatePosition()
	{
		Camera gameCamera = GameCamera.Get();
		Camera uiCamera = UICamera.Get();
		if (gameCamera == null || uiCamera == null)
		{
			return;
		}
		Vector3 screen = gameCamera.WorldToScreenPoint(m_WorldPosition);
		Vector3 pos = uiCamera.ScreenToWorldPoint(screen);
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}

	protected virtual void Update()
	{
		_UpdatePosition();
	}
}
