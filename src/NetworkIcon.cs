/*
 * Runs a looping connecting indicator: Start sets the text from the CONNECTING_MESSAGE key once,
 * and Update restarts the "runFlont" sprite animation on any frame where it is not playing.
 */
using UnityEngine;


public class NetworkIcon : MonoBehaviour
{
    /********************************************
     * static
     ********************************************/
    /******************************
     * const
     ******************************/
    private const string IconAnimationName = "runFlont";


    /******************************
     * var
     ******************************/


    /********************************************
     * public
     ********************************************/
    /******************************
     * var
     ******************************/


    /********************************************
     * private
     ********************************************/
    /******************************
     * const
     ******************************/


    /******************************
     * var
     ******************************/
    // インスペクター設定
    public TextMeshHelper m_NetworkingText;
    /// <summary>
    /// Checked every frame, so restarting it whenever it stops keeps the animation looping as long
    /// as this component is active.
    /// </summary>
    public exSpriteAnimation m_IconAnimation;


    /******************************
     * public
     ******************************/
    private void Start()
    {
        m_NetworkingText.SetTextByKeyString("CONNECTING_MESSAGE", false, string.Empty);
    }


    /// <summary>
    /// 毎フレーム更新
    /// </summary>
    private void Update()
    {
        // アニメーション再生中でない
        if (!m_IconAnimation.IsPlaying(IconAnimationName))
        {
            // アイコンアニメーション再生.
            m_IconAnimation.Play(IconAnimationName);
        }
    }
}
