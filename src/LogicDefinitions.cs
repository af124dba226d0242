using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// 功能類型
/// </summary>
public enum FunctionType
{ 
    /// <summary>
    /// Every value here is implicit and follows declaration order, with NONE = 0. Inserting or
    /// reordering a member shifts every later number, so new entries belong at the end if these
    /// values are ever stored or exchanged as integers.
    /// </summary>
    NONE,
    EXPLORER,
    FISHERY,
    RYOTEI,
    SUSHI,
    SNS_TWITTER,
    FLOURSHOP,
    FLOWER,
    CANDYMAKER,
    PUMPKIN,
    AUTUMN_FLOWER,
    FLOWERBOOK,
    SECOND_ISLAND,
    MISSION,
    SECOND_ANNIVERSARY,
    DRESSMAKER,
    BENTO,
    PASTASHOP,
	FACILITY_ENHANCE,
    GELATOSHOP,
    TRAVELER,
    MUSHROOMSHOP,
    PUZZLE_EVENT,
    FISHBAIT14,
    SERIAL_INPUT,
    SERIAL_INPUT_HIDE,
    FB_FUNCTION,
    YOUME_CHAT,
    SkipWebpage,
    WgCoconut,
    WgMushroom,
}

/// <summary>
/// HTTPLogicError
/// </summary>
public enum HTTPLogicError
{
    /// <summary>資料庫參數異常</summary>
    ERROR_001001,
    /// <summary>當地玩家清單無資料</summary>
    ERROR_002001,
    /// <summary>當地玩家清單填寫不完整</summary>
    ERROR_002002,
    /// <summary>探險隊-經驗值參數異常</summary>
    ERROR_003001,
    /// <summary>探險隊-等級參數異常</summary>
    ERROR_003002,
    /// <summary>探險隊-生命力參數異常</summary>
    ERROR_003003,
    /// <summary>探險隊-所持金參數異常</summary>
    ERROR_003004,
    /// <summary>探針訊息-探針地點異常</summary>
    ERROR_003005,
    /// <summary>探針訊息-探針物件ID異常</summary>
    ERROR_003006,
    /// <summary>探針訊息-探針物件參數異常</summary>
    ERROR_003007,
    /// <summary>探險隊-探針地點參數異常</summary>
    ERROR_003008,
    /// <summary>姓名異常</summary>
    ERROR_004001,
    /// <summary>UUID欄位找不到對應資料(license)</summary>
    ERROR_004002,
    /// <summary>UUID欄位找不到對應資料(key)</summary>
    ERROR_004003,
    /// <summary>沒有此功能之執照</summary>
    ERROR_004004,
    /// <summary>沒有此功能之執照模塊</summary>
    ERROR_004005,
    /// <summary>鑰匙資料更新失敗</summary>
    ERROR_004006,
    /// <summary>任務條件未達成</summary>
    ERROR_004007,
    /// <summary>酬謝物品欄位填寫錯誤</summary>
    ERROR_004008,
    /// <summary>酬謝物品ID為0</summary>
    ERROR_004009,
    /// <summary>鑰匙需要達成的任務</summary>
    ERROR_004010
}

/// <summary>
/// 魚的稀有度
/// </summary>
public enum FishRare 
{
	/// <summary>
	/// The values run from SS = 0 to E = 6, so a smaller number means a rarer fish. Comparing
	/// rarities as integers is the reverse of the grade order, and adding a grade in the middle
	/// renumbers every grade below it.
	/// </summary>
	SS,
	S,
	A,
	B,
	C,
	D,
	E,
}

/// <summary>
/// 成就目標種類
/// </summary>
public enum FishingAchievementType
{
	/// <summary>
	/// NONE is set to -1, so default(FishingAchievementType) and an uninitialised field are both
	/// SCALE (0), not NONE. Code that means "no goal" has to assign NONE explicitly.
	/// </summary>
	NONE = -1,
	SCALE = 0,
	COUNT = 1,
	ROD = 2,
	NOMISS = 3
}

/// <summary>
/// 好友分組
/// </summary>
public enum FriendGroup
{
	/// <summary>
	/// These values are the keys of FriendGroupList and FriendGroupDict. Renaming a member changes
	/// its ToString() text, but the numbers 0 and 1 stay fixed.
	/// </summary>
	可邀請的朋友 = 0,
	遊戲中好友 = 1,
}

/// <summary>
/// Members after NONE are numbered implicitly from 1, so MAX comes out at 38 and is one more than
/// the highest facility (MUSHROOMSHOP = 37). An array of length MAX can therefore be indexed
/// directly by any id, with slot 0 left for NONE. New facilities must go before MAX so that it
/// keeps tracking the count.
/// </summary>
public enum FACILITY_ID
{
    /// <summary>
    /// 無設定
    /// </summary>
    NONE = 0,
    /// <summary>
    /// 烘焙店
    /// </summary>
    BAKERY,
    /// <summary>
    /// 乳牛牧場
    /// </summary>
    DAIRY,
    /// <summary>
    /// 炸物店
    /// </summary>
    FRYER,
    /// <summary>
    /// 煙燻店
    /// </summary>
    SMOKING,
    /// <summary>
    /// 燒烤店
    /// </summary>
    GRILL, 
    /// <summary>
    /// 果汁機
    /// </summary>
    BLENDER,
    /// <summary>
    /// 鍋
    /// </summary>
    POT,
    /// <summary>
    /// 冰淇淋機
    /// </summary>
    ICECREAMMAKER,
    /// <summary>
    /// 廚房
    /// </summary>
    KITCHEN,
    /// <summary>
    /// 蛋糕烤箱
    /// </summary>
    CAKEOVEN,
    /// <summary>
    /// 豆腐工廠
    /// </summary>
    TOFUFACTORY,
    /// <summary>
    /// 蒸籠店
    /// </summary>
    STEAMER,
    /// <summary>
    /// 漢堡店
    /// </summary>
    HAMBURGERSHOP,
    /// <summary>
    /// 鬆餅店
    /// </summary>
    PANCAKESHOP,
    /// <summary>
    /// 冰沙店
    /// </summary>
    SMOOTHIE,
    /// <summary>
    /// 魚餌專用精肉加工廠
    /// </summary>
    FISHBAITFACTORY,
    /// <summary>
    /// 麵包工廠
    /// </summary>
    BREADFACTORY,
    /// <summary>
    /// 碳烤店
    /// </summary>
    BBQGRILL,
    /// <summary>
    /// 壽司店
    /// </summary>
    SUSHISHOP,
    /// <summary>
    /// 三明治店
    /// </summary>
    SANDWICHFACTORY,
    /// <summary>
    /// 關東煮店
    /// </summary>
    ODENSTAND,
    /// <summary>
    /// 巧克力工廠
    /// </summary>
    CHOCOLATEFACTORY,
    /// <summary>
    /// 花藝店
    /// </summary>
    FLORIST,
    /// <summary>
    /// 冰淇淋工廠
    /// </summary>
    SCOOPFACTORY,
    /// <summary>
    /// 貝殻飾品店
    /// </summary>
    JEWELRYSTUDIO,
    /// <summary>
    /// 料亭
    /// </summary>
    RYOTEI,
    /// <summary>
    /// 麵粉商店
    /// </summary>
    FLOURSHOP,
    /// <summary>
    /// 糖果工廠
    /// </summary>
    CANDYMAKER,
    /// <summary>
    /// 甜甜圈店
    /// </summary>
    DONUTSHOP,
    /// <summary>
    /// 湯店
    /// </summary>
    SOUPSHOP,
    /// <summary>
    /// 可麗餅店
    /// </summary>
    CREPESHOP,
    /// <summary>
    /// 拉麵店
    /// </summary>
    RAMENSHOP,
    /// <summary>
    /// 裁縫鋪
    /// </summary>
    DRESSMAKER,
    /// <summary>
    /// 便當店
    /// </summary>
    BENTOLUNCHER,
    /// <summary>
    /// 義大利麵店
    /// </summary>
    PASTASHOP,
    /// <summary>
    /// 義式冰淇淋工廠
    /// </summary>
    GELATOSHOP,
    /// <summary>
    /// 菇菇店
    /// </summary>
    MUSHROOMSHOP,
    /// <summary>
    /// 設施數量
    /// </summary>
    MAX
}

/// <summary>
/// Facebook 管理介面
/// </summary>
public interface IFacebookManager
{
	/// <summary>
	/// 同步好友列表完成時呼叫
	/// </summary>
	/// <value>The sync friend on finish.</value>
	Action SyncFriend_OnFinish { get; set; }

	/// <summary>
	/// 清空
	/// </summary>
	void Clear();

	/// <summary>
	/// Gets or sets the on query me call back.
	/// </summary>
	/// <value>The on query me call back.</value>
	Action OnQueryMeCallBack { get; set; }

	/// <summary>
	/// Queries the invitable friend.
	/// </summary>
	/// <param name="excludeID">Exclude I.</param>
	void QueryInvitableFriend(string[] excludeID);

	/// <summary>
	/// Gets or sets the on app request callback.
	/// </summary>
	/// <value>The on app request callback.</value>
	Action<string[], string> OnAppRequestCallback { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether the invitable friend list is load ready.
	/// </summary>
	/// <value><c>true</c> if friend list is load ready; otherwise, <c>false</c>.</value>
	bool InvitableFriendIsReady { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether the in game friend list is ready.
	/// </summary>
	/// <value><c>true</c> if in game friend is ready; otherwise, <c>false</c>.</value>
	bool InGameFriendIsReady { get; set; }

	/// <summary>
	/// Gets or sets the call on login success.
	/// </summary>
	/// <value>The call on logg d in.</value>
	Action CallOnLoggdIn { get; set; }

	/// <summary>
	/// Gets or sets the on error.
	/// </summary>
	/// <value>The on error.</value>
	Action<string> OnError { get; set; }

	/// <summary>
	/// 登入失敗callback介面
	/// </summary>
	/// <value>The on login fail.</value>
	Action<string, string> OnLoginFail { get; set; }

	/// <summary>
	/// Gets or sets the my picture load.
	/// </summary>
	/// <value>My picture load.</value>
	Action<Texture> OnMyPictureLoad { get; set; }

	/// <summary>
	/// Gets or sets the on invitable friend is ready.
	/// </summary>
	/// <value>The on invitable friend is ready.</value>
	Action OnInvitableFriendIsReady { get; set; }

	/// <summary>
	/// Gets or sets the on in game friend is ready.
	/// </summary>
	/// <value>The on in game friend is ready.</value>
	Action OnInGameFriendIsReady { get; set; }

	/// <summary>
	/// 朋友列表清單使用合併好友處理，主要是儲存在這
	/// </summary>
	/// <value>The friend group list.</value>
	Dictionary<FriendGroup, List<FriendInfo>> FriendGroupList { get; set; }

	/// <summary>
	/// 朋友列表清單使用合併好友處理，主要是儲存在這
	/// </summary>
	/// <value>The friend group dict.</value>
	Dictionary<FriendGroup, Dictionary<string, FriendInfo>> FriendGroupDict { get; set; }

	/// <summary>
	/// Gets the friend info.
	/// </summary>
	/// <returns>
	/// The friend info.
	/// </returns>
	/// <param name='group'>
	/// Group.
	/// </param>
	/// <param name='facebook_id'>
	/// Facebook Identifier.
	/// </param>
	FriendInfo GetFriendInfo(FriendGroup group, string facebook_id);

	/// <summary>
	/// Friends the picture callback.
	/// </summary>
	/// <param name="obj">Object.</param>
	void FriendPictureCallback(Texture obj);

	#region 關連部分
	/// <summary>
	/// Init this instance.
	/// </summary>
	void Init();

	/// <summary>
	/// 邀請好友
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message.</param>
	/// <param name="to">To.</param>
	/// <param name="excludeIds">Exclude identifiers.</param>
	void InviteFriend(string title, string message, string[] to, string[] excludeIds);

	/// <summary>
	/// 分享照片
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="picture">Picture.</param>
	/// <param name="result">Result.</param>
	void SharePicture(string message, byte[] picture, FacebookDelegate<Facebook.Unity.IGraphResult> result);

	/// <summary>
	/// 針對必要的列表做讀取
	/// </summary>
	/// <param name="list">要讀取的清單</param>
	void LoadTextureFromList(List<FriendInfo> list);

	/// <summary>
	/// 讀取照片從FriendInfo
	/// </summary>
	/// <param name="info">FriendInfo.</param>
	void LoadTextureFromInfo(FriendInfo info);

	/// <summary>
	/// 讀取照片(URL)
	/// </summary>
	/// <param name="cache_key">存快取的KEY</param>
	/// <param name="url">FACEBOOK ID</param>
	/// <param name="callback"> Texture 讀取完後的動作</param>
	void LoadPictureURL(string cache_key, string url, Action<Texture> callback);

	/// <summary>
	/// 讀取照片(API)
	/// </summary>
	/// <param name="cache_key">存快取的KEY</param>
	/// <param name="fbQueryImageCmd">URL</param>
	/// <param name="callback"> Texture 讀取完後的動作</param>
	void LoadPictureAPI(string cache_key, string fbQueryImageCmd, Action<Texture> callback);

	/// <summary>
	/// Feed the specified linkCaption, linkName, picture_url, p_link, linkDescription and callback.
	/// </summary>
	/// <param name="linkCaption">Link caption.</param>
	/// <param name="linkName">Link name.</param>
	/// <param name="picture_url">Picture_url.</param>
	/// <param name="p_link">P_link.</param>
	/// <param name="linkDescription">Link description.</param>
	/// <param name="callback">Callback.</param>
	void Feed(string linkCaption, string linkName, string picture_url, string p_link, string linkDescription, FacebookDelegate<IShareResult> callback);
	#endregion

	#region 快取使用變數
	/// <summary>
	/// Loads the username from cache.
	/// </summary>
	/// <returns>The username from cache.</returns>
	/// <param name="facebookid">Facebookid.</param>
	string LoadUsernameFromCache(string facebookid);
	#endregion
}
/// <summary>
/// JSON的格式
/// </summary>
public interface IJSONFieldValue
{
	/// <summary>
	/// 序列化
	/// </summary>
	/// <returns></returns>
	string Serialize();
}

/// <summary>
/// Image success.
/// </summary>
/// <param name="texture">Texture.</param>
public delegate void ImageSuccess(Texture2D texture, string image_path = null);

/// <summary>
/// Image fail.
/// </summary>
/// <param name="www">Www.</param>
public delegate void ImageFail(WWW www);

/// <summary>
/// I cachable model.
/// </summary>
public interface ICachableModel
{
	/// <summary>
	/// Takes no arguments and returns nothing, so the model itself has to carry everything the
	/// cache needs.
	/// </summary>
	void UpdateCache();
}

/// <summary>
/// 針對有include error的主題 
/// </summary>
public interface IErrorResponseModel
{
	/// <summary>
	/// An error model exposes the same failure three ways: as an ErrorCode, as a number string and
	/// as a message. IsError is the single yes/no check.
	/// </summary>
	ErrorCode GetErrorCode();
	string GetErrorNumber();
	string GetErrorMessage();
	bool IsError();
}

/// <summary>
/// Marked internal, so this interface is visible only inside this assembly.
/// </summary>
internal interface INotifyPropertyChange
{
    /// <summary>
    /// A settable single delegate, so assigning with = replaces any earlier handler; += is needed
    /// to add one alongside it.
    /// </summary>
    Action<object, string> OnPropertyChange { get; set; }
}
