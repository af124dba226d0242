/*
 * Sets the mission board's look from MissionController: a pop animation and particles while any
 * mission is cleared, a flag while any mission is new, and a badge chosen by the current level.
 * Start, and CheckAllBoard for each board transform that GameController lists, run Check and then
 * ChangeBadge. ChangeBadge hides the badge and starts an asynchronous load, and Update shows the
 * badge once loading and blitting report complete.
 */
using UnityEngine;

public class MissionBoard : MonoBehaviour
{
    [SerializeField]
    ParticleEmitter m_Particle;
    
    [SerializeField] 
    exSprite m_BadgeIcon;

    [SerializeField] 
    GameObject m_Flag;

    [SerializeField] 
    Animation m_MissionAnimation;
    
    [SerializeField] 
    GameObject m_AnimationObject;

    Vector3 m_DefaultPosition;

    // Use this for initialization
    void Awake()
    {
        // Cached in Awake, before any animation plays, so Check can put the object back after
        // stopping the animation.
        m_DefaultPosition = m_AnimationObject.transform.localPosition;
    }

    // Use this for initialization
    void Start()
    {
        // 状態を判定
        Check();
        ChangeBadge();
    }

    // Update is called once per frame
    void Update()
    {
        // フレンド
        if (FriendIslandController.In())
        {
            // Once the object is inactive, Update no longer runs, so this object does not turn
            // itself back on.
            gameObject.SetActive(false);
        }
        
        // テクスチャ更新（ロード済みの場合更新する）
        if (m_BadgeIcon != null && m_BadgeIcon.IsLoadComplete() && DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_BadgeIcon))
        {
            m_BadgeIcon.GetComponent<Renderer>().enabled = true;
        }
    }

    // チェック
    public static void CheckAllBoard()
    {
        foreach(Transform t in GameController.GetMissionBoardTransforms())
        {
            // Transforms without a MissionBoard component are skipped.
            var c = t.gameObject.GetComponent<MissionBoard>();
            if(c != null)
            {
                // 状態を判定
                c.Check();
                c.ChangeBadge();
            }
        }
    }

    public void Check()
    {
        // いずれかのミッションがクリアされたとき
        if (MissionController.I.HasCleard())
        {
            // ミッションボードのみポップアニメション
            m_MissionAnimation.Play("MissionPop");
            // エフェクト発生
            m_Particle.emit = true;
        }
        else
        {
            // クリア済みのミッションがない場合は、状態を通常に戻す
            m_MissionAnimation.Stop();
            m_AnimationObject.transform.localPosition = m_DefaultPosition;
            m_AnimationObject.transform.eulerAngles = Vector3.zero;
            // エフェクト消去
            m_Particle.emit = false;
        }

        // 新着ミッションがある场合
        m_Flag.SetActive(MissionController.I.HasNew());
    }

    // バッジの変更
    public void ChangeBadge()
    {
        // バッジをセット
        int level = MissionController.I.GetLevel();

        // アイコンの最初は白色になっているので、非同期なロードが終わるまでは非表示にしておく
        m_BadgeIcon.color = Color.white;
        m_BadgeIcon.CancelLoad();
        // For example, level 3 selects the sprite named "3341_missionboard_sign_3".
        SpriteUtility.SetSpriteFromName(m_BadgeIcon, "3341_missionboard_sign_" + level, ItemMaterialType.Default);
        m_BadgeIcon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL);
        // The renderer stays off until Update sees that the load is complete.
        m_BadgeIcon.GetComponent<Renderer>().enabled = false;
    }
}
