/*
 * Resolves flower bed tuning values through static read-only properties, most of which prefer a
 * FlowerBedSettingsModel value and fall back to FlowerBedSettingsBase or a literal. Each
 * switchable getter checks FlowerBedSettingsModel.IsEnable on every read, so nothing is cached
 * here and flipping that flag changes what the next read returns. The level limits,
 * ORDER_MAX_CAT_COUNT, ORDER_RATE, BUTTERFLY_TERM_OF_MIN and the two material tables ignore the
 * flag. Collection getters pass on whatever instance the chosen source returns, and this class
 * makes no copy of it.
 */
using System.Collections.Generic;

public class FlowerBedSettings
{
    /// <summary>
    /// Fixed at 25 with no model override. ORDER_UNLOCK_MIN_LEVEL holds the same value as a
    /// separate literal, so changing one does not change the other.
    /// </summary>
    public static int FLOWERBED_UNLOCK_LV
    {
        get
        {
            return 25;
        }
    }

    public static int ORDER_UNLOCK_MIN_LEVEL
    {
        get
        {
            return 25;
        }
    }

    /// <summary>
    /// Paired with ORDER_UNLOCK_MIN_LEVEL to give a level range of 25 to 65. Whether either end is
    /// inclusive is up to the callers.
    /// </summary>
    public static int ORDER_UNLOCK_MAX_LEVEL
    {
        get
        {
            return 65;
        }
    }

    public static int ORDER_MAX_CAT_COUNT
    {
        get
        {
            return 1;
        }
    }

    /// <summary>
    /// Constant whatever IsEnable says.
    /// </summary>
    public static float ORDER_RATE
    {
        get
        {
            return 0.1f;
        }
    }

    public static float ORDER_SEED_RATE
    {
        get
        {
            // The model override applies only while IsEnable is true. Otherwise the literal below
            // is used: 0.05f, half of ORDER_RATE's 0.1f.
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.ORDER_SEED_RATE;
            }

            return 0.05f;
        }
    }

    /// <summary>
    /// The model and base lists are returned as they are, with no merging. With IsEnable true, an
    /// empty model list is returned in place of the base list.
    /// </summary>
    public static List<DropPerItem> ORDER_SEED_TYPE_RATE
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.ORDER_SEED_TYPE_RATE;
            }

            return FlowerBedSettingsBase.ORDER_SEED_TYPE_RATE;
        }
    }

    public static float NORMAL_MOLE_SEED_RATE
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.NORMAL_MOLE_SEED_RATE;
            }

            return FlowerBedSettingsBase.NORMAL_MOLE_SEED_RATE;
        }
    }

    public static List<DropPerItem> NORMAL_MOLE_PARAM
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.NORMAL_MOLE_PARAM;
            }

            return FlowerBedSettingsBase.NORMAL_MOLE_PARAM;
        }
    }

    /// <summary>
    /// Unlike the mole rate getters, the fallback here is a literal 10 rather than a
    /// FlowerBedSettingsBase member, so editing the base class will not change this default.
    /// BIG_MOLE_MAX_COUNT and the two big crab getters work the same way.
    /// </summary>
    public static int BIG_MOLE_SEED_RATIO
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.BIG_MOLE_SEED_RATIO;
            }

            return 10;
        }
    }

    public static int BIG_MOLE_MAX_COUNT
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.BIG_MOLE_MAX_COUNT;
            }

            return 1;
        }
    }

    public static List<DropPerItem> BIG_MOLE_PARAM
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.BIG_MOLE_PARAM;
            }

            return FlowerBedSettingsBase.BIG_MOLE_PARAM;
        }
    }

    public static float NORMAL_CRAB_SEED_RATE
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.NORMAL_CRAB_SEED_RATE;
            }

            return FlowerBedSettingsBase.NORMAL_CRAB_SEED_RATE;
        }
    }

    public static List<DropPerItem> NORMAL_CRAB_PARAM
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.NORMAL_CRAB_PARAM;
            }

            return FlowerBedSettingsBase.NORMAL_CRAB_PARAM;
        }
    }

    public static int BIG_CRAB_SEED_RATIO
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.BIG_CRAB_SEED_RATIO;
            }

            return 10;
        }
    }

    public static int BIG_CRAB_MAX_COUNT
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.BIG_CRAB_MAX_COUNT;
            }

            return 1;
        }
    }

    public static List<DropPerItem> BIG_CRAB_PARAM
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.BIG_CRAB_PARAM;
            }

            return FlowerBedSettingsBase.BIG_CRAB_PARAM;
        }
    }

    /// <summary>
    /// The butterfly getters from here on switch between model and base in the same way, except
    /// BUTTERFLY_TERM_OF_MIN.
    /// </summary>
    public static float BUTTERFLY_APPER_RATE
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.BUTTERFLY_APPER_RATE;
            }

            return FlowerBedSettingsBase.BUTTERFLY_APPER_RATE;
        }
    }

    public static List<DropPerItem> NORMAL_BUTTERFLY_PARAM
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.NORMAL_BUTTERFLY_PARAM;
            }

            return FlowerBedSettingsBase.NORMAL_BUTTERFLY_PARAM;
        }
    }

    /// <summary>
    /// Always read from FlowerBedSettingsBase, so the model has no say over this value even when
    /// IsEnable is true.
    /// </summary>
    public static int BUTTERFLY_TERM_OF_MIN
    {
        get
        {
            return FlowerBedSettingsBase.BUTTERFLY_TERM_OF_MIN;

        }
    }

    public static int BUTTERFLY_APPER_SEED_COUNT
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.BUTTERFLY_APPER_SEED_COUNT;
            }

            return FlowerBedSettingsBase.BUTTERFLY_APPER_SEED_COUNT;
        }
    }

    public static int MAX_BUTTERFLY_COUNT
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.MAX_BUTTERFLY_COUNT;
            }

            return FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT;
        }
    }

    public static int MAX_BUTTERFLY_COUNT_IN_TERM
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.MAX_BUTTERFLY_COUNT_IN_TERM;
            }

            return FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT_IN_TERM;
        }
    }

    public static int BUTTERFLY_REAPPER_TIME
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.BUTTERFLY_REAPPER_TIME;
            }

            return FlowerBedSettingsBase.BUTTERFLY_REAPPER_TIME;
        }
    }

    /// <summary>
    /// Both the outer and inner dictionaries are keyed by ItemList, and the inner ones hold int
    /// values. The chosen source's table is returned whole, so a key missing from the model table
    /// is not filled in from the base table.
    /// </summary>
    public static Dictionary<ItemList, Dictionary<ItemList, int>> FLOWER_POP_RATE
    {
        get
        {
            if (FlowerBedSettingsModel.IsEnable)
            {
                return FlowerBedSettingsModel.FLOWER_POP_RATE;
            }

            return FlowerBedSettingsBase.FLOWER_POP_RATE;
        }
    }

    /// <summary>
    /// Taken from FlowerBedSettingsBase whatever IsEnable says, so the model cannot switch these
    /// materials.
    /// </summary>
    public static Dictionary<ItemList, FlowerBedSettingsBase.FlowerMaterial> FLOWER_MATERIAL
    {
        get
        {
            return FlowerBedSettingsBase.FLOWER_MATERIAL;
        }
    }

    /// <summary>
    /// Like FLOWER_MATERIAL, there is no model override. Each ItemList key maps to a list of
    /// GoodsMaterial entries taken from the base.
    /// </summary>
    public static Dictionary<ItemList, List<FlowerBedSettingsBase.GoodsMaterial>> FLORIST_GOODS_MATERIAL
    {
        get
        {
            return FlowerBedSettingsBase.FLORIST_GOODS_MATERIAL;
        }
    }
}
