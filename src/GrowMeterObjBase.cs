using UnityEngine;

/// <summary>
/// An object whose waiting time the grow meter shows (UIController.GrowMeterActiveOn): how long it
/// takes and how much is left, the picture and text on the meter, and the ruby skip.
/// </summary>
public abstract class GrowMeterObjBase : MonoBehaviour
{
	/// <summary>The whole waiting time.</summary>
	public abstract long GetGrowTime();

	/// <summary>The time left.</summary>
	public abstract long GetRestTime();

	public abstract bool IsFinished();

	public virtual exAtlas GetImageAtlas()
	{
		return null;
	}

	public virtual string GetImageName()
	{
		return string.Empty;
	}

	/// <summary>Key of the text that asks for the ruby skip.</summary>
	public virtual string GetUseRubyText()
	{
		return string.Empty;
	}

	public virtual UseRubyType GetUseRubyType()
	{
		return UseRubyType.NONE;
	}

	/// <summary>The player paid rubies to skip the wait.</summary>
	public virtual void OnUseRuby()
	{
	}

	/// <summary>The meter is shown (true) or hidden (false) for this object.</summary>
	public virtual void OnDisp(bool isDisp)
	{
	}
}
