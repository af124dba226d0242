// ボイスチャット用コールバック
public delegate void OnSendMessageStatusCB(bool isSuccess, ulong iRequestID);
/// <summary>
/// Reports an audio send result with its text, audio path and duration.
/// </summary>
public delegate void OnSendAudioMessageStatusCB(bool isSuccess, ulong iRequestID, string strText, string strAudioPath, int iDuration);
public delegate void OnRecvMessageCB();
public delegate void OnPlayStopCB();

/// <summary>
/// Implementers receive a call when playback stops.
/// </summary>
public interface YIMPlayListener
{
	void OnPlayStop();
}
