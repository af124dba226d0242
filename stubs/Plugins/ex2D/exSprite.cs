// Stand-in for the ex2D sprite plug-in's exSprite, with the in-house dynamic-atlas members: a sprite showing one
// picture of an atlas. On a dynamic atlas the picture is loaded into the atlas first; here that load finishes at
// once (the picture is a blank placeholder), so a requested load is always complete.
using UnityEngine;
using DynamicAtlas;

public class exSprite : exSpriteBase
{
	[SerializeField] protected int m_index = -1;
	[SerializeField] protected string m_textureName = string.Empty;
	[SerializeField] protected string m_textureGUID = string.Empty;

	public bool useTextureOffset = true;
	// Load the picture into a dynamic atlas by itself whenever it is set (off: the owner calls LoadDynamicSprite).
	public bool dynamicAtlasAutoLoad = true;
	public bool loadAsync;
	// Loading must not switch the renderer on.
	public bool noRendererEnabled;

	private ResourceLoader.PRIORITY m_priority = ResourceLoader.PRIORITY.DEFAULT;
	// The picture last loaded into the dynamic atlas for this sprite.
	private string m_loadedTextureName;

	public string textureName
	{
		get { return m_textureName; }
	}

	public string textureGUID
	{
		get { return m_textureGUID; }
	}

	public bool IsDynamic
	{
		get { return m_atlas != null && m_atlas.dynamic; }
	}

	protected override Rect planeUV
	{
		get
		{
			exAtlas.Element element = (m_atlas != null) ? m_atlas.GetElement(m_index) : null;
			return (element != null) ? element.coords : base.planeUV;
		}
	}

	protected virtual void Start()
	{
		if (IsDynamic && dynamicAtlasAutoLoad && !IsLoadComplete())
		{
			LoadDynamicSprite(m_priority);
		}
	}

	// Shows picture `index` of `atlas`; the sprite takes the picture's size. updateMesh rebuilds the quad now
	// rather than at the end of the frame.
	public void SetSprite(exAtlas atlas, int index, bool updateMesh = true)
	{
		m_atlas = atlas;
		m_index = index;
		exAtlas.Element element = (atlas != null) ? atlas.GetElement(index) : null;
		m_textureName = (element != null) ? element.name : string.Empty;
		m_textureGUID = (element != null) ? element.textureGUID : string.Empty;
		if (element != null && element.width > 0.0f && element.height > 0.0f)
		{
			m_width = element.width;
			m_height = element.height;
		}
		m_meshDirty = true;
		if (IsDynamic && dynamicAtlasAutoLoad && !IsLoadComplete())
		{
			LoadDynamicSprite(m_priority);
		}
		if (updateMesh)
		{
			Commit();
		}
	}

	// Shows the picture of `atlas` with this texture id.
	public void SetSprite(exAtlas atlas, string textureGUID, bool updateMesh = true)
	{
		SetSprite(atlas, (atlas != null) ? atlas.GetIndexByGUID(textureGUID) : -1, updateMesh);
	}

	public void HFlip()
	{
		scale = new Vector2(-m_scale.x, m_scale.y);
	}

	// Loads the current picture into the dynamic atlas. The placeholder is there at once, so the load completes
	// here and no load is ever left pending: false = nothing to wait for.
	public bool LoadDynamicSprite(ResourceLoader.PRIORITY priority = ResourceLoader.PRIORITY.DEFAULT)
	{
		m_priority = priority;
		if (!IsDynamic)
		{
			return false;
		}
		m_loadedTextureName = m_textureName;
		UpdateDynamicAtlasMesh();
		return false;
	}

	public void SetDynamicSpritePriority(ResourceLoader.PRIORITY priority)
	{
		m_priority = priority;
	}

	// Cancels a pending load; loads finish as soon as they are asked for, so none is ever pending.
	public void CancelLoad()
	{
	}

	// Forgets the picture loaded for this sprite, so that it must be loaded again.
	public void ReadNameClear()
	{
		m_loadedTextureName = null;
	}

	// A sprite on a static atlas needs no load; one on a dynamic atlas is complete once its picture was loaded.
	public bool IsLoadComplete()
	{
		return !IsDynamic || (m_loadedTextureName != null && m_loadedTextureName == m_textureName);
	}

	// cancel is set when the load was cancelled; no load ever is (see CancelLoad).
	public bool IsLoadComplete(ref bool cancel)
	{
		return IsLoadComplete();
	}

	public void UpdateDynamicAtlasMesh()
	{
		Commit();
	}
}
