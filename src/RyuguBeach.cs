/*
 * Switches the scene's box, turtle and m_Hige objects between an opening layout and an ending
 * layout, skipping any field left unassigned.
 */
using UnityEngine;

public class RyuguBeach : MonoBehaviour
{
	[SerializeField]
	private GameObject m_BoxClose;

	[SerializeField]
	private GameObject m_BoxOpen;

	[SerializeField]
	private GameObject m_Turtle;

	[SerializeField]
	private GameObject m_TurtleFront;

	[SerializeField]
	private GameObject m_Hige;

    /// <summary>
    /// Hides both boxes and m_Hige; trutle decides whether m_Turtle or m_TurtleFront is the one
    /// shown.
    /// </summary>
    public void OpeningInit(bool trutle = true)
    {
		if(m_BoxClose != null)
		{
			m_BoxClose.SetActive(false);
		}
		if(m_BoxOpen != null)
		{
			m_BoxOpen.SetActive(false);
		}
		if(m_Hige != null)
		{
			m_Hige.SetActive(false);
		}
		if(trutle)
		{
			if (m_Turtle != null)
			{
				m_Turtle.SetActive(true);
			}
			if (m_TurtleFront != null)
			{
				m_TurtleFront.SetActive(false);
			}
		}
		else
		{
			if (m_Turtle != null)
			{
				m_Turtle.SetActive(false);
			}
			if (m_TurtleFront != null)
			{
				m_TurtleFront.SetActive(true);
			}
		}
    }

    /// <summary>
    /// Shows the closed box when open is false or the open box when it is true, and hides m_Hige
    /// and both turtles in either case.
    /// </summary>
    public void EndingInit(bool open)
    {
		if(!open)
		{
			if(m_BoxClose != null)
			{
				m_BoxClose.SetActive(true);
			}
			if(m_BoxOpen != null)
			{
				m_BoxOpen.SetActive(false);
			}
			if(m_Hige != null)
			{
				m_Hige.SetActive(false);
			}
		}
		else
		{
			if(m_BoxClose != null)
			{
				m_BoxClose.SetActive(false);
			}
			if(m_BoxOpen != null)
			{
				m_BoxOpen.SetActive(true);
			}
			if(m_Hige != null)
			{
				m_Hige.SetActive(false);
			}
		}

		if(m_Turtle != null)
		{
			m_Turtle.SetActive(false);
		}
		if(m_TurtleFront != null)
		{
			m_TurtleFront.SetActive(false);
		}
	}

	public void SetHigeAct(bool act)
	{
		if(m_Hige != null)
		{
			m_Hige.SetActive(act);
		}
    }
}
