using UnityEngine;

/// <summary>
/// One horse of the merry-go-round (a child object of MerryGoround). It goes round the ride's
/// centre, bobbing while the ride turns, and tells its rider where to sit and which way it faces.
/// </summary>
public class MerryGoroundHorse : MonoBehaviour
{
	/// <summary>Where on the circle the horse starts, degrees.</summary>
	public float firstAngle;
	/// <summary>Where the rider sits, from the horse.</summary>
	[SerializeField] private Vector3 charaOffset = new Vector3(0f, 0.4f, -0.01f);
	[SerializeField] private float bobHeight = 0.2f;
	[SerializeField] private float bobInterval = 1.5f;

	private MerryGoround merryGoround;
	private float angle;
	private float bobTime;

	/// <summary>The rider on this horse.</summary>
	public CharacterState_Decoparts_MerryGoround Rider { get; set; }

	void Awake()
	{
		merryGoround = GetComponentInParent<MerryGoround>();
		bobTime = Random.Range(0f, bobInterval * 2f);
	}

	/// <summary>Puts the horse where the ride's angle takes it.</summary>
	public void UpdateTransform(float rideAngle)
	{
		angle = ((rideAngle + firstAngle) % 360f + 360f) % 360f;
		if (merryGoround.Working)
		{
			bobTime += Time.deltaTime;
		}
		float bob = Mathf.PingPong(bobTime, bobInterval) / bobInterval * bobHeight;
		Vector3 onCircle = merryGoround.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up) * new Vector3(merryGoround.radius, 0f, 0f);
		transform.localPosition = Vector3.Scale(onCircle, merryGoround.positionScale) + merryGoround.rotateCenter + new Vector3(0f, bob, 0f);
	}

	/// <summary>The rider's place (map space) and the way it faces.</summary>
	public CharaTransform GetCharaTransform()
	{
		Vector3 position = merryGoround.transform.localPosition + transform.localPosition + charaOffset;
		// The ride turns one way, so the horse faces right on the near half of the circle.
		bool right = angle < 180f;
		return new CharaTransform(position, 0f, right ? Character.DIRECTION.Right : Character.DIRECTION.Left);
	}

	/// <summary>Sideways on the left and right of the circle, facing the camera at its front and back.</summary>
	public CharaAnime GetCharaAnime()
	{
		bool side = (45f <= angle && angle < 135f) || (225f <= angle && angle < 315f);
		return side ? CharaAnime.SitSide : CharaAnime.SitFront;
	}
}
