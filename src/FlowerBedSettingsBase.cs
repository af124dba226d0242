/*
 * Collects the fixed settings for a flower-bed feature as static data: unlock levels and chances
 * as constants, seed tables built from DropPerItem rows, per-seed tables that map flower items to
 * integers, a map from each flower item to its kind, rank and seed item, and a map from decoration
 * items to the flower kinds and counts they list. No methods are defined, so the tables connect
 * only through shared enum and item values. FLOWER_MATERIAL's keys are exactly the flower items
 * that fill FLOWER_POP_RATE's inner tables. Its Seed values are the same nine seed items that make
 * up every DropPerItem list. FLORIST_GOODS_MATERIAL names flower kinds with the VARIETY values
 * that FLOWER_MATERIAL assigns. Everything is built once, on the first read of a static field, and
 * every caller then shares the same collection and record objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Every member is static and there is no instance state. The non-const field initializers run
/// once, in declaration order, when a static field is first read; reading a const does not trigger
/// this. The dictionaries use collection initializers, which call Add, so a repeated key in any of
/// them throws during that run. The class then fails with a TypeInitializationException on every
/// later access, not only for the table that holds the duplicate.
/// </summary>
public static class FlowerBedSettingsBase
{
    /// <summary>
    /// Ranks form three seasonal groups of three tiers. NONE is fixed at -1 and the rest count up
    /// from 0, so NORMAL is 0, RARE is 2, NORMAL_SUMMER is 3 and RARE_AUTUMN is 8, and the tier
    /// order repeats every three values. Inserting a member anywhere but the end shifts the integer
    /// value of every member after it, which changes the meaning of any integer already stored for
    /// a rank.
    /// </summary>
    [System.Serializable]
    public enum RANK {
        /// <summary>
        /// NONE lies outside the 0 to 8 run, and no FLOWER_MATERIAL entry uses it.
        /// </summary>
        NONE = -1,
        /// <summary>
        /// FLOWER_MATERIAL gives this rank to the pansy, violet and sweet pea items, always with
        /// FLORISTSEEDSPRINGNORMAL. In FLOWER_POP_RATE those three kinds carry 9099 of the 9997
        /// total under NORMALFLOWERSEEDA (3035 + 3032 + 3032).
        /// </summary>
        NORMAL, // 通常種
        /// <summary>
        /// FLOWER_MATERIAL gives this rank to the tulip and narcissus items, always with
        /// FLORISTSEEDSPRINGGOOD. They carry 8798 of 9998 under NORMALFLOWERSEEDB (6 × 733 + 2 ×
        /// 2200).
        /// </summary>
        HIGH_NORMAL, // 高級通常種
        /// <summary>
        /// FLOWER_MATERIAL gives this rank only to the five rose items, with FLORISTSEEDSPRINGBEST.
        /// Those items carry 9500 of 10001 under NORMALFLOWERSEEDC, and the blue rose holds less
        /// than the others in each of the A, B and C tables, for example 20 against 60 in A.
        /// </summary>
        RARE, // レア
        /// <summary>
        /// FLOWER_MATERIAL gives this rank to the hibiscus, morning glory and marugold items, with
        /// FLORISTSEEDSUMMERNORMAL. Under NORMALFLOWERSEEDD they carry 9103 of 10003.
        /// </summary>
        NORMAL_SUMMER, // 夏通常種
        /// <summary>
        /// FLOWER_MATERIAL gives this rank to the hydrangea and lily items, with
        /// FLORISTSEEDSUMMERGOOD. Under NORMALFLOWERSEEDE they carry 8800 of 10001, at 1100 each.
        /// </summary>
        HIGH_NORMAL_SUMMER, // 夏高級通常種     
        /// <summary>
        /// FLOWER_MATERIAL gives this rank to the sunflower and carnation items, with
        /// FLORISTSEEDSUMMERBEST. Under NORMALFLOWERSEEDF they carry 9500 of 9997, and the red
        /// sunflower sits below the yellow one in all three summer tables.
        /// </summary>
        RARE_SUMMER, // 夏レア       
        /// <summary>
        /// FLOWER_MATERIAL gives this rank to the daisy, thistle, cyclamen and mum items, with
        /// FLORISTSEEDAUTUMNNORMAL. Under NORMALFLOWERSEEDG they carry 9101 of 9997.
        /// </summary>
        NORMAL_AUTUMN, // 秋通常種
        /// <summary>
        /// FLOWER_MATERIAL gives this rank to the cosmos, christmas rose and camellia items, with
        /// FLORISTSEEDAUTUMNGOOD. Under NORMALFLOWERSEEDH they carry 8798 of 10000.
        /// </summary>
        HIGH_NORMAL_AUTUMN, // 秋高級通常種      
        /// <summary>
        /// FLOWER_MATERIAL gives this rank to the poinsettia and cattleya items, with
        /// FLORISTSEEDAUTUMNBEST. Under NORMALFLOWERSEEDI they carry 9499 of 9999.
        /// </summary>
        RARE_AUTUMN, // 秋レア
    }
    
    /// <summary>
    /// Flower kinds, where one kind covers every item of a species: FLOWER_MATERIAL maps all five
    /// FLORISTROSE items to FLORIST_ROSE, and so on for each kind. The members run from 0 for
    /// FLORIST_ROSE to 21 for FLORIST_MUM, which makes 22 kinds, in the same spring, summer, autumn
    /// order that FLOWER_MATERIAL uses. As with RANK, inserting a member before the end renumbers
    /// every member after it.
    /// </summary>
    [System.Serializable]
    public enum VARIETY {
		/// <summary>
		/// Marks an empty slot in FLORIST_GOODS_MATERIAL, where it always appears with Count 0.
		/// </summary>
		NONE = -1,
		
        /// <summary>
        /// Rose through narcissus, the first six kinds, are the ones that FLOWER_MATERIAL gives
        /// spring ranks and spring seed items.
        /// </summary>
        FLORIST_ROSE,
        FLORIST_TULIP,
        FLORIST_PANSY,
        FLORIST_VIOLET,
        FLORIST_SWEETPEA,
        FLORIST_NARCISSUS,
        /// <summary>
        /// Sunflower through marugold, seven kinds, carry summer ranks and summer seed items in
        /// FLOWER_MATERIAL.
        /// </summary>
        FLORIST_SUNFLOWER,
        FLORIST_CARNATION,
        FLORIST_HYDRANGEA,
        FLORIST_LILY,
        FLORIST_HIBISCUS,
        FLORIST_MORNINGGLORY,
        FLORIST_MARUGOLD,
        /// <summary>
        /// Poinsettia through mum, nine kinds, carry autumn ranks and autumn seed items in
        /// FLOWER_MATERIAL.
        /// </summary>
        FLORIST_POINSETTIA,
        FLORIST_CATTLEYA,
        FLORIST_COSMOS,
        FLORIST_CHRISTMASROSE,
        FLORIST_CAMELLIA,
        FLORIST_DAISY,
        FLORIST_THISTLE,
        FLORIST_CYCLAMEN,
        FLORIST_MUM,
    }
    
    /// <summary>
    /// Describes what a flower item is: its kind, its rank and the seed item tied to it.
    /// FLOWER_MATERIAL holds one instance per key and the properties have public setters. Assigning
    /// to a property therefore changes that entry for every reader of the shared dictionary.
    /// </summary>
    public class FlowerMaterial {
        public VARIETY Variety { get; set; }
        public RANK Rank { get; set; }
        public ItemList Seed { get; set; }
        /// <summary>
        /// Assigns the three arguments in order without any checks. The class has no parameterless
        /// constructor, so every instance must be given a kind, a rank and a seed.
        /// </summary>
        public FlowerMaterial(VARIETY v, RANK r, ItemList seed) {
            Variety = v; Rank = r; Seed = seed;
        }
    }
    
    /// <summary>
    /// One requirement line for a decoration item in FLORIST_GOODS_MATERIAL: a flower kind and how
    /// many of it. Every list there has exactly four lines, and unused lines hold VARIETY.NONE with
    /// Count 0. For example, FLORDECOA4 lists hydrangea 2, morning glory 2 and marugold 2 plus one
    /// empty line, which is six flowers over three kinds. Because FLOWER_MATERIAL maps many items
    /// to one VARIETY, a line names a kind rather than a single coloured item.
    /// </summary>
    public class GoodsMaterial {
        /// <summary>
        /// No constructor sets this. An instance built without assigning it holds default(VARIETY),
        /// which is 0, FLORIST_ROSE, and not NONE. The empty lines in the table set NONE
        /// explicitly.
        /// </summary>
        public VARIETY Variety { get; set; }
        /// <summary>
        /// In the table, 0 appears only next to NONE and the largest count is 3. For example,
        /// FLORDECOA6 asks for lily 3, hibiscus 2, morning glory 2 and hydrangea 1, eight flowers
        /// in all. FLORDECOB13 has the fewest lines in use: one kind, two flowers.
        /// </summary>
        public int Count { get; set; }
    }
	
    /// <summary>
    /// Holds the same value, 25, as ORDER_UNLOCK_MIN_LEVEL, but the two are separate constants, so
    /// changing one leaves the other as it was. C# copies const values into the code that reads
    /// them when that code is compiled, so a reader in another assembly keeps the old value until
    /// it is rebuilt.
    /// </summary>
    public const int FLOWERBED_UNLOCK_LV = 25;
	
    /// <summary>
    /// Together with the next line, these give an order level range of 25 to 65.
    /// </summary>
    public const int ORDER_UNLOCK_MIN_LEVEL = 25;
    public const int ORDER_UNLOCK_MAX_LEVEL = 65;
    /// <summary>
    /// An int cap of 1. Being const, it cannot be changed at run time, unlike the static float
    /// rates further down.
    /// </summary>
    public const int	ORDER_MAX_CAT_COUNT = 1;
    /// <summary>
    /// As a fraction of 1, this is one in ten.
    /// </summary>
    public const float	ORDER_RATE			= 0.1f;       // 出現する確率				@tuning(0.3〜0.5)
    /// <summary>
    /// As a fraction of 1, this is one in twenty. NORMAL_MOLE_SEED_RATE and NORMAL_CRAB_SEED_RATE
    /// start from this value, but they are static fields rather than consts, so either can be
    /// reassigned without affecting this constant or each other.
    /// </summary>
    public const float	ORDER_SEED_RATE		= 0.05f;        // 種が手に入る確率			@tuning(0.3〜0.5)

    /// <summary>
    /// An integer ratio rather than a float fraction like the rates beside it. BIG_MOLE_PARAM,
    /// unlike the normal mole list, has only spring and summer seed rows. Its first arguments add
    /// up to 240 for spring (182 + 44 + 14) and 760 for summer (577 + 140 + 43), exactly 1000 in
    /// all.
    /// </summary>
    public const int	BIG_MOLE_SEED_RATIO	= 10;
    /// <summary>
    /// A count cap of 1, kept beside the ratio for the same big mole.
    /// </summary>
    public const int	BIG_MOLE_MAX_COUNT	= 1;
    /// <summary>
    /// The crab counterpart of the mole ratio, with the same value of 10. BIG_CRAB_PARAM holds the
    /// same nine rows and numbers as NORMAL_CRAB_PARAM and NORMAL_MOLE_PARAM, so at start the big
    /// crab list and the normal crab list match.
    /// </summary>
    public const int	BIG_CRAB_SEED_RATIO	= 10;
    public const int	BIG_CRAB_MAX_COUNT	= 1;

    /// <summary>
    /// Twenty-seven DropPerItem rows: for each season and for each of the NORMAL, GOOD and BEST
    /// seed items there is one row per last argument, 1, 2 and 3. Within a season, the first
    /// arguments keep roughly the same NORMAL:GOOD:BEST proportion as the last argument grows;
    /// spring, for example, runs 47:12:4, then 71:17:5, then 142:35:11. The first arguments add up
    /// to 344 for spring, 399 for summer and 1088 for autumn, so autumn rows hold about 59 percent
    /// of the 1831 total. The list is a public static List, so any caller's Add or Remove changes
    /// it for every later reader.
    /// </summary>
    public static List<DropPerItem> ORDER_SEED_TYPE_RATE = new List<DropPerItem>()
        {
		    new DropPerItem(47, ItemList.FLORISTSEEDSPRINGNORMAL,1),
		    new DropPerItem(12, ItemList.FLORISTSEEDSPRINGGOOD,1),
		    new DropPerItem(4, ItemList.FLORISTSEEDSPRINGBEST,1),
		    new DropPerItem(71, ItemList.FLORISTSEEDSPRINGNORMAL,2),
		    new DropPerItem(17, ItemList.FLORISTSEEDSPRINGGOOD,2),
		    new DropPerItem(5, ItemList.FLORISTSEEDSPRINGBEST,2),
		    new DropPerItem(142, ItemList.FLORISTSEEDSPRINGNORMAL,3),
		    new DropPerItem(35, ItemList.FLORISTSEEDSPRINGGOOD,3),
		    new DropPerItem(11, ItemList.FLORISTSEEDSPRINGBEST,3),

		    new DropPerItem(55, ItemList.FLORISTSEEDSUMMERNORMAL,1),
		    new DropPerItem(13, ItemList.FLORISTSEEDSUMMERGOOD,1),
		    new DropPerItem(4, ItemList.FLORISTSEEDSUMMERBEST,1),
		    new DropPerItem(83, ItemList.FLORISTSEEDSUMMERNORMAL,2),
		    new DropPerItem(20, ItemList.FLORISTSEEDSUMMERGOOD,2),
		    new DropPerItem(6, ItemList.FLORISTSEEDSUMMERBEST,2),
		    new DropPerItem(166, ItemList.FLORISTSEEDSUMMERNORMAL,3),
		    new DropPerItem(40, ItemList.FLORISTSEEDSUMMERGOOD,3),
		    new DropPerItem(12, ItemList.FLORISTSEEDSUMMERBEST,3),

		    new DropPerItem(150, ItemList.FLORISTSEEDAUTUMNNORMAL,1),
		    new DropPerItem(36, ItemList.FLORISTSEEDAUTUMNGOOD,1),
		    new DropPerItem(11, ItemList.FLORISTSEEDAUTUMNBEST,1),
		    new DropPerItem(225, ItemList.FLORISTSEEDAUTUMNNORMAL,2),
		    new DropPerItem(55, ItemList.FLORISTSEEDAUTUMNGOOD,2),
		    new DropPerItem(17, ItemList.FLORISTSEEDAUTUMNBEST,2),
		    new DropPerItem(451, ItemList.FLORISTSEEDAUTUMNNORMAL,3),
		    new DropPerItem(109, ItemList.FLORISTSEEDAUTUMNGOOD,3),
		    new DropPerItem(34, ItemList.FLORISTSEEDAUTUMNBEST,3),
        };

    // モグラ（通常種）
    public static float		NORMAL_MOLE_SEED_RATE	= ORDER_SEED_RATE;								// 花壇破壊で種が手に入る確率	@tuning(0.3〜0.5)
    /// <summary>
    /// Nine rows, one per season and seed tier, each with a last argument of 1. They repeat the
    /// count-1 rows of ORDER_SEED_TYPE_RATE number for number. Their first arguments add up to 332:
    /// 63 for spring, 72 for summer and 197 for autumn. NORMAL_MOLE_SEED_RATE just above takes
    /// ORDER_SEED_RATE, 0.05, when the class initializes, and it can be reassigned later without
    /// touching the constant.
    /// </summary>
    public static List<DropPerItem>	NORMAL_MOLE_PARAM = new List<DropPerItem>()
        {
		    new DropPerItem(47, ItemList.FLORISTSEEDSPRINGNORMAL,1),
		    new DropPerItem(12, ItemList.FLORISTSEEDSPRINGGOOD,1),
		    new DropPerItem(4, ItemList.FLORISTSEEDSPRINGBEST,1),

		    new DropPerItem(55, ItemList.FLORISTSEEDSUMMERNORMAL,1),
		    new DropPerItem(13, ItemList.FLORISTSEEDSUMMERGOOD,1),
		    new DropPerItem(4, ItemList.FLORISTSEEDSUMMERBEST,1),

		    new DropPerItem(150, ItemList.FLORISTSEEDAUTUMNNORMAL,1),
		    new DropPerItem(36, ItemList.FLORISTSEEDAUTUMNGOOD,1),
		    new DropPerItem(11, ItemList.FLORISTSEEDAUTUMNBEST,1),
        };

    // モグラ（大）
    public static List<DropPerItem>	BIG_MOLE_PARAM = new List<DropPerItem>()
        {
		    new DropPerItem(182, ItemList.FLORISTSEEDSPRINGNORMAL,1),
		    new DropPerItem(44, ItemList.FLORISTSEEDSPRINGGOOD,1),
		    new DropPerItem(14, ItemList.FLORISTSEEDSPRINGBEST,1),

		    new DropPerItem(577, ItemList.FLORISTSEEDSUMMERNORMAL,1),
		    new DropPerItem(140, ItemList.FLORISTSEEDSUMMERGOOD,1),
		    new DropPerItem(43, ItemList.FLORISTSEEDSUMMERBEST,1),
        };

    // カニ（通常種）
    public static float		NORMAL_CRAB_SEED_RATE	= ORDER_SEED_RATE;						// 花壇破壊で種が手に入る確率	@tuning(0.3〜0.5)
    /// <summary>
    /// Holds the same nine rows as NORMAL_MOLE_PARAM, but as a separate List object, so an edit to
    /// one at run time leaves the other unchanged. NORMAL_CRAB_SEED_RATE above also starts at
    /// ORDER_SEED_RATE, 0.05.
    /// </summary>
    public static List<DropPerItem>	NORMAL_CRAB_PARAM = new List<DropPerItem>()
        {
		    new DropPerItem(47, ItemList.FLORISTSEEDSPRINGNORMAL,1),
		    new DropPerItem(12, ItemList.FLORISTSEEDSPRINGGOOD,1),
		    new DropPerItem(4, ItemList.FLORISTSEEDSPRINGBEST,1),

		    new DropPerItem(55, ItemList.FLORISTSEEDSUMMERNORMAL,1),
		    new DropPerItem(13, ItemList.FLORISTSEEDSUMMERGOOD,1),
		    new DropPerItem(4, ItemList.FLORISTSEEDSUMMERBEST,1),

		    new DropPerItem(150, ItemList.FLORISTSEEDAUTUMNNORMAL,1),
		    new DropPerItem(36, ItemList.FLORISTSEEDAUTUMNGOOD,1),
		    new DropPerItem(11, ItemList.FLORISTSEEDAUTUMNBEST,1),
        };

    // カニ（大）
    public static List<DropPerItem>	BIG_CRAB_PARAM = new List<DropPerItem>()
        {
		    new DropPerItem(47, ItemList.FLORISTSEEDSPRINGNORMAL,1),
		    new DropPerItem(12, ItemList.FLORISTSEEDSPRINGGOOD,1),
		    new DropPerItem(4, ItemList.FLORISTSEEDSPRINGBEST,1),

		    new DropPerItem(55, ItemList.FLORISTSEEDSUMMERNORMAL,1),
		    new DropPerItem(13, ItemList.FLORISTSEEDSUMMERGOOD,1),
		    new DropPerItem(4, ItemList.FLORISTSEEDSUMMERBEST,1),

		    new DropPerItem(150, ItemList.FLORISTSEEDAUTUMNNORMAL,1),
		    new DropPerItem(36, ItemList.FLORISTSEEDAUTUMNGOOD,1),
		    new DropPerItem(11, ItemList.FLORISTSEEDAUTUMNBEST,1),
        };

    // 蝶（通常種）
    public static float		BUTTERFLY_APPER_RATE			= .008325f;				// 出現する確率		@tuning(2ターンで1回 めったにいない)
    /// <summary>
    /// Forty-five rows: each season and seed tier has last arguments 1 through 5. The first
    /// arguments are symmetric around 3; spring NORMAL runs 47, 71, 142, 71, 47, so 3 carries the
    /// largest value and 1 and 5 the smallest. Rows 1 to 3 match ORDER_SEED_TYPE_RATE, and rows 4
    /// and 5 repeat rows 2 and 1. The season sums are 500 for spring, 580 for summer and 1582 for
    /// autumn, 2662 in all. BUTTERFLY_APPER_RATE above, .008325, is about one in 120 (1 / 0.008325
    /// ≈ 120.1).
    /// </summary>
    public static List<DropPerItem> NORMAL_BUTTERFLY_PARAM = new List<DropPerItem>()
        {
		    new DropPerItem(47, ItemList.FLORISTSEEDSPRINGNORMAL,1), new DropPerItem(12, ItemList.FLORISTSEEDSPRINGGOOD,1),  new DropPerItem(4, ItemList.FLORISTSEEDSPRINGBEST,1),
		    new DropPerItem(71, ItemList.FLORISTSEEDSPRINGNORMAL,2),  new DropPerItem(17, ItemList.FLORISTSEEDSPRINGGOOD,2),  new DropPerItem(5, ItemList.FLORISTSEEDSPRINGBEST,2),
		    new DropPerItem(142, ItemList.FLORISTSEEDSPRINGNORMAL,3), new DropPerItem(35, ItemList.FLORISTSEEDSPRINGGOOD,3), new DropPerItem(11, ItemList.FLORISTSEEDSPRINGBEST,3),
		    new DropPerItem(71,ItemList.FLORISTSEEDSPRINGNORMAL,4),   new DropPerItem(17,ItemList.FLORISTSEEDSPRINGGOOD,4),   new DropPerItem(5,ItemList.FLORISTSEEDSPRINGBEST,4),
		    new DropPerItem(47,ItemList.FLORISTSEEDSPRINGNORMAL,5),   new DropPerItem(12,ItemList.FLORISTSEEDSPRINGGOOD,5),   new DropPerItem(4,ItemList.FLORISTSEEDSPRINGBEST,5),

		    new DropPerItem(55, ItemList.FLORISTSEEDSUMMERNORMAL,1),  new DropPerItem(13, ItemList.FLORISTSEEDSUMMERGOOD,1),   new DropPerItem(4, ItemList.FLORISTSEEDSUMMERBEST,1),
		    new DropPerItem(83, ItemList.FLORISTSEEDSUMMERNORMAL,2),  new DropPerItem(20, ItemList.FLORISTSEEDSUMMERGOOD,2),   new DropPerItem(6, ItemList.FLORISTSEEDSUMMERBEST,2),
		    new DropPerItem(166, ItemList.FLORISTSEEDSUMMERNORMAL,3), new DropPerItem(40, ItemList.FLORISTSEEDSUMMERGOOD,3),  new DropPerItem(12, ItemList.FLORISTSEEDSUMMERBEST,3),
		    new DropPerItem(83,ItemList.FLORISTSEEDSUMMERNORMAL,4),   new DropPerItem(20,ItemList.FLORISTSEEDSUMMERGOOD,4),  new DropPerItem(6,ItemList.FLORISTSEEDSUMMERBEST,4),
		    new DropPerItem(55,ItemList.FLORISTSEEDSUMMERNORMAL,5),   new DropPerItem(13,ItemList.FLORISTSEEDSUMMERGOOD,5),   new DropPerItem(4,ItemList.FLORISTSEEDSUMMERBEST,5),

		    new DropPerItem(150, ItemList.FLORISTSEEDAUTUMNNORMAL,1),  new DropPerItem(36, ItemList.FLORISTSEEDAUTUMNGOOD,1),  new DropPerItem(11, ItemList.FLORISTSEEDAUTUMNBEST,1),
		    new DropPerItem(225, ItemList.FLORISTSEEDAUTUMNNORMAL,2),  new DropPerItem(55, ItemList.FLORISTSEEDAUTUMNGOOD,2),  new DropPerItem(17, ItemList.FLORISTSEEDAUTUMNBEST,2),
		    new DropPerItem(451, ItemList.FLORISTSEEDAUTUMNNORMAL,3), new DropPerItem(109, ItemList.FLORISTSEEDAUTUMNGOOD,3), new DropPerItem(34, ItemList.FLORISTSEEDAUTUMNBEST,3),
		    new DropPerItem(225,ItemList.FLORISTSEEDAUTUMNNORMAL,4),  new DropPerItem(55,ItemList.FLORISTSEEDAUTUMNGOOD,4),  new DropPerItem(17,ItemList.FLORISTSEEDAUTUMNBEST,4),
		    new DropPerItem(150,ItemList.FLORISTSEEDAUTUMNNORMAL,5),  new DropPerItem(36,ItemList.FLORISTSEEDAUTUMNGOOD,5),  new DropPerItem(11,ItemList.FLORISTSEEDAUTUMNBEST,5),
        };
    /// <summary>
    /// Whole minutes held as an int; 144 minutes is 2 hours 24 minutes. Like the other butterfly
    /// settings, this is a mutable static field, not a const.
    /// </summary>
    public static int		BUTTERFLY_TERM_OF_MIN				= 144;					// 出現間隔（分）	毎ターン判定		@tuning(５時間)
    /// <summary>
    /// An int count of 10, kept separately from the last arguments in NORMAL_BUTTERFLY_PARAM, which
    /// go up to 5.
    /// </summary>
    public static int		BUTTERFLY_APPER_SEED_COUNT			= 10;					// 蝶が持っている種の数
    public static int		MAX_BUTTERFLY_COUNT					= 1;					// 出現時に出る蝶の数
    public static int		MAX_BUTTERFLY_COUNT_IN_TERM			= 7;					// 出現するインターバル出現したら打ち止め
    /// <summary>
    /// Uses the same whole-minute unit as BUTTERFLY_TERM_OF_MIN.
    /// </summary>
    public static int		BUTTERFLY_REAPPER_TIME				= 10;				    // 花壇にいる蝶が移動する時間（分）

    public static Dictionary<ItemList, Dictionary<ItemList, int>> FLOWER_POP_RATE = new Dictionary<ItemList, Dictionary<ItemList, int>>()
        {

		    { ItemList.NORMALFLOWERSEEDA,
			    new Dictionary<ItemList, int>()
				    {
					    { ItemList.FLORISTROSEBLUE		,	20			},
					    { ItemList.FLORISTROSERED			,	60			},
					    { ItemList.FLORISTROSEYELLOW		,	60			},
					    { ItemList.FLORISTROSEWHITE		,	60			},
					    { ItemList.FLORISTROSEPINK		,	60			},
					    { ItemList.FLORISTTULIPRED		,	53			},
					    { ItemList.FLORISTTULIPPINK		,	53			},
					    { ItemList.FLORISTTULIPYELLOW		,	53			},
					    { ItemList.FLORISTTULIPORANGE		,	53			},
					    { ItemList.FLORISTTULIPWHITE		,	53			},
					    { ItemList.FLORISTTULIPPURPLE		,	53			},
					    { ItemList.FLORISTPANSYORANGE		,	607		},
					    { ItemList.FLORISTPANSYRED		,	607		},
					    { ItemList.FLORISTPANSYPURPLE		,	607		},
					    { ItemList.FLORISTPANSYYELLOW		,	607		},
					    { ItemList.FLORISTPANSYWHITE		,	607		},
					    { ItemList.FLORISTVIOLETPURPLE	,	758		},
					    { ItemList.FLORISTVIOLETWHITE		,	758		},
					    { ItemList.FLORISTVIOLETYELLOW	,	758		},
					    { ItemList.FLORISTVIOLETBLUE		,	758		},
					    { ItemList.FLORISTSWEETPEARED		,	758		},
					    { ItemList.FLORISTSWEETPEAWHITE	,	758		},
					    { ItemList.FLORISTSWEETPEAPINK	,	758		},
					    { ItemList.FLORISTSWEETPEAPURPLE	,	758		},
					    { ItemList.FLORISTNARCISSUSWHITE	,	160		},
					    { ItemList.FLORISTNARCISSUSYELLOW	,	160		},
				    }
			    },
		    { ItemList.NORMALFLOWERSEEDB,
			    new Dictionary<ItemList, int>()
				    {
					    { ItemList.FLORISTROSEBLUE		,	20			},
					    { ItemList.FLORISTROSERED			,	100		},
					    { ItemList.FLORISTROSEYELLOW		,	100		},
					    { ItemList.FLORISTROSEWHITE		,	100		},
					    { ItemList.FLORISTROSEPINK		,	100		},
					    { ItemList.FLORISTTULIPRED		,	733		},
					    { ItemList.FLORISTTULIPPINK		,	733		},
					    { ItemList.FLORISTTULIPYELLOW		,	733		},
					    { ItemList.FLORISTTULIPORANGE		,	733		},
					    { ItemList.FLORISTTULIPWHITE		,	733		},
					    { ItemList.FLORISTTULIPPURPLE		,	733		},
					    { ItemList.FLORISTPANSYORANGE		,	52			},
					    { ItemList.FLORISTPANSYRED		,	52			},
					    { ItemList.FLORISTPANSYPURPLE		,	52			},
					    { ItemList.FLORISTPANSYYELLOW		,	52			},
					    { ItemList.FLORISTPANSYWHITE		,	52			},
					    { ItemList.FLORISTVIOLETPURPLE	,	65			},
					    { ItemList.FLORISTVIOLETWHITE		,	65			},
					    { ItemList.FLORISTVIOLETYELLOW	,	65			},
					    { ItemList.FLORISTVIOLETBLUE		,	65			},
					    { ItemList.FLORISTSWEETPEARED		,	65			},
					    { ItemList.FLORISTSWEETPEAWHITE	,	65			},
					    { ItemList.FLORISTSWEETPEAPINK	,	65			},
					    { ItemList.FLORISTSWEETPEAPURPLE	,	65			},
					    { ItemList.FLORISTNARCISSUSWHITE	,	2200		},
					    { ItemList.FLORISTNARCISSUSYELLOW	,	2200		},
				    }
			    },
		    { ItemList.NORMALFLOWERSEEDC ,
			    new Dictionary<ItemList, int>()
				    {
					    { ItemList.FLORISTROSEBLUE		,	300		},
					    { ItemList.FLORISTROSERED			,	2300		},
					    { ItemList.FLORISTROSEYELLOW		,	2300		},
					    { ItemList.FLORISTROSEWHITE		,	2300		},
					    { ItemList.FLORISTROSEPINK		,	2300		},
					    { ItemList.FLORISTTULIPRED		,	20			},
					    { ItemList.FLORISTTULIPPINK		,	20			},
					    { ItemList.FLORISTTULIPYELLOW		,	20			},
					    { ItemList.FLORISTTULIPORANGE		,	20			},
					    { ItemList.FLORISTTULIPWHITE		,	20			},
					    { ItemList.FLORISTTULIPPURPLE		,	20			},
					    { ItemList.FLORISTPANSYORANGE		,	17			},
					    { ItemList.FLORISTPANSYRED		,	17			},
					    { ItemList.FLORISTPANSYPURPLE		,	17			},
					    { ItemList.FLORISTPANSYYELLOW		,	17			},
					    { ItemList.FLORISTPANSYWHITE		,	17			},
					    { ItemList.FLORISTVIOLETPURPLE	,	22			},
					    { ItemList.FLORISTVIOLETWHITE		,	22			},
					    { ItemList.FLORISTVIOLETYELLOW	,	22			},
					    { ItemList.FLORISTVIOLETBLUE		,	22			},
					    { ItemList.FLORISTSWEETPEARED		,	22			},
					    { ItemList.FLORISTSWEETPEAWHITE	,	22			},
					    { ItemList.FLORISTSWEETPEAPINK	,	22			},
					    { ItemList.FLORISTSWEETPEAPURPLE	,	22			},
					    { ItemList.FLORISTNARCISSUSWHITE	,	60			},
					    { ItemList.FLORISTNARCISSUSYELLOW	,	60			},
				    }
			    },
		    { ItemList.NORMALFLOWERSEEDD ,
			    new Dictionary<ItemList, int>()
				    {
					    { ItemList.FLORISTSUNFLOWERRED		,	20		},
					    { ItemList.FLORISTSUNFLOWERYELLOW		,	60		},
					    { ItemList.FLORISTCARNATIONRED		,	60		},
					    { ItemList.FLORISTCARNATIONWHITE		,	60		},
					    { ItemList.FLORISTCARNATIONYELLOW		,	60		},
					    { ItemList.FLORISTHYDRANGEAWHITE		,	80		},
					    { ItemList.FLORISTHYDRANGEAPINK		,	80		},
					    { ItemList.FLORISTHYDRANGEABLUE		,	80		},
					    { ItemList.FLORISTHYDRANGEAPURPLE		,	80		},
					    { ItemList.FLORISTLILYWHITE			,	80		},
					    { ItemList.FLORISTLILYYELLOW			,	80		},
					    { ItemList.FLORISTLILYPINK			,	80		},
					    { ItemList.FLORISTLILYORANGE			,	80		},
					    { ItemList.FLORISTHIBISCUSORANGE		,	607		},
					    { ItemList.FLORISTHIBISCUSRED			,	607		},
					    { ItemList.FLORISTHIBISCUSPINK		,	607		},
					    { ItemList.FLORISTHIBISCUSYELLOW		,	607		},
					    { ItemList.FLORISTHIBISCUSWHITE		,	607		},
					    { ItemList.FLORISTMORNINGGLORYPURPLE	,	607		},
					    { ItemList.FLORISTMORNINGGLORYWHITE	,	607		},
					    { ItemList.FLORISTMORNINGGLORYLIGHTBLUE	,	607		},
					    { ItemList.FLORISTMORNINGGLORYBLUE	,	607		},
					    { ItemList.FLORISTMORNINGGLORYREDPURPLE	,	607		},
					    { ItemList.FLORISTMARUGOLDWHITE		,	1011		},
					    { ItemList.FLORISTMARUGOLDYELLOW		,	1011		},
					    { ItemList.FLORISTMARUGOLDORANGE		,	1011		},
				    }
			    },
		    { ItemList.NORMALFLOWERSEEDE ,
			    new Dictionary<ItemList, int>()
				    {
					    { ItemList.FLORISTSUNFLOWERRED		,	20		},
					    { ItemList.FLORISTSUNFLOWERYELLOW		,	100		},
					    { ItemList.FLORISTCARNATIONRED		,	100		},
					    { ItemList.FLORISTCARNATIONWHITE		,	100		},
					    { ItemList.FLORISTCARNATIONYELLOW		,	100		},
					    { ItemList.FLORISTHYDRANGEAWHITE		,	1100		},
					    { ItemList.FLORISTHYDRANGEAPINK		,	1100		},
					    { ItemList.FLORISTHYDRANGEABLUE		,	1100		},
					    { ItemList.FLORISTHYDRANGEAPURPLE		,	1100		},
					    { ItemList.FLORISTLILYWHITE			,	1100		},
					    { ItemList.FLORISTLILYYELLOW			,	1100		},
					    { ItemList.FLORISTLILYPINK			,	1100		},
					    { ItemList.FLORISTLILYORANGE			,	1100		},
					    { ItemList.FLORISTHIBISCUSORANGE		,	52		},
					    { ItemList.FLORISTHIBISCUSRED			,	52		},
					    { ItemList.FLORISTHIBISCUSPINK		,	52		},
					    { ItemList.FLORISTHIBISCUSYELLOW		,	52		},
					    { ItemList.FLORISTHIBISCUSWHITE		,	52		},
					    { ItemList.FLORISTMORNINGGLORYPURPLE	,	52		},
					    { ItemList.FLORISTMORNINGGLORYWHITE	,	52		},
					    { ItemList.FLORISTMORNINGGLORYLIGHTBLUE	,	52		},
					    { ItemList.FLORISTMORNINGGLORYBLUE	,	52		},
					    { ItemList.FLORISTMORNINGGLORYREDPURPLE	,	52		},
					    { ItemList.FLORISTMARUGOLDWHITE		,	87		},
					    { ItemList.FLORISTMARUGOLDYELLOW		,	87		},
					    { ItemList.FLORISTMARUGOLDORANGE		,	87		},
				    }
			    },
		    { ItemList.NORMALFLOWERSEEDF ,
			    new Dictionary<ItemList, int>()
				    {
					   { ItemList.FLORISTSUNFLOWERRED			,	300		},
					    { ItemList.FLORISTSUNFLOWERYELLOW		,	2300		},
					    { ItemList.FLORISTCARNATIONRED		,	2300		},
					    { ItemList.FLORISTCARNATIONWHITE		,	2300		},
					    { ItemList.FLORISTCARNATIONYELLOW		,	2300		},
					    { ItemList.FLORISTHYDRANGEAWHITE		,	30		},
					    { ItemList.FLORISTHYDRANGEAPINK		,	30		},
					    { ItemList.FLORISTHYDRANGEABLUE		,	30		},
					    { ItemList.FLORISTHYDRANGEAPURPLE		,	30		},
					    { ItemList.FLORISTLILYWHITE			,	30		},
					    { ItemList.FLORISTLILYYELLOW			,	30		},
					    { ItemList.FLORISTLILYPINK			,	30		},
					    { ItemList.FLORISTLILYORANGE			,	30		},
					    { ItemList.FLORISTHIBISCUSORANGE		,	17		},
					    { ItemList.FLORISTHIBISCUSRED			,	17		},
					    { ItemList.FLORISTHIBISCUSPINK		,	17		},
					    { ItemList.FLORISTHIBISCUSYELLOW		,	17		},
					    { ItemList.FLORISTHIBISCUSWHITE		,	17		},
					    { ItemList.FLORISTMORNINGGLORYPURPLE	,	17		},
					    { ItemList.FLORISTMORNINGGLORYWHITE	,	17		},
					    { ItemList.FLORISTMORNINGGLORYLIGHTBLUE	,	17		},
					    { ItemList.FLORISTMORNINGGLORYBLUE	,	17		},
					    { ItemList.FLORISTMORNINGGLORYREDPURPLE	,	17		},
					    { ItemList.FLORISTMARUGOLDWHITE		,	29		},
					    { ItemList.FLORISTMARUGOLDYELLOW		,	29		},
					    { ItemList.FLORISTMARUGOLDORANGE		,	29		},
				    }
			    },
		    { ItemList.NORMALFLOWERSEEDG ,
			    new Dictionary<ItemList, int>()
				    {
					    { ItemList.FLORISTPOINSETTIARED		,	43		},
					    { ItemList.FLORISTPOINSETTIAPINK		,	43		},
					    { ItemList.FLORISTPOINSETTIAWHITE		,	43		},
					    { ItemList.FLORISTCATTLEYAWHITE		,	26		},
					    { ItemList.FLORISTCATTLEYAYELLOW		,	26		},
					    { ItemList.FLORISTCATTLEYAORANGE		,	26		},
					    { ItemList.FLORISTCATTLEYAPINK		,	26		},
					    { ItemList.FLORISTCATTLEYAPURPLE		,	26		},
					    { ItemList.FLORISTCOSMOSPINK			,	53		},
					    { ItemList.FLORISTCOSMOSWHITE			,	53		},
					    { ItemList.FLORISTCOSMOSRED			,	53		},
					    { ItemList.FLORISTCOSMOSYELLOW		,	53		},
					    { ItemList.FLORISTCHRISTMASROSEWHITE	,	53		},
					    { ItemList.FLORISTCHRISTMASROSEYELLOW	,	53		},
					    { ItemList.FLORISTCHRISTMASROSEPINK	,	53		},
					    { ItemList.FLORISTCHRISTMASROSERED	,	53		},
					    { ItemList.FLORISTCAMELLIAPINK		,	71		},
					    { ItemList.FLORISTCAMELLIAWHITE		,	71		},
					    { ItemList.FLORISTCAMELLIARED			,	71		},
					    { ItemList.FLORISTDAISYWHITE			,	569		},
					    { ItemList.FLORISTDAISYRED			,	569		},
					    { ItemList.FLORISTDAISYPURPLE			,	569		},
					    { ItemList.FLORISTDAISYBLUE			,	569		},
					    { ItemList.FLORISTTHISTLEPINK			,	758		},
					    { ItemList.FLORISTTHISTLEWHITE		,	758		},
					    { ItemList.FLORISTTHISTLEPURPLE		,	758		},
					    { ItemList.FLORISTCYCLAMENPINK		,	569		},
					    { ItemList.FLORISTCYCLAMENWHITE		,	569		},
					    { ItemList.FLORISTCYCLAMENRED			,	569		},
					    { ItemList.FLORISTCYCLAMENPURPLE		,	569		},
					    { ItemList.FLORISTMUMWHITE			,	455		},
					    { ItemList.FLORISTMUMYELLOW			,	455		},
					    { ItemList.FLORISTMUMORANGE			,	455		},
					    { ItemList.FLORISTMUMPINK			,	455		},
					    { ItemList.FLORISTMUMPURPLE			,	455		},
				    }
			    },
		    { ItemList.NORMALFLOWERSEEDH ,
			    new Dictionary<ItemList, int>()
				    {
					    { ItemList.FLORISTPOINSETTIARED		,	70		},
					    { ItemList.FLORISTPOINSETTIAPINK		,	70		},
					    { ItemList.FLORISTPOINSETTIAWHITE		,	70		},
					    { ItemList.FLORISTCATTLEYAWHITE		,	42		},
					    { ItemList.FLORISTCATTLEYAYELLOW		,	42		},
					    { ItemList.FLORISTCATTLEYAORANGE		,	42		},
					    { ItemList.FLORISTCATTLEYAPINK		,	42		},
					    { ItemList.FLORISTCATTLEYAPURPLE		,	42		},
					    { ItemList.FLORISTCOSMOSPINK			,	733		},
					    { ItemList.FLORISTCOSMOSWHITE			,	733		},
					    { ItemList.FLORISTCOSMOSRED			,	733		},
					    { ItemList.FLORISTCOSMOSYELLOW		,	733		},
					    { ItemList.FLORISTCHRISTMASROSEWHITE	,	733		},
					    { ItemList.FLORISTCHRISTMASROSEYELLOW	,	733		},
					    { ItemList.FLORISTCHRISTMASROSEPINK	,	733		},
					    { ItemList.FLORISTCHRISTMASROSERED	,	733		},
					    { ItemList.FLORISTCAMELLIAPINK		,	978		},
					    { ItemList.FLORISTCAMELLIAWHITE		,	978		},
					    { ItemList.FLORISTCAMELLIARED			,	978		},
					    { ItemList.FLORISTDAISYWHITE			,	49		},
					    { ItemList.FLORISTDAISYRED			,	49		},
					    { ItemList.FLORISTDAISYPURPLE			,	49		},
					    { ItemList.FLORISTDAISYBLUE			,	49		},
					    { ItemList.FLORISTTHISTLEPINK			,	65		},
					    { ItemList.FLORISTTHISTLEWHITE		,	65		},
					    { ItemList.FLORISTTHISTLEPURPLE		,	65		},
					    { ItemList.FLORISTCYCLAMENPINK		,	49		},
					    { ItemList.FLORISTCYCLAMENWHITE		,	49		},
					    { ItemList.FLORISTCYCLAMENRED			,	49		},
					    { ItemList.FLORISTCYCLAMENPURPLE		,	49		},
					    { ItemList.FLORISTMUMWHITE			,	39		},
					    { ItemList.FLORISTMUMYELLOW			,	39		},
					    { ItemList.FLORISTMUMORANGE			,	39		},
					    { ItemList.FLORISTMUMPINK			,	39		},
					    { ItemList.FLORISTMUMPURPLE			,	39		},
				    }
			    },
		    { ItemList.NORMALFLOWERSEEDI ,
			    new Dictionary<ItemList, int>()
				    {
					    { ItemList.FLORISTPOINSETTIARED		,	1583		},
					    { ItemList.FLORISTPOINSETTIAPINK		,	1583		},
					    { ItemList.FLORISTPOINSETTIAWHITE		,	1583		},
					    { ItemList.FLORISTCATTLEYAWHITE		,	950		},
					    { ItemList.FLORISTCATTLEYAYELLOW		,	950		},
					    { ItemList.FLORISTCATTLEYAORANGE		,	950		},
					    { ItemList.FLORISTCATTLEYAPINK		,	950		},
					    { ItemList.FLORISTCATTLEYAPURPLE		,	950		},
					    { ItemList.FLORISTCOSMOSPINK			,	20		},
					    { ItemList.FLORISTCOSMOSWHITE			,	20		},
					    { ItemList.FLORISTCOSMOSRED			,	20		},
					    { ItemList.FLORISTCOSMOSYELLOW		,	20		},
					    { ItemList.FLORISTCHRISTMASROSEWHITE	,	20		},
					    { ItemList.FLORISTCHRISTMASROSEYELLOW	,	20		},
					    { ItemList.FLORISTCHRISTMASROSEPINK	,	20		},
					    { ItemList.FLORISTCHRISTMASROSERED	,	20		},
					    { ItemList.FLORISTCAMELLIAPINK		,	27		},
					    { ItemList.FLORISTCAMELLIAWHITE		,	27		},
					    { ItemList.FLORISTCAMELLIARED			,	27		},
					    { ItemList.FLORISTDAISYWHITE			,	16		},
					    { ItemList.FLORISTDAISYRED			,	16		},
					    { ItemList.FLORISTDAISYPURPLE			,	16		},
					    { ItemList.FLORISTDAISYBLUE			,	16		},
					    { ItemList.FLORISTTHISTLEPINK			,	22		},
					    { ItemList.FLORISTTHISTLEWHITE		,	22		},
					    { ItemList.FLORISTTHISTLEPURPLE		,	22		},
					    { ItemList.FLORISTCYCLAMENPINK		,	16		},
					    { ItemList.FLORISTCYCLAMENWHITE		,	16		},
					    { ItemList.FLORISTCYCLAMENRED			,	16		},
					    { ItemList.FLORISTCYCLAMENPURPLE		,	16		},
					    { ItemList.FLORISTMUMWHITE			,	13		},
					    { ItemList.FLORISTMUMYELLOW			,	13		},
					    { ItemList.FLORISTMUMORANGE			,	13		},
					    { ItemList.FLORISTMUMPINK			,	13		},
					    { ItemList.FLORISTMUMPURPLE			,	13		},
				    }
			    },
        };

    /// <summary>
    /// Holds 87 entries: 26 spring, 26 summer and 35 autumn flower items. Every entry's rank tier
    /// matches its seed tier, with normal ranks going to NORMAL seeds, high normal ranks to GOOD
    /// seeds and rare ranks to BEST seeds, and the season in the rank always matches the season of
    /// the seed. Reading a missing key through the indexer throws KeyNotFoundException, while
    /// TryGetValue returns false. FLORIST_GOODS_MATERIAL below keys fourteen decoration items,
    /// FLORDECOA1 to A8 and FLORDECOB8 to B13, to four-line lists.
    /// </summary>
    public static Dictionary<ItemList, FlowerMaterial> FLOWER_MATERIAL = new Dictionary<ItemList, FlowerMaterial>()
    {
		    { ItemList.FLORISTROSEBLUE,			new FlowerMaterial(VARIETY.FLORIST_ROSE, RANK.RARE, ItemList.FLORISTSEEDSPRINGBEST) },
		    { ItemList.FLORISTROSERED,				new FlowerMaterial(VARIETY.FLORIST_ROSE, RANK.RARE, ItemList.FLORISTSEEDSPRINGBEST) },
		    { ItemList.FLORISTROSEYELLOW,			new FlowerMaterial(VARIETY.FLORIST_ROSE, RANK.RARE, ItemList.FLORISTSEEDSPRINGBEST) },
		    { ItemList.FLORISTROSEWHITE,			new FlowerMaterial(VARIETY.FLORIST_ROSE, RANK.RARE, ItemList.FLORISTSEEDSPRINGBEST) },
		    { ItemList.FLORISTROSEPINK,			new FlowerMaterial(VARIETY.FLORIST_ROSE, RANK.RARE, ItemList.FLORISTSEEDSPRINGBEST) },
		    { ItemList.FLORISTTULIPRED,			new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
		    { ItemList.FLORISTTULIPPINK,			new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
		    { ItemList.FLORISTTULIPYELLOW,			new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
		    { ItemList.FLORISTTULIPORANGE,			new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
		    { ItemList.FLORISTTULIPWHITE,			new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
		    { ItemList.FLORISTTULIPPURPLE,			new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
		    { ItemList.FLORISTPANSYORANGE,			new FlowerMaterial(VARIETY.FLORIST_PANSY, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTPANSYRED,			new FlowerMaterial(VARIETY.FLORIST_PANSY, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTPANSYPURPLE,			new FlowerMaterial(VARIETY.FLORIST_PANSY, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTPANSYYELLOW,			new FlowerMaterial(VARIETY.FLORIST_PANSY, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTPANSYWHITE,			new FlowerMaterial(VARIETY.FLORIST_PANSY, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTVIOLETPURPLE,		new FlowerMaterial(VARIETY.FLORIST_VIOLET, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTVIOLETWHITE,			new FlowerMaterial(VARIETY.FLORIST_VIOLET, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTVIOLETYELLOW,		new FlowerMaterial(VARIETY.FLORIST_VIOLET, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTVIOLETBLUE,			new FlowerMaterial(VARIETY.FLORIST_VIOLET, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTSWEETPEARED,			new FlowerMaterial(VARIETY.FLORIST_SWEETPEA, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTSWEETPEAWHITE,		new FlowerMaterial(VARIETY.FLORIST_SWEETPEA, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTSWEETPEAPINK,		new FlowerMaterial(VARIETY.FLORIST_SWEETPEA, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTSWEETPEAPURPLE,		new FlowerMaterial(VARIETY.FLORIST_SWEETPEA, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
		    { ItemList.FLORISTNARCISSUSWHITE,		new FlowerMaterial(VARIETY.FLORIST_NARCISSUS, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
		    { ItemList.FLORISTNARCISSUSYELLOW,		new FlowerMaterial(VARIETY.FLORIST_NARCISSUS, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
		    { ItemList.FLORISTSUNFLOWERRED,		new FlowerMaterial(VARIETY.FLORIST_SUNFLOWER, RANK.RARE_SUMMER, ItemList.FLORISTSEEDSUMMERBEST) },
		    { ItemList.FLORISTSUNFLOWERYELLOW,	new FlowerMaterial(VARIETY.FLORIST_SUNFLOWER, RANK.RARE_SUMMER, ItemList.FLORISTSEEDSUMMERBEST) },
		    { ItemList.FLORISTCARNATIONRED,		new FlowerMaterial(VARIETY.FLORIST_CARNATION, RANK.RARE_SUMMER, ItemList.FLORISTSEEDSUMMERBEST) },
		    { ItemList.FLORISTCARNATIONWHITE,		new FlowerMaterial(VARIETY.FLORIST_CARNATION, RANK.RARE_SUMMER, ItemList.FLORISTSEEDSUMMERBEST) },
		    { ItemList.FLORISTCARNATIONYELLOW,		new FlowerMaterial(VARIETY.FLORIST_CARNATION, RANK.RARE_SUMMER, ItemList.FLORISTSEEDSUMMERBEST) },
		    { ItemList.FLORISTHYDRANGEAWHITE,		new FlowerMaterial(VARIETY.FLORIST_HYDRANGEA, RANK.HIGH_NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERGOOD) },
		    { ItemList.FLORISTHYDRANGEAPINK,		new FlowerMaterial(VARIETY.FLORIST_HYDRANGEA, RANK.HIGH_NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERGOOD) },
		    { ItemList.FLORISTHYDRANGEABLUE,		new FlowerMaterial(VARIETY.FLORIST_HYDRANGEA, RANK.HIGH_NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERGOOD) },
		    { ItemList.FLORISTHYDRANGEAPURPLE,	new FlowerMaterial(VARIETY.FLORIST_HYDRANGEA, RANK.HIGH_NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERGOOD) },
		    { ItemList.FLORISTLILYWHITE,			new FlowerMaterial(VARIETY.FLORIST_LILY, RANK.HIGH_NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERGOOD) },
		    { ItemList.FLORISTLILYYELLOW,			new FlowerMaterial(VARIETY.FLORIST_LILY, RANK.HIGH_NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERGOOD) },
		    { ItemList.FLORISTLILYPINK,			new FlowerMaterial(VARIETY.FLORIST_LILY,RANK.HIGH_NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERGOOD) },
		    { ItemList.FLORISTLILYORANGE,			new FlowerMaterial(VARIETY.FLORIST_LILY, RANK.HIGH_NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERGOOD) },
		    { ItemList.FLORISTHIBISCUSORANGE,		new FlowerMaterial(VARIETY.FLORIST_HIBISCUS, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTHIBISCUSRED,		new FlowerMaterial(VARIETY.FLORIST_HIBISCUS, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTHIBISCUSPINK,		new FlowerMaterial(VARIETY.FLORIST_HIBISCUS, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTHIBISCUSYELLOW,		new FlowerMaterial(VARIETY.FLORIST_HIBISCUS, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTHIBISCUSWHITE,		new FlowerMaterial(VARIETY.FLORIST_HIBISCUS, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTMORNINGGLORYPURPLE,	new FlowerMaterial(VARIETY.FLORIST_MORNINGGLORY, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTMORNINGGLORYWHITE,	new FlowerMaterial(VARIETY.FLORIST_MORNINGGLORY, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTMORNINGGLORYLIGHTBLUE,	new FlowerMaterial(VARIETY.FLORIST_MORNINGGLORY, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTMORNINGGLORYBLUE,	new FlowerMaterial(VARIETY.FLORIST_MORNINGGLORY, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTMORNINGGLORYREDPURPLE,	new FlowerMaterial(VARIETY.FLORIST_MORNINGGLORY, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTMARUGOLDWHITE,		new FlowerMaterial(VARIETY.FLORIST_MARUGOLD, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTMARUGOLDYELLOW,		new FlowerMaterial(VARIETY.FLORIST_MARUGOLD, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTMARUGOLDORANGE,		new FlowerMaterial(VARIETY.FLORIST_MARUGOLD, RANK.NORMAL_SUMMER, ItemList.FLORISTSEEDSUMMERNORMAL) },
		    { ItemList.FLORISTPOINSETTIARED,		new FlowerMaterial(VARIETY.FLORIST_POINSETTIA, RANK.RARE_AUTUMN, ItemList.FLORISTSEEDAUTUMNBEST) },
		    { ItemList.FLORISTPOINSETTIAPINK,		new FlowerMaterial(VARIETY.FLORIST_POINSETTIA, RANK.RARE_AUTUMN, ItemList.FLORISTSEEDAUTUMNBEST) },
		    { ItemList.FLORISTPOINSETTIAWHITE,	new FlowerMaterial(VARIETY.FLORIST_POINSETTIA, RANK.RARE_AUTUMN, ItemList.FLORISTSEEDAUTUMNBEST) },
		    { ItemList.FLORISTCATTLEYAWHITE,		new FlowerMaterial(VARIETY.FLORIST_CATTLEYA, RANK.RARE_AUTUMN, ItemList.FLORISTSEEDAUTUMNBEST) },
		    { ItemList.FLORISTCATTLEYAYELLOW,		new FlowerMaterial(VARIETY.FLORIST_CATTLEYA, RANK.RARE_AUTUMN, ItemList.FLORISTSEEDAUTUMNBEST) },
		    { ItemList.FLORISTCATTLEYAORANGE,		new FlowerMaterial(VARIETY.FLORIST_CATTLEYA, RANK.RARE_AUTUMN, ItemList.FLORISTSEEDAUTUMNBEST) },
		    { ItemList.FLORISTCATTLEYAPINK,		new FlowerMaterial(VARIETY.FLORIST_CATTLEYA, RANK.RARE_AUTUMN, ItemList.FLORISTSEEDAUTUMNBEST) },
		    { ItemList.FLORISTCATTLEYAPURPLE,		new FlowerMaterial(VARIETY.FLORIST_CATTLEYA, RANK.RARE_AUTUMN, ItemList.FLORISTSEEDAUTUMNBEST) },
		    { ItemList.FLORISTCOSMOSPINK,			new FlowerMaterial(VARIETY.FLORIST_COSMOS,RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTCOSMOSWHITE,		new FlowerMaterial(VARIETY.FLORIST_COSMOS, RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTCOSMOSRED,			new FlowerMaterial(VARIETY.FLORIST_COSMOS,RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTCOSMOSYELLOW,		new FlowerMaterial(VARIETY.FLORIST_COSMOS,RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTCHRISTMASROSEWHITE,	new FlowerMaterial(VARIETY.FLORIST_CHRISTMASROSE, RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTCHRISTMASROSEYELLOW,new FlowerMaterial(VARIETY.FLORIST_CHRISTMASROSE, RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTCHRISTMASROSEPINK,	new FlowerMaterial(VARIETY.FLORIST_CHRISTMASROSE, RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTCHRISTMASROSERED,	new FlowerMaterial(VARIETY.FLORIST_CHRISTMASROSE, RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTCAMELLIAPINK,		new FlowerMaterial(VARIETY.FLORIST_CAMELLIA, RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTCAMELLIAWHITE,		new FlowerMaterial(VARIETY.FLORIST_CAMELLIA, RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTCAMELLIARED,		new FlowerMaterial(VARIETY.FLORIST_CAMELLIA,RANK.HIGH_NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNGOOD) },
		    { ItemList.FLORISTDAISYWHITE,			new FlowerMaterial(VARIETY.FLORIST_DAISY, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTDAISYRED,			new FlowerMaterial(VARIETY.FLORIST_DAISY, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTDAISYPURPLE,		new FlowerMaterial(VARIETY.FLORIST_DAISY, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTDAISYBLUE,			new FlowerMaterial(VARIETY.FLORIST_DAISY, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTTHISTLEPINK,		new FlowerMaterial(VARIETY.FLORIST_THISTLE, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTTHISTLEWHITE,		new FlowerMaterial(VARIETY.FLORIST_THISTLE, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTTHISTLEPURPLE,		new FlowerMaterial(VARIETY.FLORIST_THISTLE, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTCYCLAMENPINK,		new FlowerMaterial(VARIETY.FLORIST_CYCLAMEN,RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTCYCLAMENWHITE,		new FlowerMaterial(VARIETY.FLORIST_CYCLAMEN, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTCYCLAMENRED,		new FlowerMaterial(VARIETY.FLORIST_CYCLAMEN,RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTCYCLAMENPURPLE,		new FlowerMaterial(VARIETY.FLORIST_CYCLAMEN,RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTMUMWHITE,			new FlowerMaterial(VARIETY.FLORIST_MUM, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTMUMYELLOW,			new FlowerMaterial(VARIETY.FLORIST_MUM, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTMUMORANGE,			new FlowerMaterial(VARIETY.FLORIST_MUM, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTMUMPINK,			new FlowerMaterial(VARIETY.FLORIST_MUM, RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
		    { ItemList.FLORISTMUMPURPLE,			new FlowerMaterial(VARIETY.FLORIST_MUM,RANK.NORMAL_AUTUMN, ItemList.FLORISTSEEDAUTUMNNORMAL) },
    };
    
    // Order
    public static Dictionary<ItemList, List<GoodsMaterial>> FLORIST_GOODS_MATERIAL = new Dictionary<ItemList, List<GoodsMaterial>>()
    {
            { ItemList.FLORDECOA1, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_PANSY, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_VIOLET, Count=2},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
            { ItemList.FLORDECOA2, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_HIBISCUS, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_MARUGOLD, Count=2},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
            { ItemList.FLORDECOA3, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_TULIP, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_SWEETPEA, Count=2},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
            { ItemList.FLORDECOA4, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_HYDRANGEA, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_MORNINGGLORY, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_MARUGOLD, Count=2},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
            { ItemList.FLORDECOA5, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_NARCISSUS, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_PANSY, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_VIOLET, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_SWEETPEA, Count=2},
                }
            },
            { ItemList.FLORDECOA6, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_LILY, Count=3},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_HIBISCUS, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_MORNINGGLORY, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_HYDRANGEA, Count=1},
                }
            },
            { ItemList.FLORDECOA7, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_ROSE, Count=2},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
            { ItemList.FLORDECOA8, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_SUNFLOWER, Count=1},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_CARNATION, Count=2},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },

            { ItemList.FLORDECOB8, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_THISTLE, Count=3},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_CYCLAMEN, Count=2},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
            { ItemList.FLORDECOB9, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_MUM, Count=3},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_DAISY, Count=2},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
            { ItemList.FLORDECOB10, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_COSMOS, Count=3},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_THISTLE, Count=1},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_MUM, Count=1},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
            { ItemList.FLORDECOB11, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_CAMELLIA, Count=3},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_CYCLAMEN, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_DAISY, Count=2},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
            { ItemList.FLORDECOB12, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_CATTLEYA, Count=2},
                new GoodsMaterial(){Variety = VARIETY.FLORIST_CHRISTMASROSE, Count=3},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
            { ItemList.FLORDECOB13, new List<GoodsMaterial>{
                new GoodsMaterial(){Variety = VARIETY.FLORIST_POINSETTIA, Count=2},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                new GoodsMaterial(){Variety = VARIETY.NONE, Count=0},
                }
            },
    };
}
