/// <summary>
/// Lays out a facility button in a grid that depends on how many buttons are shown. Awake caches
/// the frame, background and item sprites, so it must run before any layout call. SetDefaultPos
/// picks a rest position and sprite scale from fixed tables, or captures the current transform.
/// ResetButtonStyle applies that rest pose, and ButtonSelect and ButtonUnSelect play animations and
/// offset z from it.
/// </summary>
public class FacilityButtonExtend : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    public UnityEngine.Color DefaultColor;
    [UnityEngine.SerializeField]
    public UnityEngine.Vector3 m_DefPos;
    private UnityEngine.Vector3 m_DefRotation;
    private ItemList m_SetItem;
    private exSpriteBorder m_Frame;
    private exSpriteBorder m_Bg;
    private exSprite m_ItemSprite;
    private UnityEngine.Vector3 m_DefScale = UnityEngine.Vector3.one;
    [UnityEngine.SerializeField]
    private float m_IconSizeRate = 0.9f;
    /// <summary>
    /// Keeps the inspector value of m_IconSizeRate, so the two-argument SetDefaultPos can restore
    /// it after a call that set a custom icon size.
    /// </summary>
    private float m_DefaultIconSizeRate = 0.9f;
    /// <summary>
    /// Eight slots in two rows of four. Counts other than 1 to 4 use this table, so with five
    /// buttons index 4 lands at (-200, 140).
    /// </summary>
    private UnityEngine.Vector3[] buttonPosition_8 = new UnityEngine.Vector3[]{new UnityEngine.Vector3(-200f, 300f, 0f), new UnityEngine.Vector3(-70f, 300f, 0f), new UnityEngine.Vector3(60f, 300f, 0f), new UnityEngine.Vector3(190f, 300f, 0f), new UnityEngine.Vector3(-200f, 140f, 0f), new UnityEngine.Vector3(-70f, 140f, 0f), new UnityEngine.Vector3(60f, 140f, 0f), new UnityEngine.Vector3(190f, 140f, 0f)};
    private UnityEngine.Vector3[] buttonPosition_4 = new UnityEngine.Vector3[]{new UnityEngine.Vector3(-200f, 215f, 0f), new UnityEngine.Vector3(-70f, 215f, 0f), new UnityEngine.Vector3(60f, 215f, 0f), new UnityEngine.Vector3(190f, 215f, 0f)};
    private UnityEngine.Vector3[] buttonPosition_3 = new UnityEngine.Vector3[]{new UnityEngine.Vector3(-175f, 215f, 0f), new UnityEngine.Vector3(0f, 215f, 0f), new UnityEngine.Vector3(175f, 215f, 0f)};
    private UnityEngine.Vector3[] buttonPosition_2 = new UnityEngine.Vector3[]{new UnityEngine.Vector3(-125f, 215f, 0f), new UnityEngine.Vector3(125f, 215f, 0f)};
    private UnityEngine.Vector3[] buttonPosition_1 = new UnityEngine.Vector3[]{new UnityEngine.Vector3(0f, 215f, 0f)};
    /// <summary>
    /// These are stored as Vector3 but built from and passed on as Vector2, so z plays no part.
    /// Four and eight buttons use 1x, three use 2x, and one or two use 2.3x.
    /// </summary>
    private UnityEngine.Vector3 buttonScale_8 = new UnityEngine.Vector2(1f, 1f);
    private UnityEngine.Vector3 buttonScale_3 = new UnityEngine.Vector2(2f, 2f);
    private UnityEngine.Vector3 buttonScale_2 = new UnityEngine.Vector2(2.3f, 2.3f);
    public FacilityButtonExtend() {
    }
    private void Awake() {
        this.m_Frame = this.transform.GetComponent<exSpriteBorder>();
        this.m_Bg = this.transform.FindChild("Bg").GetComponent<exSpriteBorder>();
        this.m_ItemSprite = this.transform.FindChild("Item").GetComponent<exSprite>();
        this.m_DefaultIconSizeRate = this.m_IconSizeRate;
    }
    public void SetDefaultPos() {
        // Captures the current transform as the rest pose and reapplies it, so a later
        // ResetButtonStyle returns here.
        this.m_DefPos = this.transform.localPosition;
        this.m_DefScale = this.transform.localScale;
        this.m_DefRotation = this.transform.localEulerAngles;
        this.ResetButtonStyle();
    }
    public void SetDefaultPos(int allButtonCount, int buttonNum) {
        this.SetDefaultPos(allButtonCount, buttonNum, this.m_DefaultIconSizeRate);
    }
    public void SetDefaultPos(int allButtonCount, int buttonNum, float iconSize) {
        // An index beyond the button count leaves the button untouched.
        if (allButtonCount <= buttonNum) {
            return;
        }
        UnityEngine.Vector3 position;
        UnityEngine.Vector2 scale;
        switch (allButtonCount) {
        case 4:
            position = this.buttonPosition_4[buttonNum];
            scale = this.buttonScale_8;
            break;
        case 3:
            position = this.buttonPosition_3[buttonNum];
            scale = this.buttonScale_3;
            break;
        case 2:
            position = this.buttonPosition_2[buttonNum];
            scale = this.buttonScale_2;
            break;
        case 1:
            position = this.buttonPosition_1[buttonNum];
            scale = this.buttonScale_2;
            break;
        default:
            position = this.buttonPosition_8[buttonNum];
            scale = this.buttonScale_8;
            break;
        }
        // The new rate is stored before SetDefScale, which reads it to size the icon.
        this.m_IconSizeRate = iconSize;
        this.SetDefScale(scale);
        this.m_DefPos = position;
        // Size comes from the sprite scale, so the transform's own scale and rotation are reset to
        // neutral.
        this.m_DefScale = UnityEngine.Vector3.one;
        this.m_DefRotation = UnityEngine.Vector3.zero;
        this.ResetButtonStyle();
    }
    public void ResetButtonStyle() {
        this.transform.localPosition = this.m_DefPos;
        this.transform.localScale = this.m_DefScale;
        this.transform.localEulerAngles = this.m_DefRotation;
    }
    private void SetDefScale(UnityEngine.Vector2 buttonScale) {
        this.m_Frame.scale = buttonScale;
        this.m_Bg.scale = buttonScale;
        this.m_ItemSprite.scale = buttonScale;
        ItemIconSprite iconSprite = this.m_ItemSprite.GetComponent<ItemIconSprite>();
        if (iconSprite != null) {
            // The frame's width and height are multiplied per axis by the button scale, then by
            // the rate. For example, a frame 100 by 120 at scale 2 with rate 0.9 gives an icon of
            // 180 by 216.
            UnityEngine.Vector2 iconSize = UnityEngine.Vector2.Scale(new UnityEngine.Vector2(this.m_Frame.width, this.m_Frame.height), buttonScale) * this.m_IconSizeRate;
            iconSprite.SetScale(iconSize);
        }
    }
    public void ButtonSelect() {
        this.GetComponent<UnityEngine.Animation>().Play("ButtonSelect");
        // Both select offsets are relative to m_DefPos: selected is -5 and unselected -3 on z.
        // ResetButtonStyle puts z back to the rest value.
        this.transform.localPosition = this.m_DefPos + new UnityEngine.Vector3(0f, 0f, -5f);
    }
    public void ButtonUnSelect() {
        this.GetComponent<UnityEngine.Animation>().Play("ButtonUnSelect");
        this.transform.localPosition = this.m_DefPos + new UnityEngine.Vector3(0f, 0f, -3f);
    }
    public void SetItem(ItemList item) {
        this.m_SetItem = item;
    }
    public ItemList GetItem() {
        return m_SetItem;
    }
}
