/*
 * Flies an acquired item icon to a fixed point while shrinking it and, for items outside the
 * decoration and season shop types, spinning it two turns, then hides it, shakes the parent
 * storage icon with a sound, and destroys it after progress passes 2. Setup places the object
 * under a parent and picks the sprite, size and anchor from the item's parameters; Start then
 * captures the position and scale as the animation's starting values. The option sprite, back
 * light and particle children are looked up in Awake because SetItemSprite uses them before Start
 * runs.
 */
using UnityEngine;

/// <summary>
/// アイテム獲得後アクション
/// </summary>
public class UIGetItemAnimation : MonoBehaviour
{

    public ItemList m_GrowItem;
    float m_DeltaTime;
    float m_AddTime, m_AddTimeLimit;
    Vector3 m_UIItemFirstPos;
    public Vector3 m_UICropGoalPos;
    bool m_DisableFlag;

    float m_RotateAngle;
    exSprite m_ThisSprite;
    Vector2 m_DefaultScale, m_GoalScale;

    /// <summary>
    /// 演出上
    /// 実際のアイコンに反映されるわけではない
    /// </summary>
    exSprite m_ItemOption; // アイテムオプション位置
    exSprite m_BackLight; // 装飾アイテムなどの背景
    Transform m_Particle; // エフェクト

    float m_AddTime_W;

    void Awake()
    {
        // Awake runs at instantiation, before Setup, so these children exist when SetItemSprite
        // needs them.
        m_ItemOption = transform.Find("UIGetItemOption").GetComponent<exSprite>();
        m_BackLight = transform.Find("BackLight").GetComponent<exSprite>();
        m_Particle = transform.Find("Particle");
    }

    void Start()
    {
        m_ThisSprite = this.GetComponent<exSprite>();
        m_DefaultScale = m_ThisSprite.scale;
        // Read in Start, so the localPosition applied by Setup is the start of the flight.
        m_UIItemFirstPos = this.transform.localPosition;
        // Replaces any goal assigned earlier to this public field.
        m_UICropGoalPos = new Vector3(1f, 3f, 0f);
        m_GoalScale = new Vector2(0.5f, 0.5f);
        m_AddTime = 0.001f;
        m_AddTimeLimit = 0.02f;
        m_AddTime_W = 0.05f;
    }

    void Update()
    {
        ItemAnimation();

    }

    public void SetItemSprite(ItemList item)
    {

        if (m_ThisSprite == null)
        {
            m_ThisSprite = this.GetComponent<exSprite>();
        }

        // Parameters are indexed by the item's enum value.
        ItemListParam.InnerClass param = GameController.sInstance.m_ItemList.Param[(int)item];

        ItemIconSprite iIconSprite = GetComponent<ItemIconSprite>();

        if (param.ShopType != ShopType.DECORATION && param.ShopType != ShopType.SEASON && param.ShopType != ShopType.NONSEASON)
        {
            // A 720 degree target gives two full turns over the flight.
            m_RotateAngle = 720f;
            iIconSprite.SetSprite(item, new Vector2(150, 150));
            SetAnchorMiddleCenter();
        }
        else
        {
            m_RotateAngle = 0;

            Vector2 calc = new Vector2(120, 120);

            // Listed DiamondSide values pick a size (1 gives 150, 4 gives 350, 9 gives 400, 16
            // gives 250); any other value keeps 120.
            switch (param.DiamondSide)
            {
                case 1: calc = new Vector2(150, 150); break;
                case 4: calc = new Vector2(350, 350); break;
                case 9: calc = new Vector2(400, 400); break;
                case 16: calc = new Vector2(250, 250); break;
            }

            iIconSprite.SetSprite(item, calc);
            SetAnchorBottomCenter();
        }

        // Read after SetSprite, so the shrink starts from the new size.
        m_DefaultScale = m_ThisSprite.scale;

 
    }

    // 待機アニメーション
    public void WaitAnimation()
    {
        // Fixed 0.05 step per call toward a point 20 left and 5 down; the end point becomes the
        // new start.
        m_DeltaTime += m_AddTime_W;
        this.transform.localPosition = Vector3.Slerp(m_UIItemFirstPos, new Vector3(m_UIItemFirstPos.x - 20, m_UIItemFirstPos.y - 5, m_UIItemFirstPos.z), m_DeltaTime);
        if (m_DeltaTime >= 1f)
        {
            m_DeltaTime = 0f;
            m_UIItemFirstPos = this.transform.localPosition;
        }
    }
    // アニメーション関数
    public void ItemAnimation()
    {

        // 一定時間経過したら
        if (m_DeltaTime > 0.1f)
        {
            // 現地での加速速度が早くなる
            m_AddTime *= 1.3f;

        }
        // 加算値が上限を超えないように抑える
        if (m_AddTime > m_AddTimeLimit)
        {
            m_AddTime = m_AddTimeLimit;
        }

        m_DeltaTime += Time.deltaTime * 1.2f + m_AddTime;
        this.transform.localPosition = Vector3.Slerp(m_UIItemFirstPos, m_UICropGoalPos, m_DeltaTime);
        if (m_RotateAngle > 0f)
        {
            // Euler angles are interpolated as a plain vector, so the spin can exceed 360: at t =
            // 0.5 it is 360.
            this.transform.localEulerAngles = Vector3.Lerp(Vector3.zero, new Vector3(0f, 0f, m_RotateAngle), m_DeltaTime); // Z軸回転
        }
        m_ThisSprite.scale = Vector2.Lerp(m_DefaultScale, m_GoalScale, m_DeltaTime);

        if (m_ItemOption != null)
        {
            // The option sprite is scaled from the main sprite's default scale, not its own.
            m_ItemOption.scale = Vector2.Lerp(m_DefaultScale, m_GoalScale, m_DeltaTime);
        }

        if (m_DeltaTime > 1.0f && !m_DisableFlag)
        {
            m_DisableFlag = true;
            this.GetComponent<exSprite>().color = Color.clear;

            if (m_ItemOption != null)
            {
                m_ItemOption.color = Color.clear;
            }

            // Requires a parent, as set by Setup; the shake plays only if the parent's Animation
            // has that clip.
            if (this.transform.parent.GetComponent<Animation>() != null)
            {
                string animationName = "StrageIconShake";
                AnimationState aniState = this.transform.parent.GetComponent<Animation>()[animationName];
                if (aniState != null)
                {
                    this.transform.parent.GetComponent<Animation>().Play(animationName);
                }
            }
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter);

        }
        else if (m_DeltaTime > 2.0f)
        {

            m_DeltaTime = 0f;
            DestroyThis();

        }

    }

    void DestroyThis()
    {

        Destroy(this.gameObject);

    }

    void SetAnchorBottomCenter()
    {
        m_ThisSprite.anchor = exPlane.Anchor.BOTTOM_CENTER;

        m_BackLight.anchor = exPlane.Anchor.BOTTOM_CENTER;

        // Bottom anchoring raises the particle to y = 50; middle anchoring puts it at 0.
        m_Particle.transform.localPosition = new Vector3(m_Particle.transform.localPosition.x, 50,
            m_Particle.transform.localPosition.z);
    }

    void SetAnchorMiddleCenter()
    {

        m_ThisSprite.anchor = exPlane.Anchor.MIDDLE_CENTER;

        m_BackLight.anchor = exPlane.Anchor.MIDDLE_CENTER;

        m_Particle.transform.localPosition = new Vector3(m_Particle.transform.localPosition.x, 0,
            m_Particle.transform.localPosition.z);
    }


    public void Setup(ItemList item, Transform parent, Vector3 pos, Vector3 localPos)
    {
        this.transform.parent = parent;
        // screenに対するtoScreen座標
        this.transform.position = pos;
        // Applied after the world position, so this local position is the final placement under
        // the parent.
        this.transform.localPosition = localPos;

        SetItemSprite(item);
    }
}
