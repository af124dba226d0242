/// <summary>
/// What a character does when it is tapped while a routine runs. A state keeps one as its
/// DefaultTapReaction, and a routine started with RunAsyncAndBlockedResume may bring its own, which
/// answers taps for as long as that routine runs (CharacterStateBase.OnTap asks the innermost one).
/// </summary>
public class TapReactionContext
{
	public delegate void ImmediateTapReactionDelegate();

	private ImmediateTapReactionDelegate m_Immediate;

	private TapReactionContext(ImmediateTapReactionDelegate immediate)
	{
		m_Immediate = immediate;
	}

	/// <summary>
	/// A reaction that runs the delegate at once, on the tap.
	/// </summary>
	public static TapReactionContext CreateImmediate(ImmediateTapReactionDelegate immediate)
	{
		return new TapReactionContext(immediate);
	}

	public void Invoke()
	{
		if (m_Immediate != null)
		{
			m_Immediate();
		}
	}
}
