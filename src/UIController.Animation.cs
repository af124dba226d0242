/*
 * Flies a crop icon from its spawn point toward a storage target while shrinking it, then hides
 * it, shakes the parent storage icon, plays an entry sound and destroys it. SetCropItemSprite sets
 * the sprite, starts its dynamic load and hides the renderer, and Update shows it once the atlas
 * reports the blit done. m_DeltaTime is the progress value shared by the animation methods:
 * passing 1 fires the arrival effects, passing 2 destroys the object.
 */
using UnityEngine;

public class UICropAnimation : MonoBehaviour
{
    public ItemList m_GrowItem;
    exSprite m_ThisSprite;
    Renderer m_ThisRenderer;

    float m_DeltaTime;
    float m_AddTime, m_AddTimeLimit;
    Vector3 m_UICropFirstPos;
    Vector3 m_UICropGoalPos;
    bool m_DisableFlag;

    float m_RandomY;
    Vector2 m_DefaultScale, m_GoalScale;
    bool m_WaitAnimationFlag;
    float m_AddTime_W;
    exSprite m_WaitSprite;

    public ParticleEmitter m_Spark1;
    public ParticleEmitter m_Spark2;

    void Start()
    {
        m_ThisSprite = this.GetComponent<exSprite>();

        m_UICropFirstPos = this.transform.localPosition;
        m_RandomY = UnityEngine.Random.Range(-0.1f, 0.1f);
        // Each icon gets a slightly different endpoint through a random vertical offset between
        // -0.1 and 0.1.
        m_UICropGoalPos = new Vector3(1f, m_RandomY, 0f);
        if (this.transform.parent == null)
        {
            // Without a parent, localPosition equals world position, so the shutter icon's world
            // position shifted 100 units left can serve as the goal.
            m_UICropGoalPos = UIController.sInstance.m_ShutterIcon.position + Vector3.left * 100f;
        }
        m_GoalScale = new Vector2(0.5f, 0.5f);
        m_AddTime = 0.001f;
        m_AddTimeLimit = 0.02f;

        m_WaitAnimationFlag = true;
        m_AddTime_W = 0.05f;
        if (m_ThisSprite != null)
        {
            m_ThisSprite.GetComponent<Renderer>().enabled = false;
        }
    }

    void Update()
    {
        CropAnimation();

        if (m_WaitSprite != null)
        {
            var renderer = m_WaitSprite.GetComponent<Renderer>();
            // Polled every frame while the renderer is off; clearing m_WaitSprite ends the polling
            // once the sprite is shown.
            if (renderer != null && renderer.enabled == false && DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_WaitSprite))
            {
                renderer.enabled = true;
                m_WaitSprite = null;
            }
        }
    }

    public void SetCropItemSprite(ItemList item)
    {
        if (m_ThisSprite == null)
        {
            m_ThisSprite = this.GetComponent<exSprite>();
        }

        if (m_ThisRenderer == null)
        {
            m_ThisRenderer = this.GetComponent<Renderer>();
        }

        SpriteUtility.SetItemSprite(m_ThisSprite, item, ItemMaterialType.Default);
        m_ThisSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL);
        m_ThisRenderer.enabled = false;
        m_WaitSprite = m_ThisSprite;

        // Read after the sprite is assigned, so the shrink toward 0.5 x 0.5 starts from that
        // sprite's own scale.
        m_DefaultScale = m_ThisSprite.scale;
    }

    public void WaitAnimation()
    {
        // Steps a fixed 0.05 per call whatever the frame time, so it ends after 20 calls, 20 left
        // and 5 down; it then resets m_DeltaTime and makes that point the new start.
        m_DeltaTime += m_AddTime_W;
        this.transform.localPosition = Vector3.Slerp(m_UICropFirstPos, new Vector3(m_UICropFirstPos.x - 20, m_UICropFirstPos.y - 5, m_UICropFirstPos.z), m_DeltaTime);
        if (m_DeltaTime >= 1f)
        {
            m_DeltaTime = 0f;

            m_WaitAnimationFlag = false;
            m_UICropFirstPos = this.transform.localPosition;
        }
    }

    // アニメーション関数
    public void CropAnimation()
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

        if (this.transform.parent == null)
        {
            // Recomputed each frame so a parentless icon keeps aiming at the shutter icon if it
            // moves.
            m_UICropGoalPos = UIController.sInstance.m_ShutterIcon.position + Vector3.left * 100f;
        }

        // m_AddTime starts at 0.001, grows 30% per frame once progress passes 0.1 and hits the
        // 0.02 cap after about 12 frames; at 60 fps a capped frame adds about 0.013 + 0.02 =
        // 0.033.
        m_DeltaTime += Time.deltaTime * 0.8f + m_AddTime;
        // Slerp treats both points as vectors from the local origin, so the path is an arc; Slerp
        // and Lerp clamp t at 1, so from 1 to 2 the icon rests at the goal.
        this.transform.localPosition = Vector3.Slerp(m_UICropFirstPos, m_UICropGoalPos, m_DeltaTime);
        m_ThisSprite.scale = Vector2.Lerp(m_DefaultScale, m_GoalScale, m_DeltaTime);

        // m_DisableFlag makes this run once; the sprite only turns transparent, so the object
        // stays until progress exceeds 2.
        if (m_DeltaTime > 1f && !m_DisableFlag)
        {
            m_DisableFlag = true;
            this.GetComponent<exSprite>().color = Color.clear;

            if (this.transform.parent != null && this.transform.parent.GetComponent<Animation>() != null)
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
        else if (m_DeltaTime > 2f)
        {
            m_DeltaTime = 0f;
            DestroyThis();
        }

    }

    void DestroyThis()
    {

        Destroy(this.gameObject);

    }


}
