/*
 * Lays out the order-shop counter to match the current shop level. At level -1, SetShop hides the
 * shop, shows the tutorial cover and creates a waiting shop cat once. At any other level, it shows
 * the shop and uses the level as an index into the position, colour, option-part and texture
 * tables. A waiting cat that already exists walks to the counter instead of the static cat being
 * shown. Awake registers the singleton and places the dummy map.
 */
using UnityEngine;

public class OrderShopPositionManager : MonoBehaviour
{
	/// <summary>
	/// Matches the -1 level checks in SetShop.
	/// </summary>
	private const int IN_PRESENT_BOX_LEVEL = -1;

	private const int MAX_LEVEL = 6;

	[SerializeField]
	private string[] m_TextureName;

	public static OrderShopPositionManager sInstance;

	public exSprite m_ThisSprite;

	public exCollisionHelper m_CollisionHelper;

	public Transform m_Bg;

	public Transform m_Cat;

	public exSprite m_Mat;

	public GameObject m_TutorialCover;

	public GameObject[] m_OptionParts = new GameObject[6];

	public MeshCollider m_Collider;

	public GameObject m_waitCharaPrefab;

	public Transform m_dummyMap;

	private Character m_waitChara;

	private Vector3 m_counterPosition;

	/// <summary>
	/// The position and colour tables are indexed by shop level, starting at 0.
	/// </summary>
	private Vector3[] m_ShopBgPosition = new Vector3[6]
	{
		new Vector3(2f, 3.3f, 0.2f),
		new Vector3(2f, 3.3f, 0.2f),
		new Vector3(2f, 3.3f, 0.2f),
		new Vector3(2f, 3.3f, 0.2f),
		new Vector3(2f, 3.3f, 0.2f),
		new Vector3(2f, 3.3f, 0.2f)
	};

	private Vector3[] m_ShopCatPosition = new Vector3[6]
	{
		new Vector3(2.15f, 2.6f, 0.1f),
		new Vector3(2.15f, 2.6f, 0.1f),
		new Vector3(2.15f, 2.75f, 0.1f),
		new Vector3(2.15f, 2.75f, 0.1f),
		new Vector3(2.15f, 2.75f, 0.1f),
		new Vector3(2.15f, 2.75f, 0.1f)
	};

	private Vector3[] m_ShopMatPosition = new Vector3[6]
	{
		new Vector3(3.4f, 0.1f, -1.5f),
		new Vector3(3.4f, 0.1f, -1.5f),
		new Vector3(3.4f, 0.1f, -1.5f),
		new Vector3(3.4f, 0.1f, -1.5f),
		new Vector3(3.4f, 0.1f, -1.5f),
		new Vector3(3.4f, 0.1f, -1.5f)
	};

	private Color[] m_ShopMatColor = new Color[6]
	{
		new Color(41f / 100f, 89f / 100f, 79f / 100f, 1f),
		new Color(1f, 52f / 125f, 133f / 1000f, 1f),
		new Color(24f / 25f, 0.65f, 3f / 50f, 1f),
		new Color(431f / 1000f, 1f, 1f, 1f),
		new Color(47f / 50f, 0.25f, 1f / 50f, 1f),
		new Color(47f / 50f, 0.25f, 1f / 50f, 1f)
	};

	private void Awake()
	{
		sInstance = this;
		Vector3 localPosition = base.transform.localPosition;
		// Giving the dummy map the negative of this object's local position cancels that offset,
		// so that coordinates on the dummy map line up with the parent's space.
		m_dummyMap.transform.localPosition = -localPosition;
	}

	private void _SetWaitShopCat()
	{
		GameObject original = Object.Instantiate(m_waitCharaPrefab);
		m_waitChara = original.GetComponent<Character>();
		m_waitChara.SetStartState(CharacterState.ShopCat);
		m_waitChara.transform.parent = m_dummyMap;
		m_waitChara.SetPositionByCoord(new Vector2Int(13, 6));
		m_waitChara.SetOption(CharaOption.Apron);
		// The counter position is this object's local position plus the cat offset for level 0.
		// GoShopCounter later walks the waiting cat there.
		m_counterPosition = base.transform.localPosition + m_ShopCatPosition[0];
	}

	public void GladShopCat()
	{
		// Does nothing if no waiting cat has been created.
		if ((bool)m_waitChara)
		{
			m_waitChara.PlayLoopAnime(CharaAnime.GladMute);
		}
	}

	public void ActiveCat()
	{
		m_Cat.gameObject.SetActive(true);
	}

	public void SetShop(bool start = false)
	{
		int shopLevel;
		if (start)
		{
			// On start, any real level is replaced by the maximum shop level, while -1 stays -1.
			// For example, level 2 with a maximum of 4 lays out level 4.
			shopLevel = ((ShopLevelController.GetShopLevel() != -1) ? ShopLevelController.GetMaxShopLevel() : ShopLevelController.GetShopLevel());
		}
		else
		{
			shopLevel = ShopLevelController.GetShopLevel();
		}
		if (shopLevel != -1)
		{
			m_TutorialCover.SetActive(false);
			m_ThisSprite.enabled = true;
			m_Collider.enabled = true;
			m_Bg.gameObject.SetActive(true);
			m_Mat.gameObject.SetActive(true);
			for (int i = 0; i < m_OptionParts.Length; i++)
			{
				m_OptionParts[i].gameObject.SetActive(false);
			}
			// An existing waiting cat walks to the counter, and the static cat stays hidden.
			if (m_waitChara != null)
			{
				m_Cat.gameObject.SetActive(false);
				m_waitChara.GoShopCounter(m_counterPosition);
			}
			else
			{
				m_Cat.gameObject.SetActive(true);
			}
		}
		else
		{
			m_TutorialCover.SetActive(true);
			m_ThisSprite.enabled = false;
			m_Collider.enabled = false;
			m_Bg.gameObject.SetActive(false);
			m_Cat.gameObject.SetActive(false);
			for (int j = 0; j < m_OptionParts.Length; j++)
			{
				m_OptionParts[j].gameObject.SetActive(false);
			}
			m_Mat.gameObject.SetActive(false);
			// The waiting cat is created only once and is reused by later calls.
			if (m_waitChara == null)
			{
				_SetWaitShopCat();
			}
		}
		if (shopLevel == -1)
		{
			return;
		}
		if (shopLevel > 6)
		{
			// A level above 6 is logged and the layout is left unchanged.
			Debug.LogWarning("Invalid shop level. " + shopLevel);
			return;
		}
		m_Bg.transform.localPosition = m_ShopBgPosition[shopLevel];
		m_Cat.transform.localPosition = m_ShopCatPosition[shopLevel];
		m_Mat.transform.localPosition = m_ShopMatPosition[shopLevel];
		m_Mat.color = m_ShopMatColor[shopLevel];
		// Only the option part for this level is shown, since every part was hidden above.
		m_OptionParts[shopLevel].gameObject.SetActive(true);
		ShopLineManager.sInstance.UpformLine();
		// The sprite is swapped by the texture name for this level, and the collision helper is
		// set to resize itself automatically.
		m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName(m_TextureName[shopLevel]));
		m_CollisionHelper.autoResizeCollision = true;
		m_CollisionHelper.autoLength = true;
	}
}
