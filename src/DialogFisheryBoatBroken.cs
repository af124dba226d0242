/// <summary>
/// Shows the broken state of the boat the fishery is using. SetUp reads FisheryController's current
/// boat, shows its broken image and hint icon, and fills in the repair time. Closing it also
/// notifies the repair tutorial if that tutorial has not finished.
/// </summary>
public class DialogFisheryBoatBroken : DialogBase {
    [UnityEngine.SerializeField]
    private exSprite m_BoatIcon;
    [UnityEngine.SerializeField]
    private TextMeshHelper m_Price;
    [UnityEngine.SerializeField]
    private SoundManager.SE m_OpenSE;
    [UnityEngine.SerializeField]
    private exAtlas m_Atlas;
    private ItemList m_BoatItem = ItemList.NONE;
    public DialogFisheryBoatBroken() {
    }
    protected override void StartOpen() {
    }
    protected override void Open() {
    }
    protected override void FinishOpen() {
    }
    protected override void Opened() {
        // CheckTouch is inherited from DialogBase and runs only once the dialog has finished
        // opening.
        this.CheckTouch();
    }
    protected override void StartClose() {
    }
    protected override void Close() {
    }
    protected override void FinishClose() {
        // Clearing the boat and deactivating here leaves the dialog blank until the next SetUp.
        this.m_BoatItem = ItemList.NONE;
        this.gameObject.SetActive(false);
    }
    public override void ButtonReleased(ButtonManager iButton) {
        switch (iButton.name) {
        case "CloseButton":
            UIController.CloseDialog(this.name, null);
            // The tutorial is told about the close only while "RepairFishery" has not been marked
            // ended.
            if (!TutorialController.IsTutorialEnd("RepairFishery")) {
                Tutorial_RepairFishery.OnCloseDialog();
            }
            break;
        }
    }
    public void SetUp() {
        ItemList usingBoat = FisheryController.sInstance.m_UsingBoat;
        // With no boat in use, nothing is changed, so the sprites and timer keep whatever they
        // showed last.
        if (usingBoat != ItemList.NONE) {
            ItemIconSprite boatSprite = this.transform.FindChild("BoatSprite").GetComponent<ItemIconSprite>();
            // The broken image is found by the boat's enum name plus "_BROKEN".
            boatSprite.SetImage(usingBoat.ToString() + "_BROKEN", null);
            boatSprite.SetColor(new UnityEngine.Color32(255, 255, 255, 255));
            ItemIconSprite hintSprite = this.transform.FindChild("Hint/Sprite").GetComponent<ItemIconSprite>();
            hintSprite.SetSprite(usingBoat, null);
            hintSprite.SetColor(new UnityEngine.Color32(255, 255, 255, 255));
            this.SetTimer(usingBoat);
        }
    }
    private void SetTimer(ItemList item) {
        UnityEngine.Transform info = this.transform.FindChild("Info");
        // The repair time comes from the boat FisheryController reports as in use, not from the
        // item argument.
        FisheryBoatParam.Param boatParam = FisheryController.sInstance.GetUsingBoatParamByName();
        string timeText = UIUtility.ConvertTime(boatParam.RepairTime, true);
        TextMeshHelper counterFont = info.FindChild("Time/CounterFont").GetComponent<TextMeshHelper>();
        counterFont.SetText(timeText);
    }
    public SoundManager.SE GetSE() {
        return this.m_OpenSE;
    }
    public override bool IsMoneyEnable() {
        return false;
    }
}
