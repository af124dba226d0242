/*
 * Slides a panel up into place. The position at Start counts as open and a point 180 units lower
 * as closed, and after StartOpen, Update lerps from closed to open.
 */
using UnityEngine;

public class FacilityReserveAnimation : MonoBehaviour
{
    public enum UIState
    {
        NONE = -1,
        OPENING,
        OPENED,
    }

    private Vector3 m_ClosedPosition;               // 閉じているときの座標
    private Vector3 m_OpenedPosition;               // 開いている時の座標
    private float m_DeltaTime = 0.0f;               // 蓄積時間
    private UIState m_UIState = UIState.NONE;      // UIStateの現在地
    void Start() 
    {

        //初期のポジションを開いている時のポジションとして保持する
        m_OpenedPosition = transform.localPosition;
        //少し下げた値を閉じているとき座標として登録する
        m_ClosedPosition = new Vector3(m_OpenedPosition.x, m_OpenedPosition.y - 180.0f, m_OpenedPosition.z);
    }
    void Update()
    {
        if (UIState.OPENING == m_UIState)
        {
            OpenUIAnimation();
        }
    }

    public void StartOpen()
    {
        m_UIState = UIState.OPENING;
    }

    public void OpenUIAnimation()
    {
        // Progress runs four times faster than real time, so the slide takes about 0.25 seconds;
        // it is zeroed at the end so a later StartOpen replays from the closed point.
        m_DeltaTime += Time.deltaTime * 4.0f;
        transform.localPosition = Vector3.Lerp(m_ClosedPosition, m_OpenedPosition, m_DeltaTime);
        if (1.0f <= m_DeltaTime)
        {
            m_DeltaTime = 0.0f;
            m_UIState = UIState.OPENED;
        }
    }

    public void Close()
    {
        // Snaps down without changing m_UIState.
        transform.localPosition = m_ClosedPosition;
    }
}
