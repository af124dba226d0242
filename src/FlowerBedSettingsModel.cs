using System.Collections.Generic;

/// <summary>
/// The flower bed tuning the server may send (read through FlowerBedSettings while IsEnable is
/// set); it starts from the built-in values of FlowerBedSettingsBase.
/// </summary>
[System.Serializable]
public class FlowerBedSettingsModel
{
	static private bool m_IsEnable = false;

	public static bool IsEnable
	{
		get { return m_IsEnable; }
		set { m_IsEnable = value; }
	}

	public static float ORDER_SEED_RATE = FlowerBedSettingsBase.ORDER_SEED_RATE;
	public static List<DropPerItem> ORDER_SEED_TYPE_RATE = FlowerBedSettingsBase.ORDER_SEED_TYPE_RATE;
	public static float NORMAL_MOLE_SEED_RATE = FlowerBedSettingsBase.NORMAL_MOLE_SEED_RATE;
	public static List<DropPerItem> NORMAL_MOLE_PARAM = FlowerBedSettingsBase.NORMAL_MOLE_PARAM;
	public static int BIG_MOLE_SEED_RATIO = FlowerBedSettingsBase.BIG_MOLE_SEED_RATIO;
	public static int BIG_MOLE_MAX_COUNT = FlowerBedSettingsBase.BIG_MOLE_MAX_COUNT;
	public static List<DropPerItem> BIG_MOLE_PARAM = FlowerBedSettingsBase.BIG_MOLE_PARAM;
	public static float NORMAL_CRAB_SEED_RATE = FlowerBedSettingsBase.NORMAL_CRAB_SEED_RATE;
	public static List<DropPerItem> NORMAL_CRAB_PARAM = FlowerBedSettingsBase.NORMAL_CRAB_PARAM;
	public static int BIG_CRAB_SEED_RATIO = FlowerBedSettingsBase.BIG_CRAB_SEED_RATIO;
	public static int BIG_CRAB_MAX_COUNT = FlowerBedSettingsBase.BIG_CRAB_MAX_COUNT;
	public static List<DropPerItem> BIG_CRAB_PARAM = FlowerBedSettingsBase.BIG_CRAB_PARAM;
	public static float BUTTERFLY_APPER_RATE = FlowerBedSettingsBase.BUTTERFLY_APPER_RATE;
	public static List<DropPerItem> NORMAL_BUTTERFLY_PARAM = FlowerBedSettingsBase.NORMAL_BUTTERFLY_PARAM;
	public static int BUTTERFLY_APPER_SEED_COUNT = FlowerBedSettingsBase.BUTTERFLY_APPER_SEED_COUNT;
	public static int MAX_BUTTERFLY_COUNT = FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT;
	public static int MAX_BUTTERFLY_COUNT_IN_TERM = FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT_IN_TERM;
	public static int BUTTERFLY_REAPPER_TIME = FlowerBedSettingsBase.BUTTERFLY_REAPPER_TIME;
	public static Dictionary<ItemList, Dictionary<ItemList, int>> FLOWER_POP_RATE = FlowerBedSettingsBase.FLOWER_POP_RATE;

	/// <summary>
	/// Takes the flower parameters from the server's answer. The parameter answer carries none, so
	/// the built-in values stay in force, and the draws are made again from them.
	/// </summary>
	public static void SetServerFlowerParameters(ServerParameterModel param = null)
	{
		IsEnable = false;
		FlowerBedSettingsUtil.I.ClearCache();
	}
}
