/*
 * One icon cell in the bean popup: Set fills the count label and starts an async dynamic-atlas
 * sprite load, and Update keeps the icon's renderer off until the load and the atlas blit both
 * report complete.
 */
using UnityEngine;

public class BeanPopupItem : MonoBehaviour
{
	[SerializeField]
	private exSprite						m_Icon;

	[SerializeField]
	private TextMeshHelper					m_Count;

	[SerializeField]
	private exSpriteBorder					m_CountBackground;

	[SerializeField]
	private ButtonManager					m_ButtonManager;

	/// <summary>
	/// Count background width is chosen by the character count of the formatted text, so a
	/// 3-character count gives 90.
	/// </summary>
	private readonly float[]				BORDER_WIDTH_SIZE = new float[]{70,70,70,90,100};

	void Update()
	{
		if (m_Icon.IsLoadComplete())
		{
			if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Icon))
			{
				m_Icon.GetComponent<MeshRenderer>().enabled	= true;
			}
			else
			{
				m_Icon.GetComponent<MeshRenderer>().enabled	= false;
			}
		}
		else
		{
			m_Icon.GetComponent<MeshRenderer>().enabled	= false;
		}
	}

	public void Set(ItemList item, GameObject buttonCallback)
	{
		SetCount(item);
		SetSprite(item);

		m_ButtonManager.CallBackClass	= buttonCallback;
	}

	private void SetCount(ItemList item)
	{
		var text	= Util.FormatItemCount(PlayerController.GetItemCount(item));

		m_Count.SetText(text);
		m_CountBackground.width			= BORDER_WIDTH_SIZE[text.Length];
	}

	private void SetSprite(ItemList item)
	{
		// Loads only while the icon still carries this exact texture name; once a sprite is
		// assigned, later Set calls keep it.
		if (m_Icon.textureName != "zsfefeDONTUSE")
		{
			return;
		}

		var spriteInfo		= SpriteUtility.GetSpriteInfoWithCache(item);

		if (null == spriteInfo)
		{
			return;
		}

		m_Icon.loadAsync				= true;
		m_Icon.dynamicAtlasAutoLoad		= false;	// exSprite側では処理しない

		// Any pending load is cancelled before the sprite is pointed at a new atlas entry, and the
		// icon stays hidden until Update sees completion.
		m_Icon.CancelLoad();

		m_Icon.SetSprite(spriteInfo.atlas, spriteInfo.index, false);

		m_Icon.GetComponent<MeshRenderer>().enabled	= false;

		m_Icon.LoadDynamicSprite();
	}
}
