/*
 * Scrolls the main texture of a background renderer vertically and wraps the offset so the pattern
 * repeats. Start caches the starting texture offset, the sprite's bounding rectangle and scale,
 * and the material's texture scale. AddTextureOffset uses those cached values to turn a movement
 * vector into a texture-space step and adds it to the running offset; SetTextureOffset wraps the
 * result with Normarize and writes it back to the material.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////
//検索にゃんこ画面の背景
//////////////////////////////////////////////////////////////////////
public class DialogBackground : MonoBehaviour {
    [SerializeField] Renderer m_BackgroundRenderer;

    //手順
    //1.material.mainTextureScaleで指定したテクスチャがSprite上で占める比率(1で占める)を参照
    //2.placeholderSprite(exSprite)のサイズを参照
    //3.SetTextureOffsetで1フレームで移動するオフセットを指定。
    //　移動値は(移動量/スプライトの縦横)*テクスチャの占める比率
    //
    //TextureScaleは以下で指定(MeowingFriendDialoge.prefab参照)
    //(1、0.9)なら横は1、縦は0.9の比率
    
    Vector2 m_offset;

    //選択時右にスライドしていく処理に修正の為のフィールド
    Rect m_objectSize;
    Vector2 m_spriteScale;
    Vector2 m_materialScale;

    //初期化
    void Start()
    {
        if(m_BackgroundRenderer != null)
        {
            m_offset = m_BackgroundRenderer.material.GetTextureOffset ("_MainTex");
            //原点からの移動量を参照するため、指定前の原点値を保持

            exSpriteBase s = m_BackgroundRenderer.gameObject.GetComponent<exSpriteBase>();
            m_objectSize = s.boundingRect;

            m_spriteScale = s.scale;

            //テクスチャの占めている比率を参照
            m_materialScale = m_BackgroundRenderer.material.mainTextureScale;
        }
    }
    
    //テクスチャの移動
    public void AddTextureOffset(Vector2 moveDirection)
    {
        // Example: moveDirection.y = 20, height 200, sprite scale 1 and texture scale 0.9 give 20
        // / 200 * 1 * 0.9 / 10 = 0.009; the x step is always zero.
        Vector2 s = new Vector2(0.0f,moveDirection.y / m_objectSize.height * m_spriteScale.y * m_materialScale.y / 10.0f);

        //移動値を直す
        m_offset += s;
        SetTextureOffset(m_offset);
    }
    
    //テクスチャの+-を制限
    void SetTextureOffset(Vector2 offset)
    {
        if (m_BackgroundRenderer.material != null) { 

            // Storing the wrapped value means each later addition starts from inside the 0 to 1
            // range.
            m_offset = Normarize(offset);
            m_BackgroundRenderer.material.SetTextureOffset ("_MainTex", m_offset);
            return;
        }
    }
    
    //テクスチャの移動量を制限
    Vector2 Normarize(Vector2 v)
    {
        // Each axis shifts by one whole unit at most, so 1.2 becomes 0.2 and -0.3 becomes 0.7.
        if (v.x >= 1) {
            v.x = v.x - 1;
        } else if (v.x < 0) {
            v.x = v.x + 1;
        }
        if (v.y >= 1) {
            v.y = v.y - 1;
        } else if (v.y < 0) {
            v.y = v.y + 1;
        }
        return v;
    }
}
