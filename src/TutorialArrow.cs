using UnityEngine;

/// <summary>
/// One tutorial arrow (arrow is its object, which carries a TutorialArrowObject). Active puts it on
/// a target: at a local position under parent, or at a world position when parent is null;
/// Deactive hides it and takes it back under its home (the line), so it outlives its last target.
/// </summary>
public class TutorialArrow
{
	public GameObject arrow;

	private Transform m_Home;

	public TutorialArrow(GameObject arrow, Transform home)
	{
		this.arrow = arrow;
		m_Home = home;
		if (arrow.GetComponent<TutorialArrowObject>() == null)
		{
			arrow.AddComponent<TutorialArrowObject>();
		}
		arrow.SetActive(false);
	}

	public void Active(Vector3 position, Quaternion rotate, Transform parent)
	{
		Transform trans = arrow.transform;
		if (parent != null)
		{
			trans.parent = parent;
			trans.localPosition = position;
			trans.localRotation = rotate;
		}
		else
		{
			trans.parent = m_Home;
			trans.position = position;
			trans.rotation = rotate;
		}
		trans.localScale = Vector3.one;
		arrow.SetActive(true);
	}

	public void Deactive()
	{
		arrow.SetActive(false);
		arrow.transform.parent = m_Home;
	}
}
