using System;

/// <summary>
/// The object the device's native side reports back to. OnScreenShotShareSNS is told whether a
/// screenshot shared to a social network was posted; this build has no native side, so only the
/// game's own fallback paths (ScreenShotDialog) call back.
/// </summary>
public class NativeReceiver : Singleton<NativeReceiver>
{
	public Action<bool> OnScreenShotShareSNS;

	protected override void Initialize()
	{
	}
}
