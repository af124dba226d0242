using UnityEngine;

/// <summary>
/// The rod a fishing cat holds: it follows the cat (its grip at m_GripOffset from the cat, mirrored when
/// the cat faces left) and bends its drawn rod (RodAnimeSprite). SyncObjectAnimation: the rod goes with
/// the cat's casting animation, straight; Fixed: it is bent by FixedBend (degrees over its whole length).
/// param is the equipped rod's row (FishingPoint.SetFishingRod), which a hooked fish's fight reads.
/// </summary>
public class FishingRod : MonoBehaviour
{
	public enum MODE
	{
		SyncObjectAnimation,
		Fixed,
	}

	public MODE Mode = MODE.Fixed;

	public float FixedBend;

	[System.NonSerialized]
	public FishingRodParam.Param param;

	[SerializeField]
	private RodAnimeSprite m_RodSprite;

	[SerializeField]
	private Vector3 m_GripOffset;

	private Character m_Chara;

	public void Setup(Character chara)
	{
		m_Chara = chara;
		_Follow();
	}

	/// <summary>The tip of the rod, where the line starts.</summary>
	public Transform GetTopPointTransform()
	{
		Transform top = (m_RodSprite != null) ? m_RodSprite.GetTopPointTransform() : null;
		return (top != null) ? top : transform;
	}

	void LateUpdate()
	{
		_Follow();
		if (m_RodSprite != null)
		{
			m_RodSprite.SetBend(Mode == MODE.Fixed ? FixedBend : 0f);
		}
	}

	private void _Follow()
	{
		if (m_Chara == null)
		{
			return;
		}
		bool left = Character.IsLeft(m_Chara.Direction);
		Vector3 offset = m_GripOffset;
		if (left)
		{
			offset.x = -offset.x;
		}
		transform.position = m_Chara.transform.position + offset;
		Vector3 scale = transform.localScale;
		scale.x = Mathf.Abs(scale.x) * (left ? -1f : 1f);
		transform.localScale = scale;
	}
}
