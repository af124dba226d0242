/*
 * Shows a bobbing popup that loops through up to four item sprites. It grows, shows each item in
 * turn, shrinks, waits hidden, then grows again. SetOpenParam switches the loop on or off and
 * supplies the items. Update then bobs the popup and runs one step of the state machine per frame.
 * All timing adds fixed amounts per frame rather than Time.deltaTime.
 */
using UnityEngine;

public class OrderCatPopupManager : MonoBehaviour
{
    private float m_CloseWateTime = 20.0f;
    private float m_ChangeItemTime = 10.0f;

    /// <summary>
    /// NONE is -1, so the unassigned m_PopupState field starts at 0, which is OPEN, and the first
    /// open grows the popup.
    /// </summary>
    private enum PopupState
    {
        NONE = -1,
        OPEN,
        OPENED,
        CLOSE,
        CLOSED,
    }

    public exSprite m_ItemSprite;

		private exAtlas m_ItemAtlas;

    //OpenPopup用
    private bool m_OpenParam;

    private int m_ViewItemNum;
    private float m_OpenAnimDeltaTime;
    private PopupState m_PopupState;

    //OpenedPopup用
    private float m_WaitDeltaTime;
    private ItemList[] m_Items = new ItemList [4];

    //AlwaysAnimation用
    private float m_AlwaysAnimationDeltaTime; //0.f ～ 1.f

    private bool m_AlwaysAnimationSwitcher;

		private void Start()
		{
			this.m_ItemAtlas = this.m_ItemSprite.atlas;
			// Zero scale hides the popup until OpenPopup grows it.
			this.transform.localScale = Vector3.zero;
		}

		// Update is called once per frame.
		private void Update()
		{
			if (!this.m_OpenParam)
			{
				return;
			}

			this.AlwaysAnimation();

			switch (this.m_PopupState)
			{
				case PopupState.OPEN:
					this.OpenPopup();
					break;
				case PopupState.OPENED:
					this.OpenedPopup();
					break;
				case PopupState.CLOSE:
					this.ClosePopup();
					break;
				case PopupState.CLOSED:
					this.ClosedPopup();
					break;
				default:
				break;
			}
		}

    public void AlwaysAnimation()
    {
        // Moves 0.05 per frame and reverses at 0 and 1, so each rise or fall of the 0.1 bob takes
        // about 20 frames; Lerp clamps values past either end.
        m_AlwaysAnimationDeltaTime += !m_AlwaysAnimationSwitcher ? -0.05f : 0.05f;

        this.transform.localPosition = Vector3.Lerp(new Vector3(-0.9f, 2.0f, 0), new Vector3(-0.9f, 2.1f, 0), m_AlwaysAnimationDeltaTime);

        if (m_AlwaysAnimationSwitcher && m_AlwaysAnimationDeltaTime >= 1.0f)
        {
            m_AlwaysAnimationSwitcher = false;
        }
        else if (!m_AlwaysAnimationSwitcher && m_AlwaysAnimationDeltaTime <= 0.0f)
        {
            m_AlwaysAnimationSwitcher = true;
        }
    }

    public void SetOpenParam(bool param, ItemList[] items)
    {
        m_OpenParam = param;
        // The array is stored by reference and needs at least four entries, as OpenedPopup reads
        // indices 0 to 3; state and counters are not reset here, so reopening resumes where the
        // loop stood.
        m_Items = items;
        if (m_OpenParam)
            this.gameObject.SetActive(true);
        else
            this.gameObject.SetActive(false);
    }

    private void OpenPopup()
    {
        // Steps of 0.2 grow the scale from zero to one over about five frames.
        m_OpenAnimDeltaTime += 0.2f;

        this.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, m_OpenAnimDeltaTime);

        if (m_OpenAnimDeltaTime >= 1.0f)
        {
            m_OpenAnimDeltaTime = 0.0f;
            m_PopupState = PopupState.OPENED;
        }
    }

    private void OpenedPopup()
    {
        m_WaitDeltaTime += 0.1f;

        // With m_ChangeItemTime 10 and 0.1 per frame, each slot lasts about 100 frames and the
        // popup closes after about 400. A slot holding NONE leaves the previous sprite shown.
        // m_ViewItemNum stops slots 1 to 3 from resetting the sprite every frame, while slot 0
        // sets it on each frame of its window.
        if (m_WaitDeltaTime >= m_ChangeItemTime * 4)
        {
            m_PopupState = PopupState.CLOSE;
            m_ViewItemNum = 0;
            m_WaitDeltaTime = 0;
        }
        else if (m_WaitDeltaTime >= m_ChangeItemTime * 3)
        {
            if (m_Items [3] != ItemList.NONE && m_ViewItemNum != 3 )
            {
                m_ViewItemNum = 3;
							SpriteUtility.SetItemSprite(this.m_ItemSprite, m_Items[3], ItemMaterialType.Default);
            }
        }
        else if (m_WaitDeltaTime >= m_ChangeItemTime * 2)
        {
            if (m_Items [2] != ItemList.NONE && m_ViewItemNum != 2)
            {
                m_ViewItemNum = 2;
							SpriteUtility.SetItemSprite(this.m_ItemSprite, m_Items[2], ItemMaterialType.Default);
            }
        }
        else if (m_WaitDeltaTime >= m_ChangeItemTime)
        {
            if (m_Items [1] != ItemList.NONE && m_ViewItemNum != 1)
            {
                m_ViewItemNum = 1;
							SpriteUtility.SetItemSprite(this.m_ItemSprite, m_Items[1], ItemMaterialType.Default);
            }
        }
        else if (m_WaitDeltaTime >= 0.0f)
        {
            if (m_Items [0] != ItemList.NONE)
            {
                m_ViewItemNum = 0;
							SpriteUtility.SetItemSprite(this.m_ItemSprite, m_Items[0], ItemMaterialType.Default);
            }
        }
    }

    private void ClosePopup()
    {
        m_OpenAnimDeltaTime += 0.2f;

        this.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, m_OpenAnimDeltaTime);

        if (m_OpenAnimDeltaTime >= 1.0f)
        {
            m_OpenAnimDeltaTime = 0.0f;
            m_PopupState = PopupState.CLOSED;
					// Restores the first item so the next open starts from it.
					SpriteUtility.SetItemSprite(this.m_ItemSprite, m_Items[0], ItemMaterialType.Default);
        }
    }

    private void ClosedPopup()
    {
        m_WaitDeltaTime += 0.1f;

        // About 200 steps of 0.1 reach m_CloseWateTime 20 before reopening; the counter starts
        // from zero because OpenedPopup cleared it on closing.
        if (m_WaitDeltaTime >= m_CloseWateTime)
        {
            m_WaitDeltaTime = 0.0f;
            m_PopupState = PopupState.OPEN;
        }
    }
}
