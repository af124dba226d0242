/*
 * Keeps the image names for event coins that fly across the screen and for event board and balloon
 * visuals, and builds the icon name for the currency coin only while its event is running.
 */
using UnityEngine;

namespace EventArgument
{
    /// <summary>
    /// 飛んでいくイベント表示画像名
    /// </summary>
    public class CoinString
    {
        public const string SNOOPY_COIN = "snoopy_coin";
        public const string FLOWER_COIN = "flower_event_ui_picon";
        public const string EXPLORE_COIN = "tansaku_event_ui_picon";
        public const string FUNASSYI_COIN = "IconUIAtlasFunashi";
	    public const string PKIDS_COIN = "IconUIAtlasPKidsCoin";

        public const string JALRIZO_COIN_01 = "JalrizoCoin01";
        public static string GetCynolorIcon()
        {
            if(EventController.IsJalrizoCoinEventEnable() == false)
            {
                return string.Empty;
            }
            
            var item = CynolorEventCurrency.GetCoinItem();
	        if( item == ItemList.NONE ) {
		        return string.Empty;
	        }

            // Reached only when the event is on and a coin item exists; the icon name is "Item"
            // followed by the item's object ID, so ID 12 gives "Item12".
            string path = "Item" + ItemFunction.GetItemObjectID(item);
            return path;
        }
    }

    public class BoardString
    {
        public const string FLOWER = "flower_event_visual";
        public const string EXPLORE = "tansaku_event_ui_visual";
        public const string XMAS = "Xmas_event_visual";
    }
    public class BalloonString
    {
        public const string FLOWER = "flower_event_visual";
        public const string EXPLORE = "tansaku_event_ui_visual";
        public const string XMAS = "Xmas_event_visual";
    }
}
