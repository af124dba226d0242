/*
 * Shows a harvested item on the shutter UI at this object's screen position, unless m_IsSetCrops
 * is off.
 */
using UnityEngine;

public class FlowerSeedAnimationManager : MonoBehaviour
{
    public bool m_IsSetCrops = true;        // anim確認用にタイムラインに置いてるのをオフにするため

    private EX2D_AlphaAnimation m_AlphaScript;
    public GameObject m_UICropObj;
    public FlowerSeed m_FlowerSeed;

    void StartAlphaAnimation()
    {
    }

    /// <summary>
    /// シャッター画面にアイテムを取得したaを表示させる。
    /// </summary>
    public void SetUICrops(ItemList item, bool hasParent = true)
    {
        // anim確認用にタイムラインに置いてるのをオフにするため
        if (!m_IsSetCrops)
        {
            return;
        }

        GameObject obj = Instantiate(m_UICropObj);
        // If hasParent is false, the copy stays at the scene root, so the z of 1 set below is a
        // world value rather than one relative to the shutter icon.
        if (hasParent)
        {
            obj.transform.parent = UIController.sInstance.m_ShutterIcon;
        }
        Vector3 vec = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
        obj.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(vec.x, vec.y, 0));
        obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 1f);
        obj.GetComponent<UICropAnimation>().SetCropItemSprite(item);
    }

}
