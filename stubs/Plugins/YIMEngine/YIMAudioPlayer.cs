// Stand-in for the IM chat SDK's audio player (YIMEngine.YIMAudioPlayer). There is no audio output here: playing
// a file is answered with an error code and nothing starts, so there is never a stop to report.
namespace YIMEngine
{
	public class YIMAudioPlayer
	{
		private static YIMAudioPlayer s_instance;

		private YIMPlayListener m_playListen;

		public static YIMAudioPlayer Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new YIMAudioPlayer();
				}
				return s_instance;
			}
		}

		public void SetPlayListen(YIMPlayListener listen)
		{
			m_playListen = listen;
		}

		public ErrorCode PlayAudioFile(string path)
		{
			return ErrorCode.ERR_UNKNOWN;
		}

		public void StopPlay()
		{
		}
	}
}
