/*
 * Stretches and rotates an exSprite so that it spans two points, as a rope or chain, keeping its
 * depth fixed. SetPoint can be called before Awake and starts the lazy setup itself.
 */
using UnityEngine;

public class BalancoCord : MonoBehaviour
{
    exSprite m_Sprite;

    [SerializeField] float zPosition;
    float m_fBaseY;
    float m_fBaseScaleY;
    [SerializeField] bool isVFlipEnable = false;
    public bool isEnable = true;

    [SerializeField] float revision = 1.0f;

    private void Awake()
    {
        _Initialize();
    }

    //遅延初期化
    private void _Initialize()
    {
        m_Sprite = GetComponent<exSprite>();
        // Overwrites the serialized zPosition with the object's current local depth.
        zPosition = transform.localPosition.z;
        m_fBaseScaleY = m_Sprite.scale.y;
        // Sprite length in local units at its starting scale; SetPoint divides by it to turn a
        // distance into a scale.
        m_fBaseY = m_Sprite.height * m_fBaseScaleY;
    }
    //遅延初期化の都合で、Awakeの前にコールされる可能性あり
    public void SetPoint(Vector3 begin, Vector3 end)
    {
        if (!isEnable)
        { return; }
        if(m_Sprite == null)
        {
            _Initialize();
        }

        begin.z = zPosition;
        end.z = zPosition;

        var center = (begin + end) * 0.5f;        //中点座標
        this.transform.localPosition = (center);//オブジェクトを中点の座標へ移動

        var d = (end - begin);
        float r = Mathf.Atan2(d.y, d.x);
        // Atan2 measures from the X axis, while the sprite's length lies along its Y axis, hence
        // the -90. For example, begin (0,0) and end (0,2) give 90 - 90 = 0, so there is no
        // rotation.
        float degree = (r * 180 / Mathf.PI) - 90;
        this.transform.localRotation =
            Quaternion.Euler(0, 0, degree);         //２点を直線で結ぶために回転

        //先の長さを２点を結ぶ長さへ変更
        Vector2 scale = m_Sprite.scale;
        // Example: height 1, base scale 1, revision 1 and a distance of 2 give scale.y = 2 / 1 * 1
        // * 1 = 2, so the sprite doubles in length.
        scale.y = d.magnitude / m_fBaseY * m_fBaseScaleY * revision;

        if (isVFlipEnable)
        {
            // Negating the Y scale flips the sprite vertically while keeping its length.
            scale.y = scale.y * -1;
        }

        m_Sprite.scale = scale;
    }
}
