using UnityEngine;

/// <summary>
/// The moving picture of a tutorial dialog (TutorialAnime_*: its prefab is put on the dialog's
/// paper). Play starts the named animation from its first frame (ResetAnimation); once it has
/// played, the dialog's close button appears (TutorialController.ActiveCloseButton).
/// </summary>
public class TutorialAnimeBase : MonoBehaviour
{
	private Animation m_Animation;
	private bool m_IsPlaying;

	protected virtual void Awake()
	{
		m_Animation = GetComponent<Animation>();
	}

	/// <summary>Puts the picture back to its first frame.</summary>
	protected virtual void ResetAnimation()
	{
	}

	public void Play(TutorialBase tutorial, string animeName)
	{
		ResetAnimation();
		if (m_Animation != null)
		{
			m_Animation.Play(animeName);
		}
		m_IsPlaying = true;
	}

	private void Update()
	{
		if (m_IsPlaying && (m_Animation == null || !m_Animation.isPlaying))
		{
			m_IsPlaying = false;
			TutorialController.ActiveCloseButton();
		}
	}

	/// <summary>Shows the icon of an item being used, at position under parent (animation events).</summary>
	protected void CreateUseItemAnimation(Vector3 position, ItemList item, Transform parent)
	{
		GameObject obj = new GameObject(item.ToString());
		obj.transform.parent = parent;
		obj.transform.position = position;
		obj.AddComponent<UseItemAnimation>();
	}
}
