/*
 * Runs the event fish dictionary dialog. Opening starts the CreateDictionary coroutine and
 * switches the BGM to the dictionary track. Closing turns the far camera back on, calls
 * FishDictionaryObject.Check and switches back to the game BGM. Button releases are routed by
 * button name: a photo opens the detail dialog and clears that fish's new state, the close button
 * only closes, and the normal button closes with a callback that opens the regular dictionary. The
 * m_IsOpenNormalDictionaryAfterClose flag is set by those buttons and read in FinishClose after
 * the dialog is deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 釣り図鑑
/// </summary>
public partial class EventFishDictionaryDialog : DialogBase
{
    public GameObject m_PhotoObject;
    private List<GameObject> m_ChachedPhotoList = new List<GameObject>();
    private bool m_IsOpenNormalDictionaryAfterClose = false;
    private Color PHOTO_BG_NORMAL = Color.white;
    private Color PHOTO_BG_COMPLEATE = new Color(1f, 0.9140625f, 0.265625f);

    /// <summary>
    /// NONE is pinned to -1, so the real views count up from 0.
    /// </summary>
    public enum DialogState
    {
        NONE = -1,
        NORMAL_VIEW,
        DICTIONARY_VIEW,
        BAITSHOP_VIEW,
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        string pattern = iButton.name;
        ItemListParam.InnerClass setting = null;

        // The switch is on the GameObject name of the released button, so renaming a button in the
        // scene drops it out of this switch.
        switch (pattern)
        {
            case "Photo":
                // The photo's parent object name is used as the item name; if the lookup fails
                // nothing happens, and the New badge also stays visible.
                if (GameController.TryGetItemByName(iButton.transform.parent.name, out setting)) {
                    UIController.OpenDialogFishDictionaryDetail(setting.ObjectName, true);
                    // Only an existing record is updated and written back; a fish with no record
                    // yet is skipped here, but its New badge is still hidden below.
                    FishingModel.FishRecord record = EventFishDictionaryController.I.GetFishRecord(setting.ObjectName);
                    if (record != null) {
                        record.isNew = false;
                        EventFishDictionaryController.I.SetFishRecord(record, setting.ObjectName, false);
                    }
                    // The button needs a child named New, because a missing child makes the
                    // .gameObject access throw.
                    iButton.transform.FindChild("New").gameObject.SetActive(false);
                }
                break;
            case "CloseButton":
                UIController.CloseDialogNonAnimation(this.name, null);
                // Clearing the flag keeps FinishClose from also opening the normal dictionary
                // after a plain close.
                m_IsOpenNormalDictionaryAfterClose = false;
                break;
            case "NormalButton":
                UIController.CloseDialogNonAnimation(this.name, OpenNormalDictionary);
                // The flag is set right after the close call, and FinishClose reads it once the
                // dialog has been deactivated.
                m_IsOpenNormalDictionaryAfterClose = true;
                break;
            case "EventPageButton":
                // Opens the event news dialog on the event fish dictionary path while this dialog
                // stays open.
                UIController.sInstance.OpenEventNewsDialog("/eventnews/showeventfishdictionary", true);
                break;
        }
    }

    /// <summary>
    /// 開く前処理
    /// </summary>
    public void BeforeAction()
    {
    }

    protected override void StartOpen()
    {
        // The dictionary contents are built by a coroutine, so they fill in over several frames
        // while the BGM fade runs.
        StartCoroutine(CreateDictionary());

        // The BGM fades out over 1 second, and only in that callback are all sound effects stopped
        // and the dictionary BGM faded in, so the two tracks play one after the other.
        SoundManager.GetInstance().FadeoutBGM(1f, () =>
        {
            SoundManager.GetInstance().StopAllSE();
            SoundManager.GetInstance().FadeinBGM(1f, BGMClips.BGM_FishDictionary_DL, null);
        });
    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
        // The far camera is off while the dialog is open, and StartClose turns it back on.
        GameController.CameraFarOff();
    }

    protected override void Opened()
    {
        CheckTouch();

        UpdateReverb();

        OverLimitCheck();
    }

    protected override void StartClose()
    {
        GameController.CameraFarOn();

        FishDictionaryObject.Check();

        SoundManager.GetInstance().FadeoutBGM(1f, () =>
        {
            SoundManager.GetInstance().StopAllSE();
            SoundManager.GetInstance().FadeinBGM(1f, BGMClips.BGM_Game_DL, null);
        });
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        // The object is deactivated first, and only then is the normal dictionary opened if the
        // flag was set.
        gameObject.SetActive(false);
        if (m_IsOpenNormalDictionaryAfterClose) {
            OpenNormalDictionary();
        }
    }

    /// <summary>
    /// 通常図鑑を開く
    /// </summary>
    public void OpenNormalDictionary() {
        UIController.OpenDialog("DialogFishDictionary");
    }

    /// <summary>
    /// Maps a fish to a 2D scale. The first group gets 1.2, the next two groups get 1.0, and any
    /// fish not listed gets 1.5. For example, FISHFISHMADAI returns (1, 1) and an unlisted fish
    /// returns (1.5, 1.5).
    /// </summary>
    public static Vector2 GetFishSize(ItemList fish)
    {
        switch (fish)
        {
            case ItemList.FISHFISHKINMEDAI:
            case ItemList.FISHFISHKIBINAGO:
            case ItemList.FISHFISHTOBIUO:
            case ItemList.FISHFISHMAAJI:
            case ItemList.FISHFISHISAKI:
            case ItemList.FISHFISHTACHIUO:
            case ItemList.FISHFISHSHIROGISU:
            case ItemList.FISHFISHHOUBOU:
            case ItemList.FISHFISHMAHAZE:
            case ItemList.FISHFISHKURUMAEBI:
            case ItemList.FISHFISHKAWAHAGI:
            case ItemList.FISHFISHONIOKOZE:
            case ItemList.FISHFISHRYUGUNOTSUKAI:
            case ItemList.FISHFISHCHOZAME:
            case ItemList.FISHFISHPIRARUCU:
                return new Vector2(1.2f, 1.2f);
            case ItemList.FISHFISHISEEBI:
            case ItemList.FISHFISHYOSHIKIRIZAME:
            case ItemList.FISHFISHKIHADAMAGURO:
            case ItemList.FISHFISHMADAI:
            case ItemList.FISHFISHMADAKO:
            case ItemList.FISHFISHROBSTER:
                return Vector2.one;
            case ItemList.FISHFISHMANBO:
            case ItemList.FISHFISHISHIDAI:
            case ItemList.FISHFISHCLAM:
                return Vector2.one;

            default:
                return new Vector2(1.5f, 1.5f);
        }
    }

    /// <summary>
    /// 実績アイコン切り替え
    /// </summary>
    /// <param name="target"></param>
    /// <param name="view"></param>
    void SetAchieveView(Transform target, bool view)
    {
        exSprite sprite = target.GetComponent<exSprite>();
        // The frame is looked up by name in the sprite's current atlas, so that atlas must contain
        // both achieve_on and achieve_off.
        int spriteIndex = sprite.atlas.GetIndexByName(view ? "achieve_on" : "achieve_off");
        sprite.SetSprite(sprite.atlas, spriteIndex, false);

        // The Light child is shown only in the on state, and a missing Light child makes this line
        // throw.
        target.FindChild("Light").gameObject.SetActive(view);
    }

    /// <summary>
    /// A record counts as new if any of its three achievements has state 1 or 2, or if isNew is
    /// set. A null record is never new. For example, achieve2_state 2 with isNew false returns
    /// true.
    /// </summary>
    private bool IsNew(FishingModel.FishRecord record) {
        if (record == null) {
            return false;
        }

        return record.achieve1_state == 1
            || record.achieve1_state == 2
            || record.achieve2_state == 1
            || record.achieve2_state == 2
            || record.achieve3_state == 1
            || record.achieve3_state == 2
            || record.isNew;
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
