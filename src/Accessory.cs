using UnityEngine;

/// <summary>
/// One worn part of an accessory (a hat, an apron, a thing held in a hand, a coat colour ...): an object
/// under the cat, named after its part resource without the "CL" prefix (CharacterAccessoryManager), that
/// follows the cat's body picture by picture. Its place on each picture comes from the AccessoryTransform of
/// the same name (CharacterAnimeManager.SyncAccessoryAnime hands it the picture as a FrameKey).
/// </summary>
public class Accessory : MonoBehaviour
{
	/// <summary>
	/// The part of the cat whose picture places the accessory: None the body itself; LeftHand and RightHand
	/// the hand parts that some animations draw apart (CharacterAnimeManager._RegisterAccessorySpecificSprite).
	/// </summary>
	public enum SpecificPartType
	{
		None,
		LeftHand,
		RightHand,
	}

	public SpecificPartType specificPartType = SpecificPartType.None;

	/// <summary>The part plays an animation of its own (it is then not hidden on the sleeping pictures).</summary>
	public bool animation;

	/// <summary>The accessory this part was worn from (null for a part set on its own).</summary>
	[HideInInspector]
	public WearAccessoryInfo m_WearInfo;

	private AccessoryTransform m_Transform;
	private string m_FrameSpriteName;
	private bool m_FrameTurn;
	private int m_EyeMode = -1;

	/// <summary>
	/// The eye pattern an eye accessory shows: 0 the usual eyes, 4 the heartbroken ones. A part with its own
	/// animation holds one picture per mode.
	/// </summary>
	public void SetEyeMode(int mode)
	{
		if (m_EyeMode == mode)
		{
			return;
		}
		m_EyeMode = mode;
		exSpriteAnimation anime = GetComponent<exSpriteAnimation>();
		if (anime != null && anime.defaultAnimation != null)
		{
			anime.SetFrame(anime.defaultAnimation.name, mode);
		}
	}

	/// <summary>
	/// Places the part for the cat's picture key; the same picture again changes nothing unless forced. A
	/// picture the part has no frame for leaves it where it is.
	/// </summary>
	public void SetFrame(AccessoryTransform.FrameKey key, bool force)
	{
		if (!force && key.spriteName == m_FrameSpriteName && key.turn == m_FrameTurn)
		{
			return;
		}
		m_FrameSpriteName = key.spriteName;
		m_FrameTurn = key.turn;

		if (m_Transform == null)
		{
			AccessoryManager manager = EL_Singleton<AccessoryManager>.GetInstance();
			m_Transform = (manager != null)
				? manager.m_AccessoryTransform[name]
				: Resources.Load<AccessoryTransform>("Transform/" + name);
			if (m_Transform == null)
			{
				return;
			}
		}

		Vector3 position;
		bool hide;
		if (!m_Transform.TryGetFrame(key, out position, out hide))
		{
			return;
		}
		transform.localPosition = position;
		exSprite sprite = GetComponent<exSprite>();
		if (sprite != null)
		{
			sprite.enabled = !hide;
		}
	}
}
