/*
 * Keeps the server's upgrade event master list in PlayerPrefs as JSON under one key. SaveMaster
 * writes it, LoadMaster reads it back or returns null, and ClearSave removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public static class UpgradeEventLocalSaveManager
{
    /// <summary>
    /// DecorationMasterに関連するサーバーから取得するイベントのデータのキー
    /// </summary>
    private const string UPGRADE_MASTER_KEY = "UPGRADE_MASTER_KEY";

    /// <summary>
    /// 渡されたエベントのデータをローカルセーブする
    /// </summary>
    /// <returns><c>true</c> バックアップに成功した。<c>false</c> バックアップに失敗した。</returns>
    /// <param name="master">Master.</param>
	public static bool SaveMaster(List<UpgradeEventResModel> master)
    {
        // Nothing is written while FriendIslandController.In() is true, and the call reports
        // failure.
        if (FriendIslandController.In())
        {
            return false;
        }

        var json = Drarivan.JSONSerializer.Serialize(master);
        // An empty serialization is not stored, so any previously saved list stays in place.
        if (!string.IsNullOrEmpty(json))
        {
            // PlayerPrefs holds this in memory until PlayerPrefs.Save runs or the application
            // quits normally.
            PlayerPrefs.SetString(UPGRADE_MASTER_KEY, json);
            return true;
        }
        return false;
    }

    /// <summary>
    /// ローカルのセーブをロードしてイベントデータを返す。
    /// ドキュメントの中に、取得するためのデータがない場合、nullを返す
    /// </summary>
    /// <returns>The master.</returns>
	public static List<UpgradeEventResModel> LoadMaster()
    {
        if (PlayerPrefs.HasKey(UPGRADE_MASTER_KEY))
        {
            var it = PlayerPrefs.GetString(UPGRADE_MASTER_KEY);
            // An empty stored string is treated the same as a missing key.
            if (!string.IsNullOrEmpty(it))
            {
				return Drarivan.JSONSerializer.Deserialize<List<UpgradeEventResModel>>(it);
            }

        }
        return null;
    }

    public static void ClearSave()
    {
        PlayerPrefs.DeleteKey(UPGRADE_MASTER_KEY);
    }

}
