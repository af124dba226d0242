/*
 * Fits the event order wait timer into GrowMeterObjBase. Time and completion come from the parent
 * EventOrderDialog, and a ruby skip is forwarded to it.
 */
using UnityEngine;

public class EventOrderTimer : GrowMeterObjBase
{
	[SerializeField]
	private EventOrderDialog m_parent;

	public override string GetImageName()
	{
		return "kanban";
	}

	public override exAtlas GetImageAtlas()
	{
		return null;
	}

	public override string GetUseRubyText()
	{
		return "USE_RUBY_TEXT_3";
	}

	public override UseRubyType GetUseRubyType()
	{
		return UseRubyType.skiptime_event_order;
	}

	public override bool IsFinished()
	{
		// Finished once the parent no longer reports a wait.
		return !m_parent.IsWaitTime();
	}

	public override long GetRestTime()
	{
		// The parent's wait values are cast to long and truncated.
		return (long)m_parent.GetWaitTime();
	}

	public override long GetGrowTime()
	{
		return (long)m_parent.GetWaitMaxTime();
	}

	public override void OnUseRuby()
	{
		m_parent.OnSkipTime();
	}
}
