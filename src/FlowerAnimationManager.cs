/*
 * Fades the flower sprite out and shows the harvested item on the shutter UI at the flower's
 * on-screen position.
 */
using UnityEngine;

public class FlowerAnimationManager : MonoBehaviour
{
    public Transform m_Harvest;
    private EX2D_AlphaAnimation m_AlphaScript;
    public GameObject m_UICropObj;
    public ItemList m_GrowItem;
    public bool m_IsSetCrops = true;        // anim確認用にタイムラインに置いてるのをオフにするため

    void StartAlphaAnimation()
    {
        exSprite sprite = GetComponent<exSprite>();
        m_AlphaScript = GetComponent<EX2D_AlphaAnimation>();
        // Starts a FADE_OUT on this object's sprite through EX2D_AlphaAnimation, passing 0.2f.
        m_AlphaScript.SetAnimation(sprite, EX2D_AlphaAnimation.AnimationType.FADE_OUT, 0.2f);
    }

    /// <summary>
    /// シャッター画面にアイテムを取得したaを表示させる。
    /// </summary>
    public void SetUIFlower(ItemList item)
    {
        // anim確認用にタイムラインに置いてるのをオフにするため
        if (!m_IsSetCrops)
        {
            return;
        }

        // The copy is parented under the shutter icon before it is moved. The flower's world
        // position goes through the main camera to screen space and back through the UI camera,
        // and then local z is set to 1.
        GameObject obj = Instantiate(m_UICropObj);
        obj.transform.parent = UIController.sInstance.m_ShutterIcon;
        Vector3 vec = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
        obj.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(vec.x, vec.y, 0));
        obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 1f);
        obj.GetComponent<UICropAnimation>().SetCropItemSprite(item);
    }
}
