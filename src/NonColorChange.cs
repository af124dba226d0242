/*
 * Holds a default color, white unless set, for other code to read.
 */
using UnityEngine;

public class NonColorChange : MonoBehaviour
{
	public Color m_DefaultColor = Color.white;
}
