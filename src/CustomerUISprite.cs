/*
 * Builds a customer preview from a customer ID. Awake loads the shop accessory atlas texture from
 * Resources and counts live previews in a static counter. Start then does three things in order:
 * it tints and shows the body sprites, places the accessory sprites from the customer's setting,
 * and sets the eye face. The ID must be set through SetCustomerSprite before Start runs. OnDestroy
 * lowers the counter, and the last preview destroyed detaches the texture and unloads it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomerUISprite : MonoBehaviour
{
	[SerializeField]
	private List<exSprite> m_bodySprite;

	[SerializeField]
    private List<exSprite> m_accessorySprite;

	[SerializeField]
	private exAtlas m_accessoryAtlas;

	[SerializeField]
	private exSprite m_eyeSprite;

    [SerializeField]
    private GameObject m_cat;

	/// <summary>
	/// Holds the enum's default value until SetCustomerSprite sets it; Start reads it once to build
	/// the look.
	/// </summary>
	private Customer.CUSTOMER_ID m_customerID;

	//指示を読むまで動かす
	private bool m_isDelaySet;

    private Texture m_accessoryTexture;

    // Number of live previews sharing the atlas texture.
    private static int s_previewCount;

	/// <summary>
	/// お客の見た目を設定する
	/// </summary>
	public void SetCustomerSprite(Customer.CUSTOMER_ID _customerID)
	{
        // This only stores the ID. The sprites are built in Start, so calling this after Start has
        // run changes nothing on screen.
        m_customerID = _customerID;
    }

	void Awake()
	{
        m_accessoryTexture = Resources.Load("ShopCustomerEquipItemAtlas") as Texture;
        // Every preview assigns the same loaded texture to the accessory atlas material, so all of
        // them draw from one texture.
        m_accessoryAtlas.material.mainTexture = m_accessoryTexture;
        // Counts this preview as using the texture; OnDestroy decrements the count.
        s_previewCount++;
    }

	void Start ()
	{
        SetCustomerColor(m_customerID, m_bodySprite);       //身体各色
        SetAccessory(m_customerID, m_accessorySprite, m_accessoryAtlas);    //アクセサリ
        SetCatLooks(m_customerID, m_eyeSprite, m_cat);      //各アイコン
    }

    private void OnDestroy()
    {
        //Resourcesのロード解放
        s_previewCount--;
        // Other previews still draw from the texture, so only the last one destroyed clears it.
        // Example: with two previews alive, destroying one leaves the count at 1 and returns here.
        if (s_previewCount > 0)
        {
            return;
        }
        m_accessoryAtlas.material.mainTexture = null;
        Resources.UnloadAsset(m_accessoryTexture);
    }

    /// <summary>
    /// 客の色を設定
    /// </summary>
    private void SetCustomerColor(Customer.CUSTOMER_ID _customerID, List<exSprite> _spriteList)
    {
		Color color = Color.white;

        foreach (exSprite sprite in _spriteList)
        {
			// Every sprite starts hidden. It is shown only if its name matches one of the seven
			// names below and GetPartsColor yields a color for that part, so a sprite with any
			// other name stays hidden.
			sprite.gameObject.SetActive(false);

            if (sprite.name.Equals("Cat"))
            {	//普通バージョン基本色
				if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.BASE, out color))
				{
					sprite.color = color;
					sprite.gameObject.SetActive(true);
				}
                continue;
            }

			if (sprite.name.Equals("BODY"))
			{	//体の色
				if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.BODY_2_BASE, out color))
				{
					sprite.color = color;
					sprite.gameObject.SetActive(true);
				}
				continue;
			}

			if (sprite.name.Equals("BUCHICHEEK"))
			{	//右ほっぺの色
				if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.CHEEKS_RIGHT, out color))
				{
					sprite.color = color;
					sprite.gameObject.SetActive(true);
				}
				continue;
			}

			if (sprite.name.Equals("BUCHILARGE"))
			{	//左耳(大)の色
				if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.SABI_LEFT, out color))
				{
					sprite.color = color;
					sprite.gameObject.SetActive(true);
				}
				continue;
			}

			if (sprite.name.Equals("BUCHISMALL"))
			{	//右耳(小)の色
				if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.EAR_RIGHT, out color))
				{
					sprite.color = color;
					sprite.gameObject.SetActive(true);
				}
				continue;
			}

			if (sprite.name.Equals("HACHI"))
			{	//ハチの色
				if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.HACHI, out color))
				{
					sprite.color = color;
					sprite.gameObject.SetActive(true);
				}
				continue;
			}

			if (sprite.name.Equals("TORA"))
			{	//トラの色
				if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.TORA_HEAD, out color))
				{
					sprite.color = color;
					sprite.gameObject.SetActive(true);
				}
				continue;
			}
        }
    }

    /// <summary>
    /// アクセサリの設定
    /// </summary>
    private void SetAccessory(Customer.CUSTOMER_ID _customerID, List<exSprite> _spriteList, exAtlas _equipAtlas)
    {
        var customerSetting = CustomerManager.sInstance.GetCustomerSetting(_customerID);
        // With no setting the method returns before the hiding loop, so the accessory sprites keep
        // their current active state.
        if (customerSetting == null)
        {
            return;
        }

        if (_spriteList != null)
        {
            //すべて非アクティブにする
            foreach (exSprite customerEquipSpriteRenderer in _spriteList)
            {
                customerEquipSpriteRenderer.gameObject.SetActive(false);
            }
        }

        // The texture names, _spriteList and ShopEquipTexturePosition are indexed together by i,
        // so the sprite list needs at least as many entries as there are names.
        for (var i = 0; i < customerSetting.ShopEquipTextureName.Length; i++)
        {
            // An empty name leaves that slot hidden by the loop above.
            if (string.IsNullOrEmpty(customerSetting.ShopEquipTextureName[i]))
            {
                continue;
            }

            var renderer = _spriteList[i].GetComponent<Renderer>();
            if (renderer == null)
            {
                continue;
            }

			//package設定
            if (null != _equipAtlas)
            {
				// With a null atlas this lookup is skipped, and the sprite keeps its current image
				// but is still positioned and shown.
				int index = _equipAtlas.GetIndexByName(customerSetting.ShopEquipTextureName[i]);
				// A name the atlas lacks hides the slot and skips positioning.
				if (index != -1)
				{
					_spriteList[i].SetSprite(_equipAtlas, index, false);
                }
                else
                {
                    _spriteList[i].gameObject.SetActive(false);
                    continue;
                }
            }

            //配置
            _spriteList[i].transform.localPosition = customerSetting.ShopEquipTexturePosition[i];

            //activeにする
            _spriteList[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 目アイコン等設定
    /// </summary>
	private void SetCatLooks(Customer.CUSTOMER_ID _customerID, exSprite _eye, GameObject cat)
	{
        // The cat object is activated even when no setting exists; the eye sprite is then left as
        // it was.
        cat.gameObject.SetActive(true);

        var customerSetting = CustomerManager.sInstance.GetCustomerSetting(_customerID);
		if (customerSetting != null)
		{
			int tmpIndex = -1;
			// Male customers get the normal face; all others get the CatE variant.
			if (customerSetting.Male)
			{	//男の子
				tmpIndex = _eye.atlas.GetIndexByName("order_catFaceNormal");
			}
			else
			{	//普通と女の子
				tmpIndex = _eye.atlas.GetIndexByName("order_catFaceNormalCatE");
			}
			_eye.SetSprite(_eye.atlas, tmpIndex, false);
		}
	}
}
