/*
 * Builds and applies a customer cat's look: a fur colour, a flower colour and a list of option
 * part names. The constructor that takes the order manager does one of two things. For an event
 * customer, when event customers are shown, it sets both colours to white and leaves the part list
 * empty. Otherwise it picks a random colour and draws weighted HEAD, EYE and MOUTH parts from the
 * shop's order-character options, then adds every SPECIAL part. SetLooks later walks an option
 * Transform and turns each child on or off by matching its GameObject name against that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CatLooks
{
    //エムの性別
    private enum SEX
    {
        /// <summary>
        /// MALE and FEMALE are 1 and 2, the same values the constructor draws and compares with
        /// each part's m_PartSexType.
        /// </summary>
        MALE = 1,
        FEMALE,
    }

    /// <summary>
    /// Static, so every CatLooks instance and GetRandomCatColor draw from this one table.
    /// </summary>
    static private Color[] m_CatColorList = new Color[]
    {
        new Color(1.00f, 0.91f, 0.0f, 1),
        new Color(1.00f, 0.54f, 0.99f, 1),
        new Color(0.0f, 0.78f, 1.0f, 1),

        new Color(0.62f, 0.53f, 0.3f, 1),           // 毛色ｔおめのうレアよん♡定☆
        new Color(0.90f, 0.82f, 0.24f, 1),          // くりんｔおめのうレアよん♡定☆
        new Color(0.96f, 0.83f, 0.47f, 1),          // たまごｔおめのうレアよん♡定☆
        new Color(1.0f, 0.51f, 0.73f, 1),       // ばらｔおめのうレアよん♡定☆
        new Color(1.0f, 0.68f, 0.09f, 1),       // 琥珀色ｔおめのうレアよん♡定☆
        new Color(0.84f, 1.0f, 0.0f, 1),        // サイバーｔおめのうレアよん♡定☆光
        new Color(0.73f, 0.91f, 1.0f, 1),       // そらｔおめのうレアよん♡アイスティー光
        new Color(0.69f, 0.63f, 0.95f, 1),      // ぶどうｔおめのうレアよん♡定☆光
        new Color(1.0f, 0.68f, 0.8f, 1),        // あわあわ絹色ｔおめのうレアよん♡定☆光
        new Color(0.95f, 1.0f, 0.09f, 1),       // ほしよりきれいよん☆星光
        new Color(0.99f, 0.76f, 0.87f, 1),      // えんまんよん♡花光
        new Color(0.71f, 0.93f, 1.0f, 1),       // かみたんｔおめのうレアよん♡定☆星光
        new Color(0.66f, 0.46f, 0.94f, 1),      // おめが☆
        new Color(1.0f, 0.92f, 0f, 1),     // もふもふもえよん♥
    };

    //ねこの服装
    public List<string> m_OptionList;
    /// <summary>
    /// Starts as white, so a look built without a draw shows a white coat.
    /// </summary>
    public Color m_Color = Color.white;
    //花の服装色
    public Color m_FlowerColor;
    //花の服装のカラーリスト
    private Color[] m_FlowerColorList = new Color[]
    {
        new Color(1.0f, 0.298f, 0.349f, 1), //red
        new Color(0.0f, 0.611f, 1.0f, 1), //blue
        new Color(0.808f, 0.565f, 0.961f, 1), //border
        new Color(1.0f, 0.537f, 0.745f, 1), //pink
        new Color(1.0f, 0.816f, 0.086f, 1), //yellow
        new Color(1.0f, 0.184f, 0.078f, 1), //orange
    };

    /// <summary>
    /// リザルト画面での使用を想定
    /// </summary>
    public CatLooks(Color color, List<string> optionList, Color flowerColor)
    {
        // The caller's list object is stored as is, so later changes through either reference
        // affect both.
        this.m_Color = color;
        this.m_OptionList = optionList;
        this.m_FlowerColor = flowerColor;
    }

    /// <summary>
    /// お客様が来た時にはこちら
    /// </summary>
    public CatLooks(OrderIsland1CharaManager manager)
    {
        // Event customers stop here, keeping white colours and an empty part list.
        if (this.SetCynolorCatLooks(manager))
        {
            return;
        }

        // The option children of the shop's order character are the pool of candidate parts, and
        // their names become list entries.
        Transform option_list = ShopLineManager.sInstance.GetOrderCharacterOption();

        bool is_fish_order = manager.m_IsFishOrder;

        // The flower colour is drawn as well, but it is only applied when FLOWER_BASE is chosen or
        // shown.
        int index = UnityEngine.Random.Range(0, m_CatColorList.Length - 1);
        m_Color = m_CatColorList[index];
        m_FlowerColor = m_FlowerColorList[UnityEngine.Random.Range(0, m_FlowerColorList.Length - 1)];
        m_OptionList = new List<string>();
        List<CatOptionManager> optionManagers = new List<CatOptionManager>();
        foreach (Transform child in option_list)
        {
            var optionManager = child.GetComponent<CatOptionManager>();
            if (optionManager != null)
            {
                optionManagers.Add(optionManager);
            }
        }

        //性別を決める(1：男，2 : 女)
        int SEX = UnityEngine.Random.Range(1, 3);

        // The sex draw gives 1 or 2, and a fish order always forces MALE, so fish customers only
        // get parts whose sex type is 0 or MALE.
        if (is_fish_order) { SEX = (int)CatLooks.SEX.MALE; }

        string HachimakiFlag = "HACHIMAKI";

        //服装抽選
        //頭

        float seed = UnityEngine.Random.value;

        // Each slot uses a cumulative weighted draw: the first part whose running m_PartRate total
        // exceeds the seed wins. With rates 0.3, 0.5 and 0.2 and a seed of 0.6, the totals are 0.3
        // (skip) and then 0.8 (pick the second part). If the seed is not below the summed rates,
        // the slot gets no part.
        float total = 0.0f;
        {
            CatOptionManager head;

            // On a fish order, only a HEAD part named HACHIMAKI can be added, because the random
            // branch below needs a non-fish order. If there is no such part, the head stays empty.
            foreach (CatOptionManager option in optionManagers.Where((CatOptionManager i) => i.m_OptionType == CatOptionManager.PartType.HEAD))
            {
                head = option;
                total += head.m_PartRate;

                if (is_fish_order && head.name == HachimakiFlag)
                {
                    var target = optionManagers.Where(c => c.name == head.name);
                    foreach (GameObject find in target.Select(c => c.gameObject))
                    {
                        m_OptionList.Add(find.name);
                    }
                    break;
                }

                // If the drawn part's sex type is not 0 and does not match the drawn sex, the loop
                // breaks and the slot stays empty; it does not retry.
                if (!is_fish_order && seed < total)
                {

                    //カテゴリ選択
                    if (head.m_PartSexType != 0 && head.m_PartSexType != SEX) { break; }

                    // FLOWER_BASE brings FLOWER_INNER with it and is tinted with the drawn flower
                    // colour here. Every option sharing the picked name is added, so the list can
                    // hold repeated names.
                    if (head.name == "FLOWER_BASE")
                    {
                        head.GetComponent<exSprite>().color = m_FlowerColor;
                        var targets = optionManagers.Where(c => c.name == head.name || c.name == "FLOWER_INNER");
                        foreach (GameObject find in targets.Select(c => c.gameObject))
                        {
                            m_OptionList.Add(find.name);
                        }
                    } else
                    {
                        var targets = optionManagers.Where(c => c.name == head.name);
                        foreach (GameObject find in targets.Select(c => c.gameObject))
                        {
                            m_OptionList.Add(find.name);
                        }
                    }
                    break;
                }

            }
        }

        //目
        seed = UnityEngine.Random.value;

        total = 0.0f;
        {
            CatOptionManager eye;

            foreach (CatOptionManager option in optionManagers.Where((CatOptionManager i) => i.m_OptionType == CatOptionManager.PartType.EYE))
            {
                eye = option;
                total += eye.m_PartRate;

                // A part named HACHIMAKI is passed over even when the seed falls in its range, so
                // the next part whose running total exceeds the seed is taken.
                if (seed < total && eye.name != HachimakiFlag)
                {

                    //カテゴリ選択
                    if (eye.m_PartSexType != 0 && eye.m_PartSexType != SEX) { break; }

                    var targets = optionManagers.Where(c => c.name == eye.name);
                    foreach (GameObject find in targets.Select(c => c.gameObject))
                    {
                            m_OptionList.Add(find.name);
                    }
                    break;
                }
            }
        }

        //口
        seed = UnityEngine.Random.value ;

        // Same weighted draw as the eye slot, using a fresh seed.
        total = 0.0f;
        {
            CatOptionManager mouth;

            foreach (CatOptionManager option in optionManagers.Where((CatOptionManager i) => i.m_OptionType == CatOptionManager.PartType.MOUTH))
            {
                mouth = option;
                total += mouth.m_PartRate;

                if (seed < total && mouth.name != HachimakiFlag)
                {

                    //カテゴリ選択
                    if (mouth.m_PartSexType != 0 && mouth.m_PartSexType != SEX) { break; }
                    var targets = optionManagers.Where(c => c.name == mouth.name);
                    foreach (GameObject find in targets.Select(c => c.gameObject))
                    {
                            m_OptionList.Add(find.name);
                    }
                    break;
                }
            }
        }

        //特殊

        foreach (CatOptionManager option in optionManagers.Where((CatOptionManager i) => i.m_OptionType == CatOptionManager.PartType.SPECIAL))
        {
            // Every SPECIAL part is listed regardless of the draw, and its view flag is cleared on
            // the shared option object.
            m_OptionList.Add(option.name);
            option.m_ViewSpecialFlag = false;
        }
    }

	/// <summary>
	/// Static pick from the shared colour table; it needs no instance.
	/// </summary>
	public static Color GetRandomCatColor()
	{
		return m_CatColorList[UnityEngine.Random.Range(0, m_CatColorList.Length - 1)];
	}
	
    /// <summary>
    /// For event customers, HideLooks hides the option children and nothing else runs. A null list
    /// leaves the children untouched.
    /// </summary>
    public void SetLooks(Transform option, OrderIsland1CharaManager char_manager)
    {
        if (this.HideLooks(char_manager, option))
        {
            return;
        }

        if (m_OptionList == null) { return; }

        foreach (Transform child in option)
        {
            var optionManager = child.GetComponent<CatOptionManager>();
            if (optionManager != null)
            {
                // MABUTA is always hidden and its special flag cleared, whatever the list says.
                if (optionManager.name == "MABUTA")
                {
                    child.gameObject.SetActive(false);
                    optionManager.m_ViewSpecialFlag = false;
                    continue;
                }

                if (m_OptionList.Contains(optionManager.name)) { optionManager.gameObject.SetActive(true); }
                else { optionManager.gameObject.SetActive(false); }


                // The tint is applied whether or not FLOWER_BASE was just activated.
                if (optionManager.name == "FLOWER_BASE")
                {
                    optionManager.GetComponent<exSprite>().color = m_FlowerColor;
                }
            }
        }
    }

    /// <summary>
    /// リセットの際使用
    /// </summary>
    /// <param name="option"></param>
    public void SetLooks(Transform option, List<CatOptionManager> activeOptions)
    {
        // The caller's list is emptied and refilled with MABUTA plus every activated part. Unlike
        // the other overload, this one applies no event check.
        activeOptions.Clear();
        if (m_OptionList == null) { return; }

        foreach (Transform child in option)
        {
            var optionManager = child.GetComponent<CatOptionManager>();
            if (optionManager != null)
            {
                if (optionManager.name == "MABUTA")
                {
                    child.gameObject.SetActive(false);
                    optionManager.m_ViewSpecialFlag = false;
                    activeOptions.Add(optionManager);
                    continue;
                }

                if (m_OptionList.Contains(optionManager.name)) {
                    optionManager.gameObject.SetActive(true);
                    activeOptions.Add(optionManager);
                }
                else { optionManager.gameObject.SetActive(false); }


                if (optionManager.name == "FLOWER_BASE")
                {
                    optionManager.GetComponent<exSprite>().color = m_FlowerColor;
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when an event type is set and the static flag for showing event customers
    /// is on. In that case the colours are whitened and the part list is reset to empty.
    /// </summary>
    private bool SetCynolorCatLooks(OrderIsland1CharaManager manager)
    {
        if (manager.m_OrderEventType == EventArgument.EEventType.EET_None) { return false; }
        if (!EventFunction.m_ShowEventCustomer)
        {
            return false;
        }

        m_Color = Color.white;
        m_FlowerColor = Color.white;

        Transform option_list = ShopLineManager.sInstance.GetOrderCharacterOption();
        m_OptionList = new List<string>();
        List<CatOptionManager> optionManagers = new List<CatOptionManager>();
        foreach (Transform child in option_list)
        {
            var optionManager = child.GetComponent<CatOptionManager>();
            if (optionManager != null)
            {
                optionManagers.Add(optionManager);
            }
        }

        return true;
    }


    /// <summary>
    /// Same event test as SetCynolorCatLooks. It only whitens the fur colour and shows or hides
    /// nothing.
    /// </summary>
    public bool HideLooksForJalrizo(OrderIsland1CharaManager char_manager)
    {
        // Returns false and changes nothing when no event type is set or event customers are not
        // shown.
        if (char_manager.m_OrderEventType == EventArgument.EEventType.EET_None) { return false; }
        if (!EventFunction.m_ShowEventCustomer)
        {
            return false;
        }

        this.m_Color = Color.white;

        return true;
    }

    /// <summary>
    /// ウェーグ使用時の挙動
    /// </summary>
    /// <param name="char_manager"></param>
    /// <param name="option"></param>
    /// <returns></returns>
    private bool HideLooks(OrderIsland1CharaManager char_manager, Transform option)
    {
        // Uses the same event test. When the part list is null it reports true without hiding
        // anything, so SetLooks then changes no parts.
        if (char_manager.m_OrderEventType == EventArgument.EEventType.EET_None) { return false; }
        if (!EventFunction.m_ShowEventCustomer)
        {
            return false;
        }

        if (m_OptionList == null) { return true; }

        foreach (Transform child in option)
        {
            var optionManager = child.GetComponent<CatOptionManager>();
            if (optionManager != null)
            {
                // Every child that carries a CatOptionManager is deactivated; children without one
                // are left as they are.
                child.gameObject.SetActive(false);
            }
        }

        return true;
    }
}
