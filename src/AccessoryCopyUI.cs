/*
 * Drives the screen that copies one accessory set onto every character. OpenUI records the calling
 * dialog, retains the materials' textures and shows the object, and CloseUI hides it and releases
 * them. While the screen is open, the close button hands control back to the dialog through
 * OnFinishCopy. The copy-to-all button takes the dialog's accessory list and reapplies it to each
 * character that CatController returns.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アクセサリーのコピー画面を表示するクラス
/// </summary>
public class AccessoryCopyUI: MonoBehaviour {
	static AccessoryCopyUI _sInstance;
    
	/// <summary>
	/// 使用マテリアル一覧
	/// </summary>
	[SerializeField]
	private Material[] m_UsedMaterial;// 使用マテリアルの配列

	/// <summary>
	/// シングルトンインスタンス
	/// </summary>
    public static AccessoryCopyUI sInstance {
        // Found on first access and then cached. It needs a GameObject named UI with a child
        // UIAccessoryCopy that carries this component, or the lookup throws.
        get {
            if( _sInstance == null ) {
				_sInstance = GameObject.Find( "UI" ).transform.Find( "UIAccessoryCopy" ).GetComponent<AccessoryCopyUI>();
            }
            return _sInstance;
        }
    }
	#region 判定用変数
	private bool m_IsModeActive;// コピーが機能中かどうか
	public bool IsModeActive {
		get {
			return m_IsModeActive;
		}
	}
	#endregion
	
	private AccessoryDialogBase m_ParentDialog;// 親のアクセサリ着替え画面

	/// <summary>
	/// アクセサリのコピーを開始する
	/// </summary>
	/// <param name="accessoryDialog">呼び出し元ダイアログ</param>
	public void OpenUI( AccessoryDialogBase accessoryDialog ) {
		// 呼び出し元保存
		m_ParentDialog = accessoryDialog;
		// テクスチャのロード
		LoadTexture();
		// UI設定
		SetUpUI();
		m_IsModeActive = true;

        gameObject.SetActive(true);
	}

	/// <summary>
	/// アクセサリのコピーを終了する
	/// </summary>
	public void CloseUI() {
        // The activeSelf check turns a second close into a no-op, so textures retained by OpenUI
        // are released only once.
        if ( gameObject.activeSelf ) {
			m_IsModeActive = false;
			// テクスチャのアンロード
            UnloadTexture();
            gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// ボタンが押されたときのイベント
    /// </summary>
    /// <param name="iButton"></param>
    public void ButtonReleased( ButtonManager iButton )
    {
		List<Accessory> buttonUsedAccessoryList;// ボタンが押された場合のアクセサリーリスト

        // ボタンから名称を判別
        switch ( iButton.name )
        {
        // コピー終了ボタンが押された場合
		case "CloseButton":
			// 終了後の処理へ
			m_ParentDialog.OnFinishCopy();
			break;
		// 全員に着用ボタンが押された場合
		case "AllCopyButton":
			// 更新先のアクセサリリスト取得
			buttonUsedAccessoryList = GetAccessoryList();
			// Each character is cleared before the list is applied, so accessories it wore before
			// do not stay alongside the copied ones.
			foreach( CharacterAccessoryManager charAcc in CatController.GetCharacterAccessory( true ) ) {
				charAcc.UnSetAccessoryAll();
				charAcc.SetAccessories( buttonUsedAccessoryList, true );
			}
			break;
        }
    }
    #region ユーザインターフェースの制御
	public void SetUpUI() {
    }
    #endregion
    /// <summary>
	/// アクセサリリストを取得する
    /// </summary>
    /// <returns>アクセサリーリスト</returns>
	public List<Accessory> GetAccessoryList() {
    	// Only OpenUI sets m_ParentDialog, so this must run after OpenUI.
    	return m_ParentDialog.GetAccessoriesList();
    }
	#region テクスチャの制御
	/// <summary>
	/// テクスチャのロード
	/// </summary>
    void LoadTexture() {
        foreach( Material material in m_UsedMaterial ) {
            TextureManager.Retain( material );
        }
    }
	/// <summary>
	/// テクスチャのアンロード
	/// </summary>
    void UnloadTexture() {
        foreach( Material material in m_UsedMaterial ) {
            TextureManager.Release( material );
        }
    }
	#endregion
}
