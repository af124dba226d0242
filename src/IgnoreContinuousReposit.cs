/*
 * Says whether an item is exempt from continuous placement by looking it up in two fixed item sets
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
public class IgnoreContinuousReposit
{
    private static readonly HashSet<ItemList> IgnoreContinuousRepositDecoList = new HashSet<ItemList> {
        ItemList.PKIDSGACHATILE,
        ItemList.PKIDSMUKKUTILE,
        ItemList.PKIDSGACHAFENCE,
        ItemList.PKIDSMUKKUFENCE,
    };
    /// <summary>
    /// Items here count for both methods below.
    /// </summary>
    private static readonly HashSet<ItemList> m_JalrizoIgnoreList = new HashSet<ItemList> {
        ItemList.Tile_Barcode,
        ItemList.Tile_Momo,
        ItemList.Tile_Open,
        ItemList.Fence_Barcode,
        ItemList.Fence_Momo,
        ItemList.Fence_Open,

        ItemList.IronFenceBlack_LION,
        ItemList.IronFenceBlack_LION_FENCE,

        ItemList.WhiteTitle_LION_COURT,
        ItemList.WhiteTitle_LION_LION,
        ItemList.WhiteTitle_LION_YING,
        ItemList.WhiteTitle_LION_FIRE,
        ItemList.WhiteTitle_LION_Bball,


        ItemList.WgCamelliaHedge_Baseball,
        ItemList.WgStoneWall_Lion,
        ItemList.WgStoneWall_Ying,
    };

    /// <summary>
    /// True when the item is in either set, so every item of the second set also counts here.
    /// </summary>
    public bool IsIgnoreContinuousBuy( ItemList item ) {
        if( IgnoreContinuousRepositDecoList.Contains( item ) ) {
            return true;
        }
        if( IsIgnoreJalrizoItem( item ) ) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Checks only the second set; items that are only in the first set give false here.
    /// </summary>
    public bool IsIgnoreJalrizoItem( ItemList item ) {
        if( m_JalrizoIgnoreList.Contains( item ) ) {
            return true;
        }
        return false;
    }
}
