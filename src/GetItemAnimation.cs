/*
 * Shows a collected item's icon and count, then animates it to the shutter button in the UI.
 * SetItem fills the icon and writes the count as "x" plus the comma-formatted number.
 * StartToShutterAnimation runs one coroutine: it lifts the object RISE_HEIGHT over RISE_TIME, maps
 * the shutter icon from the UI camera through screen space into the game camera's world, moves
 * there over FLY_TIME and destroys the object.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A taken item over the island: its icon and count rise from where it was found, then fly to the
/// UI's shutter button and go.
/// </summary>
public class GetItemAnimation : MonoBehaviour
{
	private const float RISE_TIME = 0.5f;
	private const float RISE_HEIGHT = 1f;
	private const float FLY_TIME = 0.5f;

	public ItemIconSprite m_Icon;
	public TextMeshHelper m_CountText;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
	}

	public void SetItem(ItemList item, int count, Vector2 scale)
	{
		m_Icon.SetSprite(item, scale);
		m_CountText.SetText("x" + Util.Number2StringComma(count));
	}

	public void StartToShutterAnimation(Drarivan.Models.ItemRewardModel reward)
	{
		StartCoroutine(_ToShutter());
	}

	private IEnumerator _ToShutter()
	{
		Vector3 start = transform.position;
		for (float time = 0f; time < RISE_TIME; time += Time.deltaTime)
		{
			transform.position = start + Vector3.up * RISE_HEIGHT * (time / RISE_TIME);
			yield return null;
		}
		Vector3 from = transform.position;
		// The goal starts as the current position, so if either camera or the shutter icon is
		// missing the object stays still for the flight and is still destroyed.
		Vector3 goal = from;
		Camera gameCamera = GameCamera.Get();
		Camera uiCamera = UICamera.Get();
		if (gameCamera != null && uiCamera != null && UIController.sInstance.m_ShutterIcon != null)
		{
			Vector3 screen = uiCamera.WorldToScreenPoint(UIController.sInstance.m_ShutterIcon.position);
			goal = gameCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
			// The z is reset to the object's own depth so that the flight changes only x and y.
			goal.z = from.z;
		}
		for (float time = 0f; time < FLY_TIME; time += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(from, goal, time / FLY_TIME);
			yield return null;
		}
		Destroy(gameObject);
	}
}
