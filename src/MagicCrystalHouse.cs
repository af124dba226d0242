/*
 * Cycles three sprite groups through the three inspector colours with smooth blends. Each group
 * reads its own row of m_colorTable. The rows are rotations of one another, so top, middle and
 * bottom show different colours at any moment.
 */
using UnityEngine;

public class MagicCrystalHouse : DecoHouse {
    [SerializeField]
    private exSprite[] m_topSprites;

    [SerializeField]
    private exSprite[] m_middleSprites;

    [SerializeField]
    private exSprite[] m_bottomSprites;

    private static readonly Color COLOR_1 = new Color(0.27058825f, 0.6156863f, 1.0f);
    private static readonly Color COLOR_2 = new Color(0.40784314f, 0.99607843f, 1.0f);
    private static readonly Color COLOR_3 = new Color(0.99607843f, 0.6313726f  , 1.0f);

    [SerializeField]
    private Color m_color1;

    [SerializeField]
    private Color m_color2;

    [SerializeField]
    private Color m_color3;

    private Color[][] m_colorTable;

    private float m_timer;

    [SerializeField]
    private float COLOR_TIMER = 2.0f;

    private int m_next1 = 1;

    private int m_next2 = 1;

    private int m_next3 = 1;

    private void Awake() {
        base.Awake();
        // Row 0 is colours 1,2,3, row 1 is 2,3,1 and row 2 is 3,1,2.
        m_colorTable = new Color[][] {
            new Color[]{ m_color1, m_color2, m_color3 },
            new Color[]{ m_color2, m_color3, m_color1 },
            new Color[]{ m_color3, m_color1, m_color2 }
        };
    }

    protected override void Update() {
        base.Update();

        if (m_colorTable != null) {
            m_timer += Time.deltaTime;
            if (m_timer > COLOR_TIMER) {
                // Subtracting rather than zeroing keeps leftover time. The three indices start at
                // 1 and always advance together. Example: for the first 2 s the top fades from
                // m_color1 to m_color2, then from m_color2 to m_color3.
                m_timer -= COLOR_TIMER;
                m_next1 = (m_next1 + 1) % 3;
                m_next2 = (m_next2 + 1) % 3;
                m_next3 = (m_next3 + 1) % 3;
            }
            // The previous index trails next by one, wrapping 0 to 2; m_timer / COLOR_TIMER is the
            // 0..1 blend factor.
            int prev1 = m_next1 != 0 ? m_next1 - 1 : 2;
            int prev2 = m_next2 != 0 ? m_next2 - 1 : 2;
            int prev3 = m_next3 != 0 ? m_next3 - 1 : 2;
            foreach (var sprite in m_topSprites) {
                sprite.color = Color.Lerp(m_colorTable[0][prev1], m_colorTable[0][m_next1], m_timer / COLOR_TIMER);
                sprite.Commit();
            }
            foreach (var sprite in m_middleSprites) {
                sprite.color = Color.Lerp(m_colorTable[1][prev2], m_colorTable[1][m_next2], m_timer / COLOR_TIMER);
                sprite.Commit();
            }
            foreach (var sprite in m_bottomSprites) {
                sprite.color = Color.Lerp(m_colorTable[2][prev3], m_colorTable[2][m_next3], m_timer / COLOR_TIMER);
                sprite.Commit();
            }
        }
    }
}
