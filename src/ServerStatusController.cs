/*
 * Keeps an estimate of the server clock and loads server parameters. SetServerTime records the
 * latest server UNIX timestamp together with local clock readings, and the GetCurrentServerTime
 * variants add the time elapsed since then. While no timestamp is known, GetServerTime starts a
 * round of up to three requests two seconds apart; a later call after a failed round can show the
 * no-network dialog. Awake also starts a loop that asks for the time again every 180 seconds, and
 * SetServerStatus fetches /parameter/get for the game systems.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServerStatusController : MonoBehaviour
{
    public static ServerStatusController sInstance;

    /// <summary>
    /// The static helpers start coroutines on sInstance, so they depend on this assignment.
    /// </summary>
    void Awake()
    {
        sInstance = this;

        StartCoroutine(WaitForUpdateServerTime());
    }

    private static System.DateTime GetServerDateTime()
    {
        return ConvertTimeStamp(GetServerTime());
    }

    /// <summary>
    /// UNIXタイムスタンプをローカル時間の日時にして返す
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    private static System.DateTime ConvertTimeStamp(int timeStamp)
    {
        //変換結果
        System.DateTime result = new System.DateTime();

        //UNIXエポック時*
        System.DateTime defEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);

        result = defEpoch.AddSeconds(timeStamp);

        //ローカル時間*
        result = result.ToLocalTime();

        return result;
    }

    /// <summary>
    /// Falls back to the device's local clock until a server time has been received; the
    /// extrapolated value is computed first, and that call may itself start a time request.
    /// </summary>
    public static System.DateTime GetCurrentServerTime()
    {
        System.DateTime result = GetCurrentServerTimeBySinceTime();


        if (server_time == 0) return System.DateTime.Now;
        return result;
    }

    //ゲーム開始からの起動時間で計算する場合
    public static System.DateTime GetCurrentServerTimeByGameTime()
    {
        float diffSec = Time.time - start_time;
        long diffMSec = (long)(diffSec * 1000) * 10000;

        System.DateTime result = GetServerDateTime();
        result = result.AddTicks(diffMSec);
        return result;
    }

    /// <summary>
    /// Uses the device's UTC clock, so changing the device time shifts the result.
    /// </summary>
    public static System.DateTime GetCurrentServerTimeByUtcTime()
    {
        long diffMSec = System.DateTime.UtcNow.Ticks - start_utc_time.Ticks;
        System.DateTime result = GetServerDateTime();
        result = result.AddTicks(diffMSec);
        return result;
    }

    /// <summary>
    /// Returns the last received timestamp as it is, with no elapsed time added.
    /// </summary>
    public static System.DateTime GetCurrentServerTimeByRealTime()
    {
        var time = ServerStatusController.GetServerTime(true) ;

        System.DateTime result = ConvertTimeStamp(time);

        return result;
    }

    /// <summary>
    /// Adds the whole seconds of unscaled time since SetServerTime; the cast truncates, so 2.9 s
    /// adds 2.
    /// </summary>
    public static System.DateTime GetCurrentServerTimeBySinceTime()
    {
        var time = GetServerTime() + (int)(Time.realtimeSinceStartup - since_time);
        System.DateTime result = ConvertTimeStamp(time);
        return result;
    }

    /// <summary>
    /// Last server UNIX timestamp in seconds; 0 means none has been received yet.
    /// </summary>
    static int server_time = 0;
    static float start_time = 0;
    static System.DateTime start_utc_time;
    static float start_real_time = 0;
    static float since_time = 0;
    /// <summary>
    /// realtimeSinceStartup at the last periodic refresh; it stays 0 until the first one.
    /// </summary>
    static float game_time = 0;

    /// <summary>
    /// Attempts made in the current round of server-time requests; 0 when no round is running.
    /// </summary>
    static int request_count = 0;

    /// <summary>
    /// Returns 0 while the time is unknown. The first such call starts a round, and calls during
    /// the round add nothing. After three failed attempts, the next call resets the count and, if
    /// asked, shows the no-network dialog; the call after that starts a new round.
    /// </summary>
    public static int GetServerTime(bool showNoNetworkDialog = true)
    {
        //現在時間が0の場合はリクエスト
        if (server_time == 0)
        {
            if (request_count == 0)
            {
                //サーバー時間が取得できていない場合はリクエスト
                sInstance.StartCoroutine(sInstance.WaitForNextReqeust());
            }
            else if (request_count >= 3)
            {
                request_count = 0;
                if (showNoNetworkDialog) WebRequest.sInstance.ShowNoNetworkDialog();
            }
        }
        return server_time;
    }

    /// <summary>
    /// A timestamp older than the stored one is ignored; an equal or newer one replaces it and
    /// restarts every elapsed-time baseline.
    /// </summary>
    public static void SetServerTime(int serverTime)
    {
        //過去の時間は無視
        if (serverTime < server_time) return;

        server_time = serverTime;
        start_time = Time.time;
        start_utc_time = System.DateTime.UtcNow;
        start_real_time = RealTime.time;
        since_time = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Runs one attempt: asks WebRequest for the time, waits 2 s, and chains the next attempt if
    /// the time is still 0 and fewer than 3 have been made; success ends the round by zeroing the
    /// count.
    /// </summary>
    IEnumerator WaitForNextReqeust()
    {
        request_count++;

        WebRequest.sInstance.GetServerTime();

        yield return new WaitForSeconds(2);

        if(server_time == 0)
        {
            if (request_count < 3) sInstance.StartCoroutine(sInstance.WaitForNextReqeust());
        }
        else
        {
            request_count = 0;
        }
    }

    /// <summary>
    /// Each cycle ends by starting a new copy of itself, so the refresh continues for as long as
    /// this component runs coroutines.
    /// </summary>
    IEnumerator WaitForUpdateServerTime()
    {
        float sinceTime = Time.realtimeSinceStartup - game_time;

        yield return new WaitForSeconds(180);

        sinceTime = Time.realtimeSinceStartup - game_time;

        //一回も起動していないとき、
        //差分が180秒を超えている時
        //なぜかsinceTimeの値が小さくなることがあるためそれへの対応
		if (game_time == 0 || sinceTime >= 180)
        {
            game_time = Time.realtimeSinceStartup;

            WebRequest.sInstance.GetServerTime();
        }
        StartCoroutine(WaitForUpdateServerTime());
    }

    /// <summary>
    /// True when any installed package name exactly equals an entry of cheatList.
    /// </summary>
    private bool CheckCheatPackageName(string[] cheatList)
        {
            string[] packages = CheatDetectorTool.GetInstalledPackages();

            foreach (string c in cheatList)
            {

                foreach (string p in packages)
                {
                    if (c.Equals(p))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

    /// <summary>
    /// Posts the user id to /parameter/get as a single attempt. On success the parameters go to the
    /// game systems and the default UI view is enabled; on failure the same UI is enabled with
    /// defaults. No error message is passed, so a failure calls the second lambda directly rather
    /// than through a dialog.
    /// </summary>
    public void SetServerStatus()
    {
        SetConnectionIcon(UIController.sInstance.m_NetworkConnectPanel.activeSelf);

        //サーバーからパラメータ取得
        Dictionary<string, string> strPost = HTTP.MakePostParams2(
            "userId", PlayerController.GetUserId().ToString()
            );

        HTTPRequest2.I.RequestAPI<ServerParameterModel>("/parameter/get", strPost, (result) =>
        {
            if (DebugFunction.m_EnableClientEvent)
            {
                // When DebugFunction.m_EnableClientEvent is set, the result is passed by ref, so
                // it can be changed before any system reads it.
                EventFunction.SetServerStatus(ref result);
            }

            //ライオン店長のフードセットリスト読み込み
            OrderIsland1CatManager.SetLotItemList(result);
            //投げ銭モードの時の最大お得確認
            OrderPresentSettingsModel.SetServerParameters(result);
            //魚釣りレアフィッシュ出現間隔
            FishingController.sInstance.RAREFISH_SPAWN_INTERVAL = result.RareFishInterval;

            //ネコタウンの全ネコ収集イベント
            EventController.SetServerEventParameters(result);

            // 花壇 追加 
            FlowerBedSettingsModel.SetServerFlowerParameters(result);

            // マタタビ実装
            ExplorerParameterModel.SetServerExplorerParameters(result);

            // 漁船キャンペーンイベント実装
            FisherySettingsModel.SetServerFisheryParameters(result);

            // ショップタブの表示制御実装
            ShopLayoutSettings.I.SetServerShopLayoutParameters(result.shop);

            // 拡張ボタンとテキストの設定 大きい"+"ボタン
            UIController.sInstance.SetUIButtonSettings( result.uiButton );
            UIController.sInstance.EnableDefaultUIView();

            EventFishDictionarySettings.I.SetServerEventModel(result.EVENT_FISH_DICTIONARY);
            if (ServerParamManager.I != null)
            {
                ServerParamManager.I.SetParam(result);
                ServerParamManager.I.OnLoadComplete(true);
            }

            SetConnectionIcon(true);
        }, () =>
        {
            if (EventController.sInstance != null)
            {
                //キャンペーン情報
                EventController.sInstance.ResetCampaignParameter();

                EventController.sInstance.ShopDecoPartsUpdateForOffline();//オフラインでのデコ
            }


            // マタタビ実装
            ExplorerParameterModel.IsEnable = false;

            if (ServerParamManager.I != null)
            {
                ServerParamManager.I.SetDefault();
                ServerParamManager.I.OnLoadComplete(false);
            }

            ShopLayoutSettings.I.SetServerShopLayoutParameters();

            // 拡張ボタンとテキストの設定 大きい"+"ボタン
            UIController.sInstance.SetUIButtonSettings( null );
            UIController.sInstance.EnableDefaultUIView();

            Debug.LogError("Request Error!!!!");

            SetConnectionIcon(true);
        }, null, true);
    }

    /// <summary>
    /// Both request outcomes end by setting this to true.
    /// </summary>
    void SetConnectionIcon(bool visible)
    {
        WebRequest.sInstance.m_VisibleConnectingPanel = visible;
    }
}
