/*
 * Tints its own exSprite from up to three color flags and fades it out over a timed lifetime.
 * SetFlagAndColor sets a flag and shows either a single color or a two-color mix, then resets
 * LifeTime to MAX_LIFETIME. Update counts down, lowering alpha from 1.0 toward 0.7. When the time
 * runs out, Update clears all flags and deactivates this GameObject.
 */
using UnityEngine;
using XUI;

public class PaletteSeat_paint : MonoBehaviour
{
	[SerializeField]
	private float MAX_LIFETIME = 20f;

    /// <summary>
    /// Following the branch comments below, index 0 is red, 1 is yellow and 2 is blue.
    /// </summary>
    private bool[] m_ColorFlag = new bool[3];

    [SerializeField]
    public Color[] m_MyColor;

    [SerializeField]
    public Color m_MixedColorbyRED_YELLOW;
    [SerializeField]
    public Color m_MixedColorbyRED_BLUE;
    [SerializeField]
    public Color m_MixedColorbyYELLOW_BLUE;

    /// <summary>
    /// Starts at 0, so if the object is enabled before any SetFlagAndColor call, the first Update
    /// with positive deltaTime deactivates it.
    /// </summary>
    private float LifeTime   = 0f;
    private exSprite sprite;
	

    public int GetMixedColorCount()
    {
        int count = 0;
        for (int i = 0; i < m_ColorFlag.Length; ++i) {
            if (m_ColorFlag[i]) {
                ++count;
            }  
        }
        return count;
    }

    /// <summary>
    /// ペイントが塗られてからの、時間リセット.
    /// </summary>
    private void ExtendLifeTime()
    {
        LifeTime = MAX_LIFETIME;
    }

    /// <summary>
    /// フラグの管理.
    /// </summary>
	public void SetFlagAndColor(int index)
    {
        Debug.Log(index);
        // Setting a flag that is already set leaves the count unchanged and only extends the
        // lifetime.
        m_ColorFlag[index] = true;
        int count = GetMixedColorCount();
		// With all three flags set, neither branch runs, so the color stays as it was.
		if(count==1){
			sprite.color = m_MyColor[index];
        }
        else if (count == 2)
        {
            if (m_ColorFlag[0] && m_ColorFlag[1])//赤と黄色.
            {
                sprite.color = m_MixedColorbyRED_YELLOW;
            }
			else if(m_ColorFlag[0] && m_ColorFlag[2])//赤と青.
            {
                sprite.color = m_MixedColorbyRED_BLUE;
            }
            else//青と黄色
            {
                sprite.color = m_MixedColorbyYELLOW_BLUE;
            }
        }
        ExtendLifeTime();
	}
	
    /// <summary>
	/// ゲームが始まったタイミング.
	/// </summary>
	private void Awake () 
	{
		//この場合、sprite==PaintPanle
        sprite = gameObject.GetComponent<exSprite>();
        for(int i=0;i<m_ColorFlag.Length;i++){
            m_ColorFlag[i] = false;
        }

	}
	
	/// <summary>
	/// ループ処理.
	/// </summary>
	private void Update () 
	{
		var t = Time.deltaTime;
		
		LifeTime -=t; 

        Color color;

		//自動消滅処理.
		if( LifeTime<0) {
			
            // Flags are cleared so the next paint starts again from a single color.
            for (int i = 0; i < m_ColorFlag.Length; ++i) {
                m_ColorFlag[i] = false;
            }
            gameObject.SetActive(false);
            return;
		}else{

			color = sprite.color;
			// Example: LifeTime 10 of 20 gives 0.3 * 0.5 + 0.7 = 0.85, and a full lifetime gives
			// 1.0.
			color.a = 0.3f * Mathf.Clamp01(LifeTime/MAX_LIFETIME)+0.7f;
            sprite.color = color;
		}
		
	}
}
