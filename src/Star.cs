using UnityEngine;

/// <summary>
/// The star of the opening story: while EnabledTap is set, a tap on it (seen through the camera
/// SetCamera gives) plays its "StarTap" animation.
/// </summary>
public class Star : MonoBehaviour
{
	public bool EnabledTap { get; set; }

	private Camera m_Camera;

	public void SetCamera(Camera camera)
	{
		m_Camera = camera;
	}

	void Update()
	{
		if (!EnabledTap || !Input.GetMouseButtonDown(0))
		{
			return;
		}
		Camera camera = m_Camera != null ? m_Camera : Camera.main;
		if (camera == null)
		{
			return;
		}
		RaycastHit hit;
		if (!Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit) || !hit.transform.IsChildOf(transform))
		{
			return;
		}
		Animation anime = GetComponentInParent<Animation>();
		if (anime != null)
		{
			anime.Play("StarTap");
		}
	}
}
