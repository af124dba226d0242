/*
 * Fades a world-space experience star and then hands it off to a UI star. Once the fade ends,
 * Update calls SetUIStar, restores white color and hides the object. SetUIStar spawns m_UIStarObj
 * under the experience gauge at the same screen spot, fills in the item name and points, and then
 * recycles or destroys this star.
 */
using UnityEngine;

//
// 互換性維持のためにクラス名を変えずに、ファイル名を ExperienceStar.cs から変更。
//
public class ExperienceStar : MonoBehaviour {
	
	[EnumPropertyAttribute("ItemList")]
	public ItemListProperty m_GrowItem = (ItemListProperty)ItemList.WHEAT;
	
	public GameObject m_UIStarObj;
	public bool m_DestroySelfFlag;
	[System.NonSerialized]
	public bool m_Recycle = false;
	
	private EX2D_AlphaAnimation m_AlphaScript;
	/// <summary>
	/// A value of -1 means use the item table's ExperiencePoint. Any value of zero or more from
	/// SetAnotherExperience replaces it.
	/// </summary>
	private int	m_anotherExp = -1;

	void Update()
	{
		if(m_AlphaScript != null && m_AlphaScript.IsAnimate() == false)
		{
			SetUIStar();
			m_AlphaScript = null;
			GetComponent<exSprite>().color = Color.white;
			gameObject.SetActive(false);
		}
	}
	
	private void StartAlphaAnimation()
	{
		exSprite sprite = GetComponent<exSprite>();

		m_AlphaScript = GetComponent<EX2D_AlphaAnimation>();
		m_AlphaScript.SetAnimation(sprite, EX2D_AlphaAnimation.AnimationType.FADE_OUT, 0.05f);
	}

	public void SetAnotherExperience( int _exp )
	{
		m_anotherExp = _exp;
	}
	
	public void SetUIStar()
	{		
		GameObject star = Instantiate(m_UIStarObj);
		star.transform.parent = UIController.sInstance.m_ExperienceGauge.transform;

		// The world position goes to the screen through the main camera and back to world space
		// through the UI camera at z 0. Local z is then fixed at -6 under the gauge.
		Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(this.transform.position);
		star.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
		star.transform.localPosition = new Vector3(star.transform.localPosition.x, star.transform.localPosition.y, -6f);

		UIExpStarAnimation expStar = star.GetComponent<UIExpStarAnimation>();

		expStar.m_AddExpItem = GameController.sInstance.m_ItemList.Param[(int)m_GrowItem].ObjectName;
		if (m_anotherExp < 0)
		{
			expStar.m_AddExpPoint = GameController.sInstance.m_ItemList.Param[(int)m_GrowItem].ExperiencePoint;
		}
		else
		{
			expStar.m_AddExpPoint = m_anotherExp;
		}


		// ミミズバトルショップ用
		if( transform.parent != null )
		{
			string name = transform.parent.name;
			// A matching parent name overrides both the table value and m_anotherExp.
			switch( name )
			{
			case "Mole(Clone)":
			case "BigMole(Clone)":
				expStar.m_AddExpPoint = 1;
				break;
				
			case "Crab(Clone)":
			case "BigCrab(Clone)":
				expStar.m_AddExpPoint = 2;
				break;
				
			case "Fish(Clone)":
			case "BigFish(Clone)":
				expStar.m_AddExpPoint = 3;
				break;
			}
		}
		
		// Recycling is checked first, so with both flags set the star is recycled rather than
		// destroyed.
		if (m_Recycle) 
		{
			GameController.RecycleExpStar(this);	
		}
		else if(m_DestroySelfFlag)
		{
			Destroy(this.gameObject);
		}
	}
}
