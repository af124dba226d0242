/*
 * A component placed on each cat option part, holding the slot, draw weight and sex restriction
 * that CatLooks reads when it builds a look. For a given facing, it decides whether the part is
 * visible from its front/back setting. If visible, it plays the clip named from m_OptionName, the
 * converted motion name and "_Animation"; if not, it deactivates itself. For example, with
 * m_OptionName "X" and motion "runBack", it plays "X_runFlont_Animation".
 */
using UnityEngine;

public class CatOptionManager : MonoBehaviour
{

    /// <summary>
    /// 部位
    /// </summary>
    public enum PartType
    {
        NONE = -1,
        HEAD,
        EYE,
        MOUTH,
        SPECIAL,
    };

    /// <summary>
    /// オプションを前面に表示するか背面にするか
    /// </summary>
    public enum OptionParam
    {
        NONE = -1,
        FRONT, //前面に表示
        BACK, //背面に表示
        BOTH, //前後両方に表示
    };

    /// <summary>
    /// May be null; visibility is still set, but no clip plays.
    /// </summary>
    public exSpriteAnimation m_OptionAnimation;

    //パーツタイプ（オプションで被りが無いように）
    public PartType m_OptionType;

    //特殊パーツを表示するか
    public bool m_ViewSpecialFlag;

    //出現率
    public float m_PartRate;

    //パーツが適用される性別
    public int m_PartSexType;

    public string m_OptionName;

    public OptionParam m_OptionParam;

    /// <summary>
    /// NONE, or any value outside the three listed, is hidden on both sides.
    /// </summary>
    public bool GetVisibility(bool isFront)
    {
        if(isFront)
        {
            switch (m_OptionParam)
            {
                case OptionParam.FRONT:
                case OptionParam.BOTH:
                    return true;
            }
        }
        else
        {
            switch (m_OptionParam)
            {
                case OptionParam.BACK:
                case OptionParam.BOTH:
                    return true;
            }
        }

        return false;
    }

    public void SetAnimation(bool isFront, string name)
    {
        if (GetVisibility(isFront))
        {
            var replaceName = ConvertName(name);
            // The clip name must match exactly, including the converted spelling, for the lookup
            // to find it.
            var animName = m_OptionName + "_" + replaceName + "_Animation";
            if(m_OptionAnimation != null)
                m_OptionAnimation.Play(animName);
            gameObject.SetActive(true);
        } else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 流用したリソースで名前が変更されているアニメーション名を、オプション側のアニメーション名に変換する
    /// runBack は runFlont
    /// backwalk は walk
    /// waitback は waitflont
    /// として再生する
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private string ConvertName(string name)
    {
        // Names not listed pass through unchanged.
        switch(name)
        {
            case "runBack" : return "runFlont";
            case "backwalk" : return "walk";
            case "waitback" : return "waitflont";
            default : return name;
        }
    }
}
