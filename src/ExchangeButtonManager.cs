/*
 * Drives the exchange shortcut button. A model given through SetUIButtonModel supplies the
 * exchange id, background color, icon file name and icon scale. At Start and then about once a
 * second, the sprites and collider are shown only when a model is set, the player is not on a
 * friend island and is at level 10 or above. A new icon load starts whenever the file name
 * changes. Each frame the icon renderer stays hidden until the dynamic sprite has finished loading
 * and blitting. A tap requests the exchange data and opens the exchange dialog, or the network
 * error dialog on failure.
 */
using UnityEngine;

public class ExchangeButtonManager : MonoBehaviour
{
    public static ExchangeButtonManager sInstance;

    [SerializeField]
    private exSprite m_ButtonSprite;

    [SerializeField]
    private exSprite m_IconSprite;

    [SerializeField]
    private Renderer m_IconSpriteRenderer;

    [SerializeField]
    private BoxCollider m_BoxCollider;

    // model
    private Drarivan.Models.ExchangeUIButtonModel m_Model = null;

    private float m_UpdateOnSecTimer = 0.0f;

    public void OnTap(ButtonManager button)
    {
        // ボタンに紐づいているモデルの交換IDで交換所を開く
        if (this.m_Model != null) {
            // Nothing happens on tap until a model has been assigned.
            Drarivan.Models.Apis.ShowExchange query = new Drarivan.Models.Apis.ShowExchange(this.m_Model.exchangeId);
            query.SetWaitSignal(false);
            query.Request((Drarivan.Error error, ExchangeDataModel _data) => {
                if (error.hasError) {
                    UIController.OpenNetworkErrorDialog(null, null);
                }
                else {
                    UIController.OpenExchange(_data, (ExchangeDialog.CloseStatus _state) => { }, true);
                }
            });
        }
    }

    void Awake()
    {
        sInstance = this;
    }

    void Start ()
    {
        this.UpdateDisplayState();
    }

    void Update ()
    {
        // １秒に１度だけ表示状態のチェックを行う
        this.m_UpdateOnSecTimer += Time.deltaTime;
        // The timer is reset to 0 rather than reduced by one second, so each check comes just over
        // a second after the previous one.
        if (1.0f < this.m_UpdateOnSecTimer)
        {
            this.m_UpdateOnSecTimer = 0.0f;
            this.UpdateDisplayState();
        }

        // テクスチャのサイズに合わせてスプライトを合わせる。
        if ( this.m_IconSprite.IsLoadComplete() && this.m_Model != null ){
            this.m_IconSprite.scale = new Vector2( this.m_Model.scale.x, this.m_Model.scale.y );
            if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(this.m_IconSprite)) {
                this.m_IconSpriteRenderer.enabled = true;
            }
        }else if( !this.m_IconSprite.IsLoadComplete()){
            this.m_IconSpriteRenderer.enabled = false;
        }

    }

    // ボタンの状態を切り替えます
    private void UpdateDisplayState()
    {
        if (this.IsDisplayEnable() && this.m_Model != null ) {
            this.m_ButtonSprite.enabled = true;
            this.m_IconSprite.enabled   = true;
            this.m_BoxCollider.enabled  = true;

            // 背景色変更
            this.m_ButtonSprite.color = this.m_Model.bgColor;

            // アイコン変更
            if ( m_IconSprite.textureName != m_Model.fileName) {

                // Any load still in flight is cancelled before the new file is requested. The
                // renderer is hidden until Update sees the new load finish, so the old or partial
                // icon is not shown.
                m_IconSprite.CancelLoad();
                SpriteUtility.SetSpriteFromName(this.m_IconSprite, m_Model.fileName, ItemMaterialType.Default);
                m_IconSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.DIALOG);

                m_IconSprite.scale = m_Model.scale;
                m_IconSpriteRenderer.enabled = false;
            }

        } else {
            this.m_ButtonSprite.enabled = false;
            this.m_IconSprite.enabled   = false;
            this.m_BoxCollider.enabled  = false;
        }
    }

    // モデル対応付け
    public void SetUIButtonModel(Drarivan.Models.UIButtonModel model)
    {
        // The cast throws InvalidCastException if a different UIButtonModel subtype is passed.
        this.m_Model = (Drarivan.Models.ExchangeUIButtonModel)model;
    }
    public Drarivan.Models.ExchangeUIButtonModel GetExchangeUIButtonModel()
    {
        return this.m_Model;    
    }

    // 交換ボタンの表示判定
    private bool IsDisplayEnable()
    {
        // 友達の島では常に非表示
        if (FriendIslandController.In()) {
            return false;
        }

        // プレイヤーレベルが一定以下で表示しない
        if (PlayerController.sInstance.m_Level < 10) {
            return false;
        }

        return true;
    }
}
