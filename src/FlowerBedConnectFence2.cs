/*
 * Switches the fence and soil child pieces of a placed flower-bed object on and off to match what
 * surrounds it on the map. On each Update while the ObjectManager on the same GameObject reports
 * it is fixed, MapController supplies two things: a DIRECTION for this coordinate and object type,
 * and whether the same type lies beneath it. Only when that pair differs from the cached pair does
 * a switch apply one layout of four fence and five soil pieces. While the object is not fixed, a
 * default layout is applied every frame and the cache is reset to match it.
 */
using UnityEngine;

public class FlowerBedConnectFence2 : MonoBehaviour
{
    /// <summary>
    /// Tri-state flag for the cached under result. Update only ever stores True or False, so None
    /// can appear only before the first fixed frame.
    /// </summary>
    private enum BoolCache
    {
        None,
        True,
        False
    }

    /// <summary>
    /// Fence pieces for the four diagonal sides. All nine serialized references must be assigned,
    /// because Update reads gameObject on each without a null check.
    /// </summary>
    [SerializeField]
    private Transform m_RU;
    [SerializeField]
    private Transform m_LU;
    [SerializeField]
    private Transform m_RD;
    [SerializeField]
    private Transform m_LD;

    /// <summary>
    /// Soil pieces. The center one is shown only for DOWN_ALL, NON_LEFT_UP, NON_RIGH_UP and ALL,
    /// and only when the same object type lies underneath.
    /// </summary>
    [SerializeField]
    private Transform m_SoilRD;
    [SerializeField]
    private Transform m_SoilLD;
    [SerializeField]
    private Transform m_SoilCenter;

    [SerializeField]
    private Transform m_SoilRU;
    [SerializeField]
    private Transform m_SoilLU;

    /// <summary>
    /// Looked up on this GameObject in Awake. Update reads its fixed state, coordinate and object
    /// type, so an ObjectManager must sit beside this component.
    /// </summary>
    private ObjectManager m_ObjectManager;
    private BoolCache m_CachedUnderDirection;
    /// <summary>
    /// Starts at int.MinValue cast to DIRECTION. Because m_CachedUnderDirection starts at None,
    /// which Update never produces, the first fixed frame cannot match the cache and always applies
    /// a layout.
    /// </summary>
    private DIRECTION m_CachedDirection = (DIRECTION)int.MinValue;

    private void Awake()
    {
        m_ObjectManager = GetComponent<ObjectManager>();
    }

    private void Update()
    {
        if (m_ObjectManager.IsFixed())
        {
            // underDir is part of the cache key because four of the layouts below show the center
            // soil depending on it.
            var dir = MapController.sInstance.GetSameCoordForDecoparts(m_ObjectManager.m_Coord, m_ObjectManager.m_ObjectType);
            var underDir = MapController.sInstance.IsSameObjectTypeUnder(m_ObjectManager.m_Coord, m_ObjectManager.m_ObjectType) ? BoolCache.True : BoolCache.False;

            // Skips every SetActive call when neither value changed since the last applied layout.
            // For example, if the map keeps returning LEFT_ALL and False, only the first of those
            // frames reaches the switch.
            if (dir == m_CachedDirection && underDir == m_CachedUnderDirection)
                return;

            // The cache is written before the switch, so a DIRECTION with no case below still
            // updates the cache and leaves every piece as it was.
            m_CachedDirection = dir;
            m_CachedUnderDirection = underDir;

            switch (dir)
            {
                // Every case sets all four fence and all five soil pieces, so nothing from the
                // previous layout survives a change. NONE is the same layout the not-fixed branch
                // uses: all fences on, and only the two upper soil pieces on.
                case DIRECTION.NONE:
                    AllEnable();
                    m_SoilLD.gameObject.SetActive(false);
                    m_SoilRD.gameObject.SetActive(false);
                    m_SoilRU.gameObject.SetActive(true);
                    m_SoilLU.gameObject.SetActive(true);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                // LEFT_UP hides the LU fence and shows only the LU soil. LEFT_DOWN, RIGHT_UP and
                // RIGHT_DOWN do the same for their own corner.
                case DIRECTION.LEFT_UP:
                    m_LU.gameObject.SetActive(false);
                    m_LD.gameObject.SetActive(true);
                    m_RU.gameObject.SetActive(true);
                    m_RD.gameObject.SetActive(true);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(true);
                    m_SoilLD.gameObject.SetActive(false);
                    m_SoilRD.gameObject.SetActive(false);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                case DIRECTION.LEFT_DOWN:
                    m_LU.gameObject.SetActive(true);
                    m_LD.gameObject.SetActive(false);
                    m_RU.gameObject.SetActive(true);
                    m_RD.gameObject.SetActive(true);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(false);
                    m_SoilLD.gameObject.SetActive(true);
                    m_SoilRD.gameObject.SetActive(false);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                case DIRECTION.RIGHT_UP:
                    m_LU.gameObject.SetActive(true);
                    m_LD.gameObject.SetActive(true);
                    m_RU.gameObject.SetActive(false);
                    m_RD.gameObject.SetActive(true);
                    m_SoilRU.gameObject.SetActive(true);
                    m_SoilLU.gameObject.SetActive(false);
                    m_SoilLD.gameObject.SetActive(false);
                    m_SoilRD.gameObject.SetActive(false);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                case DIRECTION.RIGHT_DOWN:
                    m_LU.gameObject.SetActive(true);
                    m_LD.gameObject.SetActive(true);
                    m_RU.gameObject.SetActive(true);
                    m_RD.gameObject.SetActive(false);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(false);
                    m_SoilLD.gameObject.SetActive(false);
                    m_SoilRD.gameObject.SetActive(true);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                // LEFT_ALL hides both left fences and shows the LU and LD soil.
                case DIRECTION.LEFT_ALL:
                    m_LU.gameObject.SetActive(false);
                    m_LD.gameObject.SetActive(false);
                    m_RU.gameObject.SetActive(true);
                    m_RD.gameObject.SetActive(true);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(true);
                    m_SoilLD.gameObject.SetActive(true);
                    m_SoilRD.gameObject.SetActive(false);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                // UP_ALL hides both upper fences and shows the two upper soil pieces.
                case DIRECTION.UP_ALL:
                    m_LU.gameObject.SetActive(false);
                    m_LD.gameObject.SetActive(true);
                    m_RU.gameObject.SetActive(false);
                    m_RD.gameObject.SetActive(true);
                    m_SoilRU.gameObject.SetActive(true);
                    m_SoilLU.gameObject.SetActive(true);
                    m_SoilLD.gameObject.SetActive(false);
                    m_SoilRD.gameObject.SetActive(false);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                // LEFT_UP_SYM hides the LU and RD fences and shows the LU and RD soil.
                case DIRECTION.LEFT_UP_SYM:
                    m_LU.gameObject.SetActive(false);
                    m_LD.gameObject.SetActive(true);
                    m_RU.gameObject.SetActive(true);
                    m_RD.gameObject.SetActive(false);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(true);
                    m_SoilLD.gameObject.SetActive(false);
                    m_SoilRD.gameObject.SetActive(true);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                // RIGHT_UP_SYM hides the LD and RU fences and shows the LU and LD soil.
                case DIRECTION.RIGHT_UP_SYM:
                    m_LU.gameObject.SetActive(true);
                    m_LD.gameObject.SetActive(false);
                    m_RU.gameObject.SetActive(false);
                    m_RD.gameObject.SetActive(true);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(true);
                    m_SoilLD.gameObject.SetActive(true);
                    m_SoilRD.gameObject.SetActive(false);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                // DOWN_ALL hides both lower fences and shows all four corner soil pieces. The
                // center follows underDir: True turns it on, False turns it off.
                case DIRECTION.DOWN_ALL:
                    m_LU.gameObject.SetActive(true);
                    m_LD.gameObject.SetActive(false);
                    m_RU.gameObject.SetActive(true);
                    m_RD.gameObject.SetActive(false);
                    m_SoilRU.gameObject.SetActive(true);
                    m_SoilLU.gameObject.SetActive(true);
                    m_SoilLD.gameObject.SetActive(true);
                    m_SoilRD.gameObject.SetActive(true);
                    if (underDir == BoolCache.True)
                    {
                        m_SoilCenter.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_SoilCenter.gameObject.SetActive(false);
                    }
                    break;
                // RIGHT_ALL hides both right fences and shows the LU and RD soil.
                case DIRECTION.RIGHT_ALL:
                    m_LU.gameObject.SetActive(true);
                    m_LD.gameObject.SetActive(true);
                    m_RU.gameObject.SetActive(false);
                    m_RD.gameObject.SetActive(false);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(true);
                    m_SoilLD.gameObject.SetActive(false);
                    m_SoilRD.gameObject.SetActive(true);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                // NON_LEFT_UP keeps only the LU fence and shows every corner soil except RU, plus
                // the center when underDir is True.
                case DIRECTION.NON_LEFT_UP:
                    m_LU.gameObject.SetActive(true);
                    m_LD.gameObject.SetActive(false);
                    m_RU.gameObject.SetActive(false);
                    m_RD.gameObject.SetActive(false);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(true);
                    m_SoilLD.gameObject.SetActive(true);
                    m_SoilRD.gameObject.SetActive(true);
                    if (underDir == BoolCache.True)
                    {
                        m_SoilCenter.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_SoilCenter.gameObject.SetActive(false);
                    }
                    break;
                // NON_LEFT_DOWN keeps only the LD fence and shows only the RD soil. The center
                // stays off whatever underDir is.
                case DIRECTION.NON_LEFT_DOWN:
                    m_LU.gameObject.SetActive(false);
                    m_LD.gameObject.SetActive(true);
                    m_RU.gameObject.SetActive(false);
                    m_RD.gameObject.SetActive(false);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(false);
                    m_SoilLD.gameObject.SetActive(false);
                    m_SoilRD.gameObject.SetActive(true);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                // NON_RIGH_UP keeps only the RU fence and shows every corner soil except LU, with
                // the center following underDir.
                case DIRECTION.NON_RIGH_UP:
                    m_LU.gameObject.SetActive(false);
                    m_LD.gameObject.SetActive(false);
                    m_RU.gameObject.SetActive(true);
                    m_RD.gameObject.SetActive(false);
                    m_SoilRU.gameObject.SetActive(true);
                    m_SoilLU.gameObject.SetActive(false);
                    m_SoilLD.gameObject.SetActive(true);
                    m_SoilRD.gameObject.SetActive(true);
                    if (underDir == BoolCache.True)
                    {
                        m_SoilCenter.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_SoilCenter.gameObject.SetActive(false);
                    }
                    break;
                // NON_RIGH_DOWN keeps only the RD fence and shows only the LD soil.
                case DIRECTION.NON_RIGH_DOWN:
                    m_LU.gameObject.SetActive(false);
                    m_LD.gameObject.SetActive(false);
                    m_RU.gameObject.SetActive(false);
                    m_RD.gameObject.SetActive(true);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(false);
                    m_SoilLD.gameObject.SetActive(true);
                    m_SoilRD.gameObject.SetActive(false);
                    m_SoilCenter.gameObject.SetActive(false);
                    break;
                // ALL removes every fence and shows the two lower soil pieces, with the center
                // following underDir.
                case DIRECTION.ALL:
                    AllDisable();

                    m_SoilLD.gameObject.SetActive(true);
                    m_SoilRD.gameObject.SetActive(true);
                    m_SoilRU.gameObject.SetActive(false);
                    m_SoilLU.gameObject.SetActive(false);
                    if (underDir == BoolCache.True)
                    {
                        m_SoilCenter.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_SoilCenter.gameObject.SetActive(false);
                    }
                    break;
            }
        }
        else
        {
            // When not fixed, the NONE layout is re-applied every frame rather than cached. The
            // cache is then set to NONE and False, so once the object is fixed, a NONE result with
            // nothing underneath skips the switch, because this same layout is already showing.
            AllEnable();
            m_SoilLD.gameObject.SetActive(false);
            m_SoilRD.gameObject.SetActive(false);
            m_SoilRU.gameObject.SetActive(true);
            m_SoilLU.gameObject.SetActive(true);
            m_SoilCenter.gameObject.SetActive(false);
            m_CachedDirection = DIRECTION.NONE;
            m_CachedUnderDirection = BoolCache.False;
        }
    }

    /// <summary>
    /// Turns on only the four fence pieces; callers set the soil themselves.
    /// </summary>
    void AllEnable()
    {
        m_LU.gameObject.SetActive(true);
        m_LD.gameObject.SetActive(true);
        m_RU.gameObject.SetActive(true);
        m_RD.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns off the four fence pieces; only the ALL case calls it.
    /// </summary>
    void AllDisable()
    {
        m_LU.gameObject.SetActive(false);
        m_LD.gameObject.SetActive(false);
        m_RU.gameObject.SetActive(false);
        m_RD.gameObject.SetActive(false);
    }
}
