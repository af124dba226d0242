/*
 * Shows a category icon loaded into a dynamic atlas and keeps a default icon visible until the
 * load is done. SetSprite picks the sprite and sets INIT_WAIT. Update then starts the load and
 * polls each frame in LOADING until loading and blitting finish. In VISIBLE it swaps the default
 * icon for the real one, then it rests in READY. Hide cancels the load and returns to WAIT.
 */
using DynamicAtlas;
using UnityEngine;

public class ShopShelfCategoryButton : MonoBehaviour
{
	[SerializeField] GameObject m_DefaultIcon;
	[SerializeField] exSprite m_CategoryIcon;
    private Renderer m_CategoryIconRenderer;

	private readonly string DEFAULT_IMAGE_NAME = "Common";
	private readonly string IMAGE_NAME = "_sb";

    private Renderer CategoryIconRenderer { get { return m_CategoryIconRenderer ?? (m_CategoryIconRenderer = m_CategoryIcon.GetComponent<Renderer>()); } }
	private STATE m_State;

	public enum STATE
	{
		WAIT,
		INIT_WAIT,
		LOADING,
		VISIBLE,
		READY,

		NUM
	}

	void Update()
	{
		switch(m_State)
		{
		case STATE.WAIT:
			break;
		case STATE.INIT_WAIT:
			SpriteLoad();
			m_State = STATE.LOADING;
			break;
		case STATE.LOADING:
			StateLoading();
			break;
		case STATE.VISIBLE:
			StateVisible();
			break;
		case STATE.READY:
			break;
		}
	}
	
	public void SetSprite(string fileName)
	{
        gameObject.SetActive(true);
		m_DefaultIcon.SetActive(true);
		CategoryIconRenderer.enabled = false;
		m_CategoryIcon.loadAsync = true;
		m_CategoryIcon.dynamicAtlasAutoLoad = false;
		m_CategoryIcon.CancelLoad();

		// The file's "_sb" sprite is used when the atlas already holds it or the atlas is not
		// dynamic; otherwise the "Common_sb" fallback is used. Either way, loading starts on the
		// next Update.
		if(m_CategoryIcon.atlas.GetIndexByName(fileName + IMAGE_NAME ) >= 0 || !m_CategoryIcon.atlas.dynamic)
		{
			SpriteUtility.SetSpriteFromName(m_CategoryIcon, fileName + IMAGE_NAME);
			m_State = STATE.INIT_WAIT;
		}
		else
		{
			SpriteUtility.SetSpriteFromName(m_CategoryIcon, DEFAULT_IMAGE_NAME + IMAGE_NAME);
			m_State = STATE.INIT_WAIT;
		}

		
	}

	private void SpriteLoad()
	{
		if(m_CategoryIcon != null)
		{
			m_CategoryIcon.LoadDynamicSprite(ResourceLoader.PRIORITY.HIGH_3);
		}
	}
	
	private void StateLoading()
	{
		// IsLoading returns true once the load is complete, so this step returns early while the
		// load is pending and retries next frame. Each pending check also raises the load
		// priority.
		if(!IsLoading())
		{
			return;
		}

		if(!CheckBlitComplete())
		{
			return;
		}

		ApplyBlitComplete();
		m_State = STATE.VISIBLE;
	}
	
	private bool IsLoading()
	{
		bool is_load_complete = true;

		if(m_CategoryIcon != null)
		{
			if(!m_CategoryIcon.IsLoadComplete())
			{
				m_CategoryIcon.SetDynamicSpritePriority(ResourceLoader.PRIORITY.TOP_2);
				is_load_complete = false;
			}
		}
		
		return is_load_complete;
	}
	
	private bool CheckBlitComplete()
	{
		if(m_CategoryIcon != null)
		{
			if(!DynamicSpriteManager.NotifyBlitComplete(m_CategoryIcon))
			{
				return false;
			}
		}

		return true;
	}
	
	private void ApplyBlitComplete()
	{
		if(m_CategoryIcon != null)
		{
			m_CategoryIcon.UpdateDynamicAtlasMesh();
		}
	}
	
	private void StateVisible()
	{
        CategoryIconRenderer.enabled = true;
		m_DefaultIcon.SetActive(false);	
		m_State = STATE.READY;
	}
	
	public void Hide()
	{
		m_CategoryIcon.CancelLoad();
        CategoryIconRenderer.enabled = false;
		m_DefaultIcon.SetActive(false);
		this.gameObject.SetActive(false);
		// Resetting to WAIT keeps Update from resuming the cancelled load.
		m_State = STATE.WAIT;
	}
}
