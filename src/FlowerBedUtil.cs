/// <summary>
/// Helpers for showing flowers: the icon of a flower variety (any colour) in the florist's popup.
/// </summary>
public class FlowerBedUtil
{
	static FlowerBedUtil m_Instance = null;

	private FlowerBedUtil()
	{
	}

	public static FlowerBedUtil I
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new FlowerBedUtil();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The sprite name of the variety's icon (named after the variety, e.g. FLORIST_ROSE).
	/// </summary>
	public string GetFacilitySprite(FlowerBedSettingsBase.VARIETY variety)
	{
		return variety.ToString();
	}
}
