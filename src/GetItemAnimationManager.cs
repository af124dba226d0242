/*
 * Places an acquired-item icon on the shutter UI at this object's screen position and reports
 * whether the assigned Animation is still playing.
 */
using UnityEngine;

public class GetItemAnimationManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_UICropObj;
    [SerializeField]
    private Animation m_Animation;

    /// <summary>
    /// シャッター画面にアイテムを取得したaを表示させる。
    /// </summary>
    public void SetUIItems(ItemList item)
    {
        // No flag skips this. The position goes from the main camera to screen space to the UI
        // camera, with local z fixed at 1.
        GameObject obj = Instantiate(m_UICropObj);
        obj.transform.parent = UIController.sInstance.m_ShutterIcon;
        Vector3 vec = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
        obj.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(vec.x, vec.y, 0));
        obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 1f);
        obj.GetComponent<UICropAnimation>().SetCropItemSprite(item);
    }

    public bool IsAnimationPlaying()
    {
        return m_Animation.isPlaying;
    }

}
